/*
 * Maps the NF-e identification group to XML through XmlSerializer, with NFref holding the access
 * keys of referenced documents. The nullable enums idDest, indFinal and indIntermed are written
 * only when they hold a value, through the ShouldSerialize methods at the end of ide.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao
{
    /// <summary>
    /// Identificação da NF-e (grupo B). indPag left the ide group in layout 4.00 (it is now in
    /// detPag), so it is kept for the callers but not written.
    /// </summary>
    public class ide
    {
        public EstadoIBGE cUF { get; set; }

        public string cNF { get; set; }

        public string natOp { get; set; }

        [XmlIgnore]
        public IndicadorPagamento? indPag { get; set; }

        public ModeloDocumentoNFe mod { get; set; }

        public int serie { get; set; }

        public long nNF { get; set; }

        /// <summary>
        /// Both dates are plain strings, written exactly as set; nothing here formats or checks
        /// them.
        /// </summary>
        public string dhEmi { get; set; }

        public string dhSaiEnt { get; set; }

        public TipoNFe tpNF { get; set; }

        public DestinoOperacao? idDest { get; set; }

        public long cMunFG { get; set; }

        public TipoImpressao tpImp { get; set; }

        public TipoEmissao tpEmis { get; set; }

        public int cDV { get; set; }

        public TipoAmbiente tpAmb { get; set; }

        public FinalidadeNfe finNFe { get; set; }

        public ConsumidorFinal? indFinal { get; set; }

        public PresencaComprador indPres { get; set; }

        public IndicadorIntermediador? indIntermed { get; set; }

        public ProcessoEmissao procEmi { get; set; }

        public string verProc { get; set; }

        public string dhCont { get; set; }

        public string xJust { get; set; }

        /// <summary>
        /// Each entry becomes its own NFref element directly under ide, with no wrapping list
        /// element.
        /// </summary>
        [XmlElement("NFref")]
        public List<NFref> NFref { get; set; }

        /// <summary>
        /// XmlSerializer finds these methods by the name ShouldSerialize plus the property name, so
        /// renaming either side breaks the pairing.
        /// </summary>
        public bool ShouldSerializeidDest() { return idDest.HasValue; }

        public bool ShouldSerializeindFinal() { return indFinal.HasValue; }

        public bool ShouldSerializeindIntermed() { return indIntermed.HasValue; }
    }

    /// <summary>
    /// Documento fiscal referenciado (grupo BA).
    /// </summary>
    public class NFref
    {
        public string refNFe { get; set; }
    }
}
