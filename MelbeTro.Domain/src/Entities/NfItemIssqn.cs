/*
 * Holds the ISSQN figures of one invoice item as a data contract whose values change only through
 * its Set methods. The public constructor runs every setter in turn, and the same setters can be
 * called later to change one value under the same checks. Nullable amounts are checked only when
 * they have a value. Five codes are always passed to Guard.ParaNullOuEmBranco. The remaining
 * amounts, the process number and the incentive flag are stored as given.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemIssqn
    {
        #region Construtores
        /// <summary>
        /// Bypasses every setter, so an instance built this way keeps default values (a zero id and
        /// nulls) and no guard is applied.
        /// </summary>
        protected NfItemIssqn() { }

        /// <summary>
        /// None of these setters reads another field. The order of the calls only decides which
        /// check runs first.
        /// </summary>
        public NfItemIssqn(long idNotaFiscalItem, decimal? valorBaseCalculo, decimal? percentual, decimal? valorIssqn, string codigoMunicipio,
               string codigoListaServico, decimal? valorDeducao, decimal? valorOutrasRetencoes, decimal? descontoIncondicionado,
               decimal? descontoCondicionado, decimal? valorRetencao, ExigibilidadeIssqn exigibilidade, string codigoServico,
               string municipioIncidencia, string pais, string numeroProcesso, int? incentivoFiscal)
        {
            this.SetNfi_Id(idNotaFiscalItem);
            this.SetNfs_ValorBC(valorBaseCalculo);
            this.SetNfs_PercIssql(percentual);
            this.SetNfs_ValorIssqn(valorIssqn);
            this.SetNfs_CodigoMunicipioFatoGerador(codigoMunicipio);
            this.SetNfs_CodigoListaServico(codigoListaServico);
            this.SetNfs_ValorDeducao(valorDeducao);
            this.SetNfs_ValorOutrasRetencoes(valorOutrasRetencoes);
            this.SetNfs_DescontoIncondicionado(descontoIncondicionado);
            this.SetNfs_DescontoCondicionado(descontoCondicionado);
            this.SetNfs_ValorRetencaoIssqn(valorRetencao);
            // The enum is cast to its underlying int, so an instance built here always has a
            // non-null nfs_exigibilidadeissqn, even though the property and setter accept null.
            this.SetNfs_ExigibilidadeIssqn(((int)exigibilidade));
            this.SetNfs_CodigoServico(codigoServico);
            this.SetNfs_CodigoMunicipioIncidencia(municipioIncidencia);
            this.SetNfs_Codigopais(pais);
            this.SetNfs_NumeroProcesso(numeroProcesso);
            this.SetNfs_IncentivoFiscal(incentivoFiscal);
        }

        #endregion

        #region Propriedades
        /// <summary>
        /// This is the only property with a public setter, so it can be assigned without the
        /// ParaIdValido check that SetNfi_Id applies.
        /// </summary>
        [DataMember]
        public long nfi_id { get; set; }

        [DataMember]
        public decimal? nfs_valorbc { get; private set; }

        [DataMember]
        public decimal? nfs_percissqn { get; private set; }

        [DataMember]
        public decimal? nfs_valorissqn { get; private set; }

        [DataMember]
        public string nfs_codigomunicipiofatogerador { get; private set; }

        [DataMember]
        public string nfs_codigolistaservico { get; private set; }

        [DataMember]
        public decimal? nfs_valordeducao { get; private set; }

        [DataMember]
        public decimal? nfs_valoroutrasretencoes { get; private set; }

        [DataMember]
        public decimal? nfs_descontoincondicionado { get; private set; }

        [DataMember]
        public decimal? nfs_descontocondicionado { get; private set; }

        [DataMember]
        public decimal? nfs_valorretencaoissqn { get; private set; }

        [DataMember]
        public int? nfs_exigibilidadeissqn { get; private set; }

        [DataMember]
        public string nfs_codigoservico { get; private set; }

        [DataMember]
        public string nfs_codigomunicipioincidencia { get; private set; }

        [DataMember]
        public string nfs_codigopais { get; private set; }

        [DataMember]
        public string nfs_numeroprocesso { get; private set; }

        [DataMember]
        public int? nfs_incentivofiscal { get; private set; }

        [DataMember]
        public string nfs_ctribmun { get; private set; }

        [DataMember]
        public string nfs_cintcontrib { get; private set; }

        [DataMember]
        public string nfs_codigoindoperacao { get; private set; }

        #endregion

        #region Métodos

        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código do item da nota fiscal não foi informado!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNfs_ValorBC(decimal? valorBaseCalculo)
        {
            // A null base skips the guard and is stored as null; only a present value is checked.
            // The nullable value is turned into a plain decimal by formatting it to text and
            // parsing it back before it reaches Guard.ParaValorValido.
            if (valorBaseCalculo.HasValue)
                Guard.ParaValorValido(decimal.Parse(valorBaseCalculo.ToString()), "O valor da base de cálculo do ISSQN está inválido!");

            nfs_valorbc = valorBaseCalculo;
        }

        public void SetNfs_PercIssql(decimal? percentual)
        {
            // Same pattern as the base amount: null passes unchecked, and a present percentage
            // goes to Guard.ParaValorValido.
            if (percentual.HasValue)
                Guard.ParaValorValido(decimal.Parse(percentual.ToString()), "O percentual do ISSQN não foi informado!");

            nfs_percissqn = percentual;
        }

        public void SetNfs_ValorIssqn(decimal? valorIssqn)
        {
            // Same pattern again: only a present ISSQN amount is checked.
            if (valorIssqn.HasValue)
                Guard.ParaValorValido(decimal.Parse(valorIssqn.ToString()), "O valor do ISSQN não foi informado!");

            nfs_valorissqn = valorIssqn;
        }

        public void SetNfs_CodigoMunicipioFatoGerador(string codigoMunicipio)
        {
            // Required value: it is checked only by Guard.ParaNullOuEmBranco, with no format or
            // length check.
            Guard.ParaNullOuEmBranco(codigoMunicipio, "O código do município não foi informado!");
            nfs_codigomunicipiofatogerador = codigoMunicipio;
        }

        public void SetNfs_CodigoListaServico(string codigoListaServico)
        {
            Guard.ParaNullOuEmBranco(codigoListaServico, "O código da lista de serviço não foi informado!");
            nfs_codigolistaservico = codigoListaServico;
        }

        public void SetNfs_ValorDeducao(decimal? valorDeducao)
        {
            // The deduction, other withholdings, both discounts and the withheld amount are stored
            // without any check, so null, zero and negative values are all kept as given.
            nfs_valordeducao = valorDeducao;
        }

        public void SetNfs_ValorOutrasRetencoes(decimal? valorOutrasRetencoes)
        {
            nfs_valoroutrasretencoes = valorOutrasRetencoes;
        }

        public void SetNfs_DescontoIncondicionado(decimal? descontoIncondicionado)
        {
            nfs_descontoincondicionado = descontoIncondicionado;
        }

        public void SetNfs_DescontoCondicionado(decimal? descontoCondicionado)
        {
            nfs_descontocondicionado = descontoCondicionado;
        }

        public void SetNfs_ValorRetencaoIssqn(decimal? valorRetencao)
        {
            nfs_valorretencaoissqn = valorRetencao;
        }

        public void SetNfs_ExigibilidadeIssqn(int? exigibilidade)
        {
            // Takes a raw int?, so a caller outside the constructor can store null or a number
            // that matches no ExigibilidadeIssqn member.
            nfs_exigibilidadeissqn = exigibilidade;
        }

        public void SetNfs_CodigoServico(string codigoServico)
        {
            // Like the other required codes, this one is checked only for null or blank.
            Guard.ParaNullOuEmBranco(codigoServico, "O código do serviço não foi informado!");
            nfs_codigoservico = codigoServico;
        }

        public void SetNfs_CodigoMunicipioIncidencia(string municipioIncidencia)
        {
            Guard.ParaNullOuEmBranco(municipioIncidencia, "O código do município de incidência não foi informado!");
            nfs_codigomunicipioincidencia = municipioIncidencia;
        }

        public void SetNfs_Codigopais(string pais)
        {
            // The country code is required in the same way and is stored exactly as given.
            Guard.ParaNullOuEmBranco(pais, "O código do país não foi informado!");
            nfs_codigopais = pais;
        }

        public void SetNfs_NumeroProcesso(string numeroProcesso)
        {
            // The process number and the incentive flag are optional and are kept as given, null
            // included.
            nfs_numeroprocesso = numeroProcesso;
        }

        public void SetNfs_IncentivoFiscal(int? incentivoFiscal)
        {
            nfs_incentivofiscal = incentivoFiscal;
        }

        #endregion
    }
}
