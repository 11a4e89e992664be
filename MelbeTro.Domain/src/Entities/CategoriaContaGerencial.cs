/*
 * Holds a company's management-account category, marked as revenue or expense. The constructor
 * runs five public setters in order. Only the company id and the description are checked; the
 * notes, the revenue/expense code and the active flag are stored as given.
 */
namespace MelbeTro.Domain.Entities
{
    using MelbeTro.Domain.Enuns;

    using MelbeTro.Helpers;

    using System.Runtime.Serialization;

    [DataContract]
    public class CategoriaContaGerencial : EntidadeSincro
    {
        /// <summary>
        /// Not set by the constructor; it keeps its default until assigned.
        /// </summary>
        [DataMember]
        public long ctc_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

        [DataMember]
        public string ctc_descricao { get; private set; }

        [DataMember]
        public string ctc_observacoes { get; private set; }

        /// <summary>
        /// Holds the ReceitaDespesa value as a plain int, cast in the constructor.
        /// </summary>
        [DataMember]
        public int ctc_receitadespesa { get; private set; }

        [DataMember]
        public bool ctc_ativa { get; private set; }

        public virtual Empresa Empresa { get; set; }

        protected CategoriaContaGerencial() { }

        public CategoriaContaGerencial(int idEmpresa, string descricao, string observacoes, ReceitaDespesa receitaDespesa, bool categoriaContaGerencialAtivo)
        {
            this.SetEmp_id(idEmpresa);
            this.SetCtc_descricao(descricao);
            this.SetCtc_observacoes(observacoes);
            // The enum is cast to int here because the setter takes an int.
            this.SetCtc_receitaDespesa((int)receitaDespesa);
            this.SetCtc_ativa(categoriaContaGerencialAtivo);
        }

        public void SetEmp_id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "O código da empresa deve ser informado!");
            this.emp_id = idEmpresa;
        }

        public void SetCtc_descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição deve ser informada!");
            this.ctc_descricao = descricao;
        }

        public void SetCtc_observacoes(string observacoes)
        {
            // Null or empty notes are accepted.
            this.ctc_observacoes = observacoes;
        }

        /// <summary>
        /// Takes any int, so a value outside ReceitaDespesa can be stored when this is called
        /// directly instead of through the constructor.
        /// </summary>
        public void SetCtc_receitaDespesa(int receitaDespesa)
        {
            this.ctc_receitadespesa = receitaDespesa;
        }

        public void SetCtc_ativa(bool categoriaContaGerencialAtivo)
        {
            this.ctc_ativa = categoriaContaGerencialAtivo;
        }
    }
}
