/*
 * Holds, per local id, a temporary list of label print rows kept as a Mongo document. Each
 * DadosImpressao row carries product fields, including the sale price, already as strings,
 * together with the number of labels to print.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class DadosTemporariosEtiqueta : MongoEntityBase
    {
        public long loc_id { get; set; }
        public List<DadosImpressao> dados { get; set; }

    }
    public class DadosImpressao
    {
        public string pro_descricao { get; set; }
        public string pro_codigo { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public string pro_referencia { get; set; }
        public string pro_ean { get; set; }
        public string lpi_valorvenda { get; set; }
        public string grade { get; set; }
        public int qtdeEtiquetas { get; set; }
    }
}
