using System;
using System.Runtime.Serialization;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// User feedback. No setter validates its input, and there is no protected parameterless
    /// constructor, unlike the other entities.
    /// </summary>
    [DataContract]
    public class Feedback
    {
        #region Propriedades
        [DataMember]
        public Int64 fee_id { get; set; }

        [DataMember]
        public Int32 emp_id { get; private set; }

        [DataMember]
        public Int64 usu_id { get; private set; }

        [DataMember]
        public String fee_descricao { get; private set; }

        [DataMember]
        public Int32 fee_status { get; private set; }

        [DataMember]
        public String fee_tela { get; private set; }

        [DataMember]
        public String fee_componente { get; private set; }
        #endregion

        #region Referências
        public virtual Empresa Empresa { get; set; }

        public virtual Usuario Usuario { get; set; }
        #endregion


        //Método Construtor
        protected Feedback() { }

        public Feedback(Int32 codigoEmpresa, Int64 codigoUsuario, String descricao, StatusFeedback status, String tela, String componente)
        {
            // No guards here: a zero company or user id and null text are all stored as given.
            SetEmp_Id(codigoEmpresa);
            SetUsu_Id(codigoUsuario);
            SetFee_Descricao(descricao);
            SetFee_Status(status);
            SetFee_Tela(tela);
            SetFee_Componente(componente);
        }


        /// <summary>
        /// Método responsavel por definir o Código da Empresa
        /// </summary>
        /// <remarks>
        /// Data: 27/02/15
        /// </remarks>
        public void SetEmp_Id(Int32 codigoEmpresa)
        {
            this.emp_id = codigoEmpresa;
        }

        /// <summary>
        /// Método responsavel por definir o Código do Usuário
        /// </summary>
        /// <remarks>
        /// Data: 27/02/15
        /// </remarks>
        public void SetUsu_Id(Int64 codigoUsuario)
        {
            this.usu_id = codigoUsuario;
        }

        /// <summary>
        /// Método responsavel por definir a Descrição do Feedback
        /// </summary>
        /// <remarks>
        /// Data: 27/02/15
        /// </remarks>
        public void SetFee_Descricao(String descricao)
        {
            this.fee_descricao = descricao;
        }

        /// <summary>
        /// Método responsavel por definir o Status do Feedback
        /// </summary>
        /// <remarks>
        /// Data: 04/03/15
        /// </remarks>
        public void SetFee_Status(StatusFeedback status)
        {
            // Stored as the StatusFeedback integer value. Renumbering the enum changes the meaning
            // of saved rows.
            this.fee_status = (Int32)status;
        }

        /// <summary>
        /// Método responsavel por definir o Caminho da Tela do Feedback
        /// </summary>
        /// <remarks>
        /// Data: 27/02/15
        /// </remarks>
        public void SetFee_Tela(String caminhoTela)
        {
            this.fee_tela = caminhoTela;
        }

        /// <summary>
        /// Método responsavel por definir o Componente do Feedback
        /// </summary>
        /// <remarks>
        /// Data: 27/02/15
        /// </remarks>
        public void SetFee_Componente(String componente)
        {
            this.fee_componente = componente;
        }
    }
}
