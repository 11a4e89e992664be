/*
 * Gives the browser page hosted in FormPrincipal access to desktop actions: minimizing the window,
 * reporting API status, version, machine name and local IP, opening the developer tools, checking
 * and installing updates, and closing the program. Closing runs as a chain of checks.
 * FinalizarAplicacao looks for NFC-e in contingency, VerificarFechamentoCaixa looks for an open
 * cash register, FecharSistemaDialogo asks for confirmation, and FecharSistema exits. Each step
 * either calls the next one directly or injects a swal dialog whose callback reaches the next step
 * through the page's aplicacaoService object. Update work runs on background tasks with Squirrel's
 * UpdateManager and reports back by injecting more script.
 */
using CefSharp;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.Util;
using Squirrel;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Keeps no state of its own: each method reads Program's static fields or finds FormPrincipal
    /// by name in Application.OpenForms at the moment of the call.
    /// </summary>
    public class AplicacaoService
    {
        public void MinimizarJanela()
        {
            // Acts on whichever form of the application is active when called, which need not be
            // FormPrincipal.
            System.Windows.Forms.Form.ActiveForm.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        public string RetornaUrlAPI()
        {
            return Program.ApiMelbeTro;
        }

        /// <summary>
        /// Reports Program.connectionApi, the same flag LoginAppService checks before every API
        /// call.
        /// </summary>
        public bool RetornaStatusAPI()
        {
            return Program.connectionApi;
        }

        public void FinalizarAplicacao()
        {
            NotaFiscalAppService notaFiscalAppService = new NotaFiscalAppService();
            // Null counts as pending too, because the test below is != 0 and null != 0 is true for
            // an int?.
            int? possuiNfceEmContingencia = notaFiscalAppService.PossuiNfceEmContingencia();

            var telaPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];


            if (possuiNfceEmContingencia != 0)
            {
                // The buttons are swapped in this dialog: cancel is labelled SIM and confirm is
                // labelled NÃO. Choosing to send therefore passes false to the callback, which is
                // why the send runs on !fechar. Either way the callback then goes on to the cash
                // register check.
                var script = @"
        var scopo = angular.element(document.getElementById('PdvHeader')).scope();                                                        
        swal({   
            title: 'NFC-e em Contingência!',   
            text: 'Atenção, foram encontradas notas em Contingência. Deseja aprová-las agora?',  
            type: 'warning',   
            showCancelButton: true,
            cancelButtonText: 'SIM',
            cancelButtonClass: 'btn-primary',
            confirmButtonText: 'NÃO',
            confirmButtonClass: 'btn-danger',
        }, function(fechar) {
            if (!fechar) {
                // Enviar NFCe em contingência
                notaFiscalAppService.enviarNfceEmContingencia();  
            }
            // Chamar C# VerificarFechamentoCaixa após o swal fechar
            setTimeout(function() {
                aplicacaoService.verificarFechamentoCaixa();
            }, 500);  // Delay para garantir que o swal feche antes
        });                        
    ";
                // The shutdown chain resumes from the dialog callback, not from this method.
                telaPrincipal.EvaluateJs(script);


            }
            else
            {
                // With no notes pending, the cash register check runs directly, without any
                // dialog.
                VerificarFechamentoCaixa();

            }
        }



        public void VerificarFechamentoCaixa()
        {
            // Verifica fechamento do caixa
            ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();

            // Any non-zero value triggers the open-register warning, while 0 goes straight to the
            // exit confirmation.
            long result = controleCaixaAppService.ListaControleCaixaAberto();

            var telaPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];

            if (result != 0)
            {
                // Here confirm means leaving without closing the register and calls fecharSistema.
                // Cancel asks the PdvHeader scope to open the closing modal, and the program keeps
                // running.
                var script = @"
        var scopo = angular.element(document.getElementById('PdvHeader')).scope();                                                        
        swal({
            title: 'CAIXA ABERTO!',   
            text: 'Atenção, deseja sair do PDV sem Fechar o Caixa?',  
            type: 'warning',   
            showCancelButton: true,
            cancelButtonText: 'FECHAR CAIXA AGORA',
            cancelButtonClass: 'btn-primary',
            confirmButtonText: 'SAIR MESMO ASSIM',
            confirmButtonClass: 'btn-danger',
        }, function(fecharCaixa) {
            if (fecharCaixa) {
                // Fechar sistema sem fechar o caixa
                aplicacaoService.fecharSistema();
            } else {
                // Abrir modal para fechar o caixa
                scopo.abrirModalFechamentoCaixa();
            }
        });
    ";
                telaPrincipal.EvaluateJs(script);
            }
            else
            {

                // With no open register, only the plain exit confirmation remains.
                FecharSistemaDialogo();
            }
        }




        public void FecharSistema()
        {
            // Last link of the shutdown chain, reached only from dialog callbacks after the user
            // agrees to leave.
            System.Windows.Forms.Application.Exit();   
        }

        public void FecharSistemaDialogo()
        {
            // Unlike the other dialogs, the buttons keep their usual meaning: fecharSistema runs
            // only on confirm (SIM), and NÃO just closes the dialog.
            string scriptPergunta = @"
                            swal({   
                                title: 'Sair do PDV?',   
                                text: 'Deseja realmente sair do aplicativo de ponto de venda?',  
                                type: 'warning',   
                                showCancelButton: true,
                                cancelButtonText: ' NÃO ',
                                cancelButtonClass: 'btn-danger',
                                confirmButtonText: ' SIM ',
                                confirmButtonClass: 'btn-primary',
                                closeOnConfirm: true
                            }, function(fechar) {
                                if(fechar) {
                                    aplicacaoService.fecharSistema();                               
                                }
                            });";

            var telaPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];
            telaPrincipal.EvaluateJs(scriptPergunta);

        }

        public string RetornaIP()
        {

            // Connecting a datagram socket sends no packet. It only makes the OS pick the local
            // interface that routes toward the given address, and LocalEndPoint then reports that
            // interface's IPv4 address. If no route exists, Connect throws and the exception
            // reaches the caller.
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
            {
                socket.Connect("8.8.8.8", 65530);
                IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                return endPoint.Address.ToString();
            }
        }


        

        public string RetornaVersao()
        {
            // Reads the file version resource of the running assembly's file, not its assembly
            // version. FileVersion is null when the file carries no version resource.
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }
        public string RetornaNomePC()
        {
            // Any failure while reading the machine name yields an empty string instead of an
            // exception.
            try
            {
                return DadosComputador.NomePC();
            }
            catch
            {
                return "";
            }
        }

        public bool RetornaUserIsSuporte()
        {
            try
            {
                return Program.usuarioSuporte;
            }
            catch
            {
                return false;
            }
        }


        public void AbrirConsoleDev()
        {
            var janela = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];
            // Opens the developer tools of the browser control hosted in FormPrincipal.
            janela.browserUi.ShowDevTools();
        }

        public void AtualizarPdv()
        {
            // The work runs on a thread-pool task and the method returns at once, so the page gets
            // no result. Progress reaches the user only through the scripts injected below.
            Task.Run(async () =>
            {
                using (var mgr = new UpdateManager(Program.urlUpdatePdv, "SolroVik"))
                {
                    var formPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];


                    // Compares the installed version with the releases published at
                    // Program.urlUpdatePdv.
                    var updates = await mgr.CheckForUpdate();                                                                              

                    if (updates.ReleasesToApply.Any())
                    {                        
                        // Ordering by version and taking the last picks the highest pending
                        // release, which is used only for the final message. All of
                        // ReleasesToApply are downloaded and applied.
                        var lastVersion = updates.ReleasesToApply.OrderBy(x => x.Version).Last();

                        string scriptAtualizacao = @"
                            $.growl({
                                message: 'Download da nova versão do PDV iniciado.'
                            },{
                                type: 'inverse',
                                allow_dismiss: true,
                                label: 'Fechar',
                                className: 'btn-xs btn-inverse',
                                placement: {
                                    from: 'top',
                                    align: 'center'
                                },
                                delay: 9000,
                                animate: {
                                        enter: 'animated bounceIn',
                                        exit: 'animated bounceOut'
                                },
                                offset: {
                                    x: 20,
                                    y: 85
                                }
                            });
                        ";
                        formPrincipal.EvaluateJs(scriptAtualizacao);


                        // The download must finish before ApplyReleases installs the packages. The
                        // running process keeps the old version, hence the message that the new
                        // one is used on the next start.
                        await mgr.DownloadReleases(updates.ReleasesToApply);
                        await mgr.ApplyReleases(updates);

                        scriptAtualizacao = @"
                            swal({   
                                title: 'ATUALIZAÇÃO CONCLUÍDA',   
                                text: 'A nova versão do PDV ("+lastVersion.Version.Version.ToString()+@") foi instalada em seu computador. Você irá utilizar esta nova versão na próxima vez que acessar o sistema de PDV.',  
                                type: 'warning',   
                                showCancelButton: false,   
                                confirmButtonText: ' OK ',   
                                closeOnConfirm: true
                            });";
                        formPrincipal.EvaluateJs(scriptAtualizacao);
                    }

                }

                return;
            });
        }

        public bool VerificarConexao()
        {
            return Internet.Conectado();
        }

        public void ReiniciaAppAtualizacao()
        {
            // Restarts the program through Squirrel so that the release installed by AtualizarPdv
            // is the one that runs.
            UpdateManager.RestartApp();
        }


        public void VerificarAtualizacoes()
        {
            // Runs in the background like AtualizarPdv, but only reports and installs nothing
            // itself.
            Task.Run(async () =>
            {
                using (var mgr = new UpdateManager(Program.urlUpdatePdv, "SolroVik"))
                {
                    var resposta = "";
                    var formPrincipal = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];

                    var updates = await mgr.CheckForUpdate();
                    // When a newer release exists, the dialog shows the installed and newest
                    // versions. Confirming calls atualizarPdv, which checks again before
                    // downloading and installing.
                    if (updates.ReleasesToApply.Any())
                    {                        
                        var lastVersion = updates.ReleasesToApply.OrderBy(x => x.Version).Last();

                        resposta = @"
                            swal({   
                                title: 'NOVA VERSÃO DO PDV DISPONÍVEL',   
                                text: 'Você esta executando a versão "+ mgr.CurrentlyInstalledVersion().Version.ToString() + @" do SolroVik. Esta disponível para download a versão " + lastVersion.Version.Version.ToString()+@"',  
                                type: 'warning',   
                                showCancelButton: true,   
                                confirmButtonColor: '#DD6B55',   
                                confirmButtonText: 'Atualizar PDV',   
                                cancelButtonText: 'Cancelar',
                                closeOnConfirm: true
                            }, function(){
                                aplicacaoService.atualizarPdv();
                        });";

                        formPrincipal.EvaluateJs(resposta);

                        // Returning here keeps the up-to-date notice below from also appearing.
                        return;
                    }

                    // Reached only when ReleasesToApply is empty.
                    resposta = @"
                            $.growl({
                                message: 'Você está executando a última versão do PDV.'
                            },{
                                type: 'inverse',
                                allow_dismiss: true,
                                label: 'Fechar',
                                className: 'btn-xs btn-inverse',
                                placement: {
                                    from: 'top',
                                    align: 'center'
                                },
                                delay: 5000,
                                animate: {
                                        enter: 'animated bounceIn',
                                        exit: 'animated bounceOut'
                                },
                                offset: {
                                    x: 20,
                                    y: 85
                                }
                            });
                        ";

                    formPrincipal.EvaluateJs(resposta);

                }
            });
        }
    }
}
