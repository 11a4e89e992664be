/*
 * SQLite-mapped ClienteEndereco row for one client address, with a flag marking the main one. It
 * is keyed locally by an auto-increment Id, and the nullable pee_id is indexed for lookups.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ClienteEndereco")]
    public class ClienteEndereco
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? ClienteId { get; set; }
        /// <summary>
        /// Nullable, so an address can be stored without this code.
        /// </summary>
        public int? cid_ibge { get; set; }
        public string pee_bairro { get; set; }
        public string pee_cep { get; set; }
        public string pee_cidade { get; set; }
        public string pee_complemento { get; set; }
        public string pee_endereco { get; set; }
        public bool pee_enderecoprincipal { get; set; }
        [Indexed]
        public long? pee_id { get; set; }
        public string pee_numero { get; set; }
        public string pee_referencia { get; set; }
        public string pee_uf { get; set; }
        public long? pes_id { get; set; }
        public string pie_inscricaoestadual { get; set; }
        public int pse_id { get; set; }
        public int tpe_id { get; set; }

        public ClienteEndereco()
        {
        }

        /// <summary>
        /// Sets every column except Id and pes_id, so pes_id stays null unless it is assigned
        /// afterwards. Many string parameters come in a row, so a positional mix-up, such as cidade
        /// and bairro, compiles without complaint. Named arguments avoid this.
        /// </summary>
        public ClienteEndereco(long? pee_id, int? ClienteId, int tpe_id, int pse_id, string pee_cep, string pee_cidade, string pee_bairro, string pee_endereco, string pee_numero, string pee_complemento, string pee_referencia, string pee_uf, string pie_inscricaoestadual, bool pee_enderecoprincipal, int? cid_ibge)
        {
            this.pee_id = pee_id;
            this.ClienteId = ClienteId;
            this.tpe_id = tpe_id;
            this.pse_id = pse_id;
            this.pee_cep = pee_cep;
            this.pee_cidade = pee_cidade;
            this.pee_bairro = pee_bairro;
            this.pee_endereco = pee_endereco;
            this.pee_numero = pee_numero;
            this.pee_complemento = pee_complemento;
            this.pee_referencia = pee_referencia;
            this.pee_uf = pee_uf;
            this.pie_inscricaoestadual = pie_inscricaoestadual;
            this.pee_enderecoprincipal = pee_enderecoprincipal;
            this.cid_ibge = cid_ibge;
        }
    }
}
