using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Tabela de relação dos títulos vencidos e atualizados monetariamente.
    /// </summary>
    [DataContract]
    public class Reparcelamento : EntidadeSincro
    {
        #region Propriedades

        /// <summary>
        /// Id do reparcelamento.
        /// </summary>
        [DataMember]
        public long rep_id { get; set; }

        /// <summary>
        /// Id das parcelas que vão ser reparceladas.
        /// </summary>
        [DataMember]
        public long prc_id { get; private set; }

        /// <summary>
        /// Data de inclusão do "REPARCELAMENTO", registro da data em que foi feito.
        /// </summary>
        [DataMember]
        public DateTime rep_datainclusao { get; private set; } 

        /// <summary>
        /// Registro do valor que é da parcela original antes de reparcelar.
        /// </summary>
        [DataMember]
        public decimal rep_valororiginal { get; private set; } 

        /// <summary>
        /// Registro da soma de juros da parcela ORIGINAL, usada no momento do reparcelamento.
        /// </summary>
        [DataMember]
        public decimal? rep_valorjuros { get; private set; } 

        #endregion

        #region Referências

        public virtual  ICollection<Parcela> Parcelas { get; set; }

        #endregion

        #region Construtores

        protected Reparcelamento()
        {
            /* Construtor padrão usado pelo Entity Framework */
        }

        /// <summary>
        /// Only the instalment id and the original value are checked. The inclusion date and the
        /// interest are stored as given, and the interest may be null.
        /// </summary>
        public Reparcelamento(long idParcela, DateTime dataInclusao, decimal valorOriginal, decimal? valorJuros)
        {
            Set_PrcId(idParcela);
            Set_RepDataInclusao(dataInclusao);
            Set_RepValorOriginal(valorOriginal);
            Set_RepValorJuros(valorJuros);
        }

        #endregion

        #region Métodos

        /// <summary>
        /// The instalment id goes through Guard.ParaIdValido before it is stored.
        /// </summary>
        public void Set_PrcId(long idParcela)
        {
            Guard.ParaIdValido(idParcela, "O ID da Parcela é Obrigatório!");
            prc_id = idParcela;
        }

        public void Set_RepDataInclusao(DateTime dataInclusao)
        {
            rep_datainclusao = dataInclusao;
        }

        /// <summary>
        /// The original value goes through Guard.ParaValorValido before it is stored.
        /// </summary>
        public void Set_RepValorOriginal(decimal valorOriginal)
        {
            Guard.ParaValorValido(valorOriginal, "O valor da parcela não foi informado!");
            rep_valororiginal = valorOriginal;
        }

        public void Set_RepValorJuros(decimal? valorJuros)
        {
            rep_valorjuros = valorJuros;
        }

        #endregion
    }
}
