/*
 * Keeps this terminal's local point-of-sale record in step with the server API and reads values
 * from it. Most methods treat the first row of the Pdv table as this terminal's record.
 * VerificarPdvAtivo refreshes activation, fiscal series and last document numbers from the server,
 * merging the numbers through NumeroMaisAlto. When the server can't be reached or fails, it
 * answers from the stored flag. The plan methods report true only on a matching server answer. The
 * three logo methods choose the location's logo before the company's and differ only in the form
 * they return.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Every method that reads the terminal's record takes the first stored Pdv row; only
    /// ListaDadosPdv filters, by location.
    /// </summary>
    public class PdvAppService
    {
        /// <summary>
        /// Each service instance gets its own BancoDados here, while the logo methods build
        /// separate repositories on every call.
        /// </summary>
        private readonly RepositorioBase<Data.Local.Entidades.Pdv> _repositorioPdv =
            new RepositorioBase<Data.Local.Entidades.Pdv>(new BancoDados());


        /// <summary>
        /// The higher of the server's and the local last document number, so a terminal that issued
        /// documents offline does not reuse a number. A null local value takes the server's; a null
        /// server value keeps the local one.
        /// </summary>
        internal static long? NumeroMaisAlto(long? servidor, long? local)
        {
            // For example, servidor 120 and local 125 give 125; equal values return local, because
            // 120 > 120 is false.
            return local == null || servidor > local ? servidor : local;
        }

        public string ListaDadosPdv(long codigoLocal)
        {
            // Matches on loc_id instead of taking the first row, so a caller can ask for the
            // record of a given location.
            var pdvLocal = _repositorioPdv.Buscar(p => p.loc_id == codigoLocal);
            return JsonConvert.SerializeObject(pdvLocal);
        }

        public Data.Local.Entidades.Pdv RetornaDadosPdv()
        {
            // DefaultIfEmpty(null) makes an empty table yield null instead of throwing; otherwise
            // the first stored row is returned.
            return _repositorioPdv.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();
        }

        public string RetornaContaCorrentePdv()
        {
            var pdv = _repositorioPdv.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();
            // Only the current-account id is serialized, not the whole record.
            return JsonConvert.SerializeObject(pdv.ctc_id);
        }

        public bool VerificarPdvAtivo()
        {
            // Unlike RetornaDadosPdv, First throws when the Pdv table is empty, before any network
            // check is made.
            var pdvLocal = _repositorioPdv.ListarTodos().First();
            // When offline, the stored pdv_ativado flag decides the answer and the server is never
            // contacted.
            if (Internet.Conectado())
            {
                try
                {
                    var http = new Http();
                    var retorno = http.Get($@"{Program.ApiMelbeTro}pdv/buscar?idPdv={pdvLocal.pdv_id}", true);

                    if (retorno.Item1 == HttpStatusCode.OK)
                    {
                        dynamic pdv = JObject.Parse(retorno.Item2);

                        // Numbers are merged before the activation check so both branches keep the
                        // higher count; for example, server DAV 300 with local 310 keeps 310.
                        long? nroUltimaDav = NumeroMaisAlto((long?)pdv.pdv_nroultimadav, pdvLocal.pdv_nroultimadav);
                        long? nroUltimoRecibo = NumeroMaisAlto((long?)pdv.pdv_nroultimorecibo, pdvLocal.pdv_nroultimorecibo);

                        // An active answer also refreshes the fiscal series ids from the server;
                        // an inactive one leaves them as stored.
                        if ((bool)pdv.pdv_ativado)
                        {
                            pdvLocal.pdv_ativado = true;
                            pdvLocal.pdv_nroultimadav = nroUltimaDav;
                            pdvLocal.pdv_nroultimorecibo = nroUltimoRecibo;
                            pdvLocal.ser_id = (long)pdv.ser_id;
                            pdvLocal.ser_idnfe = (long?)pdv.ser_idnfe;

                            _repositorioPdv.Editar(pdvLocal);

                            return true;
                        }

                        pdvLocal.pdv_ativado = false;
                        pdvLocal.pdv_nroultimadav = nroUltimaDav;
                        pdvLocal.pdv_nroultimorecibo = nroUltimoRecibo;
                        _repositorioPdv.Editar(pdvLocal);

                        return false;
                    }

                    // A reply other than 200 leaves the local record unchanged and answers from
                    // its stored flag.
                    if (pdvLocal.pdv_ativado) return true;

                    return false;
                }
                catch
                {
                    // Any exception in the request, the parsing or the save lands here, and the
                    // answer comes from the last known activation state.
                    if (pdvLocal.pdv_ativado) return true;

                    return false;
                }
            }

            if (pdvLocal.pdv_ativado) return true;

            return false;
        }

        public bool VerificaDataValidadePlano()
        {
            // The plan counts as valid unless the server reports expiry; offline, any other status
            // or an exception all leave false.
            var planoExpirado = false;
            if (Internet.Conectado())
            {
                try
                {
                    var http = new Http();
                    var retorno =
                        http.Get($@"{Program.ApiMelbeTro}plano/planoLocalUsuarioPDV?codigoLocal=" +
                                 Program.CodigoLocal.ToString(), false);
                    if (retorno.Item1 == HttpStatusCode.OK)
                    {
                        dynamic planoAtivo = JObject.Parse(retorno.Item2);
                        // Compares the server's validity date with local time; a date at or before
                        // now marks the plan expired, so a validity ending yesterday gives true.
                        if (planoAtivo.lcp_validadeplano <= DateTime.Now)
                            planoExpirado = true;
                    }
                    else if (retorno.Item1 == HttpStatusCode.UpgradeRequired)
                    {
                        // An HTTP 426 Upgrade Required answer also counts as expired, without
                        // reading the body.
                        planoExpirado = true;
                    }
                }
                catch (Exception)
                {
                    planoExpirado = false;
                }
            }

            return planoExpirado;
        }

        public void FechaPdv()
        {
            Program.FinalizarAplicativo();
        }

        public bool AlteraDataValidadePlano()
        {
            var alterouPlano = false;
            if (Internet.Conectado())
            {
                try
                {
                    var http = new Http();
                    var retorno =
                        http.Get($@"{Program.ApiMelbeTro}plano/alteraDataValidadePlano?codigoLocal=" +
                                 Program.CodigoLocal.ToString(), false);
                    // Only a 200 status counts as success; the response body is not read.
                    if (retorno.Item1 == HttpStatusCode.OK)
                    {
                        alterouPlano = true;
                    }
                }
                catch (Exception)
                {
                    alterouPlano = false;
                }
            }

            return alterouPlano;
        }

        public Image retornarLogomarca()
        {
            RepositorioBase<Data.Local.Entidades.Pdv> repositorioPdv =
                new RepositorioBase<Data.Local.Entidades.Pdv>(new BancoDados());
            RepositorioBase<LocaisEmpresa> repositorioLocal =
                new RepositorioBase<LocaisEmpresa>(new BancoDados());
            RepositorioBase<Empresa> repositorioEmpresa =
                new RepositorioBase<Empresa>(new BancoDados());

            Image logomarca = null;
            try
            {
                // First throws on an empty Pdv table; the outer catch turns that, or any other
                // failure while loading the records, into a null result.
                var pdvLocal = repositorioPdv.ListarTodos().First();
                var local = repositorioLocal.Buscar(l => l.loc_id == pdvLocal.loc_id);
                // The company logo is tried only when the location has no logo bytes; a location
                // logo that fails to decode yields null without falling back to the company's.
                if (local.loc_logo != null && local.loc_logo.Length > 0)
                {
                    try
                    {
                        // The MemoryStream is left undisposed because GDI+ needs the source stream
                        // kept open for the Image's lifetime.
                        logomarca = Image.FromStream(new MemoryStream(local.loc_logo));
                    }
                    catch
                    (Exception ex)
                    {
                        logomarca = null;
                    }
                }
                else
                {
                    var empresa = repositorioEmpresa.Buscar(e => e.emp_id == pdvLocal.emp_id);
                    if (empresa.emp_logo != null && empresa.emp_logo.Length > 0)
                    {
                        try
                        {
                            logomarca = Image.FromStream(new MemoryStream(empresa.emp_logo));
                        }
                        catch (Exception)
                        {
                            logomarca = null;
                        }
                    }
                }
                return logomarca;
            }
            catch (Exception ex)
            {
                return logomarca;
            }
        }

        public iTextSharp.text.Image retornarLogomarcaPDF()
        {
            RepositorioBase<Data.Local.Entidades.Pdv> repositorioPdv =
                new RepositorioBase<Data.Local.Entidades.Pdv>(new BancoDados());
            RepositorioBase<LocaisEmpresa> repositorioLocal =
                new RepositorioBase<LocaisEmpresa>(new BancoDados());
            RepositorioBase<Empresa> repositorioEmpresa =
                new RepositorioBase<Empresa>(new BancoDados());
            iTextSharp.text.Image logomarca = null;
            try
            {
                var pdvLocal = repositorioPdv.ListarTodos().First();
                var local = repositorioLocal.Buscar(l => l.loc_id == pdvLocal.loc_id);
                if (local.loc_logo != null && local.loc_logo.Length > 0)
                {
                    try
                    {
                        // GetInstance reads the image format from the bytes; a decoding failure
                        // gives null, as in retornarLogomarca.
                        logomarca = iTextSharp.text.Image.GetInstance(local.loc_logo);
                    }
                    catch
                    (Exception ex)
                    {
                        logomarca = null;
                    }
                }
                else
                {
                    var empresa = repositorioEmpresa.Buscar(e => e.emp_id == pdvLocal.emp_id);
                    if (empresa.emp_logo != null && empresa.emp_logo.Length > 0)
                    {
                        try
                        {
                            logomarca = iTextSharp.text.Image.GetInstance(empresa.emp_logo);
                        }
                        catch (Exception)
                        {
                            logomarca = null;
                        }
                    }
                }
                return logomarca;
            }
            catch (Exception ex)
            {
                return logomarca;
            }
        }

        public byte[] retornarLogomarcaEmBytes()
        {
            RepositorioBase<Data.Local.Entidades.Pdv> repositorioPdv =
                new RepositorioBase<Data.Local.Entidades.Pdv>(new BancoDados());
            RepositorioBase<LocaisEmpresa> repositorioLocal =
                new RepositorioBase<LocaisEmpresa>(new BancoDados());
            RepositorioBase<Empresa> repositorioEmpresa =
                new RepositorioBase<Empresa>(new BancoDados());
            byte[] logomarca = null;
            try
            {
                var pdvLocal = repositorioPdv.ListarTodos().First();
                var local = repositorioLocal.Buscar(l => l.loc_id == pdvLocal.loc_id);
                if (local.loc_logo != null && local.loc_logo.Length > 0)
                {
                    try
                    {
                        // The bytes are returned as stored, without checking that they form a
                        // valid image.
                        logomarca = local.loc_logo;
                    }
                    catch
                    (Exception ex)
                    {
                        logomarca = null;
                    }
                }
                else
                {
                    var empresa = repositorioEmpresa.Buscar(e => e.emp_id == pdvLocal.emp_id);
                    if (empresa.emp_logo != null && empresa.emp_logo.Length > 0)
                    {
                        try
                        {
                            logomarca = empresa.emp_logo;
                        }
                        catch (Exception)
                        {
                            logomarca = null;
                        }
                    }
                }
                return logomarca;
            }
            catch (Exception ex)
            {
                return logomarca;
            }
        }
    }
}
