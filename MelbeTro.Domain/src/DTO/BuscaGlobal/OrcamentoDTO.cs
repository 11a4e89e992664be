/*
 * Flat record of one orcamento search row. A class with the same simple name exists in
 * MelbeTro.Domain.DTO.ClienteCRM, so code importing both namespaces must qualify it.
 */
using System;

namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class OrcamentoDTO
    {
        public long orc_id { get; set; }        
        public DateTime? orc_datainclusao { get; set; }
        public DateTime? orc_datavalidade { get; set; }
        public Nullable<long> cli_id { get; set; }
        public Nullable<long> pes_id { get; set; }
        public string pes_nome { get; set; }
        public Nullable<int> pes_fisicajuridica { get; set; }
        /// <summary>
        /// pej_cnpj and pef_cpf are separate strings, and the class does not tie either one to the
        /// value of pes_fisicajuridica.
        /// </summary>
        public string pej_cnpj { get; set; }
        public string pef_cpf { get; set; }
        public string pes_telefone { get; set; }
        public int? oit_qtditem { get; set; }
        public decimal? orc_valortotal { get; set; }
    }
}
