/*
 * Cancelled-receipt row: emission date, number, total and the NotaFiscalFormaPgto entities
 * attached to it.
 */
using MelbeTro.Data.Local.Entidades;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaCuponsCanceladosDTO
    {
        /// <summary>
        /// Starts formaPgto empty, so a row with no payments enumerates as an empty list instead of
        /// null.
        /// </summary>
        public ListaCuponsCanceladosDTO()
        {
            formaPgto = new List<NotaFiscalFormaPgto>();
        }

        public int Id { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public long ntf_numero { get; set; }
        public decimal ntf_valortotal { get; set; }
        public List<MelbeTro.Data.Local.Entidades.NotaFiscalFormaPgto> formaPgto { get; set; }
    }
}
