/*
 * Finds which authorised person of a client is at the reader. Ler captures a live template and
 * loads that client's active authorised people that have a stored template. It takes the first
 * whose template matches, puts it in retornoPessoaAutorizada and closes with OK. Otherwise
 * lblMensagem tells a failed read apart from no match.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ControliD;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.Forms
{
    /// <summary>
    /// Lê uma digital e procura, entre as pessoas autorizadas ativas do cliente, a que tem essa digital cadastrada
    /// (pea_codigodigital). Fecha com OK e a pessoa em retornoPessoaAutorizada.
    /// </summary>
    public class FormLeitorBiometrico : FormLeituraDigital
    {
        private readonly long _clienteId;

        public PessoaAutorizada retornoPessoaAutorizada { get; private set; }

        public FormLeitorBiometrico(long ClienteId)
            : base("Leitura de digital", "Peça à pessoa autorizada que posicione o dedo no leitor.")
        {
            _clienteId = ClienteId;
        }

        protected override void Ler()
        {
            var retorno = CIDBio.Init();
            if (retorno == RetCode.SUCCESS)
            {
                var leitor = new CIDBio();
                retorno = leitor.CaptureImageAndTemplate(out var template, out _, out _, out _, out _);
                if (retorno == RetCode.SUCCESS)
                {
                    var pessoas = new RepositorioBase<PessoaAutorizada>(new BancoDados())
                        .Consultar(p => p.ClienteId == _clienteId && p.pea_ativo && p.pea_codigodigital != null).ToList();

                    // Matching runs in memory, one MatchTemplates call per candidate, and stops at
                    // the first match. With no candidates or no match the property stays null. The
                    // reader must still be open here, which is why Terminate comes after.
                    retornoPessoaAutorizada = pessoas.FirstOrDefault(p => leitor.MatchTemplates(template, p.pea_codigodigital, out var pontos) == RetCode.SUCCESS);
                }
                CIDBio.Terminate();

                if (retornoPessoaAutorizada != null)
                {
                    DialogResult = DialogResult.OK;
                    return;
                }

                // Still SUCCESS here only when capture worked but nobody matched. A failed Init or
                // capture falls through to the generic message with its code.
                if (retorno == RetCode.SUCCESS)
                {
                    lblMensagem.Text = "Digital não encontrada entre as pessoas autorizadas do cliente.";
                    return;
                }
            }

            lblMensagem.Text = "Não foi possível ler a digital: " + retorno;
        }
    }
}
