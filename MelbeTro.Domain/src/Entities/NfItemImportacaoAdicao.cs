/*
 * Holds one addition of an import document record and links it to that record through ndi_id and
 * the NfItemImportacao navigation property. The public constructor runs each setter once. The
 * parent key, sequence and addition number all go through Guard.ParaIdValido, while the
 * manufacturer code, discount and drawback are stored as given.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class NfItemImportacaoAdicao
    {
        /// <summary>
        /// Own key; the constructor does not set it.
        /// </summary>
        [DataMemberAttribute]
        public long nia_id { get; set; }
        /// <summary>
        /// Key of the parent import record, matching that record's ndi_id.
        /// </summary>
        [DataMemberAttribute]
        public long ndi_id { get; private set; }
        [DataMemberAttribute]
        public int nia_sequencia { get; private set; }
        [DataMemberAttribute]
        public int nia_numeroadicao { get; private set; }
        [DataMemberAttribute]
        public string nia_codigofabricante { get; private set; }
        [DataMemberAttribute]
        public decimal nia_valordesconto { get; private set; }
        [DataMemberAttribute]
        public string nia_drawback { get; private set; }

        /// <summary>
        /// Neither constructor sets it.
        /// </summary>
        public virtual NfItemImportacao NfItemImportacao { get; set; }

        /// <summary>
        /// Protected, so outside code has to use the public constructor and its checks.
        /// </summary>
        protected NfItemImportacaoAdicao() { }

        public NfItemImportacaoAdicao(long nfitemimportacao, int sequenciaItemImportacaoAdicao, int numeroAdicao, string codigoFabricante, decimal valorDesconto, string drawback)
        {
            SetNdi_id(nfitemimportacao);
            SetNia_sequencia(sequenciaItemImportacaoAdicao);
            SetNia_numeroAdicao(numeroAdicao);
            SetNia_codigoFabricante(codigoFabricante);
            SetNia_valorDesconto(valorDesconto);
            SetNia_drawback(drawback);
        }

        public void SetNdi_id(long nfitemimportacao)
        {
            Guard.ParaIdValido(nfitemimportacao, "O código do item de importação deve ser informado!");
            ndi_id = nfitemimportacao;
        }

        public void SetNia_sequencia(int sequenciaItemImportacaoAdicao)
        {
            // The sequence and the addition number reuse the id check instead of a separate range
            // rule.
            Guard.ParaIdValido(sequenciaItemImportacaoAdicao, "A sequencia do item de importação deve ser informado!");
            nia_sequencia = sequenciaItemImportacaoAdicao;
        }

        public void SetNia_numeroAdicao(int numeroAdicao)
        {
            Guard.ParaIdValido(numeroAdicao, "O número adição do item importação deve ser informado!");
            nia_numeroadicao = numeroAdicao;
        }

        public void SetNia_codigoFabricante(string codigoFabricante)
        {
            // No check, so null or empty codes are stored.
            nia_codigofabricante = codigoFabricante;
        }

        public void SetNia_valorDesconto(decimal valorDesconto)
        {
            // Any decimal, including a negative one, is stored.
            nia_valordesconto = valorDesconto;
        }

        public void SetNia_drawback(string drawback)
        {
            nia_drawback = drawback;
        }
    }
}
