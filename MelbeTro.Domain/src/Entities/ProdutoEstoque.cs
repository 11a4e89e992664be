/*
 * Records one stock movement of a product at a location, with the quantity and the costs in force
 * on the position date. As in the other entities, the values have private setters and DataMember
 * attributes. The public constructor assigns them, checking only the location and product ids and
 * the justification length, while the protected constructor is left for EF. The optional links to
 * a warehouse, a product grade and a sector are stored as given.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Movimento de estoque de um produto (entrada, saída, inventário ...) num local, com os custos
    /// vigentes na data da posição.
    /// </summary>
    [DataContract]
    public class ProdutoEstoque : EntidadeSincro
    {
        /// <summary>
        /// Public setter with no check, so the id can be assigned after construction.
        /// </summary>
        [DataMember]
        public long pre_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long? aes_id { get; private set; }
        [DataMember]
        public long pro_id { get; private set; }
        [DataMember]
        public long? prg_id { get; private set; }
        [DataMember]
        public long? ses_id { get; private set; }
        /// <summary>
        /// Holds the TipoRegistroEstoque value as an int. It comes from a plain cast with no range
        /// check.
        /// </summary>
        [DataMember]
        public int pre_tiporegistro { get; private set; }
        [DataMember]
        public decimal pre_qtde { get; private set; }
        [DataMember]
        public decimal? pre_valorcustomedio { get; private set; }
        [DataMember]
        public decimal? pre_custoultimacompra { get; private set; }
        [DataMember]
        public decimal? pre_custocomicms { get; private set; }
        [DataMember]
        public decimal? pre_custosemicms { get; private set; }
        [DataMember]
        public decimal? pre_valorcustoinformado { get; private set; }
        /// <summary>
        /// Set through SetPre_DataPosicao with no check, so any DateTime is accepted.
        /// </summary>
        [DataMember]
        public DateTime pre_dataposicao { get; private set; }
        [DataMember]
        public string pre_justificativa { get; private set; }

        public virtual ArmazemEstoque ArmazemEstoque { get; set; }
        public virtual Local Local { get; set; }
        public virtual ProdutoGrade ProdutoGrade { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual SetorEstoque SetorEstoque { get; set; }

        // construtor do EF
        protected ProdutoEstoque()
        {
        }

        /// <summary>
        /// notaFicticia tells that the movement comes from a note (number above zero); it is not
        /// stored.
        /// </summary>
        public ProdutoEstoque(long idLocal, long? idArmazem, long idProduto, long? idProdutoGrade, long? idSetor, TipoRegistroEstoque tipoRegistro,
            decimal quantidade, decimal? custoMedio, decimal? custoUltimaCompra, decimal? custoComIcms, decimal? custoSemIcms, DateTime dataPosicao,
            string justificativa, decimal? custoInformado, bool notaFicticia)
        {
            SetLoc_Id(idLocal);
            // The nullable ids are assigned directly. A null leaves the movement without that
            // link, and a non-null value is not validated.
            aes_id = idArmazem;
            SetPro_Id(idProduto);
            prg_id = idProdutoGrade;
            ses_id = idSetor;
            // Cast of the enum to its underlying int. Unlike the person kind in Pessoa, no Guard
            // limits the value, so an undefined enum value is stored as its number.
            pre_tiporegistro = (int)tipoRegistro;
            // No sign or zero check, so 0 and negative quantities are accepted as given.
            SetPre_Qtde(quantidade);
            // The four costs accept null, which leaves that cost empty for this movement. They are
            // stored without any rounding.
            SetPre_ValorCustoMedio(custoMedio);
            SetPre_CustoUltimaCompra(custoUltimaCompra);
            SetPre_CustoComIcms(custoComIcms);
            SetPre_CustoSemIcms(custoSemIcms);
            SetPre_DataPosicao(dataPosicao);
            SetPre_Justificativa(justificativa);
            // The informed cost has no Set method, so only the constructor assigns it.
            pre_valorcustoinformado = custoInformado;
        }

        /// <summary>
        /// Guard.ParaIdValido runs before the id is stored; SetPro_Id does the same for the
        /// product.
        /// </summary>
        public void SetLoc_Id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O código do local não foi informado!");
            loc_id = idLocal;
        }

        public void SetPro_Id(long idProduto)
        {
            Guard.ParaIdValido(idProduto, "O código do produto não foi informado!");
            pro_id = idProduto;
        }

        public void SetPre_Qtde(decimal quantidade)
        {
            pre_qtde = quantidade;
        }

        public void SetPre_ValorCustoMedio(decimal? custoMedio)
        {
            pre_valorcustomedio = custoMedio;
        }

        public void SetPre_CustoUltimaCompra(decimal? custoUltimaCompra)
        {
            pre_custoultimacompra = custoUltimaCompra;
        }

        public void SetPre_CustoComIcms(decimal? custoComIcms)
        {
            pre_custocomicms = custoComIcms;
        }

        public void SetPre_CustoSemIcms(decimal? custoSemIcms)
        {
            pre_custosemicms = custoSemIcms;
        }

        public void SetPre_DataPosicao(DateTime dataPosicao)
        {
            pre_dataposicao = dataPosicao;
        }

        public void SetPre_Justificativa(string justificativa)
        {
            // The 500-character limit applies only to non-empty text. Null and the empty string
            // are stored unchanged, with no trimming.
            if (!string.IsNullOrEmpty(justificativa))
                Guard.ValidarTamanhoString(justificativa, 500, "A justificativa do registro de estoque deve ter no máximo 500 caracteres!");
            pre_justificativa = justificativa;
        }
    }
}
