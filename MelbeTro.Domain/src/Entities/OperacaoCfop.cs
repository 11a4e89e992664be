/*
 * Links a fiscal operation to a CFOP entry, with a destination code, a category and an active
 * flag. The constructor passes each value through its Set method. Only destination and category
 * are range-checked by Guard; the two ids are stored without any check. Unlike most entities here,
 * it does not derive from EntidadeSincro.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OperacaoCfop
    {
        [DataMember]
        public long opc_id { get; set; }

        [DataMember]
        public long ope_id { get; private set; }

        [DataMember]
        public int cfo_id { get; private set; }

        [DataMember]
        public int opc_destinooperacao { get; private set; }

        [DataMember]
        public int opc_categoria { get; private set; }

        [DataMember]
        public bool opc_ativo { get; private set; }

        public virtual OperacaoFiscal OperacaoFiscal { get; set; }
        public virtual Cfop Cfop { get; set; }

        /// <summary>
        /// Calls no setter, so the destination and category bounds are not applied to instances
        /// created this way.
        /// </summary>
        protected OperacaoCfop() { }

        /// <summary>
        /// Cria uma nova instancia de OperacaoCfop.
        /// Altera valores de destino operação e categoria para que sejam convertidos de acordo com o esperado pelo banco de dados
        /// </summary>
        public OperacaoCfop(long idOperacaoFiscal, int idCfop, int destinoOperacao, Enuns.Categoria categoriaOperacaoCfop, bool operacaoCfopAtiva)
        {
            SetOpe_id(idOperacaoFiscal);
            SetCfo_id(idCfop);
            SetOpc_destinooperacao(destinoOperacao);
            SetOpc_categoria(categoriaOperacaoCfop);
            SetOpc_ativo(operacaoCfopAtiva);
        }

        public void SetOpe_id(long idOperacaoFiscal)
        {
            ope_id = idOperacaoFiscal;
        }

        public void SetCfo_id(int idCfop)
        {
            cfo_id = idCfop;
        }

        public void SetOpc_destinooperacao(int destinoOperacao)
        {
            // The guard receives the bounds 1 and 3 before the value is kept.
            Guard.ValidarValoresEntre(destinoOperacao, 1, 3, "O destino da operação deve ser 1 ou 3!");
            opc_destinooperacao = destinoOperacao;
        }

        public void SetOpc_categoria(Enuns.Categoria categoriaOperacaoCfop)
        {
            // The enum is converted to its underlying integer for both the 1-to-5 range check and
            // the stored column. As a result, the entity holds a plain int rather than the enum
            // type.
            Guard.ValidarValoresEntre(Convert.ToInt32(categoriaOperacaoCfop), 1, 5, "A categoria da operação deve estar entre 1 à 5!");
            opc_categoria = Convert.ToInt32(categoriaOperacaoCfop);
        }

        public void SetOpc_ativo(bool operacaoCfopAtiva)
        {
            opc_ativo = operacaoCfopAtiva;

        }

    }


}
