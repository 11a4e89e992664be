namespace MelbeTro.Helpers
{
    /// <summary>Kinds of an additional field (cac_tipocampo), the values of the ERP's TipoCampoAdicional.</summary>
    public static class TipoCampoEnum
    {
        public const int Texto = 1;
        public const int Numero = 2;
        public const int ValorMonetario = 3;
        public const int Data = 4;
        public const int Marcador = 5;
        public const int Selecionar = 6;
    }
}
