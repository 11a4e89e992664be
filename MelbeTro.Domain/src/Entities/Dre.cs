/*
 * Describes an entry in a per-company tree: each Dre carries an optional parent id (dre_pai, with
 * DrePai as its navigation), a structured code, a description and an analytic/synthetic flag
 * stored as an int. The constructor runs the setters in order and guards the company id, the code
 * and the description. A null parent id is accepted.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    using System.Runtime.Serialization;

    [DataContractAttribute]
    public class Dre
    {
        [DataMemberAttribute]
        public long dre_id { get; set; }

        [DataMemberAttribute]
        public int emp_id { get; private set; }

        [DataMemberAttribute]
        public long? dre_pai { get; private set; }

        [DataMemberAttribute]
        public string dre_codigoestruturado { get; private set; }

        [DataMemberAttribute]
        public string dre_descricao { get; private set; }

        [DataMemberAttribute]
        public int dre_analiticosintetico { get; private set; }

        // Propriedades de navegação
        public virtual Empresa Empresa { get; set; }

        public virtual Dre DrePai { get; set; }

        protected Dre() { }

        public Dre(int idEmpresa, int? idDrePai, string codigoEstruturado, string descricao, AnaliticoSintetico analiticoSintetico)
        {
            SetEmp_id(idEmpresa);
            SetDre_pai(idDrePai);
            SetDre_codigoestruturado(codigoEstruturado);
            SetDre_descricao(descricao);
            // The enum is cast to its underlying int because the setter and the field are plain
            // ints; the setter does not check that the int names a defined AnaliticoSintetico
            // value.
            SetDre_analiticosintetico((int)analiticoSintetico);
        }

        public void SetEmp_id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "O código da empresa deve ser informado!");

            emp_id = idEmpresa;
        }

        /// <summary>
        /// Takes int? although dre_pai is long?, so parent ids set here stay within int range; null
        /// is stored as is.
        /// </summary>
        public void SetDre_pai(int? idDrePai)
        {
            dre_pai = idDrePai;
        }

        public void SetDre_codigoestruturado(string codigoEstruturado)
        {
            Guard.ParaNullOuEmBranco(codigoEstruturado, "O código estruturado deve ser informado!");

            dre_codigoestruturado = codigoEstruturado;
        }

        public void SetDre_descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição deve ser informada!");

            dre_descricao = descricao;
        }

        public void SetDre_analiticosintetico(int analiticoSintetico)
        {
            dre_analiticosintetico = analiticoSintetico;
        }
    }
}
