using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Command that records an advance from or to a client or supplier, or a gift voucher. It can
    /// carry installments, cheques, card receipts, a receipt, a fiscal document and payment
    /// integration data. The nested lists may be null when unused.
    /// </summary>
    public class AntecipacaoClienteFornecedorCommand
    {
        /// <summary>
        /// Chave primária do registro em Antecipações de Clientes e Fornecedores
        /// </summary>
        public long? acf_id { get; set; }

        /// <summary>
        /// Valor da Antecipação
        /// </summary>
        public decimal acf_valor { get; set; }

        /// <summary>
        /// Nome do Presenteado caso a Antecipação seja do Tipo Vale Presente
        /// </summary>
        public string acf_nomepresenteado { get; set; }

        /// <summary>
        /// Código único para ser utilizado em consulta de utilização do Vale Presente
        /// </summary>
        public string acf_codigovalepresente { get; set; }

        /// <summary>
        /// Data de Emissão do Vale Presente
        /// </summary>
        public DateTime acf_datalancamento { get; set; }

        /// <summary>
        /// Data de Validade do Vale Presente
        /// </summary>
        public DateTime? acf_datavalidade { get; set; }

        /// <summary>
        /// Chave da Forma de Pagamento dos Clientes e Fornecedores
        /// </summary>
        public long fpg_id { get; set; }

        /// <summary>
        /// Chave da Condição de Pagamento dos Clientes e Fornecedores
        /// </summary>
        public long? cpg_id { get; set; }

        /// <summary>
        /// Chave da Pessoa que deu a Antecipação ou que recebeu
        /// </summary>
        public long? pes_id { get; set; }

        /// <summary>
        /// Observação do Pagamento
        /// </summary>
        public string acf_observacao { get; set; }

        /// <summary>
        /// Chave do Centro de Custo
        /// </summary>
        public long? ctc_id { get; set; }

        /// <summary>
        /// Chave da Categoria de Conta Gerencial
        /// </summary>
        public long? ctg_id { get; set; }
        /// <summary>
        /// This is an int, while pes_id is a long, so values beyond the int range cannot be held
        /// here.
        /// </summary>
        public int? idCliente { get; set; }

        /// <summary>
        /// Chave do Local
        /// </summary>
        public long loc_id { get; set; }

        /// <summary>
        /// Chave do Movimento Caixa
        /// </summary>
        public long? mcc_id { get; set; }

        /// <summary>
        /// Chave do Caixa Recorrente
        /// </summary>
        public long? cpr_id { get; set; }

        /// <summary>
        /// Enum para informar se é entrada(AcaoBancaria.Deposito) ou Saída(AcaoBancaria.Retirada)
        /// </summary>
        public int acf_entradasaida { get; set; }

        /// <summary>
        /// Chave primária de uma Antecipação que se transformou em uma Conta A Receber ou Conta a Pagar
        /// Ou seja acf_id pode ser preenchido em uma Conta A Receber ou A Pagar
        /// Então a Conta A Receber/A Pagar pode ser usada como Antecipação
        /// </summary>
        public int? idContaPagarReceber { get; set; }

        /// <summary>
        /// List para inserir as parcelas assim como na Conta A Receber e Conta A Pagar
        /// </summary>
        public List<ParcelasCommand> parcelas { get; set; }

        /// <summary>
        /// Chave da Integração do Pagamento ex. Pagarme, Sicredi e etc
        /// </summary>
        public IntegraPagtoDTO integrapgto { get; set; }

        /// <summary>
        /// Chave do Documento Eletrônico emitido, podendo ser NFCe, NFe ou NFSe
        /// </summary>
        public ControleDocFiscalCommand controleDocumentoEletronico { get; set; }
        
        /// <summary>
        /// Chave do Cupom Vinculado à Nota Fiscal
        /// </summary>
        public NotaFiscalFormaPgtoCommand notaFiscalFormaPgto { get; set; }
        
		/// <summary>
        /// Chave do registro em Recibo
        /// </summary>
        public ReciboCommand recibo { get; set; }
        
		/// <summary>
        /// Chave para gravar o Cheque
        /// </summary>
        public List<ChequesPdvDTO> cheques { get; set; }
        
		/// <summary>
        /// Chave para gravar  o Recebimento do Cartão
        /// </summary>
        public List<RecebimentoCartaoCommand> recebimentoCartao { get; set; }

    }

    /// <summary>
    /// Cheque data captured at the point of sale. The cheque is linked to its issuer, its client
    /// and the cash movement that took it.
    /// </summary>
    public class ChequesPdvDTO
    {        
		/// <summary>
        /// Chave primária registro em Cheques
        /// </summary>
        public long chq_id { get; set; }

        /// <summary>
        /// Chave da Pessoa que preenche/emite o cheque
        /// </summary>
        public long pes_id { get; set; }

        /// <summary>
        /// Identificador do Banco
        /// </summary>
        public string ban_id { get; set; }

        /// <summary>
        /// Número da Agência da Conta Corrente de Emissão do Cheque
        /// </summary>
        public string chq_agencia { get; set; }

        /// <summary>
        /// Número do Cheque
        /// </summary>
        public string chq_numero { get; set; }

        /// <summary>
        /// Data de Emissão do Cheque
        /// </summary>
        public DateTime chq_dataemissao { get; set; }

        /// <summary>
        /// Valor o dinheiro do Cheque
        /// </summary>
        public decimal chq_valor { get; set; }

        /// <summary>
        /// Código de Compesação do Banco (ex. 341 para o Itau e 001 para o Banco do Brasil)
        /// </summary>
        public string chq_codigocompensacao { get; set; }

        /// <summary>
        /// Número da Série do Talonário
        /// </summary>
        public string chq_serie { get; set; }

        /// <summary>
        /// Número da Conta Corrente
        /// </summary>
        public string chq_contacorrente { get; set; }

        /// <summary>
        /// Código de Verificação 1 para OCR
        /// </summary>
        public string chq_c1 { get; set; }

        /// <summary>
        /// Código de Verificação 2 para OCR
        /// </summary>
        public string chq_c2 { get; set; }

        /// <summary>
        /// Código de Verificação 3 para OCR
        /// </summary>
        public string chq_c3 { get; set; }

        /// <summary>
        /// Chave do Cliente que passagem o cheque
        /// </summary>
        public long ClienteId { get; set; }

        /// <summary>
        /// Data do Vencimento do Cheque
        /// </summary>
        public DateTime? chq_bompara { get; set; }

        /// <summary>
        /// Chave do Movimento de Caixa em que o Cheque foi Recebido ou Pago
        /// </summary>
        public long? mcc_id { get; set; }

        /// <summary>
        /// Nome do Emissor
        /// </summary>
        public string chq_nomeemissor { get; set; }

        /// <summary>
        /// CPF ou CNPJ do Emissor
        /// </summary>
        public string chq_cpfcnpjemissor { get; set; }

        /// <summary>
        /// RG ou Inscrição Estadual do Emissor
        /// </summary>
        public string chq_rgieemissor { get; set; }

        /// <summary>
        /// Telefone do Emissor
        /// </summary>
        public string chq_telefoneemissor { get; set; }

        /// <summary>
        /// A Partir de que Data o Cheque é cliente
        /// </summary>
        public int? chq_emissorclientedesde { get; set; }

        /// <summary>
        /// Observação do registro
        /// </summary>
        public string chq_observacao { get; set; }

        /// <summary>
        /// Enum para informar o Status de cheque NãoEncaminhadoParaVenda,EncaminhadoParaVenda e Devolvido
        /// </summary>
        public int chq_status { get; set; }

        /// <summary>
        /// CMC7 do Cheque
        /// </summary>
        public string chq_cmc7 { get; set; }

        /// <summary>
        /// Chave do Movimento de Caixa
        /// </summary>
        public long? MovimentoCaixaId { get; set; }
    }

    /// <summary>
    /// One installment of a card receipt. The id and NotaFiscalId fields group installments of the
    /// same card, so the receipt coupon can be matched back to them.
    /// </summary>
    public class RecebimentoCartaoCommand
    {
        /// <summary>
        /// Este Id não é chave primária da tabela ele serve para organizar os grupos de recebimentos de cartão e reteorna no Controle Doc. Eletrônico gerar o Cupom
        /// </summary>
        public int? id { get; set; }

        /// <summary>
        /// Chave primária do Recebimento do Cartão
        /// </summary>
        public long? rcc_id { get; set; }

        /// <summary>
        /// Chave do Local
        /// </summary>
        public long loc_id { get; set; }

        /// <summary>
        /// Chave da Nota Fiscal que esta Forma de Pagamento foi usada
        /// </summary>
        public long? ntf_id { get; set; }

        /// <summary>
        /// Chave para identificar o grupo de Cartão igual e a Chave acima. Serve para Impressão dos Cupons Fiscais de Vendas
        /// </summary>
        public int? NotaFiscalId { get; set; }

        /// <summary>
        /// Chave da Conta Caixa a Receber do Cartão Emissora do Cartão
        /// </summary>
        public long bce_id { get; set; }

        /// <summary>
        /// Número da Parcela do Recebimento do Cartão
        /// </summary>
        public int rcc_parcelarecebimento { get; set; }

        /// <summary>
        /// Valor da Parcela do Cartão
        /// </summary>
        public decimal rcc_valor { get; set; }

        /// <summary>
        /// NSU do Registro da Parcela
        /// </summary>
        public string rcc_nsu { get; set; }

        /// <summary>
        /// Data da Previsão de Recebimento do Cartão
        /// </summary>
        public DateTime rcc_previsaorecebimento { get; set; }

        /// <summary>
        /// Flag de Conciliado
        /// </summary>
        public bool rcc_conciliado { get; set; }

        /// <summary>
        /// Chave da Nota Fiscal Forma de Pagamento
        /// </summary>
        public long? nfp_id { get; set; }

        /// <summary>
        /// Este Id de NotaFiscalForma usado para retornar e gerar o Cupom com relação ao Cartão
        /// </summary>
        public int? notaFiscalFormaPgtoId { get; set; }

        /// <summary>
        /// Este Id de Caixa usado para o Cupom
        /// </summary>
        public int? controleCaixaId { get; set; }

        /// <summary>
        /// Chave da Forma de Pagamento do Cartão ex.: Dinheiro, Cheque, Cartão, Crédito em Loja, Boleto, Prazo e etc
        /// </summary>
        public long? fpg_id { get; set; }

        /// <summary>
        /// Chave da Condição de Pagamento ex.: À Vista, 30 dias, 30-60 dias e etc 
        /// </summary>
        public long? cpg_id { get; set; }

        /// <summary>
        /// Chave da Forma de Pagamento do Cartão ex.: Visa Débito, Visa Crédito, Master Credito 8x... e etc
        /// </summary>
        public long? adq_id { get; set; }

        /// <summary>
        /// Chave de data de lançamento para Forçar algum registro do Recebimento do Cartão em uma data anterior
        /// </summary>
        public DateTime rcc_datalancamento { get; set; }

        /// <summary>
        /// Chave de identificação da Aquirente do Cartão
        /// </summary>
        public int? AdquirenteCartaoId { get; set; }
    }

    /// <summary>
    /// Receipt issued at the point of sale or for a service invoice. The id field is a grouping id,
    /// not the table key.
    /// </summary>
    public class ReciboCommand
    {
        /// <summary>
        /// Este Id não é chave primária da tabela ele serve para organizar os grupos de recebimentos de cartão e reteorna no Controle Doc. Eletrônico gerar o Cupom
        /// </summary>
        public int? id { get; set; }

        /// <summary>
        /// Chave primária do registro de Recibo
        /// </summary>
        public long? rec_id { get; set; }

        /// <summary>
        /// Chave do Local
        /// </summary>
        public long loc_id { get; set; }

        /// <summary>
        /// Chave do Usuário que imprimiu e ou cancelou o Recibo
        /// </summary>
        public long usu_id { get; set; }

        /// <summary>
        /// Chave do Serviço que foi prestado
        /// </summary>
        public long? ser_id { get; set; }

        /// <summary>
        /// Chave do Ponto de Venda que foi usado para gerar o Recibo
        /// </summary>
        public long? pdv_id { get; set; }

        /// <summary>
        /// Data Hora que foi gerado o Recibo
        /// </summary>
        public DateTime rec_datahora { get; set; }

        /// <summary>
        /// Número do Recibo que é gerado no Ponto de Vanda e ou Nota Fiscal de Serviço
        /// </summary>
        public string rec_numero { get; set; }

        /// <summary>
        /// Enum do Status do Retorno de Doc. Eletrônico para Nota Fiscal de Serviço ex.: Digitando, EmErro, Autorizado, EmCancelamento, Cancelado e EmInutilizacao
        /// </summary>
        public int? rec_statusdoceletronico { get; set; }

        /// <summary>
        /// Breve Descrição do Recibo
        /// </summary>
        public string rec_decricaofinanceiro { get; set; }

        /// <summary>
        /// Chave do Controle Doc. Eletrônico
        /// </summary>
        public int? ControleDocEletronicoId { get; set; }
        
        /// <summary>
        /// Chave do GUID do registro Recibo
        /// </summary>
        public Guid? rec_guid { get; set; }
    }

    /// <summary>
    /// Result of an electronic fiscal document, with the access key, protocol and status code
    /// returned by SEFAZ.
    /// </summary>
    public class ControleDocFiscalCommand
    {
        /// <summary>
        /// Este Id não é chave primária da tabela ele serve para organizar os grupos de recebimentos de cartão e reteorna no Controle Doc. Eletrônico gerar o Cupom
        /// </summary>
        public int? id { get; set; }

        /// <summary>
        /// Chave primária do Controle de Documento Eletrônico
        /// </summary>
        public long? cde_id { get; set; }

        /// <summary>
        /// Número da Chave de Acesso que é gerada no Retorno da SEFAZ para Venda por Cupom (SAT,NFC-e), Nota Fiscal e Nota Fiscal de Serviço Eletrônica
        /// </summary>
        public string cde_chaveacesso { get; set; }

        /// <summary>
        /// Número do Protocolo do Doc Eletrônico retornado da SEFAZ
        /// </summary>
        public string cde_protocolo { get; set; }

        /// <summary>
        /// Código do Status do Retorno da SEFAZ
        /// </summary>
        public long cde_cstat { get; set; }

        /// <summary>
        /// Código do Motivo doStatus do Retorno da SEFAZ
        /// </summary>
        public string cde_xmotivo { get; set; }

    }

    /// <summary>
    /// Link to the invoice payment method. The id field only serves grouping, while nfp_id is the
    /// real key.
    /// </summary>
    public class NotaFiscalFormaPgtoCommand
    {
        /// <summary>
        /// Este Id não é chave primária da tabela ele serve para organizar os grupos de recebimentos de cartão e reteorna no Controle Doc. Eletrônico gerar o Cupom
        /// </summary>
        public int? id { get; set; }

        /// <summary>
        /// Chave primária do registro de Nota Fiscal Forma de Pagamento
        /// </summary>
        public long? nfp_id { get; set; }
    }

    /// <summary>
    /// One installment of an advance, using the same layout as payables and receivables.
    /// </summary>
    public class ParcelasCommand
    {
        /// <summary>
        /// Número Sequencial da Parcela
        /// </summary>
        public int prc_numeroparcela { get; set; }

        /// <summary>
        /// Valor da Parcela
        /// </summary>
        public decimal prc_valor { get; set; }

        /// <summary>
        /// Data de Vencimento da Parcela
        /// </summary>
        public DateTime prc_datavencimento { get; set; }

        /// <summary>
        /// Data da Previsão de Receber ou Pagar da Parcela
        /// </summary>
        public DateTime? prc_dataprevisao { get; set; }

        /// <summary>
        /// Data da Prorrogação Caso a Parcela for Prorrogar o Pagamento
        /// </summary>
        public DateTime? prc_dataprorrogacao { get; set; }

        /// <summary>
        /// Código de Barras da Parcela
        /// </summary>
        public string prc_codigobarras { get; set; }

        /// <summary>
        /// Enum para informar o Status da Parcela Aberta, Renegociada, Proretogada e ou Finalizada
        /// </summary>
        public int prc_status { get; set; }

        /// <summary>
        /// Valor Parcial Pago do Cliente ou Fornecedor
        /// </summary>
        public decimal? prc_valorquitadoparcial { get; set; }

        /// <summary>
        /// Chave do Registro em Antecipação de Clientes e Fornecedores
        /// </summary>
        public int ContaPagarReceberId { get; set; }
    }

    /// <summary>
    /// Command that inserts or updates a gift voucher or an advance. Passing acf_id updates an
    /// existing record, and leaving it null inserts a new one.
    /// </summary>
    public class ValePresenteInsertCommand
    {
        /// <summary>
        /// Chave primária do registro em Antecipações de Clientes e Fornecedores Caso atualize passar o acf_id
        /// </summary>
        public long? acf_id { get; set; }

        /// <summary>
        /// Chave do Local
        /// </summary>
        public long? loc_id { get; set; }

        /// <summary>
        /// Person linked to the voucher or advance. It may be null.
        /// </summary>
        public long? pes_id { get; set; }

        /// <summary>
        /// Enum para informar se é entrada(AcaoBancaria.Deposito) ou Saída(AcaoBancaria.Retirada)
        /// </summary>
        public int acf_entradasaida { get; set; }

        /// <summary>
        /// Data de Emissão do Vale Presente
        /// </summary>
        public DateTime acf_datalancamento { get; set; }

        /// <summary>
        /// Data de Validade do Vale Presente
        /// </summary>
        public DateTime? acf_datavalidade { get; set; }

        /// <summary>
        /// Chave da Nota Fiscal que foi Usado o Vale Presente
        /// </summary>
        public long? ntf_id { get; set; }

        /// <summary>
        /// Vale Presente ou Antecipacao
        /// </summary>
        public bool acf_valepresente { get; set; }

        /// <summary>
        /// Código do Vale Presente
        /// </summary>
        public string acf_codigovalepresente { get; set; }

        /// <summary>
        /// Valor da Antecipação do Vale Presente
        /// </summary>
        public decimal acf_valor { get; set; }

        /// <summary>
        /// Chave da Forma de Pagamento que foi Realizado a Antecipação ou que foi Utilizado o Vale Presente
        /// </summary>
        public long? fpg_id { get; set; }

        /// <summary>
        /// Chave da Condição de Pagamento usado na Antecipação ou que Foi Utilizado o Vale Presente
        /// </summary>
        public long? cpg_id { get; set; }

        /// <summary>
        /// Observação da Antecipação ou que Foi Utilizado o Vale Presente
        /// </summary>
        public string acf_observacao { get; set; }

        /// <summary>
        /// Nome do Presenteado quando for Antecipação como Vale Presente
        /// </summary>
        public string acf_nomepresenteado { get; set; }

        /// <summary>
        /// Chave de Conta Gerencial de Categoria caso tenha amarração com Categoria
        /// </summary>
        public long? ctg_id { get; set; }

        /// <summary>
        /// Chave de Centro de Custo
        /// </summary>
        public long? ctc_id { get; set; }

        /// <summary>
        /// Flag para Estornar os Valores de Caixa e Contas Correntes caso for alguma Troca se esse campo fica on ou true não gerar os valores de caixa ou contas correntes
        /// </summary>
        public bool acf_estornado { get; set; }

        /// <summary>
        /// Chave da Nota Fiscal Forma de Pagamento caso use o vale presente no Frente de Caixa
        /// </summary>
        public long? nfp_id { get; set; }

        /// <summary>
        /// Repete a chave da acima
        /// </summary>
        public int? notaFiscalFormaPgtoId { get; set; }

        /// <summary>
        /// List de faturamento do Vale Presente
        /// </summary>
        public List<FaturamentoValePresenteCommand> faturamento { get; set; }

    }

    /// <summary>
    /// One payment line used to pay for a gift voucher. It may bring integration data, installments
    /// or cheques.
    /// </summary>
    public class FaturamentoValePresenteCommand
    {
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }
        /// <summary>
        /// Chave Nota Fiscal Forma de Pamento
        /// </summary>
        public long? nfp_id { get; set; }
        public decimal valor { get; set; }

        /// <summary>
        /// Dados para Gravar a Integração do Pagamento
        /// </summary>
        public IntegraPagamentoCommand IntegraPagto { get; set; }

        /// <summary>
        /// Parcelas para gerar caso a Condição de Pagamento gerar Conta a Receber ou a Pagar
        /// </summary>
        public List<Parcelas> parcelas { get; set; }

        /// <summary>
        /// Dados para gerar Cheque
        /// </summary>
        public List<Cheques> cheques { get; set; }
    }

    /// <summary>
    /// Payment gateway result stored with a gift voucher payment. Its fields mirror
    /// IntegraPagtoDTO, without the acquirer CNPJ and key.
    /// </summary>
    public class IntegraPagamentoCommand
    {
        /// <summary>
        /// Chave Primária da Integração do Pagamento
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Chave da Pessoa caso for Pagarme
        /// </summary>
        public long? imp_id { get; set; }

        /// <summary>
        /// Chave primária da Integração do Pagamento que retorna do Retorno da Integração
        /// </summary>
        public string imp_idintegracao { get; set; }

        /// <summary>
        /// Data da Inclusão da Integração
        /// </summary>
        public DateTime imp_datainclusao { get; set; }

        /// <summary>
        /// Enum para informar o tipo de pagamento se é Cartão ou Boleto
        /// </summary>
        public int? imp_tipopgto { get; set; }

        /// <summary>
        /// Enum para informar o método de pagamento se é Cartão de Crédito ou Cartão de Convênio ou se o tipo for Boleto pode ser o CNAB CEF
        /// </summary>
        public int? imp_metodopgto { get; set; }

        /// <summary>
        /// Enum para informar o submétodo de pagamento Rede, CIELO e ou Bandeira como Visa, MasterCard ou ELO
        /// </summary>
        public int? imp_submetodopgto { get; set; }

        /// <summary>
        /// Enum para informar o status de pagamento (Aprovado, NãoAprovado, Negado, AguardandoSaldo, AguardandoConfirmação e AcimaLimiteCredito)
        /// </summary>
        public int? imp_statuspgto { get; set; }

        /// <summary>
        /// Nome da Aquirente do Cartão de Crédito
        /// </summary>
        public string imp_adquirinte { get; set; }

        /// <summary>
        /// Bandeira do Cartão
        /// </summary>
        public string imp_bandeiracartao { get; set; }

        /// <summary>
        /// Número do NSU (Número Sequencial da Utilização)
        /// </summary>
        public string imp_autorizacaonsu { get; set; }

        /// <summary>
        /// NÚmero do Protocolo de Autorização retornada da Aquirente
        /// </summary>
        public string imp_autorizacao { get; set; }

        /// <summary>
        /// Valor do Pagamento
        /// </summary>
        public decimal imp_valor { get; set; }

        /// <summary>
        /// Quantidade de Parcelas caso tenha parcelamento do Cartão
        /// </summary>
        public int? imp_qtdeparcelas { get; set; }

        /// <summary>
        /// Json do Retorno para gravar em log
        /// </summary>
        public string imp_json { get; set; }
    }
    /// <summary>
    /// Result of an invoice issued in contingency mode, with the SEFAZ status, the reason text and
    /// any warning messages.
    /// </summary>
    public class NotaFiscalContingencia
    {
        /// <summary>
        /// Status da nota Fiscal 
        /// </summary>
        public int ntf_status { get; set; }
        /// <summary>
        /// Chave de Acesso da Nota Fiscal
        /// </summary>
        public string ntf_chavenfe { get; set; }
        /// <summary>
        /// Protocolo de Autorização
        /// </summary>
        public string ntf_protocolonfe { get; set; }
        /// <summary>
        /// Status da retorno da sefaz
        /// </summary>
        public int? ntf_cstat { get; set; }
        /// <summary>
        /// Motivo do status da sefaz
        /// </summary>
        public string ntf_xmotivo { get; set; }
        /// <summary>
        /// Lista de avisos
        /// </summary>
        public List<MelbeTro.Domain.Entities.NFe.Protocolo.MensagemSefaz> alertas { get; set; }
    }

    /// <summary>
    /// TEF setup for one point of sale at one location. A null tef_id marks a new record.
    /// </summary>
    public class TefConfigDTO
    {
        public long? tef_id { get; set; }
        public long loc_id { get; set; }

        public long pdv_id { get; set; }

        public string tef_enderecoservidor { get; set; }

        public string tef_idloja { get; set; }

        public string tef_idterminal { get; set; }

        public string tef_mensagempinpad { get; set; }

        public bool tef_devolvestringqrcode { get; set; }
    }
    /// <summary>
    /// Card acquirer name and CNPJ.
    /// </summary>
    public class AdquirenteCartaoDTO
    {
        public string adq_nome { get; set; }
        public string adq_cnpj { get; set; }
    }

    /// <summary>
    /// File attached to a support ticket. The whole file travels in memory as a byte array.
    /// </summary>
    public class AnexoChamadoInsertCommand // Insert de AnexoChamado
    {
        public string nomeArquivo { get; set; } // acc_nomearquivo
        public string tipoArquivo { get; set; } // acc_tipoarquivo
        public byte[] conteudoArquivo { get; set; } // acc_conteudo
    }
    /// <summary>
    /// Card brand setup per location, with the number of days until receipt and the default fee for
    /// debit and for credit.
    /// </summary>
    public class BandeiraCartaoEmpDTO
    {
        public long loc_id { get; set; }

        public int bnd_id { get; set; }

        public long ctc_id { get; set; }

        public string bce_cnpjcredenciadora { get; set; }

        public string bce_nomecredenciadora { get; set; }

        public int bce_nrodiasrecebimentodebito { get; set; }

        public decimal? bce_taxapadraodebito { get; set; }

        public int bce_nrodiasrecebimentocredito { get; set; }

        public decimal? bce_taxapadraocredito { get; set; }

        public bool bce_ativo { get; set; }
    }

    /// <summary>
    /// Payment gateway result attached to an advance. It also carries the acquirer CNPJ and key.
    /// </summary>
    public class IntegraPagtoDTO
    {
        /// <summary>
        /// Chave Primária da Integração do Pagamento
        /// </summary>
        public int? id { get; set; }
        /// <summary>
        /// Chave da Pessoa caso for Pagarme
        /// </summary>
        public long? imp_id { get; set; }

        /// <summary>
        /// Chave primária da Integração do Pagamento que retorna do Retorno da Integração
        /// </summary>
        public string imp_idintegracao { get; set; }

        /// <summary>
        /// Data da Inclusão da Integração
        /// </summary>
        public DateTime imp_datainclusao { get; set; }

        /// <summary>
        /// Enum para informar o tipo de pagamento se é Cartão ou Boleto
        /// </summary>
        public int? imp_tipopgto { get; set; }

        /// <summary>
        /// Enum para informar o método de pagamento se é Cartão de Crédito ou Cartão de Convênio ou se o tipo for Boleto pode ser o CNAB CEF
        /// </summary>
        public int? imp_metodopgto { get; set; }

        /// <summary>
        /// Enum para informar o submétodo de pagamento Rede, CIELO e ou Bandeira como Visa, MasterCard ou ELO
        /// </summary>
        public int? imp_submetodopgto { get; set; }

        /// <summary>
        /// Enum para informar o status de pagamento (Aprovado, NãoAprovado, Negado, AguardandoSaldo, AguardandoConfirmação e AcimaLimiteCredito)
        /// </summary>
        public int? imp_statuspgto { get; set; }

        /// <summary>
        /// Nome da Aquirente do Cartão de Crédito
        /// </summary>
        public string imp_adquirinte { get; set; }

        /// <summary>
        /// Bandeira do Cartão
        /// </summary>
        public string imp_bandeiracartao { get; set; }

        /// <summary>
        /// Número do NSU (Número Sequencial da Utilização)
        /// </summary>
        public string imp_autorizacaonsu { get; set; }

        /// <summary>
        /// NÚmero do Protocolo de Autorização retornada da Aquirente
        /// </summary>
        public string imp_autorizacao { get; set; }

        /// <summary>
        /// Valor do Pagamento
        /// </summary>
        public decimal imp_valor { get; set; }

        /// <summary>
        /// Quantidade de Parcelas caso tenha parcelamento do Cartão
        /// </summary>
        public int? imp_qtdeparcelas { get; set; }

        /// <summary>
        /// Json do Retorno para gravar em log
        /// </summary>
        public string imp_json { get; set; }

        /// <summary>
        /// CNPJ da Aquirente do Cartão
        /// </summary>
        public string imp_cnpjadquirente { get; set; }

        /// <summary>
        /// Aquirente Cartão
        /// </summary>
        public long? adq_id { get; set; }
    }
    /// <summary>
    /// Withholding rate that applies to a specific client or supplier.
    /// </summary>
    public class RetencaoClienteFornecedor // Representa a Retencao Cliente Fornecedor do Cupom Fiscal
    {
        public long rcf_id { get; set; }
        public long tar_id { get; set; }
        public string tar_descricao { get; set; }
        public int? rcf_definicaomercadoria { get; set; }
        public long? cli_id { get; set; }
        public long? for_id { get; set; }
        public decimal? rcf_percentuaretencao { get; set; }
    }
    /// <summary>
    /// Withholding table entry. The two flags choose whether the amount is taken from the invoice
    /// total, from the financial movement, or from both.
    /// </summary>
    public class TabelaRetencao // Representa a Tabela de Retencao do Cupom Fiscal
    {
        public int? tar_id { get; set; }
        public string tar_descricao { get; set; }
        public bool tar_descontatotalnota { get; set; }
        public bool tar_descontamovimentacaofinanceira { get; set; }
        public int tar_tiporetencao { get; set; }
        public decimal tar_percentuaretencao { get; set; }
    }

    /// <summary>
    /// Data for an advance or gift voucher, using the EntradaSaida enum for direction instead of an
    /// int, with the billing lines in faturamento.
    /// </summary>
    public class AntecipacaoClienteFornecedorDTO
    {
        public long? loc_id { get; set; }
        public long? pes_id { get; set; }
        public EntradaSaida acf_entradasaida { get; set; }
        public DateTime acf_datalancamento { get; set; }
        public DateTime? acf_datavalidade { get; set; }
        public bool acf_valepresente { get; set; }
        public long? ntf_id { get; set; }
        public string acf_observacao { get; set; }
        public string acf_nomepresenteado { get; set; }
        public string acf_codigovalepresente { get; set; }
        public decimal acf_valor { get; set; }
        public long? ctg_id { get; set; }
        public long? cpg_id { get; set; }
        public List<FaturamentoDTO> faturamento { get; set; }
    }
}
