/*
 * Flat record of one ticket: ids, text fields, and int status, priority and classification codes,
 * each paired with a description string, plus an attachment list. hlp_linksanexos holds links as
 * one string while anexos holds a typed list, and nothing here keeps the two in step.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class HelpDeskDTO
    {
        public Int64 hlp_id { get; set; }
        public Int64 loc_id { get; set; }
        public Int32 emp_id { get; set; }
        public string hlp_idticketoctadesk { get; set; }
        public Int64 hlp_numeroticket { get; set; }
        public string hlp_assunto { get; set; }
        public string hlp_canalOrigem { get; set; }
        public string hlp_origemticket { get; set; }
        public string hlp_categoriaassunto { get; set; }
        public string hlp_grupo { get; set; }
        public string hlp_organizacao { get; set; }
        public string hlp_empresaselecionada { get; set; }
        public string hlp_nomeusuario { get; set; }
        public string hlp_emailusuario { get; set; }
        public string hlp_urlpagina { get; set; }
        public string hlp_ambiente { get; set; }
        /// <summary>
        /// Int32 codes with no enum. The matching hlp_descricao strings are set separately, so a
        /// code and its text can disagree if only one is updated.
        /// </summary>
        public Int32 hlp_classificacao { get; set; }
        public string hlp_descricaoclassificacao { get; set; }
        public Int32 hlp_status { get; set; }
        public Int32 hlp_prioridade { get; set; }
        public string hlp_descricaoprioridade { get; set; }
        public string hlp_descricaoticket { get; set; }
        public string hlp_tituloticket { get; set; }
        public string hlp_telefone { get; set; }
        public Int64 usu_id { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime hlp_dataabertura { get; set; }
        public string hlp_descricaostatus { get; set; }
        public string hlp_linksanexos { get; set; }
        /// <summary>
        /// No constructor creates this list, so it stays null until assigned.
        /// </summary>
        public List<AnexoChamadoDTO> anexos { get; set; }
    }
}
