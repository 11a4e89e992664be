/*
 * Models one user's access window for one weekday at one company, serialized through DataContract.
 * The public constructor checks both ids with Guard and stores the weekday as the integer of its
 * DiasDaSemana member. It keeps the nullable start and end times and the blocked flag exactly as
 * passed.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Horário de acesso de um usuário num dia da semana; bloqueado impede o acesso no dia.
    /// </summary>
    [DataContract]
    public class UsuarioAcesso : EntidadeSincro
    {
        [DataMember]
        public long uac_id { get; set; }
        [DataMember]
        public long usu_id { get; private set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public int uac_dia { get; private set; }
        [DataMember]
        public DateTime? uac_horainicial { get; private set; }
        [DataMember]
        public DateTime? uac_horafinal { get; private set; }
        [DataMember]
        public bool uac_bloqueado { get; private set; }

        /// <summary>
        /// Usuario and Empresa have no DataMember, so DataContractSerializer leaves these
        /// navigation properties out. Only the usu_id and emp_id keys go into the serialized form.
        /// </summary>
        public virtual Usuario Usuario { get; set; }
        public virtual Empresa Empresa { get; set; }

        // construtor do EF
        protected UsuarioAcesso()
        {
        }

        public UsuarioAcesso(long idUsuario, int idEmpresa, DiasDaSemana dia, DateTime? horaInicial, DateTime? horaFinal, bool bloqueado)
        {
            Guard.ParaIdValido(idUsuario, "O usuário não foi informado!");
            Guard.ParaIdValido(idEmpresa, "A empresa não foi informada!");
            usu_id = idUsuario;
            emp_id = idEmpresa;
            uac_dia = (int)dia;
            uac_horainicial = horaInicial;
            uac_horafinal = horaFinal;
            uac_bloqueado = bloqueado;
        }
    }
}
