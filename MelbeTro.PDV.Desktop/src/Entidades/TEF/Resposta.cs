/*
 * Result of one TEF payment: approval flag, amount, installments, payment type, transaction ids,
 * administrator and flag data, date and time, and a coupon payment number.
 */
using System;

namespace MelbeTro.PDV.Desktop.Entidades.TEF
{
    public class Resposta
    {
        public int ID { get; set; }

        public string ModalidadePgtoDescicao { get; set; }

        public int ParceladoPor { get; set; }

        public int QtdParcelas { get; set; }

        /// <summary>
        /// Debito, Credito and Pix are independent bools rather than one enum, so consumers must
        /// test each flag.
        /// </summary>
        public bool Debito { get; set; }

        public bool Credito { get; set; }

        public bool Pix { get; set; }

        public decimal ValorTotal { get; set; }

        public bool TransacaoAprovada { get; set; }

        public string NSU { get; set; }

        public string NSUHost { get; set; }

        public string CNPJAdministradora { get; set; }

        public string NomeAdministradora { get; set; }

        public string CodigoBandeira { get; set; }

        public string NomeBandeira { get; set; }

        public DateTime DataHora { get; set; }

        public string Rede { get; set; }

        public string NumeroPagamentoCupom { get; set; }

        /// <summary>
        /// A separate string id kept alongside NSU and NSUHost.
        /// </summary>
        public string EndtoEndId { get; set; }
    }
}
