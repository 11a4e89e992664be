/*
 * Builds the C140 title entries for one invoice, each paired with its own C141 instalment list. It
 * first loads the invoice's payment-form row, and if none is found the caller's list comes back
 * unchanged. Otherwise it resolves the payment condition text, falling back to "A VISTA", and
 * then, for every receivable tied to the invoice, appends a DTO. In that DTO, C140 carries the
 * note number and the payment-form total, and C141 is filled by MontaRegistroC141AppService from
 * the receivable's id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroC140AppService
    {
        public static List<RegistroC140DTO> MontaRegistroC140(List<RegistroC140DTO> listaRegistroC140, long codigoNotaFiscal, long numeroNota)
        {
            UnitOfWork uow = new UnitOfWork();
            NotaFiscalFormaPgtoRepository notaFiscalFormaPgtoRepository = new NotaFiscalFormaPgtoRepository(uow.contexto);
            NotaFiscalFormaPgto notaFiscalFormaPgto = notaFiscalFormaPgtoRepository.Buscar(pg => pg.ntf_id == codigoNotaFiscal);

            if (notaFiscalFormaPgto != null)
            {
                long? codigoCondicaoPagamento = notaFiscalFormaPgto.cpg_id;
                // This single payment-form value becomes VlTit of every C140 produced below,
                // whatever the number of receivables.
                decimal valorTotalParcelas = notaFiscalFormaPgto.nfp_valor;
                string descricaoCondicaoPagamento = "A VISTA";

                CondicaoPagamentoRepository condicaoPagamentoRepository = new CondicaoPagamentoRepository(uow.contexto);
                // When no condition row is found, the "A VISTA" default set above stays as the
                // title description.
                CondicaoPagamento condicaoPagamento = condicaoPagamentoRepository.Buscar(c => c.cpg_id == codigoCondicaoPagamento);
                if (condicaoPagamento != null)
                {
                    descricaoCondicaoPagamento = condicaoPagamento.cpg_descricao;
                }

                ContaPagarReceberRepository contaPagarReceberRepository = new ContaPagarReceberRepository(uow.contexto);
                List<ContaPagarReceber> listaContaPagarReceber = contaPagarReceberRepository.Consultar(pr => pr.ntf_id == codigoNotaFiscal).ToList<ContaPagarReceber>();

                // Each receivable's instalment entries go to its own title DTO.
                List<RegistroC141> listaRegistroC141 = new List<RegistroC141>();
                foreach (var contaPagarReceber in listaContaPagarReceber)
                {
                    RegistroC140 objeto = new RegistroC140();
                    objeto.IndEmit = 0;
                    objeto.IndTit = 0;
                    objeto.DescTit = descricaoCondicaoPagamento;
                    objeto.NumTit = numeroNota.ToString();
                    objeto.QtdParc = contaPagarReceber.cpr_numeroparcelas;

                    objeto.VlTit = valorTotalParcelas;

                    // A fresh list is passed on each pass, so one receivable's instalments never
                    // end up in another receivable's DTO.
                    listaRegistroC141 = MontaRegistroC141AppService.MontaRegistroC141(new List<RegistroC141>(),contaPagarReceber.cpr_id);

                    RegistroC140DTO registroC140DTO = new RegistroC140DTO();
                    registroC140DTO.regC140 = objeto;
                    registroC140DTO.regC141 = listaRegistroC141;

                    listaRegistroC140.Add(registroC140DTO);
                }
            }

                return listaRegistroC140;
        }
    }
}
