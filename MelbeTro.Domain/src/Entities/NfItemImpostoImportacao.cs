/*
 * Holds the import tax values of one invoice item: IOF, customs expenses, import tax base and
 * import tax, all nullable. No setter checks its input. The public constructor does not take the
 * item key, so nfi_id stays 0 until it is set through its public setter.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class NfItemImpostoImportacao
    {
        /// <summary>
        /// The only value set directly; the constructor never assigns it.
        /// </summary>
        [DataMemberAttribute]
        public long nfi_id { get; set; }
        [DataMemberAttribute]
        public decimal? nii_valoriof { get; private set; }
        [DataMemberAttribute]
        public decimal? nii_valordespesasaduaneiras { get; private set; }
        [DataMemberAttribute]
        public decimal? nii_valorbcimportacao { get; private set; }
        [DataMemberAttribute]
        public decimal? nii_valorimpostoimportacao { get; private set; }

        /// <summary>
        /// Protected, so outside code builds instances through the four-value constructor.
        /// </summary>
        protected NfItemImpostoImportacao() { }

        public NfItemImpostoImportacao(
            decimal? valorIof,
            decimal? valorDespesasaduaneiras,
            decimal? valorBcImportacao,
            decimal? valorImpostoImportacao)
        {
            // Null leaves a value absent, and no setter here rejects any input.
            SetNii_valoriof(valorIof);
            SetNii_valordespesasaduaneiras(valorDespesasaduaneiras);
            SetNii_valorbcimportacao(valorBcImportacao);
            SetNii_valorimpostoimportacao(valorImpostoImportacao);
        }

        public void SetNii_valoriof(decimal? valorIof)
        {
            nii_valoriof = valorIof;
        }
        public void SetNii_valordespesasaduaneiras(decimal? valorDespesasaduaneiras)
        {
            nii_valordespesasaduaneiras = valorDespesasaduaneiras;
        }
        public void SetNii_valorbcimportacao(decimal? valorBcImportacao)
        {
            nii_valorbcimportacao = valorBcImportacao;
        }
        public void SetNii_valorimpostoimportacao(decimal? valorImpostoImportacao)
        {
            nii_valorimpostoimportacao = valorImpostoImportacao;
        }

    }
}
