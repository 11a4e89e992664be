/*
 * Stores a numeric return code with its reason and a solution, all behind private setters. The
 * constructor sends the three values through their setters in order, so the code and reason guards
 * run before the solution is stored, and the solution may be null or empty.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;
    

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CodigoRetornoNfe : EntidadeSincro
    {
        [DataMember]
        public Int32 crn_codigo { get; private set; }
        [DataMember]
        public String crn_motivo { get; private set; }
        [DataMember]
        public String crn_solucao { get; private set; }
        protected CodigoRetornoNfe() { }

        public CodigoRetornoNfe(
           Int32 codigoRetorno,
           String motivoRetorno,
           String solucao
        )
        {
            this.SetCrn_CodigoMotivo(codigoRetorno);
            this.SetCrn_Motivo(motivoRetorno);
            this.SetCrn_Solucao(solucao);
        }
        /// <summary>
        /// crn_codigo is the only numeric key here and the caller supplies it. It is checked with
        /// Guard.ParaValorNegativo rather than the id guard used by the other entities.
        /// </summary>
        public void SetCrn_CodigoMotivo(Int32 codigoRetorno) {
            Guard.ParaValorNegativo(codigoRetorno, "O código do motivo do retorno não pode ser negativo !");
            this.crn_codigo = codigoRetorno;
        }
        public void SetCrn_Motivo(String motivoRetorno) {
            Guard.ParaNullOuEmBranco(motivoRetorno, "O motivo do retorno não foi informada !");
            this.crn_motivo = motivoRetorno;
        }
        public void SetCrn_Solucao(String solucao) {
            this.crn_solucao = solucao;
        }

    }
}
