namespace MelbeTro.Domain.DTO
{
    /// <summary>
    /// Holds only a row count returned by a query.
    /// </summary>
    public class NroRegistrosDTO
    {
        //DTO usado na ponte MSSQL para a execução de dll de outros bancos de dados
        public int TotalRegistros { get; set; }
    }
}
