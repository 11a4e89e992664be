using System.Collections.Generic;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoK;

namespace MelbeTro.Domain.DTO.SPED
{
    /// <summary>
    /// Groups a K100 record with its K200 and K220 children. Only the lists are created; regK100
    /// stays null until it is assigned.
    /// </summary>
    public class RegistroK100DTO
    {
        /// <summary>
        /// Registro K100
        /// </summary>
        public RegistroK100 regK100 { get; set; }

        /// <summary>
        /// Registro K200
        /// </summary>
        public List<RegistroK200> regK200 { get; set; }

        /// <summary>
        /// Registro K220
        /// </summary>
        public List<RegistroK220> regK220 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroK100DTO()
        {
            //Instanciando as listas
            regK200 = new List<RegistroK200>();
            // Both lists start empty, so code that fills this group can call Add without a null
            // check.
            regK220 = new List<RegistroK220>();
        }

    }
}
