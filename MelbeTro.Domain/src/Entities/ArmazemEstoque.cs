/*
 * Warehouse entity belonging to a location. It holds a description, address, district, number and
 * active flag, plus collections of sectors, stock entries, positions and balances. The constructor
 * passes each value to its setter. The location id goes through Guard.ParaIdValido, and
 * description, address and district go through Guard.ParaNullOuEmBrancoMensagemPadrao; the number
 * and active flag are stored unchecked. All of these properties except aes_id have private
 * setters, so later changes go through the Set methods.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ArmazemEstoque : EntidadeSincro
    {
        [DataMember]
        public long aes_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public string aes_descricao { get; private set; }
        [DataMember]
        public string aes_endereco { get; private set;}
        [DataMember]
        public string aes_bairro { get; private set; }
        [DataMember]
        public string aes_numero { get; private set; }
        [DataMember]
        public bool aes_ativo { get; private set; }

        public virtual Local Local { get; set; }
        public virtual ICollection<SetorEstoque> SetorEstoques { get; set; }
        public virtual ICollection<ProdutoEstoque> ProdutosEstoques { get; set; }
        public virtual ICollection<ProdutoEstoquePosicao> ProdutosEstoquesPosicao { get; set; }
        public virtual ICollection<EstoqueSaldo> EstoqueSaldo { get; set; }

        /// <summary>
        /// Protected, so code outside the class hierarchy must use the public constructor and
        /// therefore the setter checks.
        /// </summary>
        protected ArmazemEstoque()
        {

        }

        public ArmazemEstoque(long localId, string descricao, string endereco, string bairro, string numero, bool ativo)
        {
            SetLoc_Id(localId);
            SetAes_Descricao(descricao);
            SetAes_Endereco(endereco);
            SetAes_Bairro(bairro);
            SetAes_Numero(numero);
            SetAes_Ativo(ativo);
        }

        public void SetLoc_Id(long localId)
        {
            Guard.ParaIdValido(localId, "O código do local informado é inválido!");
            this.loc_id = localId;
        }
        public void SetAes_Descricao(string descricao)
        {
            // The second argument is a field label rather than a full message, unlike the
            // Guard.ParaNullOuEmBranco calls in other entities.
            Guard.ParaNullOuEmBrancoMensagemPadrao(descricao, "descrição");
            this.aes_descricao = descricao;
        }
        public void SetAes_Endereco(string endereco)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(endereco, "endereço");
            this.aes_endereco = endereco;
        }
        public void SetAes_Bairro(string bairro)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(bairro, "bairro");
            this.aes_bairro = bairro;
        }
        public void SetAes_Numero(string numero)
        {
            // Not checked, so a null or empty number is accepted while address and district are
            // not.
            this.aes_numero = numero;
        }
        public void SetAes_Ativo(bool ativo)
        {
            this.aes_ativo = ativo;
        }
    }
}
