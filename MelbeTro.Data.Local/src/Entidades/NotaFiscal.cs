/*
 * Maps a fiscal note to the SQLite table NotaFiscal. It holds header data (number, series, model,
 * dates, type, status and total) and keeps the recipient's name, document and address in its own
 * *dest columns, so reading a note needs no join to Cliente. The long constructor fills every
 * column except Id, ntf_id, ntf_dhsaient and ntf_paisdest, and sqlite-net uses the parameterless
 * constructor when it reads rows.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NotaFiscal")]
    public class NotaFiscal
    {
        /// <summary>
        /// Local key that SQLite assigns on insert. Its int? type matches NotaFiscalId on
        /// ContaPagarReceber.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? ClienteId { get; set; }
        public int ntf_ambiente { get; set; }
        public string ntf_bairrodest { get; set; }
        public string ntf_cepdest { get; set; }
        public string ntf_chavenfe { get; set; }
        public string ntf_cnpjcpfdest { get; set; }
        public int? ntf_codigoibgemundest { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public DateTime ntf_datainclusao { get; set; }
        /// <summary>
        /// Non-nullable and not set by the long constructor, so a note built that way holds
        /// DateTime.MinValue here until assigned.
        /// </summary>
        public DateTime ntf_dhsaient { get; set; }
        public bool ntf_docfiscal { get; set; }
        public string ntf_emaildest { get; set; }
        public int? ntf_finalidade { get; set; }
        /// <summary>
        /// This key is separate from the local Id. Unlike cli_id on Cliente, it has no [Indexed]
        /// attribute, so no index is created for it, and the long constructor leaves it null.
        /// </summary>
        public long? ntf_id { get; set; }
        public string ntf_idestrangeirodest { get; set; }
        public string ntf_infcomplementar { get; set; }
        public string ntf_logradourodest { get; set; }
        public int ntf_modalidadefrete { get; set; }
        public string ntf_modelo { get; set; }
        public string ntf_municipiodest { get; set; }
        public string ntf_nomedest { get; set; }
        public long ntf_numero { get; set; }
        public string ntf_numeroenderecodest { get; set; }
        /// <summary>
        /// The long constructor also leaves this out, so it stays null unless assigned afterwards.
        /// </summary>
        public string ntf_paisdest { get; set; }
        public string ntf_protocolonfe { get; set; }
        public int ntf_serie { get; set; }
        public int ntf_status { get; set; }
        public int ntf_tipoemissao { get; set; }
        public int ntf_tipooperacao { get; set; }
        public string ntf_ufdest { get; set; }
        public decimal ntf_valortotal { get; set; }
        public long? pes_id { get; set; }
        public long? ser_id { get; set; }
        public long? ven_id { get; set; }
        public int ntf_identificadordestino { get; set; }
        public string ntf_infadicionalfisco { get; set; }
        public int ntf_tiponota { get; set; }
        /// <summary>
        /// Nullable status code, with its reason text in ntf_xmotivo. Both are passed as the last
        /// two constructor arguments.
        /// </summary>
        public int? ntf_cstat { get; set; }
        public string ntf_xmotivo { get; set; }

        public NotaFiscal()
        {
        }

        /// <summary>
        /// Takes 36 parameters in an order unrelated to the property order. It includes a run of
        /// six strings from ntf_cnpjcpfdest to ntf_bairrodest and a run of ints from ntf_serie to
        /// ntf_status. A positional swap inside such a run compiles and stores data in the wrong
        /// column, and named arguments keep them apart.
        /// </summary>
        public NotaFiscal(int? ClienteId, long? pes_id, long? ven_id, long? ser_id, int ntf_serie, int ntf_ambiente, int ntf_status, DateTime ntf_dataemissao, DateTime ntf_datainclusao, int ntf_tipooperacao, long ntf_numero, string ntf_chavenfe, int ntf_identificadordestino, int ntf_tipoemissao, string ntf_cnpjcpfdest, string ntf_idestrangeirodest, string ntf_nomedest, string ntf_logradourodest, string ntf_numeroenderecodest, string ntf_bairrodest, int? ntf_codigoibgemundest, string ntf_municipiodest, string ntf_ufdest, string ntf_cepdest, string ntf_emaildest, int ntf_modalidadefrete, string ntf_infadicionalfisco, string ntf_infcomplementar, string ntf_modelo, int? ntf_finalidade, string ntf_protocolonfe, int ntf_tiponota, decimal ntf_valortotal, bool ntf_docfiscal, int? ntf_cstat, string ntf_xmotivo)
        {
            this.ClienteId = ClienteId;
            this.pes_id = pes_id;
            this.ven_id = ven_id;
            this.ser_id = ser_id;
            this.ntf_serie = ntf_serie;
            this.ntf_ambiente = ntf_ambiente;
            this.ntf_status = ntf_status;
            this.ntf_dataemissao = ntf_dataemissao;
            this.ntf_datainclusao = ntf_datainclusao;
            this.ntf_tipooperacao = ntf_tipooperacao;
            this.ntf_numero = ntf_numero;
            this.ntf_chavenfe = ntf_chavenfe;
            this.ntf_identificadordestino = ntf_identificadordestino;
            this.ntf_tipoemissao = ntf_tipoemissao;
            this.ntf_cnpjcpfdest = ntf_cnpjcpfdest;
            this.ntf_idestrangeirodest = ntf_idestrangeirodest;
            this.ntf_nomedest = ntf_nomedest;
            this.ntf_logradourodest = ntf_logradourodest;
            this.ntf_numeroenderecodest = ntf_numeroenderecodest;
            this.ntf_bairrodest = ntf_bairrodest;
            this.ntf_codigoibgemundest = ntf_codigoibgemundest;
            this.ntf_municipiodest = ntf_municipiodest;
            this.ntf_ufdest = ntf_ufdest;
            this.ntf_cepdest = ntf_cepdest;
            this.ntf_emaildest = ntf_emaildest;
            this.ntf_modalidadefrete = ntf_modalidadefrete;
            this.ntf_infadicionalfisco = ntf_infadicionalfisco;
            this.ntf_infcomplementar = ntf_infcomplementar;
            this.ntf_modelo = ntf_modelo;
            this.ntf_finalidade = ntf_finalidade;
            this.ntf_protocolonfe = ntf_protocolonfe;
            this.ntf_tiponota = ntf_tiponota;
            this.ntf_valortotal = ntf_valortotal;
            this.ntf_docfiscal = ntf_docfiscal;
            this.ntf_cstat = ntf_cstat;
            this.ntf_xmotivo = ntf_xmotivo;
        }
    }
}
