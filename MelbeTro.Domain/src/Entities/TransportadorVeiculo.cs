/*
 * Models a vehicle belonging to a Transportador: a plate, UF, note, active flag, make, model and
 * RNTC. The plate and UF are required and length-checked, while the note, make and model are
 * checked only when they are non-empty. The plate is cleaned before its length is checked and
 * before it is stored, so the stored value can differ from the input. It is referenced by
 * NfTransporte.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TransportadorVeiculo
    {
        [DataMember]
        public long trv_id { get; set; }

        [DataMember]
        public long trn_id { get; private set; }

        [DataMember]
        public string trv_placa { get; private set; }

        [DataMember]
        public string trv_uf { get; private set; }

        [DataMember]
        public string trv_observacao { get; private set; }

        [DataMember]
        public bool trv_ativo { get; private set; }

        [DataMember]
        public string trv_marca { get; private set; }

        [DataMember]
        public string trv_modelo { get; private set; }

        [DataMember]
        public string trv_rntc { get; private set; }


        public virtual Transportador Transportador { get; set; }

        public virtual ICollection<NfTransporte> NfsTransportes { get; set; }

        protected TransportadorVeiculo() { }

        /// <summary>
        /// The setters run in a different order from the properties but in parameter order.
        /// </summary>
        public TransportadorVeiculo(long transportadorId, string placa, string uf, string observacao, bool ativo, string marca, string modelo, string rntc)
        {
            SetTrn_Id(transportadorId);
            SetTrv_Placa(placa);
            SetTrv_Uf(uf);
            SetTrv_Observacao(observacao);
            SetTrv_Ativo(ativo);
            SetTrv_Marca(marca);
            SetTrv_Modelo(modelo);
            SetTrv_Rntc(rntc);
        }

        /// <summary>
        /// RNTC is stored without any check.
        /// </summary>
        public void SetTrv_Rntc(string rntc)
        {
            trv_rntc = rntc;
        }

        public void SetTrn_Id(long transportadorId)
        {
            // This uses the Guard.ParaIdValido overload that takes a field label, unlike the
            // message-based calls in other entities.
            Guard.ParaIdValido("Id do transportador", transportadorId);
            trn_id = transportadorId;
        }

        public void SetTrv_Placa(string placa)
        {
            // The blank check runs on the raw input, before letters and digits are extracted.
            Guard.ParaNullOuEmBrancoMensagemPadrao(placa, "placa do veículo");
            // The stored plate keeps only the letters and digits of the input, in their original order.
            placa = TextoHelper.RetornaLetrasNumeros(placa);
            // The length check sees the cleaned value, so a typed plate such as "ABC-1234" is
            // measured as "ABC1234", which is 7 characters.
            Guard.ValidarTamanhoString("placa do veículo", placa, 7);
            trv_placa = placa;
        }

        public void SetTrv_Uf(string uf)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(uf, "uf do veículo");
            // The UF is not trimmed or upper-cased before its length check against 2, so the
            // stored value keeps the caller's casing.
            Guard.ValidarTamanhoString("uf do veículo", uf, 2);
            trv_uf = uf;
        }

        public void SetTrv_Observacao(string observacao)
        {
            // Null or empty skips the 100-character check and is stored as given. Make and model
            // below follow the same pattern with a limit of 30.
            if (!string.IsNullOrEmpty(observacao))
            {
                Guard.ValidarTamanhoString("observação", observacao, 100);
            }

            trv_observacao = observacao;
        }

        public void SetTrv_Ativo(bool ativo)
        {
            trv_ativo = ativo;
        }

        public void SetTrv_Marca(string marca)
        {
            if (!string.IsNullOrEmpty(marca))
            {
                Guard.ValidarTamanhoString("marca do veículo", marca, 30);
            }
            trv_marca = marca;
        }

        public void SetTrv_Modelo(string modelo)
        {
            if (!string.IsNullOrEmpty(modelo))
            {
                Guard.ValidarTamanhoString("modelo", modelo, 30);
            }
            trv_modelo = modelo;
        }
    }
}
