/*
 * Describes a report with a nullable rel_id, a required grj_id, name, description, file name and
 * code, plus a list of ParametrosRelatorio entries, each holding one form element's row, column,
 * order, texts, type, required flag and options.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class RelatorioJasper
    {
        public Nullable<int> rel_id { get; set; }

        public int grj_id { get; set; }

        public string rel_nome { get; set; }

        public string rel_descricao { get; set; }

        public string rel_nomearquivo { get; set; }

        public string rel_codigo { get; set; }

        /// <summary>
        /// listaParametros starts null until assigned.
        /// </summary>
        public List<ParametrosRelatorio> listaParametros { get; set; }

    }

    public class ParametrosRelatorio
    {
        public Nullable<int> rpj_id { get; set; }

        public int rpj_linha { get; set; }

        public string rpj_nomeelemento { get; set; }

        public int rpj_coluna { get; set; }

        public string rpj_label { get; set; }

        public string rpj_placeholder { get; set; }

        public string rpj_mensagemobrigatorio { get; set; }

        public string rpj_tipoelemento { get; set; }

        public bool rpj_obrigatorio { get; set; }

        public string rpj_options { get; set; }

        /// <summary>
        /// rpj_linha, rpj_coluna and rpj_ordem default to 0 when unset, while rpj_id and status are
        /// nullable.
        /// </summary>
        public int rpj_ordem { get; set; }

        public int? status { get; set; }
    }
}
