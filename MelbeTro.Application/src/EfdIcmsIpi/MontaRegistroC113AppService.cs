/*
 * Appends one RegistroC113 for each invoice whose NF-e key equals the key of the document
 * referenced by invoice idNota. Both repositories share one context from a new UnitOfWork: the
 * referenced-document row gives the key, and the invoice query on that key gives the entries,
 * which go into the caller's list before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroC113AppService
    {
        public static List<RegistroC113> MontaRegistroC113(List<RegistroC113> listaRegistroC113, long idNota)
        {
            UnitOfWork uow = new UnitOfWork();
            NfeCteReferenciadaRepository nfeCteRepository = new NfeCteReferenciadaRepository(uow.contexto);
            // The result is used directly on the next line, so a referenced-document row must
            // exist for idNota.
            NfeCteReferenciada nfeCte = nfeCteRepository.Buscar(re => re.ntf_id == idNota);
            string chaveNfe = nfeCte.dfr_chave;

            NotaFiscalRepository notaFiscalRepository = new NotaFiscalRepository(uow.contexto);
            // Several invoices may share the key, and each yields its own C113 entry; with no
            // match, nothing is added.
            List<NotaFiscal> listaNotasReferenciadas = notaFiscalRepository.Consultar(nf => nf.ntf_chavenfe == chaveNfe).ToList<NotaFiscal>();

            foreach (var nota in listaNotasReferenciadas)
            {
                RegistroC113 objeto = new RegistroC113();

                objeto.IndOper = 0; // PARA C113 -> 0(Entrada)
                objeto.IndEmit = 0;
                objeto.CodPart = nota.pes_id.ToString();
                objeto.CodMod = Convert.ToInt32(nota.ntf_modelo);
                objeto.Ser = nota.ntf_serie.ToString();
                objeto.Sub = "";
                objeto.NumDoc = nota.ntf_numero.ToString();
                objeto.DtDoc = nota.ntf_dataemissao;
                objeto.ChvDoce = nota.ntf_chavenfe;

                // Adicionando objeto a lista C113
                listaRegistroC113.Add(objeto);
            }
            return listaRegistroC113;
        }
    }
}
