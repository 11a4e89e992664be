/*
 * Flat row with nullable ctg_id and dre_id, plus nivel and podeSelecionar, the same two extra
 * members DreEstruturadoDTO has. Neither is computed here, so whoever fills the list must set
 * them.
 */
namespace MelbeTro.Domain.DTO
{
    public class ContaGerencialEstruturadoCategoriaDTO
    {
        public long? ctg_id { get; set; }
        public int emp_id { get; set; }
        public long ctc_id { get; set; }
        public long? dre_id { get; set; }
        public string ctg_descricao { get; set; }
        public string ctg_descricaoResumida { get; set; }
        public string ctg_observacoes { get; set; }
        public bool ctg_ativo { get; set; }

        public int nivel { get; set; }
        public bool podeSelecionar { get; set; }
    }
}
