/*
 * Transport data in one object: transportadora strings, the modality as a plain Int32, and
 * optional Reboque, RetencaoTransporte and Veiculo references plus a Volumes list. Every nested
 * value starts null until assigned, and nothing here validates the strings.
 */
using System;
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO.API
{
    public class Transportadora
    {
        public String enderecoCompletoTransportadora { get; set; }
        public String municipioTransportadora { get; set; }
        public String nomeTransportadora { get; set; }
        public String ntf_cnpjcpfTransportadora { get; set; }
        /// <summary>
        /// ntf_modalidadefrete is a plain Int32 that reads 0 when unset.
        /// </summary>
        public Int32 ntf_modalidadefrete { get; set; }
        public String ufTransportadora { get; set; }
        public Reboque reboque { get; set; }
        public RetencaoTransporte retencaoTransporte { get; set; }
        public Veiculo veiculo { get; set; }
        public List<Volumes> volumes { get; set; }
    }

    public class Reboque
    {
        public String balsa { get; set; }
        public String placaReboque { get; set; }
        public String rntcReboque { get; set; }
        public String ufReboque { get; set; }
        public String vagao { get; set; }
    }

    public class RetencaoTransporte
    {
        public String Cfop { get; set; }
        /// <summary>
        /// codigoIbgeMunicipioGerador is non-nullable, while the Decimal amounts in this class are
        /// nullable, so null is distinct from 0.
        /// </summary>
        public Int32 codigoIbgeMunicipioGerador { get; set; }
        public Decimal? picmsRetido { get; set; }
        public String sequenciaXML { get; set; }
        public Decimal? valorBCRetencao { get; set; }
        public Decimal? valorIcmsRetido { get; set; }
        public Decimal? valorServico { get; set; }
    }

    public class Veiculo
    {
        public String placaVeiculo { get; set; }
        public String rntcVeiculo { get; set; }
        public String ufVeiculo { get; set; }
    }

    public class Volumes
    {
        public String esp { get; set; }
        /// <summary>
        /// lacres is a single nullable Int64 and qVol a nullable Int32, while nVol is held as a
        /// string.
        /// </summary>
        public Int64? lacres { get; set; }
        public String marca { get; set; }
        public String nVol { get; set; }
        public Decimal? pesoB { get; set; }
        public Decimal? pesoL { get; set; }
        public Int32? qVol { get; set; }
    }
}
