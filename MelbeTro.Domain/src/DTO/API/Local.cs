/*
 * Carries a branch as it arrives from the interface, using value objects for the CNPJ, state
 * registration, e-mail and the responsible person's CPF, plus a nested Endereco. Two small wrapper
 * classes carry the ISSQN exigibility and taxpayer-type choices as a single key each. The file
 * also brings the company's tax regime and the manager password fields into the same object.
 */
using MelbeTro.Domain.ValueObjects;
using System;

namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Filial (local) da empresa como chega da interface, com o endereço aninhado.
    /// </summary>
    public class Local
    {
        /// <summary>
        /// loc_id is nullable, so the same shape can carry a branch that has no id yet.
        /// </summary>
        public long? loc_id { get; set; }
        public int emp_id { get; set; }
        public string loc_codigo { get; set; }
        public CNPJ loc_cnpj { get; set; }
        public string loc_descricao { get; set; }
        public string loc_nomefantasia { get; set; }
        public InscricaoEstadual loc_inscricaoestadual { get; set; }
        public string loc_inscricaomunicipal { get; set; }
        public Email loc_email { get; set; }
        public string loc_telefone { get; set; }
        public string loc_celular { get; set; }
        public string loc_numeroestabelecimento { get; set; }
        public string loc_pontoreferencia { get; set; }
        public string loc_complemento { get; set; }
        public string loc_responsavelestabelecimento { get; set; }
        public CPF loc_cpfresponsavel { get; set; }
        public bool loc_ativo { get; set; }
        public bool loc_matriz { get; set; }
        /// <summary>
        /// alteraMatriz is a separate flag next to loc_matriz, and this class does not tie the two
        /// together.
        /// </summary>
        public bool alteraMatriz { get; set; }
        public bool loc_substitutotributario { get; set; }
        public string loc_numeroinscrsubsttributario { get; set; }
        public string loc_numeroidentregistroempresa { get; set; }
        public string loc_numeroinscrjuntacomercial { get; set; }
        public DateTime? loc_datainscricaojuntacomercial { get; set; }
        public string loc_codigoatividadeeconomica { get; set; }
        public ChaveExigibilidadeIssqn loc_exigibilidadeissqn { get; set; }
        public decimal? loc_percaliquotaissqn { get; set; }
        public bool loc_incentivofiscalissqn { get; set; }
        public ChaveTipoContribuinte loc_tipocontribuinte { get; set; }
        public RegimeTributario emp_regimeTributario { get; set; }
        /// <summary>
        /// The current and the new manager password travel as plain strings in the same object.
        /// Nothing here compares or checks them.
        /// </summary>
        public string senhaGerencialAtual { get; set; }
        public string novaSenhaGerencial { get; set; }
        public Endereco endereco { get; set; }
    }

    /// <summary>
    /// key is nullable here, so a missing exigibility comes through as null.
    /// </summary>
    public class ChaveExigibilidadeIssqn
    {
        public int? key { get; set; }
    }

    /// <summary>
    /// Unlike the exigibility wrapper, this key is non-nullable, so an absent value reads 0.
    /// </summary>
    public class ChaveTipoContribuinte
    {
        public int key { get; set; }
    }
}
