// Plain stand-in for CefSharp: the browser control of the PDV's main window is a renderer and is not rebuilt here.
// It keeps the address, the objects registered for the page's JavaScript and the scripts sent to the page, and runs none of them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp
{
    public interface IWebBrowser
    {
        string Address { get; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
        void ExecuteScriptAsync(string script);
        Task<JavascriptResponse> EvaluateScriptAsync(string script);
        void ShowDevTools();
    }

    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, bool isAsync, BindingOptions options);
        bool IsBound(string name);
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder => new BindingOptions();
        public bool CamelCaseJavascriptNames { get; set; } = true;
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public static class WebBrowserExtensions
    {
        public static void ShowDevTools(this IWebBrowser browser)
        {
            browser.ShowDevTools();
        }
    }

    internal class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        internal readonly Dictionary<string, object> Objetos = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync, BindingOptions options)
        {
            Objetos[name] = objectToBind;
        }

        public bool IsBound(string name)
        {
            return Objetos.ContainsKey(name);
        }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly JavascriptObjectRepository _repositorio = new JavascriptObjectRepository();
        private readonly List<string> _scripts = new List<string>();

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            BackColor = Color.White;
        }

        public string Address { get; private set; }
        public IJavascriptObjectRepository JavascriptObjectRepository => _repositorio;
        public IReadOnlyList<string> ScriptsExecutados => _scripts;

        public void Load(string address)
        {
            Address = address;
            Invalidate();
        }

        /// <summary>
        /// The script is only recorded in ScriptsExecutados, while CefSharp sends it to the page
        /// and runs it there.
        /// </summary>
        public void ExecuteScriptAsync(string script)
        {
            lock (_scripts) _scripts.Add(script);
        }

        /// <summary>
        /// The script is never run. It is recorded and the answer always has Success false and no
        /// Result, while CefSharp evaluates it in the page and returns its value.
        /// </summary>
        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            ExecuteScriptAsync(script);
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No JavaScript engine in this stand-in." });
        }

        /// <summary>
        /// This does nothing in the stub, while CefSharp opens the developer tools window.
        /// </summary>
        public void ShowDevTools()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Address ?? "", Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
