/*
 * Holds a location record: code, description, contact fields and a responsible person, with CNPJ,
 * CPF and Email value objects and a nested Endereco from MelbeTro.Domain.DTO.
 */
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.DTO.API
{
    public class CentroDistribuicao
    {
        public long? loc_id { get; set; }

        public string loc_codigo { get; set; }

        public CNPJ loc_cnpj { get; set; }

        public string loc_descricao { get; set; }

        public Email loc_email { get; set; }

        public string loc_telefone { get; set; }

        public string loc_numeroestabelecimento { get; set; }

        public string loc_pontoreferencia { get; set; }

        public string loc_complemento { get; set; }

        public string loc_responsavelestabelecimento { get; set; }

        public CPF loc_cpfresponsavel { get; set; }

        /// <summary>
        /// Nullable bool, so it separates not set from false.
        /// </summary>
        public bool? loc_ativo { get; set; }

        public int loc_tipocontribuinte { get; set; }

        public Endereco endereco { get; set; }
    }
}
