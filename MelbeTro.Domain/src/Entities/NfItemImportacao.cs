/*
 * Holds one import document record of an invoice item: the clearance place and dates, transport
 * route, AFRMM value, intermediary type, third party and exporter code. The public constructor
 * runs each setter once. Most setters pass their value through Guard checks before storing it, but
 * the dates and the third-party CNPJ are stored unchecked. Its additions belong in the
 * NfItensImportacoesAdicoes collection, which neither constructor fills, and the constructor also
 * leaves the record's own key ndi_id unset.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class NfItemImportacao
    {
        /// <summary>
        /// Record key; the constructor does not set it, so it stays 0 until assigned.
        /// </summary>
        [DataMemberAttribute]
        public long ndi_id { get; set; }
        /// <summary>
        /// Key of the owning invoice item, filled by SetNdi_NotaFilscalImportacao after an id
        /// check.
        /// </summary>
        [DataMemberAttribute]
        public long nfi_id { get; private set; }
        [DataMemberAttribute]
        public int ndi_sequencia { get; private set; }
        [DataMemberAttribute]
        public string ndi_numerodocimportacao { get; private set; }
        [DataMemberAttribute]
        public DateTime ndi_dataregistrodoc { get; private set; }
        [DataMemberAttribute]
        public string ndi_localdesembaraco { get; private set; }
        [DataMemberAttribute]
        public string ndi_ufdesembaraco { get; private set; }
        [DataMemberAttribute]
        public DateTime ndi_datadesembaraco { get; private set; }
        [DataMemberAttribute]
        public int ndi_viatransporte { get; private set; }
        [DataMemberAttribute]
        public decimal ndi_valorafrmm { get; private set; }
        [DataMemberAttribute]
        public int ndi_tipointermedio { get; private set; }
        /// <summary>
        /// Value object taken as given; no check is made on it here.
        /// </summary>
        [DataMemberAttribute]
        public CNPJ ndi_cnpjterceiro { get; private set; }
        [DataMemberAttribute]
        public string ndi_ufterceiro { get; private set; }
        [DataMemberAttribute]
        public string ndi_codigoexportador { get; private set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        /// <summary>
        /// Null after construction, so code that adds additions must assign a collection first.
        /// </summary>
        public virtual System.Collections.Generic.ICollection<NfItemImportacaoAdicao> NfItensImportacoesAdicoes { get; set; }

        /// <summary>
        /// Bounds passed to ValidarValoresEntre in SetNdi_TipoImportacaoIntermedio.
        /// </summary>
        public const int valorMin = 1;
        public const int valorMax = 3;

        /// <summary>
        /// Length bounds for the third-party UF; SetNdi_UfDesembaraco passes the literals 2 and 2,
        /// which match these values.
        /// </summary>
        public const int valorUfMin = 2;
        public const int valorUfMax = 2;

        /// <summary>
        /// Creates an instance with no checks run; because it is protected, outside code has to use
        /// the public constructor.
        /// </summary>
        protected NfItemImportacao() { }

        public NfItemImportacao(long notaFiscalImportacao, int numeroSequenciaItem, string numeroDocImportacao, DateTime dataRegistroDocumento, string localDesembaraco, string ufDesembaraco, DateTime dataDesembaraco, ViaTransporte viaTransporte, decimal valorAdicionalFreteMarinha, TipoIntermedio tipoImportacaoIntermedio, CNPJ cnpjTerceiro, string ufTerceiro, string codigoExportador)
        {
            // Despite its name, this setter fills nfi_id, the owning item's key.
            SetNdi_NotaFilscalImportacao(notaFiscalImportacao);
            SetNdi_NumeroSequenciaItem(numeroSequenciaItem);
            SetNdi_NumeroDocImportacao(numeroDocImportacao);
            SetNdi_DataRegistroDocumento(dataRegistroDocumento);
            SetNdi_LocalDesembaraco(localDesembaraco);
            SetNdi_UfDesembaraco(ufDesembaraco);
            SetNdi_DataDesembaraco(dataDesembaraco);
            SetNdi_ViaTransporte((int)viaTransporte);
            SetNdi_ValorAdicionalFreteMarinha(valorAdicionalFreteMarinha);
            SetNdi_TipoImportacaoIntermedio((int)tipoImportacaoIntermedio);
            SetNdi_CnpjTerceiro(cnpjTerceiro);
            SetNdi_UfTerceiro(ufTerceiro);
            SetNdi_CodigoExportador(codigoExportador);
        }

        public void SetNdi_NotaFilscalImportacao(long notaFiscalImportacao)
        {
            Guard.ParaIdValido(notaFiscalImportacao, "Número da nota é invalida !");
            nfi_id = notaFiscalImportacao;
        }

        public void SetNdi_NumeroSequenciaItem(int numeroSequenciaItem)
        {
            // Checked with ParaValorPositivo; a value that fails is reported as an invalid
            // sequence number.
            Guard.ParaValorPositivo(numeroSequenciaItem, "Número de sequencia do item é invalido !");
            ndi_sequencia = numeroSequenciaItem;
        }

        public void SetNdi_NumeroDocImportacao(string numeroDocImportacao)
        {
            Guard.ParaNullOuEmBranco(numeroDocImportacao, "Número do Documento não informado !");
            ndi_numerodocimportacao = numeroDocImportacao;
        }

        public void SetNdi_DataRegistroDocumento(DateTime dataRegistroDocumento)
        {
            // Dates are stored without checks, so default(DateTime) is accepted here and in
            // SetNdi_DataDesembaraco.
            ndi_dataregistrodoc = dataRegistroDocumento;
        }

        public void SetNdi_LocalDesembaraco(string localDesembaraco)
        {
            Guard.ParaNullOuEmBranco(localDesembaraco, "Local do desembaraço não informado !");
            ndi_localdesembaraco = localDesembaraco;
        }

        public void SetNdi_UfDesembaraco(string ufDesembaraco)
        {
            // The length check runs before the blankness check, so the two-character rule is
            // applied first.
            Guard.ValidarTamanhoString(ufDesembaraco, 2, 2, "UF deve conter 2 digitos !");
            Guard.ParaNullOuEmBranco(ufDesembaraco, "UF do desembaraço não informado !");
            ndi_ufdesembaraco = ufDesembaraco;
        }

        public void SetNdi_DataDesembaraco(DateTime dataDesembaraco)
        {
            ndi_datadesembaraco = dataDesembaraco;
        }

        public void SetNdi_ViaTransporte(int viaTransporte)
        {
            // The enum arrives here cast to int, so the positivity check applies to its numeric
            // value.
            Guard.ParaValorPositivo(viaTransporte, "Via Transporte é inválido !");
            ndi_viatransporte = viaTransporte;
        }

        public void SetNdi_ValorAdicionalFreteMarinha(decimal valorAdicionalFreteMarinha)
        {
            Guard.ParaValorValido(valorAdicionalFreteMarinha, "Valor Adicional ao Frete para Renovação da Marinha Mercante é inválido !");
            ndi_valorafrmm = valorAdicionalFreteMarinha;
        }

        public void SetNdi_TipoImportacaoIntermedio(int tipoImportacaoIntermedio)
        {
            // For example, TipoIntermedio 2 is passed with bounds 1 and 3; whether a bound itself
            // is accepted depends on ValidarValoresEntre.
            Guard.ValidarValoresEntre(tipoImportacaoIntermedio, valorMin, valorMax, "Valor informado é inválido !");
            ndi_tipointermedio = tipoImportacaoIntermedio;
        }

        public void SetNdi_CnpjTerceiro(CNPJ cnpjTerceiro)
        {
            // No check, so a null CNPJ is stored.
            ndi_cnpjterceiro = cnpjTerceiro;
        }

        public void SetNdi_UfTerceiro(string ufTerceiro)
        {
            // Same two checks in the same order as the clearance UF, here using valorUfMin and
            // valorUfMax.
            Guard.ValidarTamanhoString(ufTerceiro, valorUfMin, valorUfMax, "UF deve conter 2 digitos !");
            Guard.ParaNullOuEmBranco(ufTerceiro, "UF de Terceiro não informado !");
            ndi_ufterceiro = ufTerceiro;
        }

        public void SetNdi_CodigoExportador(string codigoExportador)
        {
            // Required for every record, whatever the intermediary type.
            Guard.ParaNullOuEmBranco(codigoExportador, "Código do Exportador não informado !");
            ndi_codigoexportador = codigoExportador;
        }
    }
}
