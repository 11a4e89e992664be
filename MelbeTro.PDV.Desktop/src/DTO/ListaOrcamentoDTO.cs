/*
 * Extends the Orcamento entity with pes_nome, ven_nome, a decimal valortotal and an int
 * quantidadeItens that read 0 when unset.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaOrcamentoDTO : Orcamento
    {
        public string pes_nome { get; set; }
        public string ven_nome { get; set; }
        public decimal valortotal { get; set; }
        public int quantidadeItens { get; set; }
    }
}
