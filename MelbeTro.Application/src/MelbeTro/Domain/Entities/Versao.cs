/*
 * Version record stored through the MongoDB repository in VersaoAppService, with its change items
 * in itens.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class Versao
    {
        public Guid idVersao { get; set; }
        public string versao { get; set; }
        /// <summary>
        /// Read-only and rebuilt from versao on each read, so versao "3.1" gives "Versão 3.1".
        /// </summary>
        public string descricao { get { return $"Versão {versao}"; } }
        public long versaoNumero { get; set; }
        public DateTime dataAtualizacao { get; set; }
        public string observacoes { get; set; }
        public List<VersaoItem> itens { get; set; }
    }
}
