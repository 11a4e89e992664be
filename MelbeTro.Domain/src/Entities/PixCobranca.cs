namespace MelbeTro.Domain.Entities;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Registros das solicitações de cobrança PIX dinâmicas feitas através do plug PIX.
/// Cobranças precisam ter uma devolução para relacionar o efetivo recebimento.
/// Cobranças podem ter mais que uma devolução, visto que a carga inicial aceita um valor menor que o total da cobrança.
/// </summary>
[DataContract]
public class PixCobranca
{
    [DataMember]
    public long pxc_id { get; set; }
    /// <summary>
    /// Código do cadastro de transações que utilizarão o PIX instalado.
    /// </summary>
    [DataMember]
    public long loc_id { get; private set; }
    /// <summary>
    /// Código da forma de pagamento conforme a transação que foi utilizado na integração.
    /// </summary>
    [DataMember]
    public long fpg_id { get; private set; }
    /// <summary>
    /// TXID do PIX ao qual a cobrança se refere.
    /// </summary>
    [DataMember]
    public string pxc_txid { get; private set; } = null!;
    /// <summary>
    /// Data e hora de criação da cobrança no PIX CROB
    /// </summary>
    [DataMember]
    public DateTime pxc_datahoracriacao { get; private set; }
    /// <summary>
    /// CNPJ ou CPF do devedor da cobrança
    /// </summary>
    [DataMember]
    public string pxc_cnpjcpfdevedor { get; private set; } = null!;
    /// <summary>
    /// Nome do devedor da cobrança
    /// </summary>
    [DataMember]
    public string pxc_nomedevedor { get; private set; } = null!;
    /// <summary>
    /// Valor da cobrança
    /// </summary>
    [DataMember]
    public decimal pxc_valor { get; private set; }
    /// <summary>
    /// Solicitação para o pagador, utilizado para instrução de preenchimento em casos de conciliaçãõ falho.
    /// </summary>
    [DataMember]
    public string pxc_solicitacaopagador { get; private set; } = null!;
    /// <summary>
    /// Revisão da cobrança, utilizado para controlar alterações da cobrança.
    /// </summary>
    [DataMember]
    public int pxc_revisao { get; private set; }
    /// <summary>
    /// Status da cobrança atualizada pelo PIX CROB conforme pagamento.
    /// </summary>
    [DataMember]
    public int pxc_statuspix { get; private set; }
    /// <summary>
    /// EndToEndId do pagamento gerado pelo cliente. 
    /// É único no PIX e precisa bater com os dados de conciliação.
    /// </summary>
    [DataMember]
    public string pxc_pixendtoendid { get; private set; } = null!;
    /// <summary>
    /// Data e hora do efetivo pagamento PIX que gerou a cobrança
    /// </summary>
    [DataMember]
    public DateTime? pxc_pixhorario { get; private set; }
    /// <summary>
    /// Informações do pagador que gerou a cobrança
    /// </summary>
    [DataMember]
    public string pxc_pixinfopagador { get; private set; } = null!;
    /// <summary>
    /// CNPJ ou CPF do pagador que gerou a cobrança
    /// </summary>
    [DataMember]
    public string pxc_cnpjcpfpagador { get; private set; } = null!;
    /// <summary>
    /// Nome do pagador que gerou a cobrança
    /// </summary>
    [DataMember]
    public string pxc_nomepagador { get; private set; } = null!;
    /// <summary>
    /// Código para copia e cola do PIX da cobrança criada.
    /// </summary>
    [DataMember]
    public string pxc_pixcopiacola { get; private set; } = null!;
    /// <summary>
    /// Endereço do PIX CROB onde foi criada a cobrança.
    /// </summary>
    [DataMember]
    public string? pxc_location { get; private set; }
    /// <summary>
    /// Required relationships matching loc_id and fpg_id.
    /// </summary>
    public virtual Local Local { get; set; } = null!;
    public virtual FormaPagamento FormaPagamento { get; set; } = null!;

    /// <summary>
    /// Fiscal note payment rows settled by this charge.
    /// </summary>
    public virtual ICollection<NotaFiscalFormaPgto> NotasFiscaisFormasPgtos { get; set; } = default!;

    /// <summary>
    /// Used only by the materializer; application code goes through the full constructor.
    /// </summary>
    protected PixCobranca() { }

    /// <summary>
    /// Every field is assigned through its setter; the creation time is stamped last and never
    /// taken from the caller.
    /// </summary>
    public PixCobranca(long codigoLocal, long idFormaPagamento, string txid, string cnpjCpfDevedor, string nomeDevedor, decimal valor, string solicitacaoPagador, int revisao, int statusPix, string pixEndToEndId, DateTime? pixHorario, string pixCopiaCola, string location)
    {
        SetLoc_Id(codigoLocal);
        SetFpg_Id(idFormaPagamento);
        SetPxc_Txid(txid);
        SetPxc_CnpjCpfDevedor(cnpjCpfDevedor);
        SetPxc_NomeDevedor(nomeDevedor);
        SetPxc_Valor(valor);
        SetPxc_SolicitacaoPagador(solicitacaoPagador);
        SetPxc_Revisao(revisao);
        SetPxc_StatusPix(statusPix);
        SetPxc_PixEndToEndId(pixEndToEndId);
        SetPxc_PixHorario(pixHorario);
        SetPxc_PixCopiaCola(pixCopiaCola);
        SetPxc_Location(location);
        // Local server clock without time zone, so it may differ from the PIX service creation
        // time.
        SetPxc_DataHoraCriacao();
    }
    public void SetLoc_Id(long codigoLocal)
        => loc_id = codigoLocal;
    public void SetFpg_Id(long idFormaPagamento)
        => fpg_id = idFormaPagamento;
    public void SetPxc_Txid(string txid)
        => pxc_txid = txid;
    public void SetPxc_CnpjCpfDevedor(string cnpjCpfDevedor)
        => pxc_cnpjcpfdevedor = cnpjCpfDevedor;
    public void SetPxc_NomeDevedor(string nomeDevedor)
        => pxc_nomedevedor = nomeDevedor;
    public void SetPxc_Valor(decimal valor)
        => pxc_valor = valor;
    public void SetPxc_SolicitacaoPagador(string solicitacaoPagador)
        => pxc_solicitacaopagador = solicitacaoPagador;
    /// <summary>
    /// The setters do no validation; a caller may lower the revision or replace the status freely.
    /// </summary>
    public void SetPxc_Revisao(int revisao)
        => pxc_revisao = revisao;
    public void SetPxc_StatusPix(int statusPix)
        => pxc_statuspix = statusPix;
    public void SetPxc_PixEndToEndId(string pixEndToEndId)
        => pxc_pixendtoendid = pixEndToEndId;
    public void SetPxc_PixHorario(DateTime? pixHorario)
        => pxc_pixhorario = pixHorario;
    public void SetPxc_PixCopiaCola(string pixCopiaCola)
        => pxc_pixcopiacola = pixCopiaCola;
    /// <summary>
    /// May be null despite the parameter type, since the property is nullable.
    /// </summary>
    public void SetPxc_Location(string location)
        => pxc_location = location;
    /// <summary>
    /// Calling this again overwrites the original creation time.
    /// </summary>
    public void SetPxc_DataHoraCriacao()
        => pxc_datahoracriacao = DateTime.Now;
}
