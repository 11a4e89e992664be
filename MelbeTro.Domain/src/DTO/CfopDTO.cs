/*
 * Holds one CFOP row: an int id, the code and sub-code as strings, a description, two int
 * classifiers and an active flag.
 */
namespace MelbeTro.Domain.DTO
{
    public class CfopDTO
    {
        public int cfo_id { get; set; }
        /// <summary>
        /// The code is kept as a string, so any leading zeros survive; compare the int xCFOP in
        /// NotaFiscalEntradaDTO.
        /// </summary>
        public string cfo_cfop { get; set; }
        public string cfo_subcfop { get; set; }
        public string cfo_descricao { get; set; }
        public int opc_categoria { get; set; }
        public int opc_destinooperacao { get; set; }
        public bool opc_ativo { get; set; }
    }
}
