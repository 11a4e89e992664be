/*
 * Nota fiscal record for PDV sync that pairs scalar columns with references to domain entities and
 * child entity collections, so a populated instance can carry a whole object graph.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class NotaFiscalPdvDTO
    {
        public long ntf_id { get; set; }
        public long loc_id { get; set; }
        /// <summary>
        /// These nullable ids sit beside the navigation properties below. The class does not keep
        /// an id and its matching object in step, so the two can disagree.
        /// </summary>
        public Nullable<long> pes_id { get; set; }
        public Nullable<long> ven_id { get; set; }
        public Nullable<long> ope_id { get; set; }
        public Nullable<long> ser_id { get; set; }
        public int ntf_serie { get; set; }
        public int ntf_ambiente { get; set; }
        public int ntf_status { get; set; }
        /// <summary>
        /// The three dates are non-nullable and read DateTime.MinValue if never assigned.
        /// </summary>
        public System.DateTime ntf_dataemissao { get; set; }
        public System.DateTime ntf_datainclusao { get; set; }
        public System.DateTime ntf_dhsaient { get; set; }
        public int ntf_tipooperacao { get; set; }
        public long ntf_numero { get; set; }
        public string ntf_chavenfe { get; set; }
        public int ntf_identificadordestino { get; set; }
        public int ntf_tipoemissao { get; set; }
        public string ntf_cnpjcpfdest { get; set; }
        public string ntf_idestrangeirodest { get; set; }
        public string ntf_nomedest { get; set; }
        public string ntf_emaildest { get; set; }
        public int ntf_modalidadefrete { get; set; }
        public string ntf_infadicionalfisco { get; set; }
        public string ntf_infcomplementar { get; set; }
        public string ntf_modelo { get; set; }
        public Nullable<int> ntf_finalidade { get; set; }
        public string ntf_protocolonfe { get; set; }
        public int ntf_tiponota { get; set; }

        /// <summary>
        /// Navigation properties are virtual, so a subclass or runtime proxy can override them.
        /// They stay null until assigned.
        /// </summary>
        public virtual Local Local { get; set; }
        public virtual Pessoa Pessoa { get; set; }
        public virtual Vendedor Vendedor { get; set; }
        public virtual OperacaoFiscal OperacaoFiscal { get; set; }
        public virtual SerieFiscal SerieFiscal { get; set; }

        /// <summary>
        /// No constructor creates these collections, so each is null on a new instance, unlike
        /// VendaCondicionalPdvDTO, which creates its item collection up front.
        /// </summary>
        public virtual ICollection<NotaFiscalFormaPgto> NotasFiscaisFormasPgtos { get; set; }
        public virtual ICollection<NfeCteReferenciada> NfeCteReferenciadas { get; set; }
        public virtual ICollection<NfpReferenciada> NfpReferenciadas { get; set; }
        public virtual ICollection<NotaFiscalItem> NotasFiscaisItens { get; set; }
        public virtual ICollection<NfTransporte> NfTransportes { get; set; }
        public virtual ICollection<NfTransporteVolume> NfTransporteVolume { get; set; }
    }
}
