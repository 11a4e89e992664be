/*
 * Maps a customer to the SQLite table Cliente, holding person fields (pes_), individual fields
 * (pef_) and company fields (pej_) side by side in one row. Both the pef_ and pej_ columns exist
 * on every row whatever pes_fisicajuridica holds, and nothing here clears one group when the other
 * is used. The long constructor copies every column except Id and ultimaSincronizacaoParcelas, and
 * sqlite-net uses the parameterless constructor when it reads rows.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Cliente")]
    public class Cliente
    {
        /// <summary>
        /// Local key that SQLite assigns on insert. Its type is int?, so ClienteId columns of type
        /// int? elsewhere match it without conversion.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? cli_codigo { get; set; }
        public DateTime? cli_dataalteracao { get; set; }
        /// <summary>
        /// Indexed, so lookups by cli_id avoid a full scan. It is a long? value separate from the
        /// local Id.
        /// </summary>
        [Indexed]
        public long? cli_id { get; set; }
        public bool? cli_naogerardadosfiscais { get; set; }
        public bool? cli_naoprotestar { get; set; }
        public string cli_observacao { get; set; }
        public int? cli_regimetributariofiscal { get; set; }
        public decimal? cli_valorlimitecredito { get; set; }
        public bool? cli_vendasomenteavista { get; set; }
        public int? ecv_id { get; set; }
        public string pef_apelido { get; set; }
        public string pef_cpf { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public string pef_nomemae { get; set; }
        public string pef_nomepai { get; set; }
        public bool? pef_produtorrural { get; set; }
        public decimal? pef_renda { get; set; }
        public string pef_rg { get; set; }
        public DateTime? pef_rgdataexpedicao { get; set; }
        public string pef_rgorgaoexpedidor { get; set; }
        public string pef_rguf { get; set; }
        public string pef_sexo { get; set; }
        public string pej_cnpj { get; set; }
        public string pej_emailpessoacontato { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pej_pessoacontato { get; set; }
        /// <summary>
        /// Non-nullable, so a Cliente built with the parameterless constructor holds 0 here until
        /// it is assigned.
        /// </summary>
        public int pes_fisicajuridica { get; set; }
        public long? pes_id { get; set; }
        public string pes_idestrangeiro { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it stays null on new objects until it is assigned.
        /// </summary>
        public DateTime? ultimaSincronizacaoParcelas { get; set; }
        public DateTime? cli_validadelimitecred { get; set; }
        public DateTime? cli_datainclusao { get; set; }
        public decimal? cli_percdescontopadrao { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor, because its generic Table and Query methods require a
        /// public parameterless constructor to create rows when reading.
        /// </summary>
        public Cliente()
        {
        }

        /// <summary>
        /// The parameters come in a different order from the property declarations, and many
        /// neighbours share a type (pef_cpf and pej_cnpj are both string; cli_datainclusao and
        /// cli_dataalteracao are both DateTime?). A positional call that swaps two of them still
        /// compiles but stores the values in the wrong columns, and named arguments keep them
        /// apart.
        /// </summary>
        public Cliente(long? cli_id, string pes_nome, int pes_fisicajuridica, string pes_idestrangeiro, string pef_cpf, string pej_cnpj, int? ecv_id, DateTime? pef_datanascimento, string pef_sexo, string pef_rg, string pef_rgorgaoexpedidor, DateTime? pef_rgdataexpedicao, string pef_rguf, string pef_apelido, string pef_nomepai, string pef_nomemae, decimal? pef_renda, bool? pef_produtorrural, long? cli_codigo, string pej_inscricaoestadual, string pej_nomefantasia, string pej_pessoacontato, string pej_emailpessoacontato, bool? cli_naoprotestar, decimal? cli_valorlimitecredito, DateTime? cli_validadelimitecred, string cli_observacao, int? cli_regimetributariofiscal, bool? cli_vendasomenteavista, long? pes_id, DateTime? cli_datainclusao, DateTime? cli_dataalteracao, decimal? cli_percdescontopadrao, bool? cli_naogerardadosfiscais)
        {
            this.cli_id = cli_id;
            this.pes_nome = pes_nome;
            this.pes_fisicajuridica = pes_fisicajuridica;
            this.pes_idestrangeiro = pes_idestrangeiro;
            this.pef_cpf = pef_cpf;
            this.pej_cnpj = pej_cnpj;
            this.ecv_id = ecv_id;
            this.pef_datanascimento = pef_datanascimento;
            this.pef_sexo = pef_sexo;
            this.pef_rg = pef_rg;
            this.pef_rgorgaoexpedidor = pef_rgorgaoexpedidor;
            this.pef_rgdataexpedicao = pef_rgdataexpedicao;
            this.pef_rguf = pef_rguf;
            this.pef_apelido = pef_apelido;
            this.pef_nomepai = pef_nomepai;
            this.pef_nomemae = pef_nomemae;
            this.pef_renda = pef_renda;
            this.pef_produtorrural = pef_produtorrural;
            this.cli_codigo = cli_codigo;
            this.pej_inscricaoestadual = pej_inscricaoestadual;
            this.pej_nomefantasia = pej_nomefantasia;
            this.pej_pessoacontato = pej_pessoacontato;
            this.pej_emailpessoacontato = pej_emailpessoacontato;
            this.cli_naoprotestar = cli_naoprotestar;
            this.cli_valorlimitecredito = cli_valorlimitecredito;
            this.cli_validadelimitecred = cli_validadelimitecred;
            this.cli_observacao = cli_observacao;
            this.cli_regimetributariofiscal = cli_regimetributariofiscal;
            this.cli_vendasomenteavista = cli_vendasomenteavista;
            this.pes_id = pes_id;
            this.cli_datainclusao = cli_datainclusao;
            this.cli_dataalteracao = cli_dataalteracao;
            this.cli_percdescontopadrao = cli_percdescontopadrao;
            this.cli_naogerardadosfiscais = cli_naogerardadosfiscais;
        }
    }
}
