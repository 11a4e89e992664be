/*
 * Holds two string values, unid and descr, with no behavior.
 */
using System.Net.Http.Headers;

namespace MelbeTro.Domain.DTO
{
    public class Registro0190DTO
    {
        public string unid { get; set; }
        public string descr { get; set; }
    }
}
