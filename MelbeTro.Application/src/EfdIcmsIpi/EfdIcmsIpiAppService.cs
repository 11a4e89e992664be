/*
 * Builds the whole EFD ICMS/IPI text of one establishment for a period, as a list of
 * pipe-delimited lines joined with CRLF. The public method first reads the company, establishment
 * and address, then runs the builders for blocks C, E, H and K. Those builders also fill the
 * shared block 0 lists of participants, units, items and natures, so every block 0 list must be
 * complete before writing starts. Writing then follows block order. Abrir records where each block
 * starts and Fechar counts its lines from there. Block 9 is written last, from the record types
 * found in all earlier lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application.EfdIcmsIpi
{
    /// <summary>
    /// Builds the EFD ICMS/IPI file of one establishment: calls the MontaRegistro*AppService builders and writes
    /// their records, block by block in the layout's order (0, B, C, D, E, G, H, K, 1, 9), one pipe-delimited line
    /// each. spedFiscal carries loc_id, dataInicial, dataFinal, finalidadeArquivo.key,
    /// perfilContribuinte.key, periodoApuracao.key (1 monthly, 2 fortnightly, 3 ten-day), tir, tcr and
    /// dataVencimento1..3 for E116, and dataInventario, motivoInventario.key and custoInventario.key for the
    /// inventory of block H (no inventory when dataInventario is null).
    /// </summary>
    public class EfdIcmsIpiAppService : IEfdIcmsIpiAppService
    {
        /// <summary>
        /// Returns the finished file text. Lines are accumulated in one list shared by Escrever,
        /// Abrir and Fechar, so the write calls must stay in layout order for the x990 and block 9
        /// counts to be right.
        /// </summary>
        public string GerarEfdIcmsIpi(int codigoEmpresa, dynamic spedFiscal)
        {
            // The spedFiscal values are read through dynamic binding, so a missing or mistyped
            // member fails only at run time when it is converted here.
            DateTime dataInicial = spedFiscal.dataInicial;
            DateTime dataFinal = spedFiscal.dataFinal;
            long codigoLocal = spedFiscal.loc_id;
            int periodo = spedFiscal.periodoApuracao.key;
            DateTime? dataInventario = spedFiscal.dataInventario;

            // Each lookup uses keys from the one before it (local → address → city → state), so
            // their order is fixed. The casts of cid_id, cep_id and bai_id from nullable values
            // throw when those keys are not set.
            UnitOfWork uow = new UnitOfWork();
            Empresa empresa = new EmpresaRepository(uow.contexto).BuscarPorId(codigoEmpresa);
            Local local = new LocalRepository(uow.contexto).Buscar(l => l.loc_id == codigoLocal && l.emp_id == codigoEmpresa);
            LogradouroCidade endereco = new LogradouroCidadeRepository(uow.contexto).BuscarPorId(local.lcd_id);
            Cidade cidade = new CidadeRepository(uow.contexto).BuscarPorId((int)endereco.cid_id);
            Estado estado = new EstadoRepository(uow.contexto).BuscarPorId(cidade.est_id);

            Registro0000 reg0000 = MontaRegistro0000AppService.MontaRegistro0000(dataInicial, dataFinal, local, cidade, estado.est_sigla, spedFiscal, empresa.emp_razaosocial);
            Registro0005 reg0005 = MontaRegistro0005AppService.MontaRegistro0005(empresa, new CepRepository(uow.contexto).BuscarPorId((int)endereco.cep_id),
                new LogradouroRepository(uow.contexto).BuscarPorId(endereco.log_id), new BairroRepository(uow.contexto).BuscarPorId((long)endereco.bai_id), local);
            // Record 0100 exists only when the company has con_id set; otherwise reg0100 stays
            // null and its line is skipped when block 0 is written.
            Registro0100 reg0100 = empresa.con_id == null ? null : MontaRegistro0100AppService.MontaRegistro0100(new ContadorRepository(uow.contexto).BuscarPorId((long)empresa.con_id));

            // Bloco C: authorised, cancelled and denied fiscal documents issued in the period (not the notes kept
            // as ntf_docfiscal false, such as a purchase order's entry). The participants, units, items and natures
            // of operation they refer to go to block 0.
            var lista0150 = new List<Registro0150>();
            var lista0190 = new List<Registro0190>();
            var lista0200 = new List<Registro0200>();
            var lista0400 = new List<Registro0400>();
            var lista0450 = new List<Registro0450>();
            var listaC100 = new List<RegistroC100DTO>();
            // The bound is exclusive and taken from midnight after the final day. A dataFinal of
            // the 31st at 14:00 gives the 1st of the next month at 00:00, so notes issued any time
            // on the 31st are included.
            DateTime fimPeriodo = dataFinal.Date.AddDays(1);
            var notas = new NotaFiscalRepository(uow.contexto).Consultar(n => n.loc_id == codigoLocal && n.ntf_dataemissao >= dataInicial && n.ntf_dataemissao < fimPeriodo && n.ntf_docfiscal
                && (n.ntf_status == (int)StatusNFe.Autorizada || n.ntf_status == (int)StatusNFe.Cancelada || n.ntf_status == (int)StatusNFe.Denegada))
                .OrderBy(n => n.ntf_dataemissao).ToList();
            foreach (NotaFiscal nota in notas)
            {
                // The builder appends the note's entry to listaC100 and adds its participant to
                // lista0150. The next line relies on that entry being the last element.
                MontaRegistroC100AppService.MontaRegistroC100(listaC100, nota, local, lista0150);
                RegistroC100DTO regC100 = listaC100.Last();
                // Natures of operation (0400) are collected only for notes issued by third parties
                // on entry, the same condition under which C170 lines are written in block C.
                if (regC100.regC100.IndEmit == 1 && regC100.regC100.IndOper == 0)
                {
                    OperacaoDebitoCredito operacaoDebitoCredito = nota.odc_id == null ? null : new OperacaoDebitoCreditoRepository(uow.contexto).BuscarPorId((long)nota.odc_id);
                    MontaRegistro0400AppService.MontaRegistro0400(lista0400, nota.ope_id, nota.ntf_tiponota, operacaoDebitoCredito);
                }
                foreach (var regC170 in regC100.regC170)
                {
                    // Units and items are added only when their Unid or CodItem is not yet listed,
                    // so each appears once in block 0. The ToList fixes the filtered set before
                    // AddRange changes the list.
                    lista0190.AddRange(regC170.reg0190.Where(u => !lista0190.Any(r => r.Unid == u.Unid)).ToList());
                    lista0200.AddRange(regC170.reg0200.Where(p => !lista0200.Any(r => r.CodItem == p.CodItem)).ToList());
                }
                // Only C110 codes not already present in lista0450 reach the 0450 builder.
                foreach (var regC110 in regC100.regC110.Where(c => !lista0450.Any(r => r.CodInf == c.regC110.CodInf)).ToList())
                {
                    lista0450.AddRange(MontaRegistro0450AppService.MontaRegistro0450(lista0450, regC110.regC110.CodInf, regC110.regC110.TxtCompl));
                }
            }

            // Bloco E: the ICMS settlement of the period and the interstate difference (DIFAL) per state.
            // E100 and E110 are required even for a period without invoices: then the settlement is all zeros.
            var apuracaoIcmsAppService = new ApuracaoIcmsAppService();
            var apuracao = apuracaoIcmsAppService.BuscarIcms(codigoLocal, periodo, dataInicial, dataFinal);
            // An empty settlement is replaced by one all-zero entry for the period, so E100 and
            // E110 are still produced.
            if (apuracao.Count == 0)
                apuracao.Add(new Domain.Entities.SPED.SpedFiscal.ApuracaoIcms(codigoLocal, dataInicial, dataFinal, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m));
            // The reference month goes as MMyyyy: a period starting in March gives 03 followed by
            // the four-digit year.
            List<RegistroE100DTO> listaE100 = MontaRegistroE100AppService.MontaRegistroE100(new List<RegistroE100DTO>(), apuracao, dataInicial.ToString("MMyyyy"), spedFiscal);
            List<RegistroE300DTO> listaE300 = MontaRegistroE300AppService.MontaRegistroE300(new List<RegistroE300DTO>(), apuracaoIcmsAppService.BuscarDifal(codigoLocal, dataInicial, dataFinal), dataInicial, dataFinal);

            // Bloco H: the inventory, when asked for; its builder adds the units and items to block 0.
            var listaH005 = new List<RegistroH005DTO>();
            if (dataInventario != null)
            {
                // A missing parameter row passes a null stock account through the null-conditional
                // access instead of failing.
                ParametrosLocalSped parametrosSped = new RepositoryBase<ParametrosLocalSped>(uow.contexto).Buscar(p => p.loc_id == codigoLocal);
                MontaRegistroH005AppService.MontaRegistroH005(listaH005, (int)spedFiscal.motivoInventario.key, dataInventario.Value, parametrosSped?.pls_contacontabilestoque, codigoLocal, (int)spedFiscal.custoInventario.key,
                    lista0190, lista0200);
            }

            // Bloco K: the stock positions at the end of the period, for industrial establishments; likewise.
            var listaK100 = new List<RegistroK100DTO>();
            // Block K is produced only when the 0000 activity indicator is industrial or
            // equivalent; for any other activity listaK100 stays empty and block K is written with
            // no data.
            if (reg0000.IndAtiv == IndTipoAtividade.IndustrialOuEquiparado)
            {
                MontaRegistroK100AppService.MontaRegistroK100(listaK100, dataInicial, dataFinal, codigoLocal, lista0190, lista0200);
            }

            var linhas = new List<string>();

            // The version code is zero-padded to three digits, so 17 is written as 017. One field
            // between Cnpj and Uf is always left empty.
            Escrever(linhas, "0000", reg0000.CodVer.ToString("000"), reg0000.CodFin, reg0000.DtIni, reg0000.DtFin, reg0000.Nome, reg0000.Cnpj, "", reg0000.Uf, reg0000.Ie,
                reg0000.CodMun, reg0000.Im, reg0000.Suframa, reg0000.IndPerfil, reg0000.IndAtiv);
            // Block 0 always has data, so its opening indicator is fixed at 0.
            Escrever(linhas, "0001", 0);
            Escrever(linhas, "0005", reg0005.Fantasia, reg0005.Cep, reg0005.End, reg0005.Num, reg0005.Compl, reg0005.Bairro, reg0005.Fone, reg0005.Fax, reg0005.Email);
            if (reg0100 != null)
            {
                Escrever(linhas, "0100", reg0100.Nome, reg0100.Cpf, reg0100.Crc, reg0100.Cnpj, reg0100.Cep, reg0100.End, reg0100.Num, reg0100.Compl, reg0100.Bairro,
                    reg0100.Fone, reg0100.Fax, reg0100.Email, reg0100.CodMun);
            }
            foreach (var r in lista0150)
            {
                Escrever(linhas, "0150", r.CodPart, r.Nome, r.CodPais, r.Cnpj, r.Cpf, r.Ie, r.CodMun, r.Suframa, r.End, r.Num, r.Compl, r.Bairro);
            }
            foreach (var r in lista0190)
            {
                Escrever(linhas, "0190", r.Unid, r.Descr);
            }
            foreach (var r in lista0200)
            {
                Escrever(linhas, "0200", r.CodItem, r.DescrItem, r.CodBarra, r.CodAntItem, r.UnidInv, r.TipoItem, r.CodNcm, r.ExIpi, r.CodGen, r.CodLst, r.AliqIcms, r.Cest);
            }
            foreach (var r in lista0400)
            {
                Escrever(linhas, "0400", r.CodNat, r.DescrNat);
            }
            foreach (var r in lista0450)
            {
                Escrever(linhas, "0450", r.CodInf, r.Txt);
            }
            // Record 0460 is taken from the C195 observations of all notes, one per CodObs. It
            // keeps the first text seen and follows the order of first appearance.
            foreach (var r in listaC100.SelectMany(c => c.regC195).GroupBy(c => c.regC195.CodObs).Select(g => g.First().regC195))
            {
                Escrever(linhas, "0460", r.CodObs, r.TxtCompl);
            }
            // Block 0 starts at index 0 with the 0000 line, so 0990 counts from 0000 through
            // itself.
            Fechar(linhas, "0", 0);

            // Blocks B, D and G carry no records: each gets an opening line with indicator 1 and a
            // closing line whose count is 2.
            Fechar(linhas, "B", Abrir(linhas, "B", false));

            int inicioBloco = Abrir(linhas, "C", listaC100.Count > 0);
            foreach (var regC100 in listaC100)
            {
                var c = regC100.regC100;
                // A cancelled or denied note carries only its identification.
                if (c.CodSit == 0)
                {
                    // CodSit is padded to two digits, so situation 0 is written as 00.
                    Escrever(linhas, "C100", c.IndOper, c.IndEmit, c.CodPart, c.CodMod, c.CodSit.ToString("00"), c.Ser, c.NumDoc, c.ChvNfe, c.DtDoc, c.DtEs, c.VlDoc, "", c.VlDesc,
                        c.VlAbatNt, c.VlMerc, c.IndFrt, c.VlFrt, c.VlSeg, c.VlOutDa, c.VlBcIcms, c.VlIcms, c.VlBcIcmsSt, c.VlIcmsSt, c.VlIpi, c.VlPis, c.VlCofins, c.VlPisSt, c.VlCofinsSt);
                }
                else
                {
                    // The nine identification fields are followed by 20 empty ones, giving the
                    // same field count as the full C100 line above. CodPart is blanked as well.
                    Escrever(linhas, new object[] { "C100", c.IndOper, c.IndEmit, "", c.CodMod, c.CodSit.ToString("00"), c.Ser, c.NumDoc, c.ChvNfe }.Concat(Enumerable.Repeat((object)"", 20)).ToArray());
                }
                foreach (var r in regC100.regC101)
                {
                    Escrever(linhas, "C101", r.VlFcpUfDest, r.VlIcmsUfDest, r.VlIcmsUfRem);
                }
                foreach (var r in regC100.regC110)
                {
                    Escrever(linhas, "C110", r.regC110.CodInf, r.regC110.TxtCompl);
                }
                foreach (var r in regC100.regC113)
                {
                    // CodMod is padded to two digits, e.g. 1 becomes 01.
                    Escrever(linhas, "C113", r.IndOper, r.IndEmit, r.CodPart, r.CodMod.ToString("00"), r.Ser, r.Sub, r.NumDoc, r.DtDoc, r.ChvDoce);
                }
                // Items are reported for notes issued by third parties on entry, the ones whose units and items
                // the C100 builder sends to block 0.
                if (c.IndEmit == 1 && c.IndOper == 0)
                {
                    foreach (var r in regC100.regC170.Select(i => i.regC170))
                    {
                        // The quantity goes through Quantidade and keeps up to five decimals,
                        // while amounts go through Escrever with two. The CST codes for PIS and
                        // COFINS are padded to two digits.
                        Escrever(linhas, "C170", r.NumItem, r.CodItem, r.DescrCompl, Quantidade(r.Qtd), r.Unid, r.VlItem, r.VlDesc, r.IndMov, r.CstIcms, r.Cfop, r.CodNat, r.VlBcIcms,
                            r.AliqIcms, r.VlIcms, r.VlBcIcmsSt, r.AliqSt, r.VlIcmsSt, r.IndApur, r.CstIpi, r.CodEnq, r.VlBcIpi, r.AliqIpi, r.VlIpi, r.CstPis.ToString("00"), r.VlBcPis,
                            r.AliqPis, "", "", r.VlPis, r.CstCofins.ToString("00"), r.VlBcCofins, r.AliqCofins, "", "", r.VlCofins, "", "");
                    }
                }
                foreach (var r in regC100.regC190)
                {
                    Escrever(linhas, "C190", r.CstIcms, r.Cfop, r.AliqIcms, r.VlOpr, r.VlBcIcms, r.VlIcms, r.VlBcIcmsSt, r.VlIcmsSt, r.VlRedBc, r.VlIpi, r.CodObs);
                }
                foreach (var r in regC100.regC195)
                {
                    Escrever(linhas, "C195", r.regC195.CodObs, r.regC195.TxtCompl);
                    foreach (var a in r.regC197)
                    {
                        Escrever(linhas, "C197", a.CodAj, a.DescrComplAj, a.CodItem, a.VlBcIcms, "", a.VlIcms, "");
                    }
                }
            }
            Fechar(linhas, "C", inicioBloco);

            Fechar(linhas, "D", Abrir(linhas, "D", false));

            // Block E is always opened with data, because listaE100 always holds at least one
            // settlement.
            inicioBloco = Abrir(linhas, "E", true);
            foreach (var regE100 in listaE100)
            {
                Escrever(linhas, "E100", regE100.regE100.DT_INI, regE100.regE100.DT_FIN);
                foreach (var r in regE100.regE110)
                {
                    // Fields not computed by the settlement are written as 0,00.
                    Escrever(linhas, "E110", r.VL_TOT_DEBITOS, r.VL_AJ_DEBITOS, r.VL_TOT_AJ_DEBITOS, 0m, r.VL_TOT_CREDITOS, r.VL_AJ_CREDITOS, r.VL_TOT_AJ_CREDITOS, 0m, 0m,
                        r.VL_SLD_APURADO, 0m, r.VL_ICMS_RECOLHER, r.VL_SLD_CREDOR_TRANSPORTAR, 0m);
                }
                foreach (var r in regE100.regE116)
                {
                    Escrever(linhas, "E116", r.CodOr, r.VlOr, r.DtVcto, r.CodRec, "", r.IndProc, "", "", r.MesRef);
                }
            }
            foreach (var regE300 in listaE300)
            {
                Escrever(linhas, "E300", regE300.regE300.Uf, regE300.regE300.DtIni, regE300.regE300.DtFin);
                foreach (var r in regE300.regE310)
                {
                    // The first field after the register is fixed at 1, and the 12 trailing fields
                    // are zero amounts.
                    Escrever(linhas, new object[] { "E310", 1, 0m, r.VlTotDebitosDifal, 0m, 0m, 0m, r.VlSldDevAntDifal, 0m, r.VlRecol }.Concat(Enumerable.Repeat((object)0m, 12)).ToArray());
                }
            }
            Fechar(linhas, "E", inicioBloco);

            Fechar(linhas, "G", Abrir(linhas, "G", false));

            inicioBloco = Abrir(linhas, "H", listaH005.Count > 0);
            foreach (var regH005 in listaH005)
            {
                // MotInv is padded to two digits.
                Escrever(linhas, "H005", regH005.regH005.DtInv, regH005.regH005.VlInv, regH005.regH005.MotInv.ToString("00"));
                foreach (var r in regH005.regH010)
                {
                    // The unit value is formatted like a quantity, with up to five decimals
                    // instead of the two used for amounts.
                    Escrever(linhas, "H010", r.CodItem, r.Unid, Quantidade(r.Qtd), Quantidade(r.VlUnit), r.VlItem, r.IndProp, "", "", r.CodCta, "");
                }
            }
            Fechar(linhas, "H", inicioBloco);

            inicioBloco = Abrir(linhas, "K", listaK100.Count > 0);
            // K010 is written only when block K has data, so an empty block has just K001 and
            // K990.
            if (listaK100.Count > 0)
            {
                // Only stock balances are reported (layout restricted to K200).
                Escrever(linhas, "K010", 2);
            }
            foreach (var regK100 in listaK100)
            {
                Escrever(linhas, "K100", regK100.regK100.DtIni, regK100.regK100.DtFin);
                foreach (var r in regK100.regK200)
                {
                    Escrever(linhas, "K200", r.DtEst, r.CodItem, Quantidade(r.Qtd), r.IndEst, "");
                }
            }
            Fechar(linhas, "K", inicioBloco);

            // Bloco 1: 1010 is required; none of the block 1 records is produced here.
            inicioBloco = Abrir(linhas, "1", true);
            // 1010 is written with all 13 answers set to N.
            Escrever(linhas, new object[] { "1010" }.Concat(Enumerable.Repeat((object)"N", 13)).ToArray());
            Fechar(linhas, "1", inicioBloco);

            // Bloco 9: one 9900 per record type, counting the 9900, 9990 and 9999 lines themselves.
            inicioBloco = Abrir(linhas, "9", true);
            // Every line begins with a pipe, so element 1 of the split is the register code. The
            // grouping already includes the 9001 line written just above, and groups follow the
            // order of first appearance.
            var registros = linhas.GroupBy(l => l.Split('|')[1]).ToList();
            foreach (var registro in registros)
            {
                Escrever(linhas, "9900", registro.Key, registro.Count());
            }
            // The 9900 count is one line per grouped type plus the three lines for 9900, 9990 and
            // 9999 written here.
            Escrever(linhas, "9900", "9900", registros.Count + 3);
            Escrever(linhas, "9900", "9990", 1);
            Escrever(linhas, "9900", "9999", 1);
            // The lines already in block 9 (9001 and all 9900s) plus the 9990 and 9999 lines. With
            // 9001 at index 500 and a list of 521 lines, 9990 holds 23.
            Escrever(linhas, "9990", linhas.Count - inicioBloco + 2);
            // The total line count of the file, including this 9999 line itself.
            Escrever(linhas, "9999", linhas.Count + 1);

            // Every line, the last one included, ends with CRLF.
            return string.Join("\r\n", linhas) + "\r\n";
        }

        /// <summary>Writes the block's opening record (x001) and returns where the block starts.</summary>
        private static int Abrir(List<string> linhas, string bloco, bool comDados)
        {
            // The index of the x001 line; Fechar counts from here.
            int inicio = linhas.Count;
            // The indicator is 0 when the block has data and 1 when it is empty.
            Escrever(linhas, bloco + "001", comDados ? 0 : 1);
            return inicio;
        }

        /// <summary>Writes the block's closing record (x990) with the number of lines of the block.</summary>
        private static void Fechar(List<string> linhas, string bloco, int inicio)
        {
            // Counts from the x001 line through the x990 line being written. With C001 at index 10
            // and five lines after it, the list has 16 lines and C990 holds 7.
            Escrever(linhas, bloco + "990", linhas.Count - inicio + 1);
        }

        /// <summary>One line |REG|field|...|: dates as ddMMyyyy, amounts with two decimals and a comma, enums by value.</summary>
        private static void Escrever(List<string> linhas, params object[] campos)
        {
            // A null field becomes an empty string through Convert.ToString. 1234.5m is written as
            // 1234,50, with no thousands separator.
            linhas.Add("|" + string.Join("|", campos.Select(campo =>
                campo is DateTime ? ((DateTime)campo).ToString("ddMMyyyy")
                : campo is decimal ? ((decimal)campo).ToString("0.00", CultureInfo.InvariantCulture).Replace('.', ',')
                : campo is Enum ? Convert.ToInt32(campo).ToString()
                : Convert.ToString(campo, CultureInfo.InvariantCulture))) + "|");
        }

        /// <summary>
        /// Formats quantities and unit values with up to five decimals, dropping trailing zeros and
        /// using a comma: 2.50000m gives 2,5 and 3m gives 3.
        /// </summary>
        private static string Quantidade(decimal valor)
        {
            return valor.ToString("0.#####", CultureInfo.InvariantCulture).Replace('.', ',');
        }
    }
}
