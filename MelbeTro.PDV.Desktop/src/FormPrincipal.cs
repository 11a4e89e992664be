using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;

namespace MelbeTro.PDV.Desktop
{
    /// <summary>
    /// A janela principal: a página do PDV (UI\index.html) num navegador, que chama os AppServices pelo nome
    /// (aplicacaoService.fecharSistema(), notaFiscalAppService.enviarNfceEmContingencia() ...).
    /// </summary>
    public class FormPrincipal : Form
    {
        public ChromiumWebBrowser browserUi;

        public FormPrincipal()
        {
            Name = "FormPrincipal";
            Text = "MelbeTro PDV";
            WindowState = FormWindowState.Maximized;

            browserUi = new ChromiumWebBrowser(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI", "index.html"))
            {
                Dock = DockStyle.Fill
            };
            Controls.Add(browserUi);

            RegistrarServicos();
        }

        /// <summary>
        /// Cada AppService, e cada documento fiscal da venda (documentoFiscalNfce ...), fica na página com o nome da classe
        /// começando em minúscula.
        /// </summary>
        private void RegistrarServicos()
        {
            var servicos = typeof(FormPrincipal).Assembly.GetTypes()
                .Where(t => t.IsClass && t.IsPublic && !t.IsAbstract && !t.IsGenericTypeDefinition
                            && (t.Namespace == "MelbeTro.PDV.Desktop.AppServices" && t.Name.EndsWith("Service")
                                || t.IsSubclassOf(typeof(AppServices.DocumentosFiscais.DocumentoFiscal)))
                            && t.GetConstructor(Type.EmptyTypes) != null);

            foreach (var servico in servicos)
            {
                var nome = char.ToLowerInvariant(servico.Name[0]) + servico.Name.Substring(1);
                browserUi.JavascriptObjectRepository.Register(nome, Activator.CreateInstance(servico), false, BindingOptions.DefaultBinder);
            }
        }

        public void EvaluateJs(string script)
        {
            browserUi.ExecuteScriptAsync(script);
        }
    }
}
