/*
 * Describes an ICMS tax exception for a location and destination UF. It stores the CST and CSOSN
 * codes, an optional base-reduction percentage, an ICMS rate and a deferral percentage. The
 * constructor calls one setter per field in a fixed order. The id, type, UF and both code setters
 * run a Guard check first; the three percentage setters store their value as given. The reference
 * properties connect the exception to its location, codes, operations, products and clients.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ExcecaoTributaria : EntidadeSincro
    {        
        /// <summary>
        /// The only member marked [DataMember], so serializing an instance writes ext_id alone. Its
        /// setter is private and no method here assigns it.
        /// </summary>
        [DataMember]
        public int ext_id { get; private set; }

        public Int64 loc_id { get; private set; }

        /// <summary>
        /// Plain int with no enum, checked by the same Guard.ParaIdValido call used for ids.
        /// </summary>
        public int ext_tipo { get; private set; }

        public string ext_ufdestino { get; private set; }

        public string cst_id { get; private set; }

        public string cso_id { get; private set; }

        public Decimal? ext_percReducaoBC { get; private set; }

        public Decimal? ext_aliquotaicms { get; private set; }

        public Decimal? ext_percdiferimento { get; private set; }


        //Referências
        public virtual Local local { get; set; }

        public virtual CstIcms CstIcms { get; set; }

        public virtual Csosn Csosn { get; set; }  

        public virtual ICollection<OperacaoFiscal> OperacoesFiscais { get; set; }

        public virtual ICollection<Produto> Produtos { get; set; }

        public virtual ICollection<Cliente> Clientes { get; set; }
        
        
        //Mapeamentos entity
        protected ExcecaoTributaria() { }


        //Método construtor
        public ExcecaoTributaria(Int64 codigoLocal, int tipoExcecao, string ufDestino, string cstIcms, string csoIcms, decimal? percentualRedBC, decimal? aliquotaIcms, decimal? percentualDiferimento)
        {
            // Runs in declaration order. A check that does not return normally stops construction
            // before the later fields are set.
            SetLoc_Id(codigoLocal);
            SetExt_Tipo(tipoExcecao);
            SetExt_UfDestino(ufDestino);
            SetExt_CstId(cstIcms);
            SetExt_CsoId(csoIcms);
            SetExt_percBcReduzida(percentualRedBC);
            SetExt_AliquotaIcms(aliquotaIcms);
            SetExt_PercentualDiferimento(percentualDiferimento);
        }


        public void SetLoc_Id(Int64 codigoLocal)
        {
            Guard.ParaIdValido(codigoLocal, "O código do Local é obrigatório");
            this.loc_id = codigoLocal;
        }

        public void SetExt_Tipo(int tipoExcecao)
        {
            Guard.ParaIdValido(tipoExcecao, "O Tipo de Exceção é Obrigatório");
            this.ext_tipo = tipoExcecao;
        }

        public void SetExt_UfDestino(string ufDestino)
        {
            Guard.ParaNullOuEmBranco(ufDestino, "A UF do Destino é Obrigatória");
            this.ext_ufdestino = ufDestino;
        }

        public void SetExt_CstId(string cstIcms)
        {
            // SetExt_CsoId runs the same blank check, so the constructor needs both a CST and a
            // CSOSN string, not one or the other.
            Guard.ParaNullOuEmBranco(cstIcms, "A CST do ICMS é Obrigatória");
            this.cst_id = cstIcms;
        }

        public void SetExt_CsoId(string csoIcms)
        {
            Guard.ParaNullOuEmBranco(csoIcms, "A CSOSN do ICMS é Obrigatória");
            this.cso_id = csoIcms;
        }

        /// <summary>
        /// Null is accepted, and there is no range check, so any decimal is stored. The ICMS rate
        /// and deferral setters work the same way.
        /// </summary>
        public void SetExt_percBcReduzida(decimal? percentualReducaoBC)
        {            
            this.ext_percReducaoBC = percentualReducaoBC;
        }

        public void SetExt_AliquotaIcms(decimal? aliquotaIcms)
        {            
            this.ext_aliquotaicms = aliquotaIcms;
        }

        public void SetExt_PercentualDiferimento(decimal? percentualDiferimento)
        {            
            this.ext_percdiferimento = percentualDiferimento;
        }
    }
}
