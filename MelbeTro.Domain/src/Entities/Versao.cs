/*
 * Mongo documents describing a released version: its label, a numeric form of it, the update date,
 * notes and a list of typed items with a title, an optional description and an optional GIF link.
 */
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class Versao : MongoEntityBase
    {
        public string versao { get; set; }
        public long versaoNumero { get; set; }
        public DateTime dataAtualizacao { get; set; }
        public string observacoes { get; set; }
        /// <summary>
        /// Left null by the parameterless constructor, so code that adds items must create the list
        /// first.
        /// </summary>
        public List<VersaoItem> itens { get; set; }

        public Versao()
        {

        }
    }

    public class VersaoItem
    {
        public TipoItemVersao tipo { get; set; }
        public string titulo { get; set; }
        public string descricao { get; set; }
        public string urlGif { get; set; }

        public VersaoItem()
        {

        }
        /// <summary>
        /// descricao and urlGif default to null when omitted.
        /// </summary>
        public VersaoItem(TipoItemVersao tipo, string titulo, string descricao = null, string urlGif = null)
        {
            this.tipo = tipo;
            this.titulo = titulo;
            this.descricao = descricao;
            this.urlGif = urlGif;
        }
    }
}
