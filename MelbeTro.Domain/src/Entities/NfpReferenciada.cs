/*
 * Stores a reference from one invoice to an earlier producer invoice. That invoice is identified
 * by the state IBGE code, emission date, issuer document and state registration, model, series and
 * number. The only constructor calls every setter in turn, so each instance created with new
 * passes these checks. The issuer document is reduced by TextoHelper.RetornaNumeros and then
 * validated by building a CPF or CNPJ value object, chosen by its length.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfpReferenciada
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="codigoIbgeUf">Código do IBGE da UF</param>
        /// <param name="anoMesEmissao">Dia, Mês e ano da emissão da nota fiscal</param>
        public NfpReferenciada(long codigoNotaFiscal, int codigoIbgeUf, DateTime anoMesEmissao, string cnpjCpfEmitente, InscricaoEstadual ieEmitente, string modelo, string serie, long numeroNota)
        {
            this.SetNtf_ID(codigoNotaFiscal);
            this.SetNfp_CodigoIbgeUf(codigoIbgeUf);
            this.SetNfp_AnoMesEmissao(anoMesEmissao);
            this.SetNfp_CnpjCpfEmitente(cnpjCpfEmitente);
            this.SetNfp_IEEmitente(ieEmitente);
            this.SetNfp_Modelo(modelo);
            this.SetNfp_Serie(serie);
            this.SetNfp_NumeroNota(numeroNota);
        }

        #region Propriedades
        /// <summary>
        /// Public setter, and the constructor never assigns it.
        /// </summary>
        [DataMember]
        public long nfp_id { get; set; }

        [DataMember]
        public long ntf_id { get; private set; }

        [DataMember]
        public int nfp_codigoibgeuf { get; private set; }

        /// <summary>
        /// Holds the full DateTime passed to SetNfp_AnoMesEmissao, time of day included; it is not
        /// cut down to year and month.
        /// </summary>
        [DataMember]
        public DateTime nfp_dataemissao { get; private set; }

        [DataMember]
        public string nfp_cnpjcpfemitente { get; private set; }

        [DataMember]
        public string nfp_chave { get; private set; }

        [DataMember]
        public InscricaoEstadual nfp_ieemitente { get; private set; }

        [DataMember]
        public string nfp_modelo { get; private set; }

        [DataMember]
        public string nfp_serie { get; private set; }

        [DataMember]
        public long nfp_numeronota { get; private set; }

        #endregion

        #region Relacionamentos
        /// <summary>
        /// This navigation property has no [DataMember], so it is not part of the serialized
        /// contract.
        /// </summary>
        public virtual NotaFiscal NotaFiscal { get; set; }
        #endregion

        #region Métodos
        public void SetNtf_ID(long codigoNotaFiscal)
        {
            Guard.ParaIdValido(codigoNotaFiscal, "O código referente ao ID da nota fiscal inválido!");
            ntf_id = codigoNotaFiscal;
        }

        public void SetNfp_CodigoIbgeUf(int codigoIbgeUf)
        {
            // The IBGE state code is checked with the same id guard used for record ids.
            Guard.ParaIdValido(codigoIbgeUf, "O código IBGE/UF inválido!");
            nfp_codigoibgeuf = codigoIbgeUf;
        }

        public void SetNfp_AnoMesEmissao(DateTime dataemissao)
        {
            nfp_dataemissao = dataemissao;
        }

        public void SetNfp_CnpjCpfEmitente(string cnpjCpf)
        {
            // The parameter is replaced before any check. The guard and the length test therefore
            // see the output of TextoHelper.RetornaNumeros, and that output is what gets stored.
            cnpjCpf = TextoHelper.RetornaNumeros(cnpjCpf);
            
            Guard.ParaNullOuEmBranco(cnpjCpf, "O CNPJ/CPF informado é inválido!");

            // Exactly 11 characters selects CPF; every other length, for example 14 or 12, goes to
            // CNPJ. The objects are built only for the checks they make when constructed, and are
            // then discarded.
            if (cnpjCpf.Length == 11)
            {
                new CPF(cnpjCpf);
            }
            else
            {
                new CNPJ(cnpjCpf);
            }

            nfp_cnpjcpfemitente = cnpjCpf;
        }

        public void SetNfp_IEEmitente(InscricaoEstadual ieEmitente)
        {
            // The state registration is stored as given, null included, with no check.
            nfp_ieemitente = ieEmitente;
        }

        public void SetNfp_Modelo(string modelo)
        {
            Guard.ParaNullOuEmBranco(modelo, "O modelo da nota é inválido!");
            nfp_modelo = modelo;
        }

        public void SetNfp_Serie(string serie)
        {
            Guard.ParaNullOuEmBranco(serie, "O serie da nota é inválido!");
            nfp_serie = serie;
        }

        public void SetNfp_NumeroNota(long numeroNota)
        {
            // The note number is checked with the id guard, like the invoice id.
            Guard.ParaIdValido(numeroNota, "O número da nota fiscal inválido!");
            nfp_numeronota = numeroNota;
        }

        #endregion
    }
}
