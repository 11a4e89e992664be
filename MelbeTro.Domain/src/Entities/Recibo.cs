/*
 * Represents a receipt issued at a location, with optional links to a user, fiscal series, point
 * of sale and electronic-document control. It also holds a number, a status, a financial
 * description, an optional Guid and the note payment methods tied to it. The public constructor
 * sets every field through its Set method. Only the location and user ids pass through Guard
 * checks; the other Set methods store their argument as given, including null.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Recibo
    {

        [DataMember]
        public Int64 rec_id { get; set; }
        [DataMember]
        public Int64 loc_id { get; private set; }
        /// <summary>
        /// The field is nullable, but the public constructor and SetUsu_Id take a non-nullable
        /// long, so a receipt built through them always gets a user id.
        /// </summary>
        [DataMember]
        public Int64? usu_id { get; private set; }
        [DataMember]
        public Int64? ser_id { get; private set; }
        [DataMember]
        public Int64? pdv_id { get; private set; }
        [DataMember]
        public Int64? cde_id { get; private set; }
        [DataMember]
        public DateTime rec_datahora { get; private set; }
        [DataMember]
        public String rec_numero { get; private set; }
        [DataMember]
        public int? rec_statusdoceletronico { get; private set; }
        [DataMember]
        public String rec_decricaofinanceiro { get; private set; }
        [DataMember]
        public Guid? rec_guid { get; private set; }

        public virtual Local Local { get; set; }
        public virtual Usuario Usuario { get; set; }
        public virtual SerieFiscal SerieFiscal { get; set; }
        public virtual Pdv Pdv { get; set; }
        public virtual ControleDocumentoEletronico ControleDocumentoEletronico { get; set; }
        public virtual ICollection<NotaFiscalFormaPgto> NotasFiscaisFormasPgtos { get; set; }

        protected Recibo() { }

        /// <summary>
        /// Guid is optional and defaults to null, which leaves rec_guid unset when it is omitted.
        /// SetLoc_Id and SetUsu_Id run first, so their Guard checks are reached before any other
        /// field is assigned.
        /// </summary>
        public Recibo(long IdLocal, long IdUsuario, long? IdSerieFiscal, DateTime DataHoraLancamento, String NumeroRecibo, int? StatusDocEletronico, String DescricaoFinanceiro, long? IdControleDocEletronico, long? IdPdv, Guid? Guid = null)
        {
            this.SetLoc_Id(IdLocal);
            this.SetUsu_Id(IdUsuario);
            this.SetSer_Id(IdSerieFiscal);
            this.SetCde_Id(IdControleDocEletronico);
            this.SetRec_Datahora(DataHoraLancamento);
            this.SetRec_Numero(NumeroRecibo);
            this.SetRec_Statusdoceletronico(StatusDocEletronico);
            this.SetRec_decricaofinanceiro(DescricaoFinanceiro);
            this.SetPdv_Id(IdPdv);
            this.SetRecv_Guid(Guid);
        }
        public void SetLoc_Id(long IdLocal)
        {
            Guard.ParaIdValido(IdLocal, "O ID do Local é inválido!");
            this.loc_id = IdLocal;
        }
        public void SetUsu_Id(long IdUsuario)
        {
            Guard.ParaIdValido(IdUsuario, "O ID do Usuario é inválido!");
            this.usu_id = IdUsuario;
        }
        /// <summary>
        /// There is no check here: null and any id value are stored unchanged, and the same holds
        /// for the Set methods below.
        /// </summary>
        public void SetSer_Id(long? IdSerieFiscal)
        {
            this.ser_id = IdSerieFiscal;
        }
        public void SetCde_Id(long? IdControleDocEletronico)
        {
            this.cde_id = IdControleDocEletronico;
        }
        public void SetRec_Datahora(DateTime DataHoraLancamento)
        {
            this.rec_datahora = DataHoraLancamento;
        }
        public void SetRec_Numero(String NumeroRecibo)
        {
            this.rec_numero = NumeroRecibo;
        }
        public void SetRec_Statusdoceletronico(int? StatusDocEletronico)
        {
            this.rec_statusdoceletronico = StatusDocEletronico;
        }
        public void SetRec_decricaofinanceiro(String DescricaoFinanceiro)
        {
            this.rec_decricaofinanceiro = DescricaoFinanceiro;
        }
        public void SetPdv_Id(long? IdPdv)
        {
            this.pdv_id = IdPdv;
        }
        /// <summary>
        /// rec_guid is replaced on each call, so passing null clears a Guid that was set earlier.
        /// </summary>
        public void SetRecv_Guid(Guid? Guid)
        {
            this.rec_guid = Guid;
        }

    }
}
