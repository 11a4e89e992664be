/*
 * Flat company and location record with no behaviour. Two emp_ fields hold the company names. The
 * loc_ fields hold the location's id, description, CNPJ, address parts and phone.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class EmpresaDTO
    {
        public string emp_nomefantasia { get; set; }
        public string emp_razaosocial { get; set; }
        public long loc_id { get; set; }
        public string loc_descricao { get; set; }
        public string loc_cnpj { get; set; }
        public string loc_cidade { get; set; }
        public string loc_uf { get; set; }
        public string loc_bairro { get; set; }
        public string loc_logradouro { get; set; }
        public string loc_complemento { get; set; }
        public string loc_pontoreferencia { get; set; }
        public string loc_numeroestabelecimento { get; set; }
        public string loc_telefone { get; set; }
    }
}
