/*
 * Holds a retention rule that ties a retention table to an optional client, supplier and product,
 * with an optional goods-definition code and percentage. The public constructor passes every
 * argument through its own setter, so the table id is checked before anything else is stored.
 * Every value except the table id may stay null.
 */
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class RetencaoClienteFornecedor
    {
        [DataMember]
        public long rcf_id { get; set; }
        [DataMember]
        public long tar_id { get; private set; }
        [DataMember]
        public long? cli_id { get; private set; }
        [DataMember]
        public long? for_id { get; private set; }
        [DataMember]
        public long? pro_id { get; private set; }
        /// <summary>
        /// Stored as the integer value of DefinicaoMercadoria rather than as the enum, so readers
        /// must cast it back.
        /// </summary>
        [DataMember]
        public int? rcf_definicaomercadoria { get; private set; }
        [DataMember]
        public decimal? rcf_percentuaretencao { get; private set; }
        public virtual TabelaRetencao TabelaRetencao { get; set; }
        public virtual Cliente Cliente { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual Fornecedor Fornecedor { get; set; }

        protected RetencaoClienteFornecedor() { }

        public RetencaoClienteFornecedor(long tabelaRetencaoId, DefinicaoMercadoria? definicaoMercadoria,
            long? clienteId = null, long? fornecedorId = null, decimal? precentualRetencao = null, long? idProduto = null)
        {
            SetTar_Id(tabelaRetencaoId);
            SetTre_DefinicaoMercadoria(definicaoMercadoria);
            SetCli_Id(clienteId);
            SetFor_Id(fornecedorId);
            SetTar_PercentualRetencao(precentualRetencao);
            SetPro_id(idProduto);
        }

        public void SetTar_Id(long tabelaRetencaoId)
        {
            // The guard runs before the assignment, so tar_id changes only after the id passes
            // this check.
            Guard.ParaIdValido(tabelaRetencaoId, "O Id da tabela de retenção está inválida!");
            tar_id = tabelaRetencaoId;
        }
        public void SetTre_DefinicaoMercadoria(DefinicaoMercadoria? definicaoMercadoria)
        {
            // Null stays null and any other value becomes its underlying int; for example, an enum
            // member whose value is 2 is stored as 2.
            rcf_definicaomercadoria = definicaoMercadoria is null  ? (int?)null : (int)definicaoMercadoria;
        }
        public void SetCli_Id(long? clienteId)
        {
            cli_id = clienteId;
        }
        public void SetFor_Id(long? fornecedorId)
        {
            for_id = fornecedorId;
        }
        public void SetTar_PercentualRetencao(decimal? percentualRetencao)
        {
            rcf_percentuaretencao = percentualRetencao;
        }
        public void SetPro_id(long? idProduto)
        {
            pro_id = idProduto;
        }
    }
}
