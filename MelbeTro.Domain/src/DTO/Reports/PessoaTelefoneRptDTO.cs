/*
 * Describes a person's phone numbers for reporting: PessoaTelefoneRptDTO holds the column-style
 * fields, and RetornoPessoaTelefoneRptDTO holds readable names, stores the principal and active
 * flags as strings, and builds a seven-entry schema whose only "number" column is codigo_Pessoa;
 * psc_id and tpt_id have no schema entry.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    public class PessoaTelefoneRptDTO
    {
        public Int64 psc_id { get; set; }
        public Int64 pes_id { get; set; }
        public int tpt_id { get; set; }
        public string tpt_descricao { get; set; }
        /// <summary>
        /// Number and extension are strings, so formatting characters and leading zeros are kept.
        /// </summary>
        public string psc_numero { get; set; }
        public string psc_ramal { get; set; }
        /// <summary>
        /// Both flags are bool here; their Retorno counterparts are string.
        /// </summary>
        public bool psc_principal { get; set; }
        public string psc_observacao { get; set; }
        public bool psc_ativo { get; set; }
    }

    public class RetornoPessoaTelefoneRptDTO
    {
        /// <summary>
        /// psc_id and tpt_id have no schema entry, so only seven of the nine properties are
        /// described.
        /// </summary>
        public Int64 psc_id { get; set; }
        public Int64 codigo_Pessoa { get; set; }
        public int tpt_id { get; set; }
        public string descricao_Tipo_Telefone { get; set; }
        public string numero_Telefone { get; set; }
        public string numero_Ramal { get; set; }
        /// <summary>
        /// Flags are strings in this class, declared "string" in the schema.
        /// </summary>
        public string telefone_Principal { get; set; }
        public string observacao_Telefone { get; set; }
        public string telefone_Ativo { get; set; }

        public List<SchemaDTO> squemaRetorno { get; set; }
        public RetornoPessoaTelefoneRptDTO()
        {
            squemaRetorno = new List<SchemaDTO>();

            // A new SchemaDTO per column is needed because the list keeps references, not copies
            // of values.
            var col = new SchemaDTO();
            col.name = "codigo_Pessoa";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Tipo_Telefone";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "numero_Telefone";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "numero_Ramal";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "telefone_Principal";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "observacao_Telefone";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "telefone_Ativo";
            col.type = "string";
            // Last of seven entries, in property declaration order.
            squemaRetorno.Add(col);
        }
    }
}
