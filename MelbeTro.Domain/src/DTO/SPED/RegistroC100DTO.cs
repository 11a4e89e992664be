using System.Collections.Generic;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;

namespace MelbeTro.Domain.DTO.SPED
{
    /// <summary>
    /// Groups one C100 record with the child records that go with it. Children that have children
    /// of their own (C110, C140, C170, C195) are held as DTOs, so the whole tree can be carried in
    /// one object.
    /// </summary>
    public class RegistroC100DTO
    {
        /// <summary>
        /// Registro C100
        /// </summary>
        public RegistroC100 regC100 { get; set; }

        /// <summary>
        /// Registro C101
        /// </summary>
        public List<RegistroC101> regC101 { get; set; }

        /// <summary>
        /// Registro C110
        /// </summary>
        public List<RegistroC110DTO> regC110 { get; set; }

        /// <summary>
        /// Registro C113
        /// </summary>
        public List<RegistroC113> regC113 { get; set; }

        /// <summary>
        /// Registro C115
        /// </summary>
        public List<RegistroC115> regC115 { get; set; }

        /// <summary>
        /// Registro C116
        /// </summary>
        public List<RegistroC116> regC116 { get; set; }

        /// <summary>
        /// Registro C120
        /// </summary>
        public List<RegistroC120> regC120 { get; set; }

        /// <summary>
        /// Registro C140
        /// </summary>
        public List<RegistroC140DTO> regC140 { get; set; }

        /// <summary>
        /// Registro C141
        /// </summary>
        public List<RegistroC141> regC141 { get; set; }

        /// <summary>
        /// Registro C160
        /// </summary>
        public List<RegistroC160> regC160 { get; set; }

        /// <summary>
        /// Registro C170
        /// </summary>
        public List<RegistroC170DTO> regC170 { get; set; }

        /// <summary>
        /// Registro C190
        /// </summary>
        public List<RegistroC190> regC190 { get; set; }

        /// <summary>
        /// Registro C195
        /// </summary>
        public List<RegistroC195DTO> regC195 { get; set; }

        /// <summary>
        /// Registro C197
        /// </summary>
        public List<RegistroC197> regC197 { get; set; }

        /// <summary>
        /// Registro 0150 
        /// </summary>
        public List<Registro0150> reg0150 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroC100DTO()
        {
            // Every child list starts empty rather than null, so code that fills or reads this
            // group can call Add or iterate without a null check. The parent record regC100 is not
            // created here and stays null until it is assigned.
            regC101 = new List<RegistroC101>();
            regC110 = new List<RegistroC110DTO>();
            regC113 = new List<RegistroC113>();
            regC115 = new List<RegistroC115>();
            regC116 = new List<RegistroC116>();
            regC120 = new List<RegistroC120>();
            regC140 = new List<RegistroC140DTO>();
            regC141 = new List<RegistroC141>();
            regC160 = new List<RegistroC160>();
            regC170 = new List<RegistroC170DTO>();
            regC190 = new List<RegistroC190>();
            regC195 = new List<RegistroC195DTO>();
            regC197 = new List<RegistroC197>();
            // The 0150 records travel with the C100 group, so the participants it refers to are
            // available next to it.
            reg0150 = new List<Registro0150>();
        }
    }

    /// <summary>
    /// Pairs a C110 record with its C113 children. The regC110 record itself stays null until it is
    /// set.
    /// </summary>
    public class RegistroC110DTO
    {
        /// <summary>
        /// Registro C110
        /// </summary>
        public RegistroC110 regC110 { get; set; }

        /// <summary>
        /// Registro C113
        /// </summary>
        public List<RegistroC113> regC113 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroC110DTO()
        {
            regC113 = new List<RegistroC113>();
        }
    }

    /// <summary>
    /// Pairs a C140 record with its C141 children. The regC140 record itself stays null until it is
    /// set.
    /// </summary>
    public class RegistroC140DTO
    {
        /// <summary>
        /// Registro C140
        /// </summary>
        public RegistroC140 regC140 { get; set; }

        /// <summary>
        /// Registro C141
        /// </summary>
        public List<RegistroC141> regC141 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroC140DTO()
        {
            regC141 = new List<RegistroC141>();
        }
    }

    /// <summary>
    /// Holds one C170 item together with its child records and the 0190 and 0200 records that sit
    /// alongside it.
    /// </summary>
    public class RegistroC170DTO
    {
        /// <summary>
        /// Registro C170
        /// </summary>
        public RegistroC170 regC170 { get; set; }

        /// <summary>
        /// Registro C171
        /// </summary>
        public List<RegistroC171> regC171 { get; set; }

        /// <summary>
        /// Registro C172
        /// </summary>
        public List<RegistroC172> regC172 { get; set; }

        /// <summary>
        /// Registro C173
        /// </summary>
        public List<RegistroC173> regC173 { get; set; }

        /// <summary>
        /// Registro C174
        /// </summary>
        public List<RegistroC174> regC174 { get; set; }

        /// <summary>
        /// Registro C175
        /// </summary>
        public List<RegistroC175> regC175 { get; set; }

        /// <summary>
        /// Registro C176
        /// </summary>
        public List<RegistroC176> regC176 { get; set; }

        /// <summary>
        /// Registro C179
        /// </summary>
        public List<RegistroC179> regC179 { get; set; }

        /// <summary>
        /// Registro 0190 
        /// </summary>
        public List<Registro0190> reg0190 { get; set; }

        /// <summary>
        /// Registro 0200 
        /// </summary>
        public List<Registro0200> reg0200 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroC170DTO()
        {
            regC171 = new List<RegistroC171>();
            regC172 = new List<RegistroC172>();
            regC173 = new List<RegistroC173>();
            regC174 = new List<RegistroC174>();
            regC175 = new List<RegistroC175>();
            regC176 = new List<RegistroC176>();
            regC179 = new List<RegistroC179>();
            // The 0190 and 0200 lists start empty here just like the C17x lists, so each item
            // carries its own, possibly duplicated, set of these records.
            reg0190 = new List<Registro0190>();
            reg0200 = new List<Registro0200>();
        }
    }

    /// <summary>
    /// Pairs a C195 record with its C197 children. The regC195 record itself stays null until it is
    /// set.
    /// </summary>
    public class RegistroC195DTO
    {
        /// <summary>
        /// Registro C195
        /// </summary>
        public RegistroC195 regC195 { get; set; }

        /// <summary>
        /// Registro C197
        /// </summary>
        public List<RegistroC197> regC197 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroC195DTO()
        {
            regC197 = new List<RegistroC197>();
        }
    }
}
