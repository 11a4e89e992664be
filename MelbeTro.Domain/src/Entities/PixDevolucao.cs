namespace MelbeTro.Domain.Entities;

using System;
using System.Runtime.Serialization;

/// <summary>
/// Registros das devoluções PIX recebidas de qualquer banco. 
/// Devoluções podem ser relacionadas a cobranças via campo 'pxc_id'. 
/// </summary>
[DataContract]
public class PixDevolucao
{
    /// <summary>
    /// Each refund is tied to one charge through pxc_id.
    /// </summary>
    [DataMember]
    public long pxd_id { get; set; }
    [DataMember]
    public long pxc_id { get; private set; }
    [DataMember]
    public string pxd_pixendtoendid { get; private set; } = null!;
    /// <summary>
    /// TXID da devolução 
    /// </summary>
    [DataMember]
    public string pxd_txiddevolucao { get; private set; } = null!;
    /// <summary>
    /// Data e hora de criação da devolução.
    /// </summary>
    [DataMember]
    public DateTime pxd_datahoracriacao { get; private set; }
    /// <summary>
    /// valor PIX CobranÇA
    /// </summary>
    [DataMember]
    public decimal pxc_valor { get; private set; }
    /// <summary>
    /// Status da devolução PIX identifica automaticamente na atualização.
    /// 0 - Criado 
    /// 1 - Acatado
    /// 2 - Liquidado - Status FIMJ
    /// 3 - Recusado  - Status RECU
    /// </summary>
    [DataMember]
    public int pxd_status { get; private set; }

    /// <summary>
    /// Required charge; pxc_id has no public setter, so it is fixed after loading.
    /// </summary>
    public virtual PixCobranca PixCobranca { get; set; } = null!;

    protected PixDevolucao() { }
}
