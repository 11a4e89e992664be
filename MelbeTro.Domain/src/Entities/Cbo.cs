/*
 * Describes an occupation code record with a description, a number and an active flag. The
 * constructor runs each Set method in turn, so creation and later edits go through the same
 * checks.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;
using System.Collections.Generic;


namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Cbo : EntidadeSincro
    {
        /// <summary>
        /// Only members marked DataMember take part in DataContract serialization, so the
        /// navigation collections below are left out of it.
        /// </summary>
        [DataMember]
        public int cbo_id { get; set; }
        [DataMember]
        public string cbo_descricao { get; private set; }
        [DataMember]
        public string cbo_numero { get; private set; }
        [DataMember]
        public bool cbo_ativo { get; private set; }

        public virtual ICollection<PessoaOcupacao> PessoasOcupacoes { get; set; }
        public virtual ICollection<Cliente> Clientes { get; set; }
        public virtual ICollection<Fornecedor> Fornecedores { get; set; }
        /// <summary>
        /// Lets an instance exist without running any of the setters or their guards.
        /// </summary>
        protected Cbo() { }

        public Cbo(string descricaoCBO, string numeroCBO, bool ativoInativo)
        {
            SetCbo_Descricao(descricaoCBO);
            SetCbo_Numero(numeroCBO);
            SetCbo_Ativo(ativoInativo);
        }

        public void SetCbo_Descricao(string descricaoCBO)
        {
            Guard.ParaNullOuEmBranco(descricaoCBO, "A descrição do CBO não foi informada!");
            cbo_descricao = descricaoCBO;
        }

        public void SetCbo_Numero(string numeroCBO)
        {
            // The guard checks the value returned by TextoHelper.RetornaNumeros, not the raw
            // argument, and that returned value is what gets stored.
            numeroCBO = TextoHelper.RetornaNumeros(numeroCBO);
            Guard.ParaNullOuEmBranco(numeroCBO, "O número do CBO não foi informada!");
            cbo_numero = numeroCBO;
        }

        public void SetCbo_Ativo(bool ativoInativo)
        {
            cbo_ativo = ativoInativo;
        }
    }
}
