/*
 * Records a plan assigned to a local, with active and trial flags, inclusion and expiry dates, a
 * PDV count and a subscription period. The public constructor sends every value through its
 * matching Set method, so creation and later changes go through the same code. Only the plan id
 * and the local id are checked, both with Guard.ParaIdValido. The protected constructor runs none
 * of the setters, so objects built through it skip those checks.
 */
using System;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class LocalPlano
    {
        [DataMember]
        public long lcp_id { get; set; }

        [DataMember]
        public int pla_id { get; private set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public bool lcp_ativo { get; private set; }

        [DataMember]
        public bool lcp_periodoteste { get; private set; }

        [DataMember]
        public DateTime lcp_datainclusao { get; private set; }

        [DataMember]
        public DateTime lcp_validadeplano { get; private set; }

        [DataMember]
        public int lcp_numeropdvs { get; private set; }

        [DataMember]
        public int lcp_periodoassinatura { get; private set; }

        [DataMember]
        public virtual Plano Plano { get; set; }

        /// <summary>
        /// Local has no DataMember, so it stays out of the serialized contract while Plano is
        /// included.
        /// </summary>
        public virtual Local Local { get; set; }

        //construtor para o EF
        protected LocalPlano()
        {
        }

        /// <summary>
        /// If the caller omits the last two arguments, the PDV count is 0 and the subscription
        /// period is 1. The plan id is checked before the local id.
        /// </summary>
        public LocalPlano(int planoId, long localId, bool planoLocalAtivoInativo, bool periodoTeste, DateTime planoLocalDataInclusao, DateTime planoLocalDataValidade, int numeroPdvs = 0, int periodoAssinatura = 1)
        {
            SetLcp_PlanoId(planoId);
            SetLcp_LocalId(localId);
            SetLcp_PlanoLocalAtivoInativo(planoLocalAtivoInativo);
            SetLcp_PeriodoTeste(periodoTeste);
            SetLcp_PlanoLocalDataInclusao(planoLocalDataInclusao);
            SetLcp_PlanoLocalDataValidade(planoLocalDataValidade);
            SetLcp_NumeroPdvs(numeroPdvs);
            SetLcp_periodoAssinatura(periodoAssinatura);
        }

        public void SetLcp_periodoAssinatura (int periodoAssinatura)
        {
            lcp_periodoassinatura = periodoAssinatura;
        }

        /// <summary>
        /// There is no range check, so zero or negative counts are stored as given.
        /// </summary>
        public void SetLcp_NumeroPdvs(int numero)
        {
            lcp_numeropdvs = numero;
        }

        public void SetLcp_PlanoId(int planoId)
        {
            Guard.ParaIdValido(planoId, "ID do plano é inválido !");

            pla_id = planoId;
        }

        public void SetLcp_LocalId(long localId)
        {
            Guard.ParaIdValido(localId, "ID do local é inválido !");

            loc_id = localId;
        }

        public void SetLcp_PlanoLocalAtivoInativo(bool planoLocalAtivoInativo)
        {
            lcp_ativo = planoLocalAtivoInativo;
        }

        public void SetLcp_PeriodoTeste(bool periodoTeste)
        {
            lcp_periodoteste = periodoTeste;
        }

        public void SetLcp_PlanoLocalDataInclusao(DateTime planoLocalDataInclusao)
        {
            lcp_datainclusao = planoLocalDataInclusao;
        }

        /// <summary>
        /// The expiry date is not compared with the inclusion date; both are stored as given.
        /// </summary>
        public void SetLcp_PlanoLocalDataValidade(DateTime planoLocalDataValidade)
        {
            lcp_validadeplano = planoLocalDataValidade;
        }
    }
}
