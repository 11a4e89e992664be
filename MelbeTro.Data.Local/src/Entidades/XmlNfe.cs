/*
 * Stores an NF-e XML document as bytes under its key text, with nullable flags for compression and
 * offline contingency. The constructor sets all four fields.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("XmlNfe")]
    public class XmlNfe
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public byte[] xml_arquivo { get; set; }
        public string xml_chave { get; set; }
        /// <summary>
        /// Nullable, so a row may leave open whether xml_arquivo is compressed.
        /// </summary>
        public bool? xml_compactado { get; set; }
        public bool? xml_contingenciaoffline { get; set; }

        public XmlNfe()
        {
        }

        public XmlNfe(string xml_chave, byte[] xml_arquivo, bool? xml_contingenciaoffline, bool? xml_compactado)
        {
            this.xml_chave = xml_chave;
            this.xml_arquivo = xml_arquivo;
            this.xml_contingenciaoffline = xml_contingenciaoffline;
            this.xml_compactado = xml_compactado;
        }
    }
}
