/*
 * Holds the IPI data of one invoice item: framework codes, producer CNPJ, control seal, CST, base,
 * rate, taxed-unit quantity and value, and the returned-IPI percentage. The public constructor
 * runs each setter once and sets the CST before the base, rate, unit and value setters, because
 * those check a non-null value only when npi_cstipi is "00" or "50". Under any other CST, or when
 * the input is null, those values are stored unchecked. The legal framework code is required under
 * every CST.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class NfItemIpi
    {
        /// <summary>
        /// The public setter skips the id check made by SetNfi_Id.
        /// </summary>
        [DataMemberAttribute]
        public long nfi_id { get; set; }
        [DataMemberAttribute]
        public string npi_classeenquadramento { get; private set; }
        [DataMemberAttribute]
        public CNPJ npi_cnpjprodutor { get; private set; }
        [DataMemberAttribute]
        public string npi_codigoselocontrole { get; private set; }
        [DataMemberAttribute]
        public int? npi_qtdeselos { get; private set; }
        [DataMemberAttribute]
        public string npi_cstipi { get; private set; }
        [DataMemberAttribute]
        public decimal? npi_valorbcipi { get; private set; }
        [DataMemberAttribute]
        public decimal? npi_percaliquotaipi { get; private set; }
        [DataMemberAttribute]
        public decimal? npi_qtdeunidadetributada { get; private set; }
        [DataMemberAttribute]
        public decimal? npi_valorunidadetributada { get; private set; }
        [DataMemberAttribute]
        public decimal? npi_valoripi { get; private set; }
        [DataMemberAttribute]
        public string npi_codigoenquadramento { get; private set; }
        [DataMemberAttribute]
        public decimal? npi_percipidevolvido { get; private set; }

        /// <summary>
        /// Protected, so outside code has to use the public constructor and its checks.
        /// </summary>
        protected NfItemIpi() { }
        public NfItemIpi(long idNotaFiscalItem, string classeEnquadramento, CNPJ cnpjProdutor, string codigoSeloControle,
            int? quantidadeSelos, string cstIpi, decimal? valorBaseCalculoIpi,
            decimal? percentualAliquotaIpi, decimal? quantidadeUnidadeTributada, decimal? valorUnidadeTributada,
            decimal? valorIpi, string codigoenquadramento, decimal? percentualIpiDevolvido = null)
        {
            SetNfi_Id(idNotaFiscalItem);
            SetNpi_classeenquadramento(classeEnquadramento);
            SetNpi_cnpjprodutor(cnpjProdutor);
            SetNpi_codigoselocontrole(codigoSeloControle);
            SetNpi_qtdeselos(quantidadeSelos);
            // Must stay before the next five setters; if it moved later they would read a null CST
            // and skip their checks.
            SetNpi_cstipi(cstIpi);
            SetNpi_valorbcipi(valorBaseCalculoIpi);
            SetNpi_percaliquotaipi(percentualAliquotaIpi);
            SetNpi_qtdeunidadetributada(quantidadeUnidadeTributada);
            SetNpi_valorunidadetributada(valorUnidadeTributada);
            SetNpi_valoripi(valorIpi);
            SetNpi_codigoenquadramento(codigoenquadramento);
            // Optional, defaulting to null, so callers may omit it.
            SetNpi_percipidevolvido(percentualIpiDevolvido);
        }

        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código do item da nota fiscal não foi informado!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNpi_classeenquadramento(string classeEnquadramento)
        {
            // The class, producer CNPJ, seal code and CST are stored as given, including nulls.
            npi_classeenquadramento = classeEnquadramento;
        }

        public void SetNpi_cnpjprodutor(CNPJ cnpjProdutor)
        {
            npi_cnpjprodutor = cnpjProdutor;
        }

        public void SetNpi_codigoselocontrole(string codigoSeloControle)
        {
            npi_codigoselocontrole = codigoSeloControle;
        }

        public void SetNpi_qtdeselos(int? quantidadeSelos)
        {
            // The count is widened to decimal for ParaValorValidoMaiorZero; a null count is stored
            // without a check.
            if (quantidadeSelos.HasValue)
                Guard.ParaValorValidoMaiorZero((decimal)quantidadeSelos.Value, "A quantidade de selos deve ser maior ou igual a 0!");
            npi_qtdeselos = quantidadeSelos;
        }

        public void SetNpi_cstipi(string cstIpi)
        {
            npi_cstipi = cstIpi;
        }

        public void SetNpi_valorbcipi(decimal? valorBaseCalculoIpi)
        {
            if (valorBaseCalculoIpi.HasValue)
            {
                // For example, CST "00" with base 100 is checked by ParaValorValidoMaiorZero,
                // while CST "99" with base -5 is stored as given.
                if (npi_cstipi == "00" || npi_cstipi == "50")
                    Guard.ParaValorValidoMaiorZero(valorBaseCalculoIpi.Value, "O valor base do cálculo do ipi");
            }
            npi_valorbcipi = valorBaseCalculoIpi;
        }

        public void SetNpi_percaliquotaipi(decimal? percentualAliquotaIpi)
        {
            if (percentualAliquotaIpi.HasValue)
            {
                if (npi_cstipi == "00" || npi_cstipi == "50")
                    Guard.ParaValorValidoMaiorZero(percentualAliquotaIpi.Value, "O percentual da alíquota ipi");
            }
            npi_percaliquotaipi = percentualAliquotaIpi;
        }

        public void SetNpi_qtdeunidadetributada(decimal? quantidadeUnidadeTributada)
        {
            if (quantidadeUnidadeTributada.HasValue)
            {
                // The two taxed-unit setters use ParaValorValido, whereas the base, rate and value
                // setters use ParaValorValidoMaiorZero.
                if (npi_cstipi == "00" || npi_cstipi == "50")
                    Guard.ParaValorValido(quantidadeUnidadeTributada.Value, "A quantidade da unidade tributada");
            }
            npi_qtdeunidadetributada = quantidadeUnidadeTributada;
        }

        public void SetNpi_valorunidadetributada(decimal? valorUnidadeTributada)
        {
            if (valorUnidadeTributada.HasValue)
            {
                if (npi_cstipi == "00" || npi_cstipi == "50")
                    Guard.ParaValorValido(valorUnidadeTributada.Value, "O valor da unidade tributada");
            }
            npi_valorunidadetributada = valorUnidadeTributada;
        }

        public void SetNpi_valoripi(decimal? valorIpi)
        {
            if (valorIpi.HasValue)
            {
                // Same CST rule; the value goes through its string form back to decimal before the
                // check.
                if (npi_cstipi == "00" || npi_cstipi == "50")
                    Guard.ParaValorValidoMaiorZero(decimal.Parse(valorIpi.ToString()), "O valor do ipi");
            }
            npi_valoripi = valorIpi;
        }

        public void SetNpi_codigoenquadramento(string codigoenquadramento)
        {
            // Checked every time, unlike the CST-dependent setters above.
            Guard.ParaNullOuEmBranco(codigoenquadramento, "O código do enquadramento legal do IPI não foi informado!");
            npi_codigoenquadramento = codigoenquadramento;
        }

        public void SetNpi_percipidevolvido(decimal? percentualIpiDevolvido)
        {
            // No check; null is the constructor's default.
            npi_percipidevolvido = percentualIpiDevolvido;
        }
    }
}
