/*
 * Carries a user's data as plain settable properties; the e-mail uses the Email value type rather
 * than a string, and the avatar is raw bytes.
 */
using MelbeTro.Domain.ValueObjects;
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class Usuario
    {
        public long usu_id { get; set; }
        public string usu_nome { get; set; }
        public Email usu_email { get; set; }
        /// <summary>
        /// These dates are not nullable, so an unset one holds DateTime.MinValue.
        /// </summary>
        public DateTime usu_datainclusao { get; set; }
        public DateTime usu_ultimologin { get; set; }
        public bool usu_ativo { get; set; }
        public bool usu_admin { get; set; }
        public byte[] usu_avatar { get; set; }
    }
}
