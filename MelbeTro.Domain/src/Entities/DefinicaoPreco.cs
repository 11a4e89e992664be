/*
 * Holds a sale price for a product (pro_id) under an opr_id within a company (emp_id), with a key
 * code, inclusion and change dates and an active flag. The constructor runs eight setters in
 * order: the three ids go through ParaIdValido, the price through ParaValorValido and the key code
 * through ParaValorPositivo. The dates and the flag are stored unchecked.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class DefinicaoPreco : EntidadeSincro
    {
        [DataMemberAttribute]
        public long dpr_id { get; set; }

        [DataMemberAttribute]
        public long pro_id { get; private set; }

        [DataMemberAttribute]
        public long opr_id { get; private set; }

        [DataMemberAttribute]
        public decimal dpr_precovenda { get; private set; }

        [DataMemberAttribute]
        public int dpr_codigochave { get; private set; }

        [DataMemberAttribute]
        public DateTime dpr_datainclusao { get; private set; }

        [DataMemberAttribute]
        public DateTime dpr_dataalteracao { get; private set; }

        [DataMemberAttribute]
        public bool dpr_ativo { get; private set; }

        [DataMemberAttribute]
        public int emp_id { get; private set; }

        // - Propriedades de Navegação

        public virtual Produto Produto { get; set; }

        public virtual OrdemPreco OrdemPreco { get; set; }

        public virtual Empresa Empresa { get; set; }

        /// <summary>
        /// Runs no setter: ids are 0, both dates are DateTime.MinValue and dpr_ativo is false until
        /// assigned.
        /// </summary>
        protected DefinicaoPreco() { }

        /// <summary>
        /// Takes int ids although pro_id and opr_id are long; the setters widen them, so only ids
        /// within int range can be set through this class.
        /// </summary>
        public DefinicaoPreco(int produtoId,
                              int operadorId,
                              decimal definicaoPrecoVenda,
                              int definicaoCodigoChave,
                              DateTime definicaoDataInclusao,
                              DateTime definicaoDataAlteracao,
                              bool definicaoAtivoInativo,
                              int definicaoEmpresa)
        {
            SetDpr_DefinicaoProdutoId(produtoId);
            SetDpr_DefinicaoOperadorId(operadorId);
            SetDpr_DefinicaoPrecoVenda(definicaoPrecoVenda);
            SetDpr_DefinicaoCodigoChave(definicaoCodigoChave);
            SetDpr_DefinicaoDataInclusao(definicaoDataInclusao);
            SetDpr_DefinicaoDataAlteracao(definicaoDataAlteracao);
            SetDpr_DefinicaoAtivoInativo(definicaoAtivoInativo);
            SetDpr_DefinicaoEmpresa(definicaoEmpresa);
        }

        public void SetDpr_DefinicaoProdutoId(int produtoId)
        {
            Guard.ParaIdValido(produtoId, "ID do Produto é inválido !");

            pro_id = produtoId;
        }


        public void SetDpr_DefinicaoOperadorId(int operadorId)
        {
            Guard.ParaIdValido(operadorId, "ID do operador é inválido !");

            opr_id = operadorId;
        }

        public void SetDpr_DefinicaoPrecoVenda(decimal definicaoPrecoVenda)
        {
            Guard.ParaValorValido(definicaoPrecoVenda, "Preço de venda inválido !");

            dpr_precovenda = definicaoPrecoVenda;
        }

        public void SetDpr_DefinicaoCodigoChave(int definicaoCodigoChave)
        {
            // The key code uses a different guard, ParaValorPositivo, from the one the ids use; it
            // runs first, so a value it rejects by throwing leaves dpr_codigochave unchanged.
            Guard.ParaValorPositivo(definicaoCodigoChave, "Código chave inválido !");

            dpr_codigochave = definicaoCodigoChave;
        }

        public void SetDpr_DefinicaoDataInclusao(DateTime definicaoDataInclusao)
        {
            // Both dates are taken as given; no ordering between inclusion and change date is
            // checked, and neither is filled with the current time.
            dpr_datainclusao = definicaoDataInclusao;
        }

        public void SetDpr_DefinicaoDataAlteracao(DateTime definicaoDataAlteracao)
        {
            dpr_dataalteracao = definicaoDataAlteracao;
        }

        public void SetDpr_DefinicaoAtivoInativo(bool definicaoAtivoInativo)
        {
            dpr_ativo = definicaoAtivoInativo;
        }

        public void SetDpr_DefinicaoEmpresa(int definicaoEmpresa)
        {
            Guard.ParaIdValido(definicaoEmpresa, "O código referente ao ID da empresa inválido!");

            emp_id = definicaoEmpresa;
        }



    }
}
