/*
 * Plain data holder for a user profile. Its avatar is a nested Avatar object holding data and type
 * as two plain strings. usu_avatar stays null until set.
 */
namespace MelbeTro.PDV.Desktop.DTO {

    public class UsuarioProfileDTO {

        public int usu_id { get; set; }

        public string usu_nome { get; set; }

        public string usu_email { get; set; }

        public Avatar usu_avatar { get; set; }

    }

    public class Avatar {

        public string data { get; set; }

        public string type { get; set; }

    }

}
