namespace MelbeTro.Domain.Enuns.Cobranca
{
    /// <summary>
    /// Whether the payer may change the charge's amount (the "modalidadeAlteracao" of a PIX charge's valor).
    /// </summary>
    public enum ModalidadeAlteracaoValor
    {
        PermiteQualquerValor = 1
    }
}
