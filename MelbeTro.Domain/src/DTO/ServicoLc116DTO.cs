/*
 * Pairs csv_id and gsv_id with their descriptions; csv_id is int here but int? in ProdutoDTO.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class ServicoLc116DTO
    {
        public int csv_id { get; set; }
        public int gsv_id { get; set; }
        public string csv_descricao { get; set; }
        public string gsv_descricao { get; set; }
    }
}
