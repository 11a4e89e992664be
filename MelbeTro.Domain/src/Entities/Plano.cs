/*
 * Holds a plan's name, description, price, contract text, banner colour and several flags and
 * counters. The constructor passes each value through its Set method in a fixed order, so the
 * first failing check stops construction. Name, description, contract text and banner colour go
 * through Guard.ParaNullOuEmBranco, and the price goes through Guard.ParaValorNegativo. All other
 * values are stored without checks. The three collections link the plan to its PlanoFormaPgto,
 * PlanoItemPlano and LocalPlano rows.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Plano
    {

        [DataMember]
        public int pla_id { get; set; }

        [DataMember]
        public string pla_nome { get; private set; }

        [DataMember]
        public string pla_descricao { get; private set; }

        [DataMember]
        public decimal pla_valor { get; private set; }

        [DataMember]
        public int pla_numeropdvs { get; private set; }

        [DataMember]
        public bool pla_matrizfilial { get; private set; }

        [DataMember]
        public bool pla_ativo { get; private set; }

        [DataMember]
        public string pla_textocontrato { get; private set; }

        [DataMember]
        public string pla_corbanner { get; private set; }

        [DataMember]
        public bool pla_possuiteste { get; private set; }

        /// <summary>
        /// pla_icone through pla_recursos have no DataMember attribute and have public setters.
        /// They stay out of the data contract, the constructor never sets them, and no Set-method
        /// check applies to them.
        /// </summary>
        public string pla_icone { get; set; }

        public bool? pla_recomendado { get; set; }

        public decimal? pla_precoanterior { get; set; }

        public string pla_diferenciais { get; set; }

        public string pla_recursos { get; set; }

        /// <summary>
        /// pla_nivel is part of the data contract again, unlike the five properties just above it.
        /// </summary>
        [DataMember]
        public int pla_nivel { get; private set; }

        public virtual System.Collections.Generic.ICollection<PlanoFormaPgto> PlanosFormasPgtos { get; set; }

        public virtual System.Collections.Generic.ICollection<PlanoItemPlano> PlanoItensPlanos { get; set; }

        public virtual System.Collections.Generic.ICollection<LocalPlano> LocaisPlanos { get; set; }

        /// <summary>
        /// Builds an instance with no checks at all. Strings stay null and pla_valor stays 0 until
        /// a Set method runs.
        /// </summary>
        protected Plano() { }

        public Plano(string nome,
                     string descricao,
                     decimal valor,
                     int numeroPdvs,
                     bool matrizFilial,
                     bool ativo,
                     string textoContrato,
                     string corBanner,
                     bool possuiTeste,
                     int nivel)
        {
            // The call order decides which error surfaces first. Take a blank name with a negative
            // price: if the guards throw, the name error is raised, because SetPla_Valor has not
            // run yet.
            this.SetPla_Nome(nome);
            this.SetPla_Descricao(descricao);
            this.SetPla_Valor(valor);
            this.SetPla_NumeroPdvs(numeroPdvs);
            this.SetPla_MatrizFilial(matrizFilial);
            this.SetPla_Ativo(ativo);
            this.SetPla_TextoContrato(textoContrato);
            this.SetPla_CorBanner(corBanner);
            this.SetPla_PossuiTeste(possuiTeste);
            this.SetPla_Nivel(nivel);
        }

        public void SetPla_Nome(string nome)
        {
            Helpers.Guard.ParaNullOuEmBranco(nome, "O nome do plano é obrigatório!");

            this.pla_nome = nome;
        }

        public void SetPla_Descricao(string descricao)
        {
            Helpers.Guard.ParaNullOuEmBranco(descricao, "A descrição do plano é obrigatório!");

            this.pla_descricao = descricao;
        }

        public void SetPla_Valor(decimal valor)
        {
            Helpers.Guard.ParaValorNegativo(valor, "O valor do plano");

            this.pla_valor = valor;
        }

        public void SetPla_NumeroPdvs(int numeroPdvs)
        {
            // SetPla_NumeroPdvs, and SetPla_Nivel further down, store their ints with no range
            // check, so zero or negative values are kept as given.
            this.pla_numeropdvs = numeroPdvs;
        }

        public void SetPla_MatrizFilial(bool matrizFilial)
        {
            this.pla_matrizfilial = matrizFilial;
        }

        public void SetPla_Ativo(bool ativo)
        {
            this.pla_ativo = ativo;
        }

        public void SetPla_TextoContrato(string textoContrato)
        {
            Helpers.Guard.ParaNullOuEmBranco(textoContrato, "A descrição do texto do contrato deve ser informado!");

            this.pla_textocontrato = textoContrato;
        }

        public void SetPla_CorBanner(string corBanner)
        {
            Helpers.Guard.ParaNullOuEmBranco(corBanner, "A cor do banner deve ser informado!");

            this.pla_corbanner = corBanner;
        }

        public void SetPla_PossuiTeste(bool possuiTeste)
        {
            this.pla_possuiteste = possuiTeste;
        }

        public void SetPla_Nivel(int nivel)
        {
            this.pla_nivel = nivel;
        }
    }
}
