/*
 * Checks the current location's NF-e configuration and, if a digital certificate is stored, shows
 * a growl notice in the main form through injected JavaScript. An expired certificate gives a red
 * alert that stays up for a minute. A certificate expiring soon gives a short notice only at 30
 * days, 15 days, or 7 days or fewer. In all other cases nothing is shown.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System;
using System.Linq;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NotificacaoAppService
    {
        /// <summary>
        /// Builds its own repository and database context on each call, so it can run at any point
        /// once the main form is open.
        /// </summary>
        public void GerarNotificacaoCertificadoDigitalEmpresa()
        {
            RepositorioBase<LocalConfigNFe> repositorioConfigNFe = new RepositorioBase<LocalConfigNFe>(new BancoDados());
            var configNFe = repositorioConfigNFe.Buscar(c => c.loc_id == Program.CodigoLocal);
            // The notice runs only when a config row exists for the location and the certificate
            // field is filled.
            if (configNFe != null && configNFe.lcn_certificadoa1 != null)
            {
                // Precondition: the validity date must be set whenever a certificate is stored,
                // because `.Value` is read without a check.
                DateTime dataValidadeCertificado = configNFe.lcn_validadecertificado.Value;
                // A validity equal to the current moment already counts as expired.
                if (dataValidadeCertificado <= DateTime.Now.ToLocalTime())
                {
                    // The span is negative here. `TimeSpan.Days` truncates toward zero, so a
                    // certificate that expired 36 hours ago gives -1. `Math.Abs` turns that into
                    // "1 dia", and the "s" is added only above 1.
                    TimeSpan diferenca = dataValidadeCertificado - DateTime.Now.ToLocalTime();
                    // Precondition: a form named "FormPrincipal" must be open. `OpenForms` looks
                    // the form up by its Name.
                    FormPrincipal formPrincipal = (FormPrincipal)Application.OpenForms["FormPrincipal"];
                    // This alert uses the 'danger' type at top center with a 60000 ms delay, so it
                    // stays far longer than the 5000 ms warning below.
                    formPrincipal.EvaluateJs(@"
                                               $.growl({
                                                   message: 'O certificado digital de sua empresa (e-CNPJ) está vencido a " + Math.Abs(diferenca.Days) + " dia" + (Math.Abs(diferenca.Days) > 1 ? "s" : "") + @". Desta forma não é possível realizar emissão de documentos fiscais (NFC-e / NF-e).'
                                               }, {
                                                   type: 'danger',
                                                   allow_dismiss: true,
                                                   label: 'OK',
                                                   className: 'btn-xs btn-inverse',
                                                   placement: {
                                                       from: 'top',
                                                       align: 'center'
                                                   },
                                                   delay: 60000,
                                                   animate: {
                                                       enter: 'animated bounceIn',
                                                       exit: 'animated bounceOut'
                                                   },
                                                   offset: {
                                                       x: 20,
                                                       y: 200
                                                   }
                                               });");
                }
                else
                {
                    TimeSpan diferenca = dataValidadeCertificado - DateTime.Now.ToLocalTime();
                    // Less than a full day left truncates to 0, so no warning is shown on the last
                    // day before expiry.
                    if (diferenca.Days > 0)
                    {
                        // This covers days 30 and 15, and 1 to 7. For example, 20 or 8 days left
                        // shows nothing, while 7 or 3 days left shows the warning on every call.
                        if (diferenca.Days == 30 || diferenca.Days == 15 || diferenca.Days <= 7)
                        {
                            FormPrincipal formPrincipal = (FormPrincipal)Application.OpenForms["FormPrincipal"];
                            formPrincipal.EvaluateJs(@"
                                               $.growl({
                                                   message: 'O certificado digital de sua empresa (e-CNPJ) irá vencer em " + diferenca.Days + @" dias.'
                                               }, {
                                                   type: 'inverse',
                                                   allow_dismiss: true,
                                                   label: 'OK',
                                                   className: 'btn-xs btn-inverse',
                                                   placement: {
                                                       from: 'top',
                                                       align: 'right'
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
                                               });");
                        }
                    }
                }
            }
        }
    }
}
