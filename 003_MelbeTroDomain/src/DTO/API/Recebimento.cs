using System;
namespace MelbeTro.Domain.DTO.API
{
    public class OperacaoAjuste
    {
        public Int64? odc_id { get; set; }
    }

    public class OrdemDeCompra
    {
        public Int64? orc_id { get; set; }
    }

    /// <summary>
    /// pro_id is required and reads 0 when unset, while grade may be null.
    /// </summary>
    public class ProdutoMelbeTro
    {
        public Int64 pro_id { get; set; }
        public Grade grade { get; set; }
    }

    public class Grade
    {
        public Int64? prg_id { get; set; }
    }

    /// <summary>
    /// prg_id appears both directly and inside grade. They are separate properties, and nothing
    /// here keeps them equal.
    /// </summary>
    public class ListaDeItens
    {
        public Int64 pro_id { get; set; }
        public Decimal nfi_qtde { get; set; }
        public Decimal nfi_custoinformado { get; set; }
        public Int64? prg_id { get; set; }
        public Decimal? nig_valoricmsst { get; set; }
        public Grade grade { get; set; }
    }
}
