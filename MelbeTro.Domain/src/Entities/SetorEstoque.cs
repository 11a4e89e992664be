/*
 * Defines a stock sector inside a warehouse, with a description and an active flag. The
 * constructor checks the warehouse id and the description through Guard before storing them.
 * Unlike the other entities here, these guards take a field label and build their own message.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class SetorEstoque : EntidadeSincro
    {
        [DataMember]
        public long ses_id { get; set; }
        [DataMember]
        public long aes_id { get; private set; }
        [DataMember]
        public string ses_descricao { get; private set; }
        [DataMember]
        public bool ses_ativo { get; private set; }
        public virtual ArmazemEstoque ArmazemEstoque { get; set; }
        public virtual ICollection<ProdutoEstoque> ProdutosEstoques { get; set; }
        public virtual ICollection<EstoqueSaldo> EstoqueSaldo { get; set; }
        public virtual ICollection<ProdutoEstoquePosicao> ProdutosEstoquesPosicao { get; set; }

        protected SetorEstoque() { }

        public SetorEstoque(long armazemEstoqueId, string descricao, bool ativo)
        {
            SetAes_Id(armazemEstoqueId);
            SetSes_Descricao(descricao);
            SetSes_Ativo(ativo);
        }

        public void SetAes_Id(long armazemId)
        {
            // The argument order is label first, then id, the reverse of the message-last overload
            // used elsewhere.
            Guard.ParaIdValido("Id do armazem de estoque", armazemId);
            aes_id = armazemId;
        }
        public void SetSes_Descricao(string descricao)
        {
            // The blank check runs first, then a 60-character length limit; a 61-character
            // description passes the first check and is stopped by the second.
            Guard.ParaNullOuEmBrancoMensagemPadrao(descricao, "descricao do setor de estoque");
            Guard.ValidarTamanhoString("descricao do setor de estoque", descricao, 60);
            ses_descricao = descricao;
        }
        public void SetSes_Ativo(bool ativo)
        {
            ses_ativo = ativo;
        }
    }
}
