/*
 * Maps each listing screen to a code from 1 to 10, with its lower-case Portuguese name in the
 * Description attribute.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TypeFilters
    {
        [Description("clientes")]
        listagemClientes = 1,
        [Description("produtos")]
        listagemProdutos = 2,
        [Description("fornecedores")]
        listagemFornecedores = 3,
        [Description("funcionarios")]
        listagemFuncionarios = 4,
        [Description("transportadores")]
        listagemTransportadores = 5,
        [Description("vendedores")]
        listagemVendedores = 6,
        [Description("notas")]
        listagemNotas = 7,
        [Description("condicionais")]
        listagemCondicionais = 8,
        [Description("pedidos")]
        listagemPedidos = 9,
        /// <summary>
        /// This Description keeps the cedilla and tilde, so a lookup by this text must match the
        /// accented form exactly.
        /// </summary>
        [Description("orçamentos")]
        listagemOrcamentos = 10
    }
}
