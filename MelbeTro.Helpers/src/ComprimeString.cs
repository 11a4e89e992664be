namespace MelbeTro.Helpers
{
    public static class ComprimeString
    {
        /// <summary>A document of a SEFAZ distribution lot (docZip): base64 of gzip bytes, back to its XML text.</summary>
        public static string Unzip(string base64)
        {
            return NFeHelper.Unzip(base64);
        }
    }
}
