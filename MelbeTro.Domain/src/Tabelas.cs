namespace MelbeTro.Domain
{
    /// <summary>
    /// Tabelas de códigos fiscais usadas nas validações das entidades.
    /// </summary>
    public static class Tabelas
    {
        /// <summary>
        /// Código de situação tributária do ICMS, como gravado nas colunas de CST (texto de dois dígitos).
        /// </summary>
        public static class CodSitTribICMS
        {
            public const string T00 = "00";
            public const string T10 = "10";
            public const string T20 = "20";
            public const string T30 = "30";
            public const string T51 = "51";
            public const string T70 = "70";
        }
    }
}
