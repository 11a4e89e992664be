using System.Collections.Generic;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;

namespace MelbeTro.Domain.DTO.SPED
{
    /// <summary>
    /// Groups an E100 record with its E110 and E116 children. Only the lists are created; regE100
    /// stays null until it is assigned.
    /// </summary>
    public class RegistroE100DTO
    {
        /// <summary>
        /// Registro E100
        /// </summary>
        public RegistroE100 regE100 { get; set; }

        /// <summary>
        /// Registro E110
        /// </summary>
        public List<RegistroE110> regE110 { get; set; }

        /// <summary>
        /// Registro E116
        /// </summary>
        public List<RegistroE116> regE116 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroE100DTO()
        {
            regE110 = new List<RegistroE110>();
            regE116 = new List<RegistroE116>();
        }
    }

    /// <summary>
    /// Groups an E300 record with its E310 to E316 children. Only the lists are created; regE300
    /// stays null until it is assigned.
    /// </summary>
    public class RegistroE300DTO
    {
        /// <summary>
        /// Registro E300
        /// </summary>
        public RegistroE300 regE300 { get; set; }

        /// <summary>
        /// Registro E310
        /// </summary>
        public List<RegistroE310> regE310 { get; set; }

        /// <summary>
        /// Registro E311
        /// </summary>
        public List<RegistroE311> regE311 { get; set; }

        /// <summary>
        /// Registro E312
        /// </summary>
        public List<RegistroE312> regE312 { get; set; }

        /// <summary>
        /// Registro E313
        /// </summary>
        public List<RegistroE313> regE313 { get; set; }

        /// <summary>
        /// Registro E316
        /// </summary>
        public List<RegistroE316> regE316 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroE300DTO()
        {
            // All five child lists start empty, so code that fills this group can call Add without
            // a null check.
            regE310 = new List<RegistroE310>();
            regE311 = new List<RegistroE311>();
            regE312 = new List<RegistroE312>();
            regE313 = new List<RegistroE313>();
            regE316 = new List<RegistroE316>();
        }
    }
}
