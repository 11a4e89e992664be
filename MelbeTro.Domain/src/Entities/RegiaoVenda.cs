/*
 * Holds a sales region that belongs to one local, with a name, an active flag and an integration
 * code, plus links to its local, sellers and cities. The public constructor calls the three
 * setters in order, so the local id and name pass their Guard checks before the object is
 * returned; reg_id, loc_id, reg_nome and reg_ativo have private setters and change only through
 * these Set methods.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class RegiaoVenda
    {
        #region Propriedade

        [DataMember]
        public Int64 reg_id { get; private set; }

        [DataMember]
        public Int64 loc_id { get; private set; }

        [DataMember]
        public string reg_nome { get; private set; }

        [DataMember]
        public bool reg_ativo { get; private set; }

        /// <summary>
        /// codigo de integração para o services do woo commerce
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }

        #endregion

        public virtual Local Local { get; set; }
        public virtual ICollection<Vendedor> Vendedores { get; set; }
        public virtual ICollection<Cidade> Cidades { get; set; }

        /// <summary>
        /// Protected, so outside code has to build a region through the checked constructor.
        /// </summary>
        protected RegiaoVenda() { }

        public RegiaoVenda(long localId, string regiaoNome, bool regiaoAtivoInativo)
        {
            SetReg_LocalId(localId);
            SetReg_RegiaoNome(regiaoNome);
            SetReg_RegiaoAtivoInativo(regiaoAtivoInativo);
        }

        #region Métodos

        public void SetReg_LocalId(long localId)
        {
            Guard.ParaIdValido(localId, "ID do local é inválido !");
            loc_id = localId;
        }

        public void SetReg_RegiaoNome(string regiaoNome)
        {
            Guard.ParaNullOuEmBranco(regiaoNome, "Nome da região não foi informada !");
            reg_nome = regiaoNome;
        }

        /// <summary>
        /// No check here: both true and false are accepted.
        /// </summary>
        public void SetReg_RegiaoAtivoInativo(bool regiaoAtivoInativo)
        {
            reg_ativo = regiaoAtivoInativo;
        }

        #endregion

    }
}
