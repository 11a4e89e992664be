/*
 * Plain data holder of six string fields, all of which stay null until set.
 */
namespace MelbeTro.PDV.Desktop.DTO {

    public class TransportadorDTO {

        public string cpfCnpj { get; set; }

        public string nome { get; set; }

        public string ie { get; set; }

        public string endereco { get; set; }

        public string cidade { get; set; }

        public string uf { get; set; }

    }

}
