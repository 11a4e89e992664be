/*
 * Records one voided number range of fiscal documents for a location and user. Every data property
 * has a private setter and there are no Set methods, so the constructor is the only place values
 * are set and checked. It requires valid location and user ids, a justification of 15 to 255
 * characters and a non-empty protocol, then stores everything as given.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Faixa de numeração de NF-e/NFC-e inutilizada na SEFAZ, com o protocolo e o XML de retorno.
    /// </summary>
    [DataContract]
    public class InutilizacaoNfe : EntidadeSincro
    {
        [DataMember]
        public long inn_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long usu_id { get; private set; }
        [DataMember]
        public DateTime inn_datahora { get; private set; }
        [DataMember]
        public int inn_ambiente { get; private set; }
        [DataMember]
        public int inn_serie { get; private set; }
        [DataMember]
        public int inn_modelodocfiscal { get; private set; }
        [DataMember]
        public long inn_numeroinicial { get; private set; }
        [DataMember]
        public long inn_numerofinal { get; private set; }
        [DataMember]
        public string inn_justificativa { get; private set; }
        [DataMember]
        public string inn_protocoloinutilizacao { get; private set; }
        [DataMember]
        public byte[] inn_xml { get; private set; }

        public virtual Local Local { get; set; }
        public virtual Usuario Usuario { get; set; }

        // construtor do EF
        protected InutilizacaoNfe()
        {
        }

        public InutilizacaoNfe(long idLocal, long idUsuario, Enuns.TipoAmbiente ambiente, int serie, int modeloDocumento, long numeroInicial, long numeroFinal,
            string justificativa, string protocolo, byte[] xml, DateTime dataHora)
        {
            Guard.ParaIdValido(idLocal, "O local não foi informado!");
            Guard.ParaIdValido(idUsuario, "O usuário não foi informado!");
            Guard.ParaNullOuEmBranco(justificativa, "A justificativa da inutilização não foi informada!");
            Guard.ValidarTamanhoString(justificativa, 15, 255, "A justificativa da inutilização deve ter entre 15 e 255 caracteres!");
            Guard.ParaNullOuEmBranco(protocolo, "O protocolo da inutilização não foi informado!");
            loc_id = idLocal;
            usu_id = idUsuario;
            // The environment enum is kept as its int value, so the stored field holds the enum's
            // number, not its name.
            inn_ambiente = (int)ambiente;
            inn_serie = serie;
            inn_modelodocfiscal = modeloDocumento;
            // Series, model and both ends of the range are stored as given; nothing here compares
            // the start number with the end number.
            inn_numeroinicial = numeroInicial;
            inn_numerofinal = numeroFinal;
            inn_justificativa = justificativa;
            inn_protocoloinutilizacao = protocolo;
            // The array reference is kept, not a copy, so a later change to the caller's array
            // shows through this entity.
            inn_xml = xml;
            inn_datahora = dataHora;
        }
    }
}
