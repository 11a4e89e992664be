/*
 * Describes a page of a plan item by name and path, tied to an ItemPlano through itp_id. The
 * constructor runs the id guard and then the two not-blank guards in that order, so a call with a
 * bad id fails on the id message first.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    public class PaginaItemPlano
    {
        /// <summary>
        /// pgn_id has no [DataMember] and no setter method. pgn_permissao is assigned by neither
        /// the constructor nor any method of this class.
        /// </summary>
        public Int32 pgn_id { get; private set; }
        [DataMember]
        public Int32 itp_id { get; private set; }
        [DataMember]
        public string pgn_nome { get; private set; }
        [DataMember]
        public string pgn_caminho { get; private set; }
        [DataMember]
        public string pgn_permissao { get; private set; }

        public virtual ItemPlano ItemPlano { get; set; }

        #region Construtores

        protected PaginaItemPlano() { }

        public PaginaItemPlano(Int32 codigoItemPlano, string nome, string caminho)
        {
            SetItp_Id(codigoItemPlano);
            SetPgn_Nome(nome);
            SetPgn_Caminho(caminho);
        }

        #endregion

        #region Métodos

        public void SetItp_Id(Int32 codigoItemPlano)
        {
            Helpers.Guard.ParaIdValido(codigoItemPlano, "O código do item plano não foi informado!");
            this.itp_id = codigoItemPlano;
        }

        public void SetPgn_Nome(string nome)
        {
            Helpers.Guard.ParaNullOuEmBranco(nome, "O nome da página deve ser informado!");
            this.pgn_nome = nome;
        }
        public void SetPgn_Caminho(string caminho)
        {
            Helpers.Guard.ParaNullOuEmBranco(caminho, "O caminho da página deve ser informado!");
            this.pgn_caminho = caminho;
        }

        #endregion
    }
}
