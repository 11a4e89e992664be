/*
 * Stores the outcome of a payment made through a link for one order number. It keeps the provider
 * in lip_integracao, a DateTime, NSU and authorization codes, receipt texts for customer and
 * company, card brand, BIN and final digits, and analysis status, code and message fields. Every
 * property and the constructor are public.
 */
using Allalor.Gestor.Domain.Enuns;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class LinkPagamento
    {
        #region Propriedades
        public long lip_id { get; set; }
        public IntegracaoLinkPagamento lip_integracao { get; set; }
        public DateTime lip_data { get; set; }
        /// <summary>
        /// lip_pedido is a plain long with no navigation property, so the order is referenced by
        /// number only.
        /// </summary>
        public long lip_pedido { get; set; }
        public string lip_nit { get; set; }
        public string lip_nsu { get; set;}
        public string lip_nsuhost { get; set; }
        public string lip_nsuemissor { get; set; }
        public string lip_status { get; set; }
        /// <summary>
        /// Receipt contents are kept as whole strings, one for each recipient.
        /// </summary>
        public string lip_recibocliente { get; set; }
        public string lip_reciboempresa { get; set; }
        public string lip_autorizadora { get; set; }
        public string lip_tipopagamento { get; set; }
        /// <summary>
        /// Unlike lip_data, this is a string, so turning it into a date is left to whoever reads
        /// it.
        /// </summary>
        public string lip_datapagamento { get; set; }
        /// <summary>
        /// These counts and codes are nullable ints, so callers must check for null before using
        /// them.
        /// </summary>
        public int? lip_parcelas { get; set; }
        public int? lip_tipofinanciamento { get; set; }
        public string lip_mensagem { get; set; }
        public string lip_codigorespostaautorizadora { get; set; }
        public string lip_rede { get; set; }
        public string lip_numeroautorizacao { get; set; }
        public string lip_tid { get; set; }
        public string lip_eci { get; set; }
        public string lip_bandeiraid { get; set; }
        public string lip_analisestatus { get; set; }
        /// <summary>
        /// lip_analisecodigo is the only nullable int among the analysis fields; the status and
        /// message are strings.
        /// </summary>
        public int? lip_analisecodigo { get; set; }
        public string lip_analisemensagem { get; set; }
        public string lip_bincartao { get; set; }
        public string lip_finalcartao { get; set; }


        #endregion Propriedades

        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public LinkPagamento()
        {
        }
        #endregion Construtor
    }
    }
