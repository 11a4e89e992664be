/*
 * Models a city as a serializable entity with a state id, a description, capital flags, an
 * optional IBGE code, a TOM code, a CEP range, two area codes and a status, plus navigation
 * properties to its state and to related collections. Each field has a private setter that is
 * reached through a matching public Set method. The public constructor calls every one of those
 * methods in turn, so the state id and the description go through their Guard calls before the
 * instance is returned. Only the DataMember properties travel through DataContract serialization;
 * the navigation properties have no DataMember and are left out.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// IsReference keeps object identity during serialization, so a Cidade reached from several
    /// places is written once and then referenced.
    /// </summary>
    [DataContract(IsReference =true)]
    public class Cidade : EntidadeSincro
    {
        /// <summary>
        /// The public constructor does not set this, so it stays 0 until it is assigned through
        /// this public setter.
        /// </summary>
        [DataMember]
        public int cid_id { get; set; }

        [DataMember]
        public int est_id { get; private set; }

        [DataMember]
        public string cid_descricao { get; private set; }

        [DataMember]
        public bool cid_capitalestado { get; private set; }

        [DataMember]
        public bool cid_capitalpais { get; private set; }

        [DataMember]
        public int? cid_ibge { get; private set; }

        [DataMember]
        public string cid_codigotom { get; private set; }

        /// <summary>
        /// Start and end of the city's postal code range, stored as CEP value objects exactly as
        /// they are passed in.
        /// </summary>
        [DataMember]
        public CEP cid_numcepinicial { get; private set; }

        [DataMember]
        public CEP cid_numcepfinal { get; private set; }

        [DataMember]
        public string cid_ddd1 { get; private set; }

        [DataMember]
        public string cid_ddd2 { get; private set; }

        [DataMember]
        public bool cid_status { get; private set; }
        
        /// <summary>
        /// Navigation properties carry no DataMember, so DataContract serialization skips them;
        /// they are virtual, so a subclass can override them.
        /// </summary>
        public virtual Estado Estado { get; set; }
        public virtual ICollection<CidadeConfigNfse> CidadeConfigNfse { get; set; }
        public virtual ICollection<CidadeAliquota> CidadeAliquota { get; set; }
        public virtual ICollection<Cep> Ceps { get; set; }
        public virtual ICollection<RegiaoVenda> RegioesVendas { get; set; }
        public virtual ICollection<LogradouroCidade> LogradouroCidades { get; set; }
        public virtual ICollection<Veiculo> Veiculos { get; set; }
        public virtual ICollection<DocReferenciadoMdfe> DocReferenciadoMdfe { get; set; }
        public virtual ICollection<MunicipioCarregaMdfe> MunicipioCarregaMdfe { get; set; }

        /// <summary>
        /// Protected, so other code must use the constructor that runs the setters; subclasses and
        /// reflection can still create an empty instance.
        /// </summary>
        protected Cidade() { }

        public Cidade(int codigoEstadoCidade, string descricaoCidade, bool capitalEstadoCidade,
                          bool capitalPaisCidade, int? codigoIbgeCidade, string codigoTom,
                          CEP numeroCepInicialCidade, CEP numeroCepFinalCidade, string cidadeDDD1,
                          string cidadeDDD2, bool statusCidade)
        {
            // The two guarded setters, for the state id and the description, run before all the
            // other fields are assigned.
            SetEst_Id(codigoEstadoCidade);
            SetCid_Descricao(descricaoCidade);
            SetCid_CapitalEstado(capitalEstadoCidade);
            SetCid_CapitalPais(capitalPaisCidade);
            SetCid_Ibge(codigoIbgeCidade);
            SetCid_CodigoTom(codigoTom);
            SetCid_NumCepInicial(numeroCepInicialCidade);
            SetCid_NumCepFinal(numeroCepFinalCidade);
            SetCid_Ddd1(cidadeDDD1);
            SetCid_Ddd2(cidadeDDD2);
            SetCid_Status(statusCidade);
        }

        public void SetEst_Id(int codigoEstadoCidade)
        {
            Guard.ParaIdValido(codigoEstadoCidade, "O código do Estado não foi informado!");
            est_id = codigoEstadoCidade;
        }
        public void SetCid_Descricao(string descricaoCidade)
        {
            Guard.ParaNullOuEmBranco(descricaoCidade, "A descrição da cidade não foi informada!");
            cid_descricao = descricaoCidade;
        }
        /// <summary>
        /// These setters store their argument as given, including null strings and a null IBGE
        /// code.
        /// </summary>
        public void SetCid_CapitalEstado(bool capitalEstadoCidade) => cid_capitalestado = capitalEstadoCidade;
        public void SetCid_CapitalPais(bool capitalPaisCidade) => cid_capitalpais = capitalPaisCidade;
        public void SetCid_Ibge(int? codigoIbgeCidade) => cid_ibge = codigoIbgeCidade;
        public void SetCid_NumCepInicial(CEP numeroCepInicialCidade) => cid_numcepinicial = numeroCepInicialCidade;
        public void SetCid_NumCepFinal(CEP numeroCepFinalCidade) => cid_numcepfinal = numeroCepFinalCidade;
        public void SetCid_Ddd1(string cidadeDDD1) => cid_ddd1 = cidadeDDD1;
        public void SetCid_Ddd2(string cidadeDDD2) => cid_ddd2 = cidadeDDD2;
        public void SetCid_Status(bool statusCidade) => cid_status = statusCidade;
        public void SetCid_CodigoTom(string codigoTom) => cid_codigotom = codigoTom;
    }
}
