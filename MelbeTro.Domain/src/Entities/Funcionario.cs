/*
 * Holds one record keyed to a person id, with optional dates, two cost values, the code
 * fun_codigonafolha and, in fun_supervisor, the id of another Funcionario. The constructor runs
 * the setters in parameter order. Only the person id is guarded, and every nullable value may be
 * null. fun_supervisor stores only an id, while the Supervisor navigation holds the loaded record,
 * so the class refers back to its own type. fun_codigo has no setter method, so a constructed
 * instance leaves it null.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    using System;
    using System.Runtime.Serialization;
using System.Collections.Generic;

    [DataContract]
    public class Funcionario
    {
        [DataMember]
        public long fun_id { get; set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public DateTime? fun_dataadmissao { get; private set; }
        [DataMember]
        public DateTime? fun_datademissao { get; private set; }
        [DataMember]
        public decimal? fun_valorcustohora { get; private set; }
        [DataMember]
        public decimal? fun_valorcustomes { get; private set; }
        [DataMember]
        public bool fun_ativo { get; private set; }
        [DataMember]
        public int? fun_codigonafolha { get; private set; }
        [DataMember]
        public long? fun_supervisor { get; private set; }
        [DataMember]
        public long? fun_codigo { get; private set; }

        //EF
        public virtual Pessoa Pessoa { get; set; }

        /// <summary>
        /// Not virtual, unlike the other navigations, so EF lazy-loading proxies cannot load it on
        /// first access. It is filled only when loaded explicitly or eagerly.
        /// </summary>
        public Funcionario Supervisor { get; set; }

        public virtual ICollection<MotoristasMdfe> MotoristasMdfe { get; set; }

        public virtual ICollection<OrdemServicoEquipamento> OrdemServico { get; set; }

        /// <summary>
        /// Protected, so outside code has to use the constructor that guards the person id.
        /// </summary>
        protected Funcionario() { }

        public Funcionario(long pessoaId,
            DateTime? dataAdmissaoFuncionario, 
            DateTime? dataDemissaoFuncionario, 
            decimal? valorCustoHoraFuncionario,
            decimal? valorCustomes,
            bool funcionarioAtivoInativo,
            int? funcionarioCodigoFolha,
            long? funcionarioCodigoSupervisor)
        {
            SetFun_PessoaId(pessoaId);
            SetFun_DataAdmissaoFuncionario(dataAdmissaoFuncionario);
            SetFun_DataDemissaoFuncionario(dataDemissaoFuncionario);
            SetFun_ValorCustoHoraFuncionario(valorCustoHoraFuncionario);
            SetFun_ValorCustomesFuncionario(valorCustomes);
            SetFun_AtivoInativoFuncionario(funcionarioAtivoInativo);
            SetFun_CodigoFolhaFuncionario(funcionarioCodigoFolha);
            SetFun_CodigoSupervisorFuncionario(funcionarioCodigoSupervisor);            
        }

        public void SetFun_PessoaId(long pessoaId)
        {
            // The guard runs before the assignment; a rejected id leaves pes_id unchanged and
            // stops the constructor before any other field is set.
            Guard.ParaIdValido(pessoaId, "ID pessoa inválido !");

            this.pes_id = pessoaId;
        }

        public void SetFun_DataAdmissaoFuncionario(DateTime? dataAdmissaoFuncionario)
        {
            this.fun_dataadmissao = dataAdmissaoFuncionario;
        }

        /// <summary>
        /// Stored independently of the admission date, with no ordering check between the two.
        /// </summary>
        public void SetFun_DataDemissaoFuncionario(DateTime? dataDemissaoFuncionario)
        {
            this.fun_datademissao = dataDemissaoFuncionario;
        }

        public void SetFun_ValorCustoHoraFuncionario(decimal? valorCustoHoraFuncionario)
        {
            // fun_valorcustohora and fun_valorcustomes are set independently; neither is computed
            // from the other, and no sign check is applied.
            fun_valorcustohora = valorCustoHoraFuncionario;
        }

        public void SetFun_ValorCustomesFuncionario(decimal? valorCustomes)
        {
            fun_valorcustomes = valorCustomes;
        }

        public void SetFun_AtivoInativoFuncionario(bool funcionarioAtivoInativo)
        {
            this.fun_ativo = funcionarioAtivoInativo;
        }

        public void SetFun_CodigoFolhaFuncionario(int? funcionarioCodigoFolha)
        {
            this.fun_codigonafolha = funcionarioCodigoFolha;
        }

        public void SetFun_CodigoSupervisorFuncionario(long? funcionarioCodigoSupervisor)
        {
            // Only the id is stored; the Supervisor navigation is not updated here.
            this.fun_supervisor = funcionarioCodigoSupervisor;
        }
    }    
}
