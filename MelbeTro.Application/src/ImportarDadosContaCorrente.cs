/*
 * Imports bank checking accounts from a spreadsheet whose text after the first comma is Base64,
 * creating one ContaCorrente per row for the given company and place. Each row is inserted and
 * committed on its own and then gets a zero start balance through ContaCorrenteAppService. An
 * exception on a later row therefore leaves the earlier accounts and their balances saved.
 * TipoEntidade matches 'contacorrente' ignoring letter case.
 */
using System;
using System.Data;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class ImportarDadosContaCorrente
    {

        public bool Importar(int empresa, long local, string dados)
        {
            // One fixed date is passed both as the account's last constructor argument and as the
            // date of its start balance.
            DateTime data = new DateTime(1753, 1, 1);
            var conteudo = Convert.FromBase64String(dados.Split(',')[1]);
            var planilha = ExcelHelper.PlanilhaParaDataTable(conteudo);

            var contaRepository = new ContaCorrenteRepository(new MelbeTroContext());

            foreach (DataRow row in planilha.Rows)
            {
                // Columns C, J, K and M and the date in column L are converted with Convert, and a
                // cell that cannot be converted throws and stops the import at that row. Decimals
                // use the invariant culture, so '250.75' is 250.75.
                var ultimoCheque = Convert.ToInt32(row[2]);
                var dataSaldo = Convert.ToDateTime(row[11]);
                var limite = Convert.ToDecimal(row[12], System.Globalization.CultureInfo.InvariantCulture);
                var aplicacaoAutomatica = Convert.ToInt32(row[9]);
                var saldoSiscopar = Convert.ToDecimal(row[10], System.Globalization.CultureInfo.InvariantCulture);
                var cheDoc = row[20].ToString();
                var cheOpe = row[21].ToString();
                var movObz = row[22].ToString();
                var nrEventoE2 = row[23].ToString();
                var convenio = row[16].ToString();
                var renUrl = row[17].ToString();
                var boletoInstrucao4 = row[19].ToString();
                var boletoInstrucao3 = row[18].ToString();
                var arquivoNomeRemessa = row[15].ToString();
                var arquivoSequencial = row[14].ToString();
                var arquivoId = row[13].ToString();
                var plano = row[5].ToString();

                var titular = row[3].ToString();
                var codigoBanco = row[0].ToString();

                var numeroConta = row[4].ToString();
                var agencia = row[6].ToString();
                var sequencia = row[7].ToString();

                var situacao = row[8].ToString();


                var entidade = new ContaCorrente(empresa, local, codigoBanco,
                    ultimoCheque, agencia, sequencia,
                    titular, numeroConta,
                    situacao, saldoSiscopar,
                    dataSaldo, limite, cheDoc, cheOpe, movObz,nrEventoE2, convenio, renUrl, boletoInstrucao4,boletoInstrucao3,
                    arquivoNomeRemessa, arquivoSequencial, arquivoId, true, plano, aplicacaoAutomatica, null, data);

                contaRepository.Inserir(entidade);

                // Committed before the start balance is written from entidade.ctc_id, with the
                // fixed date and an amount of 0.
                contaRepository.Commit();
                // The start balance ContaCorrente/Incluir writes, from which the balance queries count
                // the account's movements.
                new ContaCorrenteAppService().IncluirSaldosContaCorrente(entidade.ctc_id, data, 0);
            }


            return true;
        }

        public bool TipoEntidade(string entidade)
        {
            return (entidade.ToLower() == "contacorrente");
        }
    }
}
