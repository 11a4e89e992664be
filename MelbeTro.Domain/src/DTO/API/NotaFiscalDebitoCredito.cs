/*
 * Bundles header fields with contributor, operation, recipient and series objects, two optional
 * amounts and an emitirNfe flag, with no logic linking them.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class NotaFiscalDebitoCredito
    {
        /// <summary>
        /// ntf_id and ntf_numero are nullable, while ntf_dataemissao is a plain DateTime that reads
        /// DateTime.MinValue when unset.
        /// </summary>
        public long? ntf_id { get; set; }

        public long? ntf_numero { get; set; }

        public DateTime ntf_dataemissao { get; set; }

        public string ntf_infadicionalfisco { get; set; }

        public DadosContribuinteDTO dadosContribuinte { get; set; }
        public OperacaoDebitoCreditoDTO operacao { get; set; }
        public DadosDestinatario dadosDestinatario { get; set; }
        public SerieFiscal serieFiscal { get; set; }

        public string informacao { get; set; }

        public string ntf_protocolonfe { get; set; }

        public int tiponota { get; set; }

        /// <summary>
        /// Both amounts are nullable decimals, so null stays distinct from 0; tiponota is a plain
        /// int defaulting to 0.
        /// </summary>
        public decimal? baseCalculo { get; set; }

        public decimal? valorDebitoCredito { get; set; }

        public bool emitirNfe { get; set; }

        /// <summary>
        /// Declared as a nested class, so outside code names it
        /// NotaFiscalDebitoCredito.DadosDestinatario; only pes_id is nullable, the rest are
        /// strings.
        /// </summary>
        public class DadosDestinatario
        {
            public long? pes_id { get; set; }
            public string pej_cnpj { get; set; }
            public string pes_nome { get; set; }
            public string ntf_inscsuframadest { get; set; }
            public string ntf_inscmunicipaldest { get; set; }
            public string pej_inscricaoestadual { get; set; }

        }

    }
    }
