/*
 * Holds one qlc_ entry with its order and answer type, plus its RespostasLimiteCreditoDTO list,
 * which the constructor starts empty.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class QuestionarioLimiteCreditoDTO
    {
        public Int64 qlc_id { get; set; }
        public Int32 emp_id { get; set; }
        public string qlc_questao { get; set; }
        /// <summary>
        /// Plain int; nothing here enforces unique or sequential qlc_ordem values.
        /// </summary>
        public Int32 qlc_ordem { get; set; }
        public Int32 qlc_tiporesposta { get; set; }

        public List<RespostasLimiteCreditoDTO> RespostasLimiteCredito { get; set; }


        public QuestionarioLimiteCreditoDTO()
        {
            RespostasLimiteCredito = new List<RespostasLimiteCreditoDTO>();
        }
    }
}
