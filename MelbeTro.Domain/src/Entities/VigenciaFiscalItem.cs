/*
 * Records, for one product within a fiscal validity period, the ICMS tax id in use and the one to
 * use next. It also holds an optional stock quantity, a processed flag and the inclusion date. The
 * constructor runs one setter per field. The period, product and both ICMS ids are checked with
 * Guard.ParaIdValido, while stock, flag and date are stored as given.
 */
using System;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class VigenciaFiscalItem
    {
        [DataMember]
        public long vii_id { get; set; }
        [DataMember]
        public long vig_id { get; private set; }
        [DataMember]
        public long pro_id { get; private set; }
        /// <summary>
        /// icm_idatual and icm_idnovo both point to TributacaoIcms rows, reached through
        /// TributacaoIcmsAtual and TributacaoIcmsNovo. Nothing here requires the two ids to differ.
        /// </summary>
        [DataMember]
        public long icm_idatual { get; private set; }
        [DataMember]
        public long icm_idnovo { get; private set; }
        [DataMember]
        public decimal? vii_estoque { get; private set; }
        /// <summary>
        /// A plain flag set by SetVii_Processado, with no link to any other field.
        /// </summary>
        [DataMember]
        public bool vii_processado { get; private set; }
        [DataMember]
        public DateTime vii_datainclusao { get; private set; }

        public virtual VigenciaFiscal VigenciaFiscal { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual TributacaoIcms TributacaoIcmsAtual { get; set; }
        public virtual TributacaoIcms TributacaoIcmsNovo { get; set; }

        protected VigenciaFiscalItem()
        { }
        public VigenciaFiscalItem(int vigenciaId, long produtoId, long icmsIdAtual, long icmsIdNovo, decimal? estoque, bool processado, DateTime dataInclusao)
        {
            SetVig_Id(vigenciaId);
            SetPro_Id(produtoId);
            SetIcm_IdAtual(icmsIdAtual);
            SetIcm_IdNovo(icmsIdNovo);
            SetVii_Estoque(estoque);
            SetVii_Processado(processado);
            SetVii_DataInclusao(dataInclusao);
        }

        /// <summary>
        /// Takes an int and widens it into the long vig_id, so ids above int.MaxValue cannot be
        /// passed here.
        /// </summary>
        public void SetVig_Id(int vigenciaId)
        {
            Guard.ParaIdValido(vigenciaId, "O código da vigencia não foi informado!");
            vig_id = vigenciaId;
        }
        public void SetPro_Id(long produtoId)
        {
            Guard.ParaIdValido(produtoId, "O código do produto não foi informado!");
            pro_id = produtoId;
        }
        public void SetIcm_IdAtual(long icmsIdAtual)
        {
            Guard.ParaIdValido(icmsIdAtual, "O código do ICMS atual não foi informado!");
            icm_idatual = icmsIdAtual;
        }
        public void SetIcm_IdNovo(long icmsIdNovo)
        {
            Guard.ParaIdValido(icmsIdNovo, "O código do ICMS novo não foi informado!");
            icm_idnovo = icmsIdNovo;
        }
        public void SetVii_Estoque(decimal? estoque)
        {
            vii_estoque = estoque;
        }
        public void SetVii_Processado(bool processado)
        {
            vii_processado = processado;
        }
        public void SetVii_DataInclusao(DateTime dataInclusao)
        {
            vii_datainclusao = dataInclusao;
        }
    }
}
