/*
 * Holds point-of-sale settings in the ConfigPdv table, mostly as nullable int columns, so an unset
 * option reads back as null rather than 0.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ConfigPdv")]
    public class ConfigPdv
    {
        /// <summary>
        /// SQLite assigns Id when the row is inserted, so a new object leaves it null.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? BalancaCodBarCasasDecimais { get; set; }
        public int? BalancaCodBarPesoOuValor { get; set; }
        public int? BalancaCodBarPesoValorFim { get; set; }
        public int? BalancaCodBarPesoValorInicio { get; set; }
        public int? BalancaCodBarProdutoFim { get; set; }
        public int? BalancaCodBarProdutoInicio { get; set; }
        public int? DigitoInicialBalanca { get; set; }
        public string IdRelatorioCarne { get; set; }
        public string IdRelatorioOrcamento { get; set; }
        public int? ModeloBalanca { get; set; }
        public MelbeTro.Data.Local.Enum.ModeloRelatorio ModeloRelatorio { get; set; }
        public int? PortaBalanca { get; set; }
        public int? PortaPreVenda { get; set; }
        public int? TamanhoCodBarrasBalanca { get; set; }
        /// <summary>
        /// TipoPdv and UtilizaPreVenda are not nullable, so a row created without them stores 0 and
        /// false.
        /// </summary>
        public int TipoPdv { get; set; }
        public bool UtilizaPreVenda { get; set; }
        public int? VelocidadePortaBalanca { get; set; }
    }
}
