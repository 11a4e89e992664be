/*
 * SQLite table BoletoEspecie holding only its int key esp_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("BoletoEspecie")]
    public class BoletoEspecie
    {
        [PrimaryKey]
        public int esp_id { get; set; }
    }
}
