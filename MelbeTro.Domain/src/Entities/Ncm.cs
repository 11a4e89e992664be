/*
 * Holds an NCM entry that belongs to one company. It carries a value-object code, an optional IPI
 * exception and percentage, a description, an active flag, and CST IPI codes for entry and exit.
 * The public constructor sends each argument through its setter. The company id, description and
 * both CST codes are validated, while code, exception, percentage and active flag are stored as
 * given. MvaOrigemDestino rows and Produto records point back to this entity through the
 * collections below.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Ncm : EntidadeSincro
    {
        /// <summary>
        /// The constructor never assigns ncm_id, so new instances keep 0 until it is set from
        /// outside.
        /// </summary>
        [DataMember]
        public long ncm_id { get; set; }
        [DataMember]
        public string cip_entrada { get; private set; }
        [DataMember]
        public string cip_saida { get; private set; }
        [DataMember]
        public int emp_id { get; private set; }
        /// <summary>
        /// The code is an NCM value object, not a string, and SetNcm_codigo stores it with no
        /// check.
        /// </summary>
        [DataMember]
        public NCM ncm_codigo { get; private set; }
        [DataMember]
        public string ncm_extipi { get; private set; }
        [DataMember]
        public string ncm_descricao { get; private set; }
        [DataMember]
        public decimal? ncm_percentual { get; private set; }
        [DataMember]
        public bool ncm_ativo { get; private set; }

        #region Relacionamentos

        public virtual Empresa Empresa { get; set; }

        /// <summary>
        /// Both navigations point to CstIpiNcm, so each needs a ForeignKey attribute naming its own
        /// string column; without them Entity Framework could not tell the entry relationship from
        /// the exit relationship.
        /// </summary>
        [ForeignKey("cip_entrada")]
        public virtual CstIpiNcm CstIpiNcmEntrada { get; set; }
        [ForeignKey("cip_saida")]
        public virtual CstIpiNcm CstIpiNcmSaida { get; set; }



        /// <summary>
        /// Like Produtos, this collection is not initialized by either constructor, so it stays
        /// null until assigned.
        /// </summary>
        public virtual ICollection<MvaOrigemDestino> MvaOrigensDestinos { get; set; }

        public virtual ICollection<Produto> Produtos { get; set; }

        #endregion

        /// <summary>
        /// Construtor protegido para o Entity Framework
        /// </summary>
        protected Ncm()
        {
        }

        /// <summary>
        /// Cria uma nova instacia da classe Ncm
        /// </summary>
        /// <param name="cstEntrada"></param>
        /// <param name="cstSaida"></param>
        /// <param name="idEmpresa"></param>
        /// <param name="codigoNCM"></param>
        /// <param name="excecaoNcm"></param>
        /// <param name="descricaoNcm"></param>
        /// <param name="percentualNcm"></param>
        public Ncm(
            int idEmpresa,
            NCM codigoNCM,
            string excecaoNcm,
            string descricaoNcm,
            decimal? percentualNcm,
            string cstEntrada,
            string cstSaida,
            bool ncmAtivo
            )
        {

            // The company id is validated first and the CST codes last; the active flag is taken
            // exactly as passed.
            this.SetEmp_id(idEmpresa);
            this.SetNcm_codigo(codigoNCM);
            this.SetNcm_extipi(excecaoNcm);
            this.SetNcm_descricao(descricaoNcm);
            this.SetNcm_percentual(percentualNcm);
            this.SetCip_entrada(cstEntrada);
            this.SetCip_saida(cstSaida);
            this.SetNcm_ativo(ncmAtivo);
        }

        public void SetCip_entrada(string cipEntrada)
        {
            // Both CST IPI codes must be non-blank, because each one is the foreign key for a
            // required CstIpiNcm navigation.
            Guard.ParaNullOuEmBranco(cipEntrada, "O código CST IPI Entrada deve ser informado!");
            this.cip_entrada = cipEntrada;
        }
        public void SetCip_saida(string cipSaida)
        {
            Guard.ParaNullOuEmBranco(cipSaida, "O código CST IPI Saida deve ser informado!");
            this.cip_saida = cipSaida;
        }

        public void SetEmp_id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "O código da empresa deve ser informado!");
            this.emp_id = idEmpresa;
        }

        public void SetNcm_codigo(NCM codigoNCM)
        {
            this.ncm_codigo = codigoNCM;
        }

        public void SetNcm_extipi(string excecaoNcm)
        {
            // The IPI exception may be null or empty, as no check runs before it is stored.
            this.ncm_extipi = excecaoNcm;
        }

        public void SetNcm_descricao(string descricaoNcm)
        {
            Guard.ParaNullOuEmBranco(descricaoNcm, "A descrição do NCM deve ser informada!");
            this.ncm_descricao = descricaoNcm;
        }

        public void SetNcm_percentual(decimal? percentualNcm)
        {
            this.ncm_percentual = percentualNcm;
        }

        public void SetNcm_ativo(bool ncmAtivo)
        {
            this.ncm_ativo = ncmAtivo;
        }
    }
}
