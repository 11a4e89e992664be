/*
 * Models one ICMS assessment for a location over a start and end date, with fourteen nullable
 * decimal amounts covering debits, credits, adjustments, reversals, balances, deductions and
 * amounts due or carried forward. Every property has a private setter, so values enter only
 * through the public constructor or the public Set methods, and the constructor simply calls each
 * setter once. Only the location id and the two dates pass through Guard checks before being
 * stored; every amount setter stores its argument unchanged, null included.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal
{
  public class ApuracaoIcms
  {
    /// <summary>
    /// No constructor argument or Set method assigns icm_id, so code in this class leaves it at 0.
    /// </summary>
    [DataMember]
    public Int32 icm_id { get; private set; }

    [DataMember]
    public Int64 loc_id { get; private set; }

    [DataMember]
    public DateTime icm_datainicioapuracao { get; private set; }

    [DataMember]
    public DateTime icm_datafinalapuracao { get; private set; }

    [DataMember]
    public Decimal? icm_valordebitos { get; private set; }

    [DataMember]
    public Decimal? icm_valorajustedebitodocfiscal { get; private set; }

    [DataMember]
    public Decimal? icm_valortotalajustedebito { get; private set; }

    [DataMember]
    public Decimal? icm_valorestornocredito { get; private set; }

    [DataMember]
    public Decimal? icm_valortotalcreditos { get; private set; }

    [DataMember]
    public Decimal? icm_valorajustecreditodocfiscal { get; private set; }

    [DataMember]
    public Decimal? icm_valortotalajustecredito { get; private set; }

    [DataMember]
    public Decimal? icm_valorestornodebito { get; private set; }

    [DataMember]
    public Decimal? icm_valorsaldoanterior { get; private set; }

    [DataMember]
    public Decimal? icm_valorsaldoapurado { get; private set; }

    [DataMember]
    public Decimal? icm_valortotaldeducoes { get; private set; }

    [DataMember]
    public Decimal? icm_valortotalicmsrecolher { get; private set; }

    [DataMember]
    public Decimal? icm_valoricmstransportar { get; private set; }

    [DataMember]
    public Decimal? icm_valordebitoesp { get; private set; }

    /// <summary>
    /// Unlike the scalar properties, this navigation is publicly settable, and nothing here keeps
    /// it in step with loc_id.
    /// </summary>
    public virtual Local Local { get; set; }

    /// <summary>
    /// Leaves every property at its default (dates at DateTime.MinValue, amounts null, loc_id 0);
    /// only derived types or reflection can call it.
    /// </summary>
    protected ApuracaoIcms()
    { }

    /// <summary>
    /// Each argument goes through its Set method in parameter order, so if a Guard call throws,
    /// construction stops before the later fields are assigned.
    /// </summary>
    public ApuracaoIcms(Int64 codigoLocal, DateTime dataInicioApuracao, DateTime dataFinalApuracao, Decimal? valorDebitos,
        Decimal? valorAjusteDebito, Decimal? totalAjusteDebito, Decimal? estornoCredito, Decimal? totalCreditos,
        Decimal? valorAjusteCredito, Decimal? totalAjusteCredito, Decimal? estornoDebito, Decimal? saldoAnterior,
        Decimal? saldoApurado, Decimal? totalDeducoes, Decimal? totalIcmsRecolher, Decimal? valorIcmsTransportar,
        Decimal? valorDebitoEsp)
    {
      SetLoc_Id(codigoLocal);
      SetIcm_DataInicioApuracao(dataInicioApuracao);
      SetIcm_DataFinalApuracao(dataFinalApuracao);
      SetIcm_ValorDebitos(valorDebitos);
      // The parameter valorAjusteDebito ends up in icm_valorajustedebitodocfiscal, and
      // valorAjusteCredito below ends up in icm_valorajustecreditodocfiscal.
      SetIcm_ValorAjusteDebitoDocFiscal(valorAjusteDebito);
      SetIcm_ValorTotalAjusteDebito(totalAjusteDebito);
      SetIcm_ValorEstornoCredito(estornoCredito);
      Seticm_ValorTotalCreditos(totalCreditos);
      SetIcm_ValorAjusteCreditoDocFiscal(valorAjusteCredito);
      SetIcm_ValorTotalAjusteCredito(totalAjusteCredito);
      Seticm_ValorEstornoDebito(estornoDebito);
      Seticm_ValorSaldoAnterior(saldoAnterior);
      Seticm_ValorSaldoApurado(saldoApurado);
      Seticm_ValorTotalDeducoes(totalDeducoes);
      Seticm_ValorTotalIcmsRecolher(totalIcmsRecolher);
      Seticm_ValorIcmsTransportar(valorIcmsTransportar);
      Seticm_ValorDebitoEsp(valorDebitoEsp);
    }

    public void SetLoc_Id(Int64 codigoLocal)
    {
      // Guard.ParaIdValido decides which ids count as valid; loc_id is assigned only after that
      // call returns.
      Guard.ParaIdValido(codigoLocal, "O código do Local não foi Informado!");
      this.loc_id = codigoLocal;
    }

    public void SetIcm_DataInicioApuracao(DateTime dataInicioApuracao)
    {
      // Guard receives the date's formatted text, not the DateTime itself, and nothing here
      // compares this date with icm_datafinalapuracao, so a start after the end is accepted.
      Guard.ParaNullOuEmBranco(dataInicioApuracao.ToString(), "A Data do Inicio da Apuração não foi Informada!");
      this.icm_datainicioapuracao = dataInicioApuracao;
    }

    public void SetIcm_DataFinalApuracao(DateTime dataFinalApuracao)
    {
      // Same text-based check as the start date, with its own message.
      Guard.ParaNullOuEmBranco(dataFinalApuracao.ToString(), "A Data final da Apuração não foi Informada");
      this.icm_datafinalapuracao = dataFinalApuracao;
    }

    /// <summary>
    /// This and the remaining amount setters perform no validation: null, zero and negative values
    /// are all stored exactly as passed.
    /// </summary>
    public void SetIcm_ValorDebitos(Decimal? valorDebitos)
    {
      this.icm_valordebitos = valorDebitos;
    }

    public void SetIcm_ValorAjusteDebitoDocFiscal(Decimal? valorAjusteDebito)
    {
      this.icm_valorajustedebitodocfiscal = valorAjusteDebito;
    }

    public void SetIcm_ValorTotalAjusteDebito(Decimal? valorTotalAjusteDebito)
    {
      this.icm_valortotalajustedebito = valorTotalAjusteDebito;
    }

    public void SetIcm_ValorEstornoCredito(Decimal? valorEstornoCredito)
    {
      this.icm_valorestornocredito = valorEstornoCredito;
    }

    public void Seticm_ValorTotalCreditos(Decimal? valorTotalCreditos)
    {
      this.icm_valortotalcreditos = valorTotalCreditos;
    }

    public void SetIcm_ValorAjusteCreditoDocFiscal(Decimal? valorAjusteCredito)
    {
      this.icm_valorajustecreditodocfiscal = valorAjusteCredito;
    }

    public void SetIcm_ValorTotalAjusteCredito(Decimal? valorTotalAjusteCredito)
    {
      this.icm_valortotalajustecredito = valorTotalAjusteCredito;
    }

    public void Seticm_ValorEstornoDebito(Decimal? valorEstornoDebito)
    {
      this.icm_valorestornodebito = valorEstornoDebito;
    }

    public void Seticm_ValorSaldoAnterior(Decimal? valorSaldoAnterior)
    {
      this.icm_valorsaldoanterior = valorSaldoAnterior;
    }

    public void Seticm_ValorSaldoApurado(Decimal? valorSaldoApurado)
    {
      this.icm_valorsaldoapurado = valorSaldoApurado;
    }

    public void Seticm_ValorTotalDeducoes(Decimal? valorTotalDeducoes)
    {
      this.icm_valortotaldeducoes = valorTotalDeducoes;
    }

    public void Seticm_ValorTotalIcmsRecolher(Decimal? valorTotalIcmsRecolher)
    {
      this.icm_valortotalicmsrecolher = valorTotalIcmsRecolher;
    }

    public void Seticm_ValorIcmsTransportar(Decimal? valorIcmsTransportar)
    {
      this.icm_valoricmstransportar = valorIcmsTransportar;
    }

    public void Seticm_ValorDebitoEsp(Decimal? valorDebitoEsp)
    {
      this.icm_valordebitoesp = valorDebitoEsp;
    }
  }
}
