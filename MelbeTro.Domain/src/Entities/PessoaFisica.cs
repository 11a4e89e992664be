/*
 * Models the personal details of an individual linked to a person record by pes_id, including
 * birth data, CPF, identity document fields, parents' names, income and a rural-producer flag. The
 * public constructor calls one Set method per argument in declaration order, so the rules at
 * creation match those at later edits. Checks are few: the person id is always validated, the
 * marital-status id and birth-city code only when they are not null, and the document UF only when
 * it is non-empty. Everything else, CPF included, is stored as passed. Navigation collections are
 * not data members and travel apart from the serialized fields.
 */
using System;
using MelbeTro.Helpers;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaFisica : EntidadeSincro
    {
        /// <summary>
        /// Used as both the minimum and the maximum length for pef_rguf, so a non-empty UF must be
        /// exactly 2 characters long.
        /// </summary>
        public const int UfLength = 2;

        /// <summary>
        /// Key with a public setter that the constructor never assigns, so it stays zero until set
        /// from outside.
        /// </summary>
        [DataMember]
        public long pef_id { get; set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public int? ecv_id { get; private set; }
        [DataMember]
        public DateTime? pef_datanascimento { get; private set; }
        [DataMember]
        public int? pef_codigocidadenascimento { get; private set; }
        [DataMember]
        public DateTime? pef_dataalteracao { get; private set; }
        [DataMember]
        public string pef_sexo { get; private set; }
        /// <summary>
        /// Stored as the CPF value object as passed; SetPef_PfCPF runs no check on it or on its
        /// number.
        /// </summary>
        [DataMember]
        public CPF pef_cpf { get; private set; }
        [DataMember]
        public string pef_rg { get; private set; }
        [DataMember]
        public string pef_rgorgaoexpedidor { get; private set; }
        [DataMember]
        public DateTime? pef_rgdataexpedicao { get; private set; }
        [DataMember]
        public string pef_rguf { get; private set; }
        [DataMember]
        public string pef_apelido { get; private set; }
        [DataMember]
        public string pef_nomepai { get; private set; }
        [DataMember]
        public string pef_nomemae { get; private set; }
        [DataMember]
        public decimal? pef_renda { get; private set; }
        [DataMember]
        public bool pef_produtorrural { get; private set; }
        [DataMember]
        public string codigo_integracao { get; set; }

        /// <summary>
        /// The virtual references and collections have no DataMember attribute, so a data-contract
        /// serializer omits them.
        /// </summary>
        public virtual Pessoa Pessoa { get; set; }
        public virtual EstadoCivil EstadoCivil { get; set; }
        public virtual System.Collections.Generic.ICollection<PessoaNacionalidade> PessoaNacionalidade { get; set; }
        public virtual System.Collections.Generic.ICollection<PessoaOcupacao> PessoasOcupacoes { get; set; }
        public virtual System.Collections.Generic.ICollection<PessoaCnh> PessoasCnhs { get; set; }
        public virtual System.Collections.Generic.ICollection<PessoaFisicaInscEstadual> PessoasFisicasInscEstaduais { get; set; }
        public virtual System.Collections.Generic.ICollection<PessoaAutorizada> PessoasAutorizadas { get; set; }

        /// <summary>
        /// Leaves all properties at their defaults and skips every guard; protected so callers must
        /// use the full constructor.
        /// </summary>
        protected PessoaFisica()
        {

        }

        /// <summary>
        /// If any guard throws, construction fails and the setters after that point never run.
        /// </summary>
        public PessoaFisica(long pessoaId, int? estadoCivilId, DateTime? pfDataNascimento, int? pfCodigoCidadeNascimento, DateTime? pfDataAlteracao,
            string pfSexo, CPF pfCPF, string pfRg, string pfRgOrgaoExpedidor, DateTime? pfRgDataExpedicao, string pfRgUf, string pfApelido,
            string pfNomePai, string pfNomeMae, decimal? pfRenda, bool pfProdutorRural)
        {
            SetPef_PessoaId(pessoaId);
            SetPef_EstadoCivilId(estadoCivilId);
            SetPef_PfDataNascimento(pfDataNascimento);
            SetPef_PfCodigoCidadeNascimento(pfCodigoCidadeNascimento);
            SetPef_PfDataAlteracao(pfDataAlteracao);
            SetPef_PfSexo(pfSexo);
            SetPef_PfCPF(pfCPF);
            SetPef_PfRg(pfRg);
            SetPef_PfOrgaoExpedidor(pfRgOrgaoExpedidor);
            SetPef_PfRgDataExpedicao(pfRgDataExpedicao);
            SetPef_PfRgUf(pfRgUf);
            SetPef_PfApelido(pfApelido);
            SetPef_PfNomePai(pfNomePai);
            SetPef_PfNomeMae(pfNomeMae);
            SetPef_PfRenda(pfRenda);
            SetPef_PfProdutorRural(pfProdutorRural);
        }

        public void SetPef_PessoaId(long pessoaId)
        {
            Guard.ParaIdValido(pessoaId, "O código da pessoa é inválido!");
            pes_id = pessoaId;
        }

        /// <summary>
        /// A null id skips the guard and is stored as null; a value such as 5 is passed to
        /// Guard.ParaIdValido before it is stored.
        /// </summary>
        public void SetPef_EstadoCivilId(int? estadoCivilId)
        {
            if (estadoCivilId != null)
                Guard.ParaIdValido(estadoCivilId.Value, "O código do estado civil é inválido!");

            ecv_id = estadoCivilId;
        }

        public void SetPef_PfDataNascimento(DateTime? pfDataNascimento)
        {
            pef_datanascimento = pfDataNascimento;
        }

        /// <summary>
        /// Unlike the id setters, this one calls Guard.ParaValorPositivo, and only when a value is
        /// present; null is stored without a check.
        /// </summary>
        public void SetPef_PfCodigoCidadeNascimento(int? pfCodigoCidadeNascimento)
        {
            if (pfCodigoCidadeNascimento != null)
                Guard.ParaValorPositivo(pfCodigoCidadeNascimento.Value, "O código da cidade de nascimento é inválido !");
            pef_codigocidadenascimento = pfCodigoCidadeNascimento;
        }

        public void SetPef_PfDataAlteracao(DateTime? pfDataAlteracao)
        {
            pef_dataalteracao = pfDataAlteracao;
        }

        public void SetPef_PfSexo(string pfSexo)
        {
            pef_sexo = pfSexo;
        }

        public void SetPef_PfCPF(CPF pfCPF)
        {
            pef_cpf = pfCPF;
        }

        public void SetPef_PfRg(string pfRg)
        {
            pef_rg = pfRg;
        }

        public void SetPef_PfOrgaoExpedidor(string pfRgOrgaoExpedidor)
        {
            pef_rgorgaoexpedidor = pfRgOrgaoExpedidor;
        }

        public void SetPef_PfRgDataExpedicao(DateTime? pfRgDataExpedicao)
        {
            pef_rgdataexpedicao = pfRgDataExpedicao;
        }

        /// <summary>
        /// Null and "" bypass the check and are stored as given; "SP" is checked with both bounds
        /// at 2, and a one-letter value reaches the guard with the same bounds. A string of spaces
        /// is neither null nor "", so it is also sent to the guard.
        /// </summary>
        public void SetPef_PfRgUf(string pfRgUf)
        {
            if (pfRgUf != null && pfRgUf != "")
                Guard.ValidarTamanhoString(pfRgUf, UfLength, UfLength, "UF do RG deve conter 2 digitos !");
            pef_rguf = pfRgUf;
        }

        public void SetPef_PfApelido(string pfApelido)
        {
            pef_apelido = pfApelido;
        }

        public void SetPef_PfNomePai(string pfNomePai)
        {
            pef_nomepai = pfNomePai;
        }

        public void SetPef_PfNomeMae(string pfNomeMae)
        {
            pef_nomemae = pfNomeMae;
        }

        /// <summary>
        /// Income is stored as given, null or negative included.
        /// </summary>
        public void SetPef_PfRenda(decimal? pfRenda)
        {
            pef_renda = pfRenda;
        }

        public void SetPef_PfProdutorRural(bool pfProdutorRural)
        {
            pef_produtorrural = pfProdutorRural;
        }
    }
}
