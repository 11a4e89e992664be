/*
 * Carries an employee record together with the person data tied to its pes_id, so one object holds
 * both the fun_ fields and the pef_ fields plus lists of contacts and extra fields. No property
 * has an initializer, so every reference and nullable field starts out null.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class Funcionario
    {
        public long? fun_id { get; set; }
        public long? pes_id { get; set; }
        /// <summary>
        /// Not nullable, so an instance built without setting it reads as inactive (false).
        /// </summary>
        public bool fun_ativo { get; set; }
        public DateTime? fun_dataadmissao { get; set; }
        public DateTime? fun_datademissao { get; set; }
        public int? fun_codigonafolha { get; set; }
        public decimal? fun_valorcustohora { get; set; }
        public decimal? fun_valorcustomes { get; set; }
        /// <summary>
        /// Holds only an id; the supervisor property below can carry the full record, and nothing
        /// here keeps the two in step.
        /// </summary>
        public long? codigoSupervisor { get; set; }
        public Funcionario supervisor { get; set; }
        public string pes_nome { get; set; }
        public string pef_sexo { get; set; }
        public string pef_rg { get; set; }
        public string pef_rgorgaoexpedidor { get; set; }
        public string pef_rguf { get; set; }
        public string pef_nomemae { get; set; }
        public string pef_nomepai { get; set; }
        public string pef_apelido { get; set; }
        public string pef_cpf { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public DateTime? pef_rgdataexpedicao { get; set; }
        public DateTime? pef_dataalteracao { get; set; }
        public int? ecv_id { get; set; }
        public int? pef_codigocidadenascimento { get; set; }
        public decimal? pef_renda { get; set; }
        public string camposAdicionais { get; set; }
        /// <summary>
        /// These lists start as null, not empty, so callers must check before iterating or adding.
        /// </summary>
        public List<PessoaEndereco> listaEnderecos { get; set; }
        public List<PessoaEmail> emails { get; set; }
        public List<PessoaOutroContato> listaOutrosContatos { get; set; }
        public List<PessoaTelefone> listaTelefones { get; set; }
        public List<PessoaNacionalidade> listaNacionalidade { get; set; }
        public List<PessoaOcupacao> listaOcupacao { get; set; }
        public List<FuncionarioCampoPersonalizado> funcionarioCampoPersonalizado { get; set; }
    }
}
