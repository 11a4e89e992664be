/*
 * Records a trailer belonging to a transporter: its plate, the plate's state (UF), an RNTC code,
 * an active flag, and the invoice transport records that reference it. The constructor passes each
 * value through its Set method, so id, transporter id, plate, UF and RNTC are all guarded at
 * creation, and only the active flag is stored unchecked. The class does not derive from
 * EntidadeSincro.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ReboqueVeiculo
    {
        [DataMember]
        public long rbv_id { get; set; }
        [DataMember]
        public long trn_id { get; private set; }
        [DataMember]
        public string rbv_placa { get; private set; }
        [DataMember]
        public string rbv_uf { get; private set; }
        [DataMember]
        public string rbv_rntc { get; private set; }
        [DataMember]
        public bool rbv_ativo { get; private set; }

        public virtual Transportador Transportador { get; set; }
        public virtual ICollection<NfTransporte> NfTransportes { get; set; }

        protected ReboqueVeiculo() { }

        public ReboqueVeiculo(long idReboqueVeiculo, long idTransportador, string placa, string uf, string rntc, bool ativo)
        {
            // The trailer id goes through ParaIdValido here, but rbv_id also has a public setter
            // that lets other code assign it without that check.
            SetRbv_Id(idReboqueVeiculo);
            SetTrn_Id(idTransportador);
            SetRbv_Placa(placa);
            SetRbv_Uf(uf);
            SetRbv_Rntc(rntc);
            SetRbv_Ativo(ativo);
        }

        public void SetRbv_Id(long idReboqueVeiculo)
        {
            Guard.ParaIdValido(idReboqueVeiculo, "O código do reboque do veículo informado é inválido");
            rbv_id = idReboqueVeiculo;
        }
        public void SetTrn_Id(long idTransportador)
        {
            Guard.ParaIdValido(idTransportador, "O código do transportador do veículo não foi informado!");
            trn_id = idTransportador;
        }
        public void SetRbv_Placa(string placa)
        {
            Guard.ParaNullOuEmBranco(placa, "A placa do reboque não foi informada!");
            rbv_placa = placa;
        }
        public void SetRbv_Uf(string uf)
        {
            Guard.ParaNullOuEmBranco(uf, "A UF da placa do reboque não foi informada!");
            rbv_uf = uf;
        }
        public void SetRbv_Rntc(string rntc)
        {
            Guard.ParaNullOuEmBranco(rntc, "O RNTC do reboque não foi informado!");
            rbv_rntc = rntc;
        }
        /// <summary>
        /// The active flag has no guard, so both true and false are stored as given.
        /// </summary>
        public void SetRbv_Ativo(bool ativo)
        {
            rbv_ativo = ativo;
        }
    }

}
