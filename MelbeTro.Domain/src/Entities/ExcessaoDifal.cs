/*
 * Holds a DIFAL exception for a company, an NCM and a destination UF, with a base-reduction
 * percentage, a rate and two flags. The constructor calls each setter in order. The ids pass
 * Guard.ParaIdValido, the UF passes Guard.ParaNullOuEmBranco, and both percentages pass
 * Guard.ParaValorNegativo before storage. The flags are stored as given.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ExcessaoDifal
    {
        /// <summary>
        /// A long key with a public setter and no validation, while emp_id is an int.
        /// </summary>
        [DataMember]
        public long exd_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

        [DataMember]
        public long ncm_id { get; private set; }

        [DataMember]
        public string exd_ufdestino { get; private set; }

        [DataMember]
        public decimal exd_percreducaobc { get; private set; }

        [DataMember]
        public decimal exd_percaliquota { get; private set; }

        [DataMember]
        public bool exd_isento { get; private set; }

        [DataMember]
        public bool exd_ativo { get; private set; }


        //Referências
        public virtual Empresa Empresa { get; set; }

        public virtual Ncm Ncm { get; set; }
               

        //Mapeamento entity framework
        protected ExcessaoDifal() { }

        //Método construtor
        public ExcessaoDifal(int idEmpresa, long idNcm, string ufDestino, decimal percentualReducaoBc,
            decimal percentualAliquota, bool isento, bool ativo)
        {
            SetEmp_id(idEmpresa);
            SetNcm_id(idNcm);
            SetExd_ufDestino(ufDestino);
            SetExd_percentualReducaoBc(percentualReducaoBc);
            SetExd_percentualAliquota(percentualAliquota);
            SetExd_isento(isento);
            SetExd_ativo(ativo);
        }

        public void SetEmp_id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "O codigo da empresa é invalido!");
            this.emp_id = idEmpresa;
        }

        public void SetNcm_id(long idNcm)
        {
            Guard.ParaIdValido(idNcm, "O codigo do NCM é invalido!");
            this.ncm_id = idNcm;
        }

        public void SetExd_ufDestino(string ufDestino)
        {
            Guard.ParaNullOuEmBranco(ufDestino, "A UF destino deve ser informada!");
            this.exd_ufdestino = ufDestino;
        }

        public void SetExd_percentualReducaoBc(decimal percentualReducaoBc)
        {
            // The same check is applied to the rate below; it sets no upper limit, so values above
            // 100 pass here.
            Guard.ParaValorNegativo(percentualReducaoBc, "O percentual da redução da base de calculo não é válido!");
            this.exd_percreducaobc = percentualReducaoBc;
        }

        public void SetExd_percentualAliquota(decimal percentualAliquota)
        {
            Guard.ParaValorNegativo(percentualAliquota, "O percentual da aliquota não é válido!");
            this.exd_percaliquota = percentualAliquota;
        }

        public void SetExd_isento(bool isento)
        {
            // Stored independently of the percentages; nothing here relates isento to the rate
            // values.
            this.exd_isento = isento;
        }

        public void SetExd_ativo(bool ativo)
        {
            this.exd_ativo = ativo;
        }
    }
}
