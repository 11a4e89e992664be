/*
 * For each cheque record in a dynamic collection, the code reads the fields by key, turns the
 * dates into local time and copies the values into a new ExpandoObject. It then passes that object
 * to ChequeAppService.IncluirChequePdv. Every cheque gets its mcc_id from the cash movement
 * reloaded by id. When the collection is null, nothing is sent.
 */
using MelbeTro.Agents;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System;
using System.Dynamic;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        private void EnviarCheques(MovimentoCaixa movimentoCaixa, dynamic _cheques)
        {
            if (_cheques != null)
            {
                // The movement is read back by id from the local database, and each cheque takes
                // its mcc_id from that row rather than from the object passed in.
                MovimentoCaixa movimento = new RepositorioBase<MovimentoCaixa>(new BancoDados()).BuscarPorId(movimentoCaixa.Id);

                foreach (dynamic cheque in _cheques)
                {
                    DateTime dataE = Convert.ToDateTime(cheque["chq_dataemissao"]);
                    var dataB = DateTime.Now;
                    DateTime? dataV = null;
                    Int32? validadeMes = null;

                    DateTime dataBom = (DateTime)cheque["chq_bompara"];

                    // ToLocalTime treats a value of Unspecified kind as UTC, so this value and the
                    // issue date at the novoCheque.chq_dataemissao assignment are shifted by the
                    // local offset.
                    dataB = Convert.ToDateTime(cheque["chq_bompara"]);
                    dataB = dataB.ToLocalTime();

                    string emissorClienteDesde = cheque["chq_emissorclientedesde"] != null ? Convert.ToString(cheque["chq_emissorclientedesde"]) : null;

                    // A null or empty value leaves validadeMes null, and that null is what
                    // chq_emissorclientedesde receives.
                    if (emissorClienteDesde != null && emissorClienteDesde != "")
                    {
                        dataV = Convert.ToDateTime(cheque["chq_emissorclientedesde"]);
                        dataV = dataV.Value.ToLocalTime();
                        // The month and year are joined as text before parsing, with no zero
                        // padding on the month: month 3 of 2020 gives 32020, while month 11 gives
                        // 112020.
                        validadeMes = Convert.ToInt32(dataV.Value.Month.ToString() + dataV.Value.Year.ToString());
                    }

                    ChequeAppService chequeAppService = new ChequeAppService();
                    dynamic novoCheque = new ExpandoObject();
                    novoCheque.pes_id = (long)cheque["pes_id"];
                    novoCheque.ban_id = (string)cheque["ban_id"];
                    novoCheque.chq_agencia = (string)cheque["chq_agencia"];
                    novoCheque.chq_c1 = (string)cheque["chq_c1"];
                    novoCheque.chq_c2 = (string)cheque["chq_c2"];
                    novoCheque.chq_c3 = (string)cheque["chq_c3"];
                    novoCheque.chq_codigocompensacao = (string)cheque["chq_codigocompensacao"];
                    novoCheque.chq_contacorrente = (string)cheque["chq_contacorrente"];
                    novoCheque.chq_dataemissao = dataE.ToLocalTime();
                    novoCheque.chq_bompara = dataB;
                    novoCheque.chq_numero = (string)cheque["chq_numero"];
                    novoCheque.chq_serie = (string)cheque["chq_serie"];
                    novoCheque.chq_valor = (decimal)cheque["chq_valor"];
                    novoCheque.cli_id = (long)cheque["cli_id"];
                    novoCheque.chq_nomeemissor = (string)cheque["chq_nomeemissor"];
                    novoCheque.chq_cpfcnpjemissor = (string)cheque["chq_cpfcnpjemissor"];
                    novoCheque.chq_telefoneemissor = (string)cheque["chq_telefoneemissor"];
                    novoCheque.chq_emissorclientedesde = validadeMes;
                    novoCheque.chq_observacao = (string)cheque["chq_observacao"];
                    novoCheque.chq_cmc7 = (string)cheque["chq_cmc7"];
                    novoCheque.ClienteId = (long)cheque["ClienteId"];
                    // The cheque is linked to the movement only through mcc_id, since
                    // MovimentoCaixaId is left null.
                    novoCheque.MovimentoCaixaId = null;
                    novoCheque.mcc_id = movimento.mcc_id;

                    chequeAppService.IncluirChequePdv(novoCheque, true, false);
                }
            }
        }
    }
}
