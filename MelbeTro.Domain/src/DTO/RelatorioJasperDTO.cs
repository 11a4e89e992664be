/*
 * Three unrelated shapes: a rel_ header with a parameter list the constructor starts empty, an
 * rpj_ parameter row, and CamposPersonalizadosDTO. CamposPersonalizadosDTO repeats every parameter
 * member and adds cap_ members and emp_id. These two share no base class, so neither converts to
 * the other, and a change to one is not carried to the other.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class RelatorioJasperDTO
    {
        /// <summary>
        /// rel_id is int? and null when unset, while grj_id reads 0.
        /// </summary>
        public int? rel_id { get; set; }
        public int grj_id { get; set; }
        public string rel_nome { get; set; }
        public string rel_descricao { get; set; }
        public string rel_nomearquivo { get; set; }
        public DateTime rel_datacadastro { get; set; }
        public List<RelatorioParametroJasperDTO> listaParametros { get; set; }

        public RelatorioJasperDTO()
        {
            // Empty on construction, so parameters can be added at once.
            listaParametros = new List<RelatorioParametroJasperDTO>();
        }
    }

    public class CamposPersonalizadosDTO
    {
        /// <summary>
        /// Has a private set, as do all the cap_ members. Only code inside this class can assign
        /// them; outside callers can read them but not set them.
        /// </summary>
        public int emp_id { get; private set; }
        public long cap_id { get; set; }
        public int? rpj_id { get; set; }
        public int rpj_linha { get; set; }

        public string rpj_nomeelemento { get; set; }

        public int rpj_coluna { get; set; }

        public string rpj_label { get; set; }

        public string rpj_placeholder { get; set; }

        public string rpj_mensagemobrigatorio { get; set; }

        public string rpj_tipoelemento { get; set; }

        public bool rpj_obrigatorio { get; set; }

        public string rpj_options { get; set; }

        public int rpj_ordem { get; set; }
        public int cap_tipoentidade { get; private set; }
        public int cap_ordem { get; private set; }
        public string cap_nomeelemento { get; private set; }
        public int cap_linha { get; private set; }
        public int cap_coluna { get; private set; }
        public string cap_label { get; private set; }
        public string cap_placeholder { get; private set; }
        public string cap_mensagemobrigatorio { get; private set; }
        public string cap_tipoelemento { get; private set; }
        public bool cap_obrigatorio { get; private set; }
        public string cap_options { get; private set; }
    }

    public class RelatorioParametroJasperDTO
    {
        /// <summary>
        /// Same members as the rpj_ ones in CamposPersonalizadosDTO. rpj_id is nullable, and
        /// rpj_ordem, rpj_linha and rpj_coluna read 0 when unset.
        /// </summary>
        public int? rpj_id { get; set; }
        public int rpj_linha { get; set; }

        public string rpj_nomeelemento { get; set; }

        public int rpj_coluna { get; set; }

        public string rpj_label { get; set; }

        public string rpj_placeholder { get; set; }

        public string rpj_mensagemobrigatorio { get; set; }

        public string rpj_tipoelemento { get; set; }

        public bool rpj_obrigatorio { get; set; }

        /// <summary>
        /// A single string; nothing here parses it into separate options.
        /// </summary>
        public string rpj_options { get; set; }

        public int rpj_ordem { get; set; }
    }
}
