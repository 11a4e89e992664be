/*
 * Records one alert attached to a fiscal note at a given location, carrying an integer status
 * code, a code string and a message. The public constructor sends both ids through
 * Guard.ParaIdValido before storing them, copies the code and message unchanged, and stamps the
 * creation time. The public id setters can be called again later and go through the same guard.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NotaFiscalAlerta
    {
        #region Construtores
        /// <summary>
        /// The parameterless constructor is protected so the persistence layer can build instances;
        /// it runs no validation and leaves every field at its default.
        /// </summary>
        protected NotaFiscalAlerta() { }

        public NotaFiscalAlerta(long idNotaFiscal, long idLocal, int cStat, string codigo, string mensagem)
        {
            SetNtf_id(idNotaFiscal);
            SetLoc_id(idLocal);
            nfa_cstat = cStat;
            nfa_codigo = codigo;
            nfa_mensagem = mensagem;
            // The timestamp comes from DateTime.Now, the local clock at construction, and not from
            // any argument.
            nfa_datainclusao = DateTime.Now;
        }
        #endregion

        /// <summary>
        /// The constructor does not set the key, so it stays 0 until it is assigned from outside.
        /// </summary>
        [DataMember]
        public long nfa_id { get; set; }

        [DataMember]
        public long ntf_id { get; private set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public int nfa_cstat { get; private set; }

        [DataMember]
        public string nfa_codigo { get; private set; }

        [DataMember]
        public string nfa_mensagem { get; private set; }

        [DataMember]
        public DateTime nfa_datainclusao { get; private set; }

        #region Descricao dos Relacionamentos

        /// <summary>
        /// NotaFiscal é referente a tabela NOTA_FISCAL 1:N, ou seja, uma nota fiscal pode conter vários alertas, porém cada alerta é referente apenas a UMA nota fiscal.
        /// </summary>
        public virtual NotaFiscal NotaFiscal { get; set; }

        #endregion
        #region Métodos para preencher os campos.

        public void SetNtf_id(long idNotaFiscal)
        {
            Guard.ParaIdValido(idNotaFiscal, "O código da nota fiscal é inválido!");
            ntf_id = idNotaFiscal;
        }

        public void SetLoc_id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O código do local é inválido!");
            loc_id = idLocal;
        }
        #endregion
    }
}
