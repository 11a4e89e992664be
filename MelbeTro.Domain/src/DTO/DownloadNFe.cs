/*
 * Declares a batch XML download filter with a company, lists of locations, document models and
 * series, and a date range, plus a request to email one NFe key to several addresses.
 */
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class FiltroDownloadLoteXmlNFe
    {
        public int emp_id { get; set; }

        public List<long> locais { get; set; }

        public List<string> modelosDocFiscal { get; set; }

        public List<long> seriesFiscais { get; set; }

        public DateTime dataInicial { get; set; }

        public DateTime dataFinal { get; set; }
    }

    public class EnviarEmailNFe
    {
        public string chaveNFe { get; set; }

        public List<string> enderecosDestinatarios { get; set; }
    }
}
