/*
 * Models an order as a data-contract record: its local, number, client and seller, dates, delivery
 * address and phone, status, carrier and vehicle, ped_precoutilizado, transfer destination, fiscal
 * operation and freight mode. The public constructor sends each argument through its Set method in
 * a fixed order, so the same checks run at creation and on later updates. The local id, order
 * number and status id go to Guard.ParaIdValido. The CEP code, city, state, district,
 * establishment number, street and phone go to the non-blank Guard check. Only DataMember
 * properties take part in data-contract serialization.
 */
namespace MelbeTro.Domain.Entities
{
    using MelbeTro.Helpers;
    using MelbeTro.Domain.ValueObjects;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class Pedido : EntidadeSincro
    {
        [DataMember]
        public long ped_id { get; set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public long ped_numero { get; private set; }

        [DataMember]
        public long? cli_id { get; private set; }

        [DataMember]
        public long? ven_id { get; private set; }

        /// <summary>
        /// Taken from the caller, so the order's inclusion time can be any date, not necessarily
        /// the current clock.
        /// </summary>
        [DataMember]
        public DateTime ped_datainclusao { get; private set; }

        /// <summary>
        /// Nullable in type, but its setter takes a non-nullable DateTime, so after public
        /// construction this and ped_datavalidade hold a value; they are null only on
        /// protected-constructor instances that were never set.
        /// </summary>
        [DataMember]
        public DateTime? ped_dataprevisaoentrega { get; private set; }

        [DataMember]
        public DateTime? ped_datavalidade { get; private set; }

        [DataMember]
        public string ped_observacao { get; private set; }

        [DataMember]
        public string ped_responsavelpedido { get; private set; }

        /// <summary>
        /// Stored as the CEP value object; SetPes_cep validates its CodigoCep.
        /// </summary>
        [DataMember]
        public CEP pes_cep { get; private set; }

        [DataMember]
        public string pes_cidade { get; private set; }

        [DataMember]
        public string pes_uf { get; private set; }

        [DataMember]
        public string pes_bairro { get; private set; }

        [DataMember]
        public string pes_nroestabelecimento { get; private set; }

        [DataMember]
        public string pes_endereco { get; private set; }

        [DataMember]
        public string pes_telefone { get; private set; }

        [DataMember]
        public long stp_id { get; private set; }

        [DataMember]
        public long? trn_id { get; private set; }

        [DataMember]
        public long? trv_id { get; private set; }

        [DataMember]
        public bool ped_ativo { get; private set; }

        [DataMember]
        public long? ped_precoutilizado { get; private set; }

        [DataMember]
        public long? loc_id_transferencia { get; private set; }

        [DataMember]
        public long? ope_id { get; private set; }

        [DataMember]
        public int ped_modalidadefrete { get; private set; }

        /// <summary>
        /// No constructor argument or Set method here assigns ped_tipodocumento,
        /// ped_imagemassinaturacliente or int_id, so after public construction they stay at 0, null
        /// and null.
        /// </summary>
        [DataMember]
        public int ped_tipodocumento { get; private set; }

        [DataMember]
        public byte[] ped_imagemassinaturacliente { get; private set; }

        [DataMember]
        public long? int_id { get; private set; }

        /// <summary>
        /// Navigation properties carry no DataMember attribute, so the data-contract serializer
        /// leaves them out, and the constructor does not fill them, so they start out null.
        /// </summary>
        public virtual Local Local { get; set; }
        public virtual Cliente Cliente { get; set; }
        public virtual Vendedor Vendedor { get; set; }
        public virtual ICollection<PedidoHistorico> PedidosHistoricos { get; set; }
        public virtual ICollection<PedidoItem> PedidosItens { get; set; }
        public virtual ICollection<PedidoFormaPgto> PedidoFormasPgtos { get; set; }
        public virtual ICollection<OrdemServicoEquipamento> OrdemServicoEquipamento { get; set; }
        public virtual ICollection<OrdemServicoVeiculo> OrdemServicoVeiculo { get; set; }
        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClienteFornecedor { get; set; }
        public virtual IntegracaoApi IntegracaoApi { get; set; }

        /// <summary>
        /// Runs no Set method, so none of the id or address checks apply to an instance made this
        /// way.
        /// </summary>
        protected Pedido() { }

        /// <summary>
        /// The parameters stp_id, trn_id, trv_id and ped_ativo share names with properties, so
        /// inside this body those names mean the arguments; assigning to them here would change
        /// only the parameter, and the Set calls are what copy them into the properties.
        /// </summary>
        public Pedido(long idLocal, long pedNumero, long? idCliente, long? idVendedor, DateTime dataInclusaoPedido,
                        DateTime dataPrevisaoEntrega, DateTime dataValidade, string observacaoPedido,
                        string responsavelPedido, CEP cepPessoa, string cidadePessoa, string ufPessoa,
                        string bairroPessoa, string numeroEstabelecimentoPessoa, string enderecoPessoa, string telefonePessoa,
                        long stp_id, long? trn_id, long? trv_id, bool ped_ativo,
                         Nullable<long> precoUtilizado, long? localDestino, long? operacaoFiscal, int modalidadeFrete)
        {
            // The id and number checks run before the address checks, so when an id and an address
            // value would both fail, the error reported is the one from the earlier id check.
            this.SetLoc_id(idLocal);
            this.SetPed_numero(pedNumero);
            this.SetCli_id(idCliente);
            this.SetVen_id(idVendedor);
            this.SetPed_dataInclusao(dataInclusaoPedido);
            SetPed_dataPrevisaoEntrega(dataPrevisaoEntrega);
            SetPed_dataValidade(dataValidade);
            SetPed_observacao(observacaoPedido);
            SetPed_responsavelPedido(responsavelPedido);
            // If any check from here on throws, the constructor aborts and no instance is
            // returned, even though earlier fields were already assigned.
            SetPes_cep(cepPessoa);
            SetPes_cidade(cidadePessoa);
            SetPes_uf(ufPessoa);
            SetPes_bairro(bairroPessoa);
            SetPes_nroEstabelecimento(numeroEstabelecimentoPessoa);
            SetPes_endereco(enderecoPessoa);
            SetPes_telefone(telefonePessoa);
            SetStp_id(stp_id);
            SetTrn_id(trn_id);
            SetTrv_id(trv_id);
            SetPed_ativo(ped_ativo);
            SetPed_precoutilizado(precoUtilizado);
            SetLoc_id_transferencia(localDestino);
            SetOpe_id(operacaoFiscal);
            SetPed_ModalidadeFrete(modalidadeFrete);
        }

        // Validações.
        public void SetLoc_id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O código do local é inválido!");
            loc_id = idLocal;
        }

        public void SetPed_numero(long pedNumero)
        {
            Guard.ParaIdValido(pedNumero, "O número do pedido é inválido!");
            ped_numero = pedNumero;
        }

        public void SetCli_id(long? idCliente)
        {
            // Null is accepted, so an order can exist with no client; SetVen_id has the same rule
            // for the seller.
            cli_id = idCliente;
        }

        public void SetVen_id(long? idVendedor)
        {
            ven_id = idVendedor;
        }

        public void SetPed_dataInclusao(DateTime dataInclusaoPedido)
        {
            ped_datainclusao = dataInclusaoPedido;
        }

        public void SetPed_dataPrevisaoEntrega(DateTime dataPrevisaoEntrega)
        {
            ped_dataprevisaoentrega = dataPrevisaoEntrega;
        }

        public void SetPed_dataValidade(DateTime dataValidade)
        {
            ped_datavalidade = dataValidade;
        }

        public void SetPed_observacao(string observacaoPedido)
        {
            ped_observacao = observacaoPedido;
        }

        public void SetPed_responsavelPedido(string responsavelPedido)
        {
            ped_responsavelpedido = responsavelPedido;
        }

        /// <summary>
        /// The check reads cepPessoa.CodigoCep, so it validates the code inside the value object
        /// rather than the object reference; the whole CEP value is stored.
        /// </summary>
        public void SetPes_cep(CEP cepPessoa)
        {
            Guard.ParaNullOuEmBranco(cepPessoa.CodigoCep, "O CEP deve ser informado!");
            pes_cep = cepPessoa;
        }

        public void SetPes_cidade(string cidadePessoa)
        {
            Guard.ParaNullOuEmBranco(cidadePessoa, "A cidade deve ser informada!");
            pes_cidade = cidadePessoa;
        }

        public void SetPes_uf(string ufPessoa)
        {
            Guard.ParaNullOuEmBranco(ufPessoa, "O estado deve ser informada!");
            pes_uf = ufPessoa;
        }		
        
        public void SetPes_bairro(string bairroPessoa)
        {
            Guard.ParaNullOuEmBranco(bairroPessoa, "O bairro deve ser informada!");
            pes_bairro = bairroPessoa;
        }

        public void SetPes_nroEstabelecimento(string numeroEstabelecimentoPessoa)
        {
            Guard.ParaNullOuEmBranco(numeroEstabelecimentoPessoa, "O número do estabelecimento deve ser informado!");
            pes_nroestabelecimento = numeroEstabelecimentoPessoa;
        }

        public void SetPes_endereco(string enderecoPessoa)
        {
            Guard.ParaNullOuEmBranco(enderecoPessoa, "O endereço deve ser informado!");
            pes_endereco = enderecoPessoa;
        }

        /// <summary>
        /// The phone is required as non-blank, like every other address field here, so an empty or
        /// whitespace-only string fails the Guard call and the old value stays.
        /// </summary>
        public void SetPes_telefone(string telefonePessoa)
        {
            Guard.ParaNullOuEmBranco(telefonePessoa, "O telefone deve ser informado!");
            pes_telefone = telefonePessoa;
        }

        public void SetStp_id(long idStatus)
        {
            Guard.ParaIdValido(idStatus, "O status do pedido deve ser informado!");
            stp_id = idStatus;
        }

        /// <summary>
        /// Optional carrier and vehicle ids, like the other nullable ids below, are stored without
        /// any check and may be null.
        /// </summary>
        public void SetTrn_id(long? idTransportador)
        {
            trn_id = idTransportador;
        }

        public void SetTrv_id(long? idTransportadorVeiculo)
        {
            trv_id = idTransportadorVeiculo;
        }

        public void SetPed_ativo(bool pedidoAtivo)
        {
            ped_ativo = pedidoAtivo;
        }

        public void SetPed_precoutilizado(Nullable<long> precoUtilizado)
        {
            ped_precoutilizado = precoUtilizado;
        }

        public void SetLoc_id_transferencia(Nullable<long> localDestino)
        {
            loc_id_transferencia = localDestino;
        }

        public void SetOpe_id(Nullable<long> operacaoFiscal)
        {
            ope_id = operacaoFiscal;
        }

        /// <summary>
        /// Any int is stored; there is no range check on the freight mode.
        /// </summary>
        public void SetPed_ModalidadeFrete(int modalidadeFrete)
        {
            ped_modalidadefrete = modalidadeFrete;
        }
    }
}
