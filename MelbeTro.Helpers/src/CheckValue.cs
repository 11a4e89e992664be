namespace MelbeTro.Helpers
{
    public static class CheckValue
    {
        /// <summary>The value, or valorPadrao (0 unless given) when it is null.</summary>
        public static decimal CheckDecimal(this decimal? valor, decimal valorPadrao = 0)
        {
            return valor ?? valorPadrao;
        }
    }
}
