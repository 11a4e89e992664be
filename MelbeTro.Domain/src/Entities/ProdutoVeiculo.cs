/*
 * Holds the vehicle details of a product, such as chassis, colour, engine, weights, years, type,
 * species, condition and restriction. The long constructor takes enums for several of these.
 * Operation, species, condition and restriction are stored as their int values. Fuel type, vehicle
 * type and DENATRAM colour code are turned into strings and left-padded to two characters by their
 * setters. Every other value is stored exactly as passed, with no guard call. Unlike ProdutoGrade
 * or ProdutoLote, the class does not derive from EntidadeSincro.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoVeiculo
    {
        /// <summary>
        /// ForeignKey names the Produto navigation property, so Entity Framework uses pro_id as the
        /// link from this record to its product. Apart from that navigation, it is the only member
        /// with a public setter.
        /// </summary>
        [DataMember][ForeignKey("Produto")]
        public long pro_id { get; set; }
        [DataMember]
        public int pve_operacao { get; private set; }
        [DataMember]
        public string pve_chassi { get; private set; }
        [DataMember]
        public string pve_codigocor { get; private set; }
        [DataMember]
        public string pve_descricaocor { get; private set; }
        [DataMember]
        public string pve_potencia { get; private set; }
        [DataMember]
        public string pve_cilindradas { get; private set; }
        [DataMember]
        public string pve_pesoliquido { get; private set; }
        [DataMember]
        public string pve_pesobruto { get; private set; }
        [DataMember]
        public string pve_numeroserie { get; private set; }
        [DataMember]
        public string pve_tipocombustivel { get; private set; }
        [DataMember]
        public string pve_numeromotor { get; private set; }
        [DataMember]
        public string pve_cmt { get; private set; }
        [DataMember]
        public string pve_distanciaeixos { get; private set; }
        [DataMember]
        public string pve_anomodelo { get; private set; }
        [DataMember]
        public string pve_anofabricacao { get; private set; }
        [DataMember]
        public string pve_tipopintura { get; private set; }
        [DataMember]
        public string pve_tipoveiculo { get; private set; }
        [DataMember]
        public int pve_especie { get; private set; }
        [DataMember]
        public string pve_chassiremarcado { get; private set; }
        [DataMember]
        public int pve_condicaoveiculo { get; private set; }
        [DataMember]
        public string pve_codigomarcamodelo { get; private set; }
        [DataMember]
        public string pve_codigocordenatram { get; private set; }
        [DataMember]
        public int pve_lotacao { get; private set; }
        [DataMember]
        public int pve_restricao { get; private set; }

        public virtual Produto Produto { get; set; }

        protected ProdutoVeiculo() { }

        /// <summary>
        /// pro_id is not a parameter here, so an instance built this way keeps pro_id at 0 until it
        /// is assigned through its public setter.
        /// </summary>
        public ProdutoVeiculo(Operacao operacao, string chassi, string codigoCor, string descricaoCor, string potencia, string cilindradas,
                              string pesoLiquido, string pesoBruto, string numeroSerie, TipoCombustivel tipoCombustivel, string numeroMotor,
                              string cmt, string distanciaEixos, string anoModelo, string anoFabricacao, string tipoPintura,
                              TipoVeiculo tipoVeiculo, EspecieVeiculo especie, string chassiRemarcado, CondicaoVeiculo condicaoVeiculo,
                              string codigoMarcaModelo, CodigoCorDenatram codigoCorDenatram, int lotacao, RestricaoVeiculo restricao)
        {
            // Operation, species, condition and restriction enums are stored as plain ints, with
            // no padding.
            SetPve_Operacao((int)operacao);
            SetPve_Chassi(chassi);
            SetPve_CodigoCor(codigoCor);
            SetPve_DescicaoCor(descricaoCor);
            SetPve_Potencia(potencia);
            SetPve_Cilindradas(cilindradas);
            SetPve_PesoLiquido(pesoLiquido);
            SetPve_PesoBruto(pesoBruto);
            SetPve_NumeroSerie(numeroSerie);
            // The enum's int value becomes a string, and the setter then pads it: a value of 5
            // gives "5", stored as "05", while 12 is stored as "12".
            SetPve_TipoCombustivel(((int)tipoCombustivel).ToString());
            SetPve_NumeroMotor(numeroMotor);
            SetPve_Cmt(cmt);
            SetPve_DistanciaEixos(distanciaEixos);
            SetPve_AnoModelo(anoModelo);
            SetPve_AnoFabricacao(anoFabricacao);
            SetPve_TipoPintura(tipoPintura);
            SetPve_TipoVeiculo(((int)tipoVeiculo).ToString());
            SetPve_Especie((int)especie);
            SetPve_ChassiRemarcado(chassiRemarcado);
            SetPve_CondicaoVeiculo((int)condicaoVeiculo);
            SetPve_CodigoMarcaModelo(codigoMarcaModelo);
            // The DENATRAM colour code enum takes the same int-to-string path as fuel and vehicle
            // type, so it ends up as a two-character string such as "04".
            SetPve_CodigoCorDenatram(((int)codigoCorDenatram).ToString());
            SetPve_Lotacao(lotacao);
            SetPve_Restricao((int)restricao);
        }

        public void SetPve_Operacao(int operacao) => pve_operacao = operacao;
        public void SetPve_Chassi(string chassi) => pve_chassi = chassi;
        public void SetPve_CodigoCor(string codigoCor) => pve_codigocor = codigoCor;
        public void SetPve_DescicaoCor(string descricaoCor) => pve_descricaocor = descricaoCor;
        public void SetPve_Potencia(string potencia) => pve_potencia = potencia;
        public void SetPve_Cilindradas(string cilindradas) => pve_cilindradas = cilindradas;
        public void SetPve_PesoLiquido(string pesoLiquido) => pve_pesoliquido = pesoLiquido;
        public void SetPve_PesoBruto(string pesoBruto) => pve_pesobruto = pesoBruto;
        public void SetPve_NumeroSerie(string numeroSerie) => pve_numeroserie = numeroSerie;
        /// <summary>
        /// Prefixes a one-character string with "0" so single-digit codes take two characters;
        /// longer strings are kept unchanged. Length is read directly, so the argument must not be
        /// null.
        /// </summary>
        public void SetPve_TipoCombustivel(string tipoCombustivel) => pve_tipocombustivel = tipoCombustivel.Length == 1 ? "0" + tipoCombustivel : tipoCombustivel;
        public void SetPve_NumeroMotor(string numeroMotor) => pve_numeromotor = numeroMotor;
        public void SetPve_Cmt(string cmt) => pve_cmt = cmt;
        public void SetPve_DistanciaEixos(string distanciaEixos) => pve_distanciaeixos = distanciaEixos;
        public void SetPve_AnoModelo(string anoModelo) => pve_anomodelo = anoModelo;
        public void SetPve_AnoFabricacao(string anoFabricacao) => pve_anofabricacao = anoFabricacao;
        public void SetPve_TipoPintura(string tipoPintura) => pve_tipopintura = tipoPintura;
        /// <summary>
        /// Same two-character padding as the fuel type: "3" is stored as "03".
        /// </summary>
        public void SetPve_TipoVeiculo(string tipoVeiculo) => pve_tipoveiculo = tipoVeiculo.Length == 1 ? "0" + tipoVeiculo : tipoVeiculo;
        public void SetPve_Especie(int especie) => pve_especie = especie;
        public void SetPve_ChassiRemarcado(string chassiRemarcado) => pve_chassiremarcado = chassiRemarcado;
        public void SetPve_CondicaoVeiculo(int condicaoVeiculo) => pve_condicaoveiculo = condicaoVeiculo;
        public void SetPve_CodigoMarcaModelo(string codigoMarcaModelo) => pve_codigomarcamodelo = codigoMarcaModelo;
        /// <summary>
        /// Same padding rule as fuel and vehicle type, applied to the colour code string.
        /// </summary>
        public void SetPve_CodigoCorDenatram(string codigoCorDenatram) => pve_codigocordenatram = codigoCorDenatram.Length == 1 ? "0" + codigoCorDenatram : codigoCorDenatram;
        public void SetPve_Lotacao(int lotacao) => pve_lotacao = lotacao;
        public void SetPve_Restricao(int restricao) => pve_restricao = restricao;
    }
}
