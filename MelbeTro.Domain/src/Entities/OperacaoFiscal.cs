/*
 * Holds a fiscal operation's settings: its owning local, operation type, managerial account and
 * description. It also holds flags for which taxes and extras are calculated: ICMS, ISSQN,
 * PIS/COFINS, IPI, ICMS-ST, commission and retention. The constructor sends every argument through
 * its Set method in order. The ids and the description pass Guard checks, and the two enum
 * arguments are cast to int and range-checked. No method here assigns ope_notaimportacao,
 * ope_notaprodutorrural, cbf_id, ope_observacao, ope_gerarespelho, ope_naoregistraestoque,
 * ope_tipolancamento, ope_codigo or trb_id, so a constructed instance keeps their defaults.
 * Related rows are reached through the virtual navigation properties and collections.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{

    [DataContract]
    public class OperacaoFiscal : EntidadeSincro
    {
        [DataMember]
        public long ope_id { get; set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public int tip_id { get; private set; }

        [DataMember]
        public long ctg_id { get; private set; }

        [DataMember]
        public string ope_descricao { get; private set; }

        [DataMember]
        public bool ope_ativo { get; private set; }

        [DataMember]
        public bool ope_calculaicms { get; private set; }

        [DataMember]
        public bool ope_calculaissqn { get; private set; }

        [DataMember]
        public bool ope_calculapiscofins { get; private set; }

        [DataMember]
        public bool ope_calculaipi { get; private set; }

        [DataMember]
        public bool ope_calculaicmsst { get; private set; }

        [DataMember]
        public int ope_indicadorpresenca { get; private set; }

        [DataMember]
        public bool ope_alteracontagerencial { get; private set; }

        [DataMember]
        public bool ope_calculacomissao { get; private set; }

        [DataMember]
        public int ope_tipoprecoutilizar { get; private set; }

        /// <summary>
        /// Nullable and stored by SetPis_Id without any check, unlike the required ids above;
        /// icm_id follows the same rule.
        /// </summary>
        [DataMember]
        public long? pis_id { get; private set; }

        [DataMember]
        public long? icm_id { get; private set; }

        [DataMember]
        public bool ope_calcularetencao { get; private set; }

        [DataMember]
        public bool ope_notaimportacao { get; private set; }

        [DataMember]
        public bool ope_notaprodutorrural { get; private set; }

        [DataMember]
        public long? cbf_id { get; private set; }

        [DataMember]
        public string ope_observacao { get; private set; }

        [DataMember]
        public bool? ope_gerarespelho { get; private set; }

        [DataMember]
        public bool? ope_naoregistraestoque { get; private set; }

        [DataMember]
        public int? ope_tipolancamento { get; private set; }

        /// <summary>
        /// Has a public setter, like ltp_id and ope_selecionalistapreco. These can be assigned
        /// directly without a Set method, and the constructor leaves them null.
        /// </summary>
        [DataMember]
        public long? pcc_id { get; set; }

        [DataMember]
        public long ope_codigo { get; private set; }

        [DataMember]
        public long? trb_id { get; private set; }

        [DataMember]
        public long? ltp_id { get; set; }

        [DataMember]
        public int? ope_selecionalistapreco { get; set; }



        public virtual Local Local { get; set; }
        public virtual ListaPreco ListaPreco { get; set; }
        public virtual TipoOperacao TipoOperacao { get; set; }
        public virtual TributacaoPisCofins TributacaoPisCofins { get; set; }
        public virtual TributacaoIbsCbs TributacaoIbsCbs { get; set; }
        public virtual TributacaoIcms TributacaoIcms { get; set; }
        public virtual TabelaCbenef TabelaCbenef { get; set; }
        public virtual PlanoContaContabil PlanoContaContabil { get; set; }
        public virtual ICollection<OperacaoCfop> OperacoesCfops { get; set; }
        public virtual ICollection<OperacaoFiscalConf> OperacoesFiscaisConf { get; set; }
        public virtual ICollection<NotaFiscal> NotasFiscais { get; set; }
        public virtual ICollection<ExcecaoTributaria> ExcecoesTributarias { get; set; }
        public virtual ICollection<ParametrosEmpresa> ParametrosEmpresas { get; set; }

        /// <summary>
        /// Runs no Set method, so ids, description and the two range checks are not applied to
        /// instances created here.
        /// </summary>
        protected OperacaoFiscal() { }

        /// <summary>
        /// indicadorPresenca and tipoPrecoUtilizar arrive as enums and are cast to their underlying
        /// ints below, so their Set methods receive plain integers. calculaRetencao is optional and
        /// defaults to false.
        /// </summary>
        public OperacaoFiscal(long idLocal, int idTipoOperacao, long idContaGerencial, string descricaoOperacaoFiscal, bool operacaoFiscalAtiva,
            bool calcularIcms, bool calcularIssqn, bool calcularPisCofins, bool calcularIpi, bool calcularIcmsSt, IndicadorPresenca indicadorPresenca,
            bool alteraContaGerencial, bool calculaComissao, long? codigoPisCofins, TipoPrecoUtilizar tipoPrecoUtilizar, long? codigoIcms, bool calculaRetencao = false
            )
        {
            SetLoc_id(idLocal);
            SetTip_id(idTipoOperacao);
            SetCtg_id(idContaGerencial);
            SetOpe_descricao(descricaoOperacaoFiscal);
            SetOpe_ativo(operacaoFiscalAtiva);
            SetOpe_calculaIcms(calcularIcms);
            SetOpe_calculaIssqn(calcularIssqn);
            SetOpe_calculaPisCofins(calcularPisCofins);
            SetOpe_calculaIpi(calcularIpi);
            SetOpe_calculaIcmsSt(calcularIcmsSt);
            SetOpe_indicadorpresenca((int)indicadorPresenca);
            SetOpe_alteracontagerencial(alteraContaGerencial);
            SetOpe_calculaComissao(calculaComissao);
            SetOpe_tipoPrecoUtilizar((int)tipoPrecoUtilizar);
            SetPis_Id(codigoPisCofins);
            SetIcm_id(codigoIcms);
            SetOpe_calculaRetencao(calculaRetencao);
        }

        public void SetLoc_id(long idLocal)
        {
            // Each required id (local, operation type, managerial account) goes through
            // Guard.ParaIdValido before it is assigned.
            Guard.ParaIdValido(idLocal, "O código do local é inválido!");
            loc_id = idLocal;
        }

        public void SetTip_id(int idTipoOperacao)
        {
            Guard.ParaIdValido(idTipoOperacao, "O tipo de operação é inválido!");
            tip_id = idTipoOperacao;
        }

        public void SetCtg_id(long idContaGerencial)
        {
            Guard.ParaIdValido(idContaGerencial, "A conta gerencial deve ser informada!");
            ctg_id = idContaGerencial;
        }

        public void SetOpe_descricao(string descricaoOperacaoFiscal)
        {
            // The description is checked by the null-or-blank guard before storage.
            Guard.ParaNullOuEmBranco(descricaoOperacaoFiscal, "A descrição da operação fiscal deve ser informada!");
            ope_descricao = descricaoOperacaoFiscal;
        }

        public void SetOpe_ativo(bool operacaoFiscalAtiva)
        {
            ope_ativo = operacaoFiscalAtiva;
        }

        public void SetOpe_calculaIcms(bool calcularIcms)
        {
            ope_calculaicms = calcularIcms;
        }

        public void SetOpe_calculaIssqn(bool calcularIssqn)
        {
            ope_calculaissqn = calcularIssqn;
        }

        public void SetOpe_calculaPisCofins(bool calcularPisCofins)
        {
            ope_calculapiscofins = calcularPisCofins;
        }

        public void SetOpe_calculaIpi(bool calcularIpi)
        {
            ope_calculaipi = calcularIpi;
        }

        public void SetOpe_calculaIcmsSt(bool calcularIcmsSt)
        {
            ope_calculaicmsst = calcularIcmsSt;
        }

        public void SetOpe_indicadorpresenca(int indicadorPresenca)
        {
            // The guard receives four bounds, 0, 4, 9 and 9, instead of a single pair. The value
            // is either the cast IndicadorPresenca from the constructor or an int passed by a
            // direct caller.
            Guard.ValidarValoresEntre(indicadorPresenca, 0, 4, 9, 9, "O indicador de presença é inválido!");
            ope_indicadorpresenca = indicadorPresenca;
        }

        public void SetOpe_alteracontagerencial(bool alteraContaGerencial)
        {
            ope_alteracontagerencial = alteraContaGerencial;
        }

        public void SetOpe_calculaComissao(bool calculaComissao)
        {
            ope_calculacomissao = calculaComissao;
        }

        public void SetOpe_tipoPrecoUtilizar(int tipoPrecoUtilizar)
        {
            // Bounded with the four values 0, 1, 2 and 3 by the same multi-bound guard used for
            // the presence indicator.
            Guard.ValidarValoresEntre(tipoPrecoUtilizar, 0, 1, 2, 3, "O tipo de preço é inválido!");
            ope_tipoprecoutilizar = tipoPrecoUtilizar;
        }

        public void SetPis_Id(long? codigoPisCofins)
        {
            pis_id = codigoPisCofins;
        }

        public void SetIcm_id(long? codigoIcms)
        {
            icm_id = codigoIcms;
        }

        public void SetOpe_calculaRetencao(bool calculaRetencao)
        {
            // When the constructor's optional argument is omitted, this stores false.
            ope_calcularetencao = calculaRetencao;
        }
    }
}
