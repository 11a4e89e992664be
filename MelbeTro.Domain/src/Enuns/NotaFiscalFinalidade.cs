namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// ntf_finalidade codes beyond the SEFAZ purposes of FinalidadeNfe (1 to 4): an invoice coupled
    /// to a customer-advance movement, whose cancellation reverses that movement.
    /// </summary>
    public enum NotaFiscalFinalidade
    {
        AccopladaMovimento = 5
    }
}
