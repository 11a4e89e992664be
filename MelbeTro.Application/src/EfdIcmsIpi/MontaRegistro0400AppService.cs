/*
 * Builds operation-nature records into the caller's list and adds at most one per call. The method
 * first searches the list for an entry with the code this call would produce, and adds a record
 * only when none is found. With an operation code, the record uses that code and takes its
 * description from the fiscal operation repository. Without one, a fixed code is chosen by note
 * type: type 3 uses the id and description in dadosOdc, and types 2, 4 and 5 use TRANSF, DEV and
 * ESTORNO. The same list instance is returned.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application.EfdIcmsIpi
{
    /// <summary>
    /// Componente de Monta Registro 0400 - Tabela de Natureza de Operação SPED Fiscal
    /// </summary>
    public class MontaRegistro0400AppService
    {
        /// <summary>
        /// Realiza montagem do registro da tabela de natureza de operação
        /// </summary>
        public static List<Registro0400> MontaRegistro0400(List<Registro0400> listaRegistro0400, long? codigoOperacao, int tipoNota, dynamic dadosOdc)
        {
            // The code this call would add (operation code, or odc_id, TRANSF, DEV or ESTORNO
            // by note type when there is no operation code) is matched against CodNat. Any match
            // means nothing is added.
            UnitOfWork oradb = new UnitOfWork();
            // This default instance is what gets added when no operation code is given and the
            // note type is not 2, 3, 4 or 5. In that case no field has been set on it.
            Registro0400 registro0400 = new Registro0400();
            List<Registro0400> listaRegistro0400tmp = null;

            // The type-3 clause reads dadosOdc.odc_id, so it is only included in the search when
            // dadosOdc is present.
            if (dadosOdc != null)
            {
                // When codigoOperacao has no value, its ToString() gives an empty string, so the
                // first clause then matches entries whose CodNat is empty.
                listaRegistro0400tmp = listaRegistro0400.Where(o => o.CodNat == codigoOperacao.ToString()
                                                               || (codigoOperacao == null && tipoNota == 3 && o.CodNat == dadosOdc.odc_id)
                                                               || (codigoOperacao == null && tipoNota == 2 && o.CodNat == "TRANSF")
                                                               || (codigoOperacao == null && tipoNota == 4 && o.CodNat == "DEV")
                                                               || (codigoOperacao == null && tipoNota == 5 && o.CodNat == "ESTORNO")).ToList();
            }
            else
            {
                listaRegistro0400tmp = listaRegistro0400.Where(o => o.CodNat == codigoOperacao.ToString()
                                                                || (codigoOperacao == null && tipoNota == 2 && o.CodNat == "TRANSF")
                                                                || (codigoOperacao == null && tipoNota == 4 && o.CodNat == "DEV")
                                                                || (codigoOperacao == null && tipoNota == 5 && o.CodNat == "ESTORNO")).ToList();
            }

            //verifica se já existe TRANSF ou DEV ou ESTORNO na lista, caso não: monta o registro 0400
            if (listaRegistro0400tmp.Count == 0)
            {
                // A null long? turns into an empty string here, so this branch runs exactly when
                // no operation code was supplied.
                if (string.IsNullOrEmpty(codigoOperacao.ToString()))
                {   
                    if (tipoNota == 3)
                    {
                        registro0400 = new Registro0400();
                        registro0400.CodNat = dadosOdc.odc_id;
                        registro0400.DescrNat = dadosOdc.odc_descricao;
                    }
                    else if (tipoNota == 2)
                    {
                        registro0400 = new Registro0400();
                        registro0400.CodNat = "TRANSF";
                        registro0400.DescrNat = "TRANSFERENCIA";
                    }
                    else if (tipoNota == 4)
                    {
                        registro0400 = new Registro0400();
                        registro0400.CodNat = "DEV";
                        registro0400.DescrNat = "DEVOLUÇÃO DE MERCADORIAS";
                    }
                    else if (tipoNota == 5)
                    {
                        registro0400 = new Registro0400();
                        registro0400.CodNat = "ESTORNO";
                        registro0400.DescrNat = "ESTORNO DE NF-e NÃO CANCELADA NO PRAZO LEGAL";
                    }
                }
                else
                {
                    // Looks up the operation whose ope_id equals the supplied code.
                    OperacaoFiscal operacaoFiscal = new OperacaoFiscalRepository(oradb.contexto).Buscar(op => op.ope_id == codigoOperacao);
                    registro0400 = new Registro0400();
                    // The code is stored as text, for example 5102 becomes "5102". This is the
                    // same form the search above compares against, so a later call with 5102 adds
                    // nothing.
                    registro0400.CodNat = codigoOperacao.ToString();
                    registro0400.DescrNat = operacaoFiscal.ope_descricao;
                }

                // The record is appended to the caller's list, so its earlier entries are kept.
                listaRegistro0400.Add(registro0400);
            }

            return listaRegistro0400;
        }
    }
}
