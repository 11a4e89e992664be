/*
 * Models a conditional sale: goods handed to a client by a seller from a local, with a return
 * deadline, optional delivery data and a list of items. The constructor calls one setter per
 * field, in parameter order. The setters check the local, seller and client ids with
 * Guard.ParaIdValido, and the number and client phone with Guard.ParaNullOuEmBranco. Dates,
 * delivery fields, notes and the signature image are stored as given. The status is kept as the
 * int value of SituacaoVendaCondicional.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class VendaCondicional : EntidadeSincro
    {
        [DataMember]
        public long vnc_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long ven_id { get; private set; }
        [DataMember]
        public long cli_id { get; private set; }
        [DataMember]
        public string vnc_numero { get; private set; }
        [DataMember]
        public DateTime vnc_datalancamento { get; private set; }
        [DataMember]
        public DateTime vnc_prazoretorno { get; private set; }
        [DataMember]
        public bool vnc_levarparacliente { get; private set; }
        [DataMember]
        public DateTime? vnc_entregaagendada { get; private set; }
        [DataMember]
        public string vnc_enderecoentrega { get; private set; }
        [DataMember]
        public string vnc_telefonecliente { get; private set; }
        [DataMember]
        public string vnc_observacao { get; private set; }
        /// <summary>
        /// Holds the int value of a SituacaoVendaCondicional and is written only through
        /// SetVnc_Situacao.
        /// </summary>
        [DataMember]
        public int vnc_situacao { get; private set; }
        /// <summary>
        /// Has no DataMember attribute, so the data contract serializer omits the signature bytes
        /// even though the class is a DataContract.
        /// </summary>
        public byte[] vnc_imagemassinaturacliente { get; private set; }

        /// <summary>
        /// These three navigations are not DataMembers and are left out of contract serialization.
        /// Only VendaCondicionalItens below is included.
        /// </summary>
        public virtual Local Local { get; set; }
        public virtual Vendedor Vendedor { get; set; }
        public virtual Cliente Cliente { get; set; }
        [DataMember]
        public virtual ICollection<VendaCondicionalItem> VendaCondicionalItens { get; set; }

        /// <summary>
        /// Protected, so outside code builds instances only through the constructor that runs every
        /// setter.
        /// </summary>
        protected VendaCondicional()
        { }

        /// <summary>
        /// When the caller omits the last two arguments, situacao becomes Pendente and the
        /// signature image null. For example, new VendaCondicional(1, 2, 3, "10", d, d.AddDays(7),
        /// false, null, null, "phone", null) leaves vnc_situacao equal to
        /// (int)SituacaoVendaCondicional.Pendente.
        /// </summary>
        public VendaCondicional(Int64 localId, Int64 vendedorId, Int64 clienteId, string numero, DateTime dataLancamento, DateTime prazoRetorno,
                                bool levarParaCliente, DateTime? entregaAgendada, string enderecoEntrega, string telefoneCliente, string observacoes,
                                SituacaoVendaCondicional situacao = SituacaoVendaCondicional.Pendente, byte[] imagemAssinaturaCliente = null)
        {
            SetLoc_Id(localId);
            SetVen_Id(vendedorId);
            SetCli_Id(clienteId);
            SetVnc_Numero(numero);
            SetVnc_DataLancamento(dataLancamento);
            SetVnc_PrazoRetorno(prazoRetorno);
            SetVnc_LevarParaCliente(levarParaCliente);
            SetVnc_EntregaAgendada(entregaAgendada);
            SetVnc_EnderecoEntrega(enderecoEntrega);
            SetVnc_TelefoneCliente(telefoneCliente);
            SetVnc_Observacao(observacoes);
            SetVnc_Situacao(situacao);
            SetVnc_ImagemAssinaturaCliente(imagemAssinaturaCliente);
        }

        /// <summary>
        /// Private, so the signature can only be set during construction. A null is stored as is.
        /// </summary>
        private void SetVnc_ImagemAssinaturaCliente(byte[] imagemAssinaturaCliente)
        {
            vnc_imagemassinaturacliente = imagemAssinaturaCliente;
        }

        public void SetLoc_Id(Int64 localId)
        {
            Guard.ParaIdValido(localId, "O ID do local é inválido!");
            loc_id = localId;
        }
        public void SetVen_Id(Int64 vendedorId)
        {
            Guard.ParaIdValido(vendedorId, "O ID do vendedor é inválido!");
            ven_id = vendedorId;
        }
        public void SetCli_Id(Int64 clienteId)
        {
            Guard.ParaIdValido(clienteId, "O ID do cliente é inválido!");
            cli_id = clienteId;
        }
        public void SetVnc_Numero(string numero)
        {
            Guard.ParaNullOuEmBranco(numero, "O número da condicional deve ser informado!");
            vnc_numero = numero;
        }
        public void SetVnc_DataLancamento(DateTime dataLancamento)
        {
            vnc_datalancamento = dataLancamento;
        }
        public void SetVnc_PrazoRetorno(DateTime prazoRetorno)
        {
            vnc_prazoretorno = prazoRetorno;
        }
        public void SetVnc_LevarParaCliente(bool levarParaCliente)
        {
            vnc_levarparacliente = levarParaCliente;
        }
        /// <summary>
        /// Accepts null, and nothing here ties this value or the delivery address to
        /// vnc_levarparacliente.
        /// </summary>
        public void SetVnc_EntregaAgendada(DateTime? entregaAgendada)
        {
            vnc_entregaagendada = entregaAgendada;
        }
        public void SetVnc_EnderecoEntrega(string enderecoEntrega)
        {
            vnc_enderecoentrega = enderecoEntrega;
        }
        /// <summary>
        /// Unlike the delivery address, the phone is required and goes through the blank check.
        /// </summary>
        public void SetVnc_TelefoneCliente(string telefoneCliente)
        {
            Guard.ParaNullOuEmBranco(telefoneCliente, "O telefone do cliente deve ser informado!");
            vnc_telefonecliente = telefoneCliente;
        }
        public void SetVnc_Observacao(string observacoes)
        {
            vnc_observacao = observacoes;
        }

        public void SetVnc_Situacao(SituacaoVendaCondicional situacao)
        {
            this.vnc_situacao = (int)situacao;
        }
    }
}
