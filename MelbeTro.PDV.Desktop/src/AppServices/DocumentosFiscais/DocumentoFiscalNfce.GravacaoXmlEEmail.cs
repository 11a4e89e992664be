/*
 * Builds the IBS/CBS tax group for an NFC-e item from a calculated result, saves the processed
 * NF-e (the shared _nfe field plus the authorization return) as a text file in either an approved
 * or an error folder, and asks the backend API to email an NFC-e to one address. The two file
 * writers share the same serialization: an nfeProc wrapping _nfe, the first protocol of the return
 * (or null when there is none) and the return's version. The email step reports its outcome to the
 * user through a growl toast run as JavaScript in the main form.
 */
using Newtonsoft.Json;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesCbs;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIbs;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIs;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        #region IBSCBS

        /// <summary>
        /// Maps the calculated result field by field into the XML group, with the CST string parsed
        /// into the CSTIBSCBS enum. The municipal rate and value fall back to 0 when null. The
        /// municipal reduction gets no effective rate but reuses the IBS reduction percentage. All
        /// three deferral groups are built from nulls.
        /// </summary>
        private IBSCBS GetIbsCbs(string _cst, string _cClassTrib, RetornoIBSCBS ibsCbsCalculado)
        {
            return new IBSCBS
            {
                CST = EnumHelper.ParseXmlEnum<CSTIBSCBS>(_cst),
                cClassTrib = _cClassTrib,
                gIBSCBS = new gIBSCBS
                {
                    vBC = ibsCbsCalculado.ret_baseIbsCbs,
                    gIBSUF = new gIBSUF
                    {
                        pIBSUF = ibsCbsCalculado.ret_aliqIbsUf,
                        gDif = CriarDiferimento(null, null),
                        gRed = CriarReducao(ibsCbsCalculado.ret_aliqEfetivaIbsUf, ibsCbsCalculado.ret_percReducaoIbs),
                        vIBSUF = ibsCbsCalculado.ret_valorIbsUf,
                    },
                    gIBSMun = new gIBSMun
                    {
                        pIBSMun = ibsCbsCalculado.ret_aliqIbsMun ?? 0,
                        gDif = CriarDiferimento(null, null),
                        gRed = CriarReducao(null, ibsCbsCalculado.ret_percReducaoIbs),
                        vIBSMun = ibsCbsCalculado.ret_valorIbsMun ?? 0,
                    },
                    vIBS = CheckValue.CheckDecimal(ibsCbsCalculado.ret_valorIbsUf, 0.00M) + CheckValue.CheckDecimal(ibsCbsCalculado.ret_valorIbsMun, 0.00M),
                    gCBS = new gCBS
                    {
                        pCBS = ibsCbsCalculado.ret_aliqCbs,
                        gDif = CriarDiferimento(null, null),
                        gRed = CriarReducao(ibsCbsCalculado.ret_aliqEfetivaCbs, ibsCbsCalculado.ret_percReducaoCbs),
                        vCBS = ibsCbsCalculado.ret_valorCbs,
                    },
                }
            };
        }

        #endregion IBSCBS

        private void GravarXmlAutorizado(retEnviNFe retorno, string xmlNfe)
        {
            // Substring throws when xmlNfe is shorter than 121 characters.
            string chave = xmlNfe.Substring(74, 47);
            string nomeArq = @"c:\solrovik\XML\APROVADO\" + chave + ".txt";

            // An existing file for the same chave is deleted first, because opening with
            // FileMode.CreateNew throws if the file already exists; the newest authorized result
            // therefore replaces the old one.
            if (System.IO.File.Exists(nomeArq))
            {
                System.IO.File.Delete(nomeArq);
            }

            System.IO.FileStream fs = new System.IO.FileStream(nomeArq, System.IO.FileMode.CreateNew);
            System.IO.StreamWriter arq = new System.IO.StreamWriter(fs);

            // protNFe is null when the return carries no protocol, and only the first protocol is
            // kept when there are several.
            string nfeProc = new nfeProc()
            {
                NFe = _nfe,
                protNFe = (retorno.protNFe.Count > 0) ? retorno.protNFe.First() : null,
                versao = retorno.versao

            }.ClasseParaXmlString<nfeProc>();

            arq.WriteLine(nfeProc);
            arq.Flush();
            arq.Close();

            fs.Close();
        }

        /// <summary>
        /// Unlike the approved folder, error files are never overwritten, so each failed attempt
        /// for the same chave is kept.
        /// </summary>
        private void GravarXmlErro(retEnviNFe retorno, string xmlNfe)
        {
            string chave = xmlNfe.Substring(74, 47);
            string nomeArq = @"c:\solrovik\XML\ERRO\" + chave;

            FileStream fs;
            int cont = 0;
            // Without a suffix the name is chave.txt. Otherwise the loop tries _1, _2 and so on
            // until one is free: if chave.txt and chave_1.txt exist, cont ends at 2 and
            // chave_2.txt is created.
            if (File.Exists(nomeArq + ".txt"))
            {
                do
                {
                    cont += 1;
                }
                while (File.Exists(nomeArq + "_" + Convert.ToString(cont) + ".txt"));
                fs = new FileStream(nomeArq + "_" + Convert.ToString(cont) + ".txt", FileMode.CreateNew);

            }
            else
            {
                nomeArq = nomeArq + ".txt";
                fs = new FileStream(nomeArq, FileMode.CreateNew);
            }

            StreamWriter arq = new StreamWriter(fs);

            string nfeProc = new nfeProc()
            {
                NFe = _nfe,
                protNFe = (retorno.protNFe.Count > 0) ? retorno.protNFe.First() : null,
                versao = retorno.versao

            }.ClasseParaXmlString<nfeProc>();

            arq.WriteLine(nfeProc);
            arq.Flush();
            arq.Close();

            fs.Close();
        }

        private void enviarEmailNFCe(string chaveNFCe, string emailEnvioNota)
        {
            EnviarEmailNFe emailNFe = new EnviarEmailNFe();
            emailNFe.chaveNFe = chaveNFCe;
            emailNFe.enderecosDestinatarios = new List<string>();
            emailNFe.enderecosDestinatarios.Add(emailEnvioNota);

            // Serializing to JSON and back into an ExpandoObject turns the DTO into a dynamic
            // object with the same property names, which is the form passed to http.Post.
            var resultadoSerializado = Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(emailNFe), typeof(System.Dynamic.ExpandoObject));

            var http = new Util.Http();

            var url = Program.ApiMelbeTro + $"nfe/EnviarEmailNFe";

            dynamic camposEnvio = resultadoSerializado;

            var resultado = http.Post(url, camposEnvio, true);

            string txtJS = String.Empty;

            // Any status other than 200 OK, whatever the response body says, is reported as a
            // failure.
            if (resultado.Item1 == HttpStatusCode.OK)
            {
                txtJS = "E-Mail com a NFC-e enviado com sucesso para: " + emailEnvioNota;
            }
            else
            {
                txtJS = "Não foi possível enviar o E-Mail da NFC-e.";
            }

            FormPrincipal frm = (FormPrincipal)(System.Windows.Forms.Application.OpenForms["FormPrincipal"]);

            // The message is placed inside a single-quoted JavaScript string, so backslashes are
            // doubled first and quotes and line breaks escaped after. Doing backslashes later
            // would double the escapes just added. For example, a message containing D'Ávila
            // becomes D\'Ávila.
            txtJS = txtJS.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");

            // Shows a non-dismissable toast at the top right, offset 20 by 85 pixels, with a 2500
            // ms delay.
            string growlMsgYes = $@"
                                               $.growl({{
                                                   message: '{txtJS}'
                                               }}, {{
                                                   type: 'inverse',
                                                   allow_dismiss: false,
                                                   label: 'Cancel',
                                                   className: 'btn-xs btn-inverse',
                                                   placement: {{
                                                       from: 'top',
                                                       align: 'right'
                                                   }},
                                                   delay: 2500,
                                                   animate: {{
                                                       enter: 'animated bounceIn',
                                                       exit: 'animated bounceOut'
                                                   }},
                                                   offset: {{
                                                       x: 20,
                                                       y: 85
                                                   }}
                                               }});";

            frm.EvaluateJs(growlMsgYes);
        }
    }
}
