/*
 * Holds one fiscal operation code: its code text, sub-code, description and twelve operation
 * flags. The public constructor sends every argument through its matching Set method, so
 * construction and later edits apply the same checks. Only the three text values are checked, by
 * the CFOP value object and Guard.ParaNullOuEmBranco, while every flag is stored as given. The
 * properties marked DataMember form the serialized contract, and OperacoesCfops links the code to
 * its OperacaoCfop entries.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Fiscal operation code with flags for the kinds of operation it covers; the flags are
    /// independent and may be combined.
    /// </summary>
    [DataContract]
    public class Cfop : EntidadeSincro
    {
        /// <summary>
        /// Unlike the other scalar members, the id has a public setter and is not set by the
        /// constructor, so a new instance keeps 0 until it is assigned from outside.
        /// </summary>
        [DataMember]
        public int cfo_id { get; set; }
        /// <summary>
        /// Stores the caller's string exactly as passed, not the CFOP object built to check it.
        /// </summary>
        [DataMember]
        public string cfo_cfop { get; private set; }
        [DataMember]
        public string cfo_subcfop { get; private set; }
        [DataMember]
        public string cfo_descricao { get; private set; }
        /// <summary>
        /// These seven flags can change only through their Set methods. Nothing checks them against
        /// each other, so a code may be marked as both sale and purchase.
        /// </summary>
        [DataMember]
        public bool cfo_venda { get; private set; }
        [DataMember]
        public bool cfo_compra { get; private set; }
        [DataMember]
        public bool cfo_devolucaovenda { get; private set; }
        [DataMember]
        public bool cfo_devolucaocompra { get; private set; }
        [DataMember]
        public bool cfo_transferenciasaida { get; private set; }
        [DataMember]
        public bool cfo_transferenciaentrada { get; private set; }
        [DataMember]
        public bool cfo_outros { get; private set; }
        /// <summary>
        /// These five flags have public setters, so they can be changed without the Set methods,
        /// unlike the flags above.
        /// </summary>
        [DataMember]
        public bool cfo_combustivel { get; set; }
        [DataMember]
        public bool cfo_servicotransporte { get; set; }
        [DataMember]
        public bool cfo_retorno { get; set; }
        [DataMember]
        public bool cfo_anulacaovalor { get; set; }
        [DataMember]
        public bool cfo_remessa { get; set; }



        /// <summary>
        /// Has no DataMember, so it is left out of the serialized contract. No constructor here
        /// initializes it, so it stays null until it is assigned.
        /// </summary>
        public virtual ICollection<OperacaoCfop> OperacoesCfops { get; set; }


        /// <summary>
        /// Used only for materialization; the code, sub-code and description checks are skipped.
        /// </summary>
        protected Cfop() { }

        public Cfop(string cfop,
                    string subCfop,
                    string cfopDescricao,
                    bool cfopVenda,
                    bool cfopCompra,
                    bool cfopDevolucaoVenda,
                    bool cfopDevolucaoCompra,
                    bool cfopTransferenciaSaida,
                    bool cfopTransferenciaEntrada,
                    bool cfopOutros,
                    bool cfopCombustivel,
                    bool cfopServicoTransporte,
                    bool cfopRetorno,
                    bool cfopAnulacaoValor,
                    bool cfopRemessa)
        {
            // The text setters run first, in argument order. If the code is invalid, construction
            // throws before the sub-code is checked, so the caller sees only the first failing
            // field, and no flag is ever assigned.
            SetCfo_Cfop(cfop);
            SetCfo_SubCfop(subCfop);
            SetCfo_CfopDescricao(cfopDescricao);
            SetCfo_CfopVenda(cfopVenda);
            SetCfo_CfopCompra(cfopCompra);
            SetCfo_CfopDevolucaoVenda(cfopDevolucaoVenda);
            SetCfo_CfopDevolucaoCompra(cfopDevolucaoCompra);
            SetCfo_CfopTransferenciaSaida(cfopTransferenciaSaida);
            SetCfo_CfopTransferenciaEntrada(cfopTransferenciaEntrada);
            SetCfo_CfopOutros(cfopOutros);
            // These five flags also have public setters, but the constructor still assigns them
            // through the Set methods, keeping the same path as the flags above.
            SetCfo_CfopCombustivel(cfopCombustivel);
            SetCfo_CfopServicoTransporte(cfopServicoTransporte);
            SetCfo_CfopRetorno(cfopRetorno);
            SetCfo_AnulacaoValor(cfopAnulacaoValor);
            SetCfo_Remessa(cfopRemessa);
        }

        public void SetCfo_Cfop(string cfop)
        {
            // The CFOP value object is built only so its constructor validates the text and throws
            // on invalid input; the raw string, not the object, is what gets stored.
            CFOP valorCfop = new CFOP(cfop);
            cfo_cfop = cfop;
        }

        public void SetCfo_SubCfop(string subCfop)
        {
            // Sub-code and description must both be non-blank.
            Guard.ParaNullOuEmBranco(subCfop, "O SubCFOP não foi informado !");
            cfo_subcfop = subCfop;
        }

        public void SetCfo_CfopDescricao(string cfopDescricao)
        {
            // Uses the same guard as the sub-code, and the message names the description so the
            // caller can tell which field failed.
            Guard.ParaNullOuEmBranco(cfopDescricao, "A Descrição do CFOP não foi informada !");
            cfo_descricao = cfopDescricao;
        }

        public void SetCfo_CfopVenda(bool cfopVenda)
        {
            cfo_venda = cfopVenda;
        }

        public void SetCfo_CfopCompra(bool cfopCompra)
        {
            cfo_compra = cfopCompra;
        }

        public void SetCfo_CfopDevolucaoVenda(bool cfopDevolucaoVenda)
        {
            cfo_devolucaovenda = cfopDevolucaoVenda;
        }

        public void SetCfo_CfopDevolucaoCompra(bool cfopDevolucaoCompra)
        {
            cfo_devolucaocompra = cfopDevolucaoCompra;
        }

        public void SetCfo_CfopTransferenciaSaida(bool cfopTransferenciaSaida)
        {
            cfo_transferenciasaida = cfopTransferenciaSaida;
        }

        public void SetCfo_CfopTransferenciaEntrada(bool cfopTransferenciaEntrada)
        {
            cfo_transferenciaentrada = cfopTransferenciaEntrada;
        }

        public void SetCfo_CfopOutros(bool cfopOutros)
        {
            cfo_outros = cfopOutros;
        }

        /// <summary>
        /// None of the Set methods from here to the end adds a check, so calling one has the same
        /// effect as assigning the public property directly.
        /// </summary>
        public void SetCfo_CfopCombustivel(bool cfopCombustivel)
        {
            cfo_combustivel = cfopCombustivel;
        }

        public void SetCfo_CfopServicoTransporte(bool cfopServicoTransporte)
        {
            cfo_servicotransporte = cfopServicoTransporte;
        }

        public void SetCfo_CfopRetorno(bool cfopRetorno)
        {
            cfo_retorno = cfopRetorno;
        }

        public void SetCfo_AnulacaoValor(bool cfopAnulacaoValor)
        {
            cfo_anulacaovalor = cfopAnulacaoValor;
        }

        public void SetCfo_Remessa(bool cfopRemessa)
        {
            cfo_remessa = cfopRemessa;
        }
    }
}
