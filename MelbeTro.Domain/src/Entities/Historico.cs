/*
 * Models a company's standard description for financial entries. The constructor calls the setters
 * in a fixed order: company, description, entry type, then the active flag. Each setter is also
 * callable on its own, so an edit gets the same checks as creation. Only DataMember properties
 * belong to the contract; the Empresa navigation does not.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Histórico padrão dos lançamentos financeiros de uma empresa.
    /// </summary>
    [DataContract]
    public class Historico : EntidadeSincro
    {
        [DataMember]
        public long his_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string his_descricao { get; private set; }
        [DataMember]
        public int his_tipolancamento { get; private set; }
        [DataMember]
        public bool his_ativo { get; private set; }

        /// <summary>
        /// Empresa sits beside emp_id; setting one here does not change the other.
        /// </summary>
        public virtual Empresa Empresa { get; set; }

        // construtor do EF
        protected Historico()
        {
        }

        public Historico(int idEmpresa, string descricao, int tipoLancamento, bool ativo)
        {
            SetEmp_Id(idEmpresa);
            SetHis_Descricao(descricao);
            SetHis_TipoLancamento(tipoLancamento);
            SetHis_Ativo(ativo);
        }

        public void SetEmp_Id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "A empresa não foi informada!");
            emp_id = idEmpresa;
        }

        public void SetHis_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do histórico não foi informada!");
            Guard.ValidarTamanhoString(descricao, 100, "A descrição do histórico deve ter no máximo 100 caracteres!");
            his_descricao = descricao;
        }

        /// <summary>
        /// No range is checked on the entry type, so any int, zero or negative included, is stored.
        /// </summary>
        public void SetHis_TipoLancamento(int tipoLancamento)
        {
            his_tipolancamento = tipoLancamento;
        }

        public void SetHis_Ativo(bool ativo)
        {
            his_ativo = ativo;
        }
    }
}
