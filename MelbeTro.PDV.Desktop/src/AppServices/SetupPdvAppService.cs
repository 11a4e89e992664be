/*
 * Sets up and registers this point-of-sale terminal, keeping local database records of the
 * terminal, its PDV configuration and its TEF configuration, and calling the MelbeTro API through
 * Http. RegistarPdv posts machine details and a fingerprint to the API and stores the returned
 * terminal record locally. VerificaPdvLiberado later reads that local record back, asks the API
 * whether it is activated and refreshes its counters. Pdv and ConfigPdv lookups read only the
 * first row, so each table is treated as holding one record, and the TEF methods expect a terminal
 * to be registered already. API errors are shown in message boxes and reported to the caller as
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using MelbeTro.Data.Local;
using System.Windows.Forms;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.PDV.Desktop.Util;
using System.Net.Http;
using MelbeTro.Helpers;
using System.Text;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class SetupPdvAppService
    {
        /// <summary>
        /// Takes the configuration as JSON and inserts it when no ConfigPdv row exists yet,
        /// otherwise saves it through Editar; any exception, including malformed JSON, makes it
        /// return false.
        /// </summary>
        public bool SalvarConfiguracoesPdv(string dadosConfig)
        {
            try
            {
                var repoConfig = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.ConfigPdv>(new Data.Local.BancoDados());
                // DefaultIfEmpty(null).FirstOrDefault() yields the first row or null, which
                // decides between insert and edit below.
                var configPdv = repoConfig.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();

                if (configPdv == null)
                {
                    configPdv = new Data.Local.Entidades.ConfigPdv();
                    configPdv = JsonConvert.DeserializeObject<Data.Local.Entidades.ConfigPdv>(dadosConfig);
                    // The two report identifiers are fixed constants that replace whatever the
                    // incoming JSON carried, in both branches.
                    configPdv.IdRelatorioCarne = "ae1bd49e-2145-4e5a-baaf-242f3fb04430";
                    configPdv.IdRelatorioOrcamento = "0dd3d0f0-ec47-40d8-af66-c437d4c577c9";
                    repoConfig.Incluir(configPdv);
                }
                else
                {
                    configPdv = JsonConvert.DeserializeObject<Data.Local.Entidades.ConfigPdv>(dadosConfig);
                    configPdv.IdRelatorioCarne = "ae1bd49e-2145-4e5a-baaf-242f3fb04430";
                    configPdv.IdRelatorioOrcamento = "0dd3d0f0-ec47-40d8-af66-c437d4c577c9";
                    repoConfig.Editar(configPdv);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Registers the terminal with the API and saves the returned record locally; dadosLocal
        /// must contain loc_id and a loc_cnpj dictionary with numero, and dadosEmpresa must contain
        /// emp_id and emp_nomefantasia.
        /// </summary>
        public bool RegistarPdv(Dictionary<string, object> dadosEmpresa, Dictionary<string, object> dadosLocal, int numeroCaixa)
        {
            var codigoLocal = Convert.ToInt64(dadosLocal["loc_id"].ToString());
            var codigoEmpresa = Convert.ToInt32(dadosEmpresa["emp_id"].ToString());
            // Program holds these codes as shared state, and they are set before the API call, so
            // they stay set even when registration fails.
            Program.CodigoEmpresa = codigoEmpresa;
            Program.CodigoLocal = codigoLocal;

            // The same fingerprint goes into the request as pdv_registro and into the local
            // record, tying the stored terminal to this machine.
            var licenca = FingerPrint.Value();

            dynamic registroPdv = new JObject();
            registroPdv.pdv_nomecomputador = DadosComputador.NomePC();
            registroPdv.pdv_ipredelocal = DadosComputador.RetornarIP();

            registroPdv.pdv_cpu = DadosComputador.RetornarCPU();
            registroPdv.pdv_ram = DadosComputador.RetornarRAM();
            registroPdv.pdv_disco = DadosComputador.RetornarEspacoDisco();
            registroPdv.pdv_resolucaotela = DadosComputador.RetornarResolucaoTela();
            registroPdv.pdv_sistemaoperacional = DadosComputador.RetornarOS();
            registroPdv.pdv_registro = licenca;
            registroPdv.pdv_numerocaixa = numeroCaixa;

            var http = new Http();
            StringContent conteudo = new StringContent(registroPdv.ToString(), Encoding.UTF8, "application/json");

            // Http.Post returns a tuple of status code (Item1) and response body (Item2); only
            // status OK counts as success.
            var jsonPdv = http.Post(Program.ApiMelbeTro + "Pdv/Incluir", conteudo, true);
            if (jsonPdv.Item1 == HttpStatusCode.OK)
            {
                var json = JObject.Parse(jsonPdv.Item2);
                var repositorioPdv = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.Pdv>(new Data.Local.BancoDados());
                var dadosEndereco = (Dictionary<string, object>)dadosLocal["loc_cnpj"];

                // Identifiers, box number and registration date come from the API response, while
                // the address number and trade name come from the dictionaries passed in; the int?
                // cast lets pdv_numerocaixa be null.
                var objetoPdv = new Data.Local.Entidades.Pdv((long)json["pdv_id"], codigoEmpresa, codigoLocal, (int?)json["pdv_numerocaixa"], dadosEndereco["numero"].ToString(), dadosEmpresa["emp_nomefantasia"].ToString(),
                    null, licenca, (DateTime)json["pdv_dataregistro"], (long)json["ser_id"], (long)json["ctc_id"], true, 0, 0, "", null);

                // AtivadoEm is filled only when the server reports the terminal as already
                // activated; otherwise VerificaPdvLiberado sets it later.
                if ((bool)json["pdv_ativado"])
                    objetoPdv.AtivadoEm = DateTime.Now;

                repositorioPdv.Incluir(objetoPdv);
                repositorioPdv.Dispose();

                return true;
            }

            // For any status other than OK, the response body is shown as the error text and
            // nothing is stored locally.
            MessageBox.Show(jsonPdv.Item2, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        public bool VerificaCaixaExistente(long codigoLocal, int numeroCaixa)
        {
            var http = new Http();
            // Asks the API whether box numeroCaixa is already in use at location codigoLocal.
            var jsonPdvExistencia = http.Get(Program.ApiMelbeTro + "Pdv/VerificaCaixaExistente?codigoLocal=" + codigoLocal.ToString() + "&numeroCaixa=" + numeroCaixa.ToString(), true);
            if (jsonPdvExistencia.Item1 == HttpStatusCode.OK)
            {
                // The body must be text such as "true" or "false"; other text makes
                // Convert.ToBoolean throw, and nothing here catches it.
                return Convert.ToBoolean(jsonPdvExistencia.Item2);
            }

            MessageBox.Show(jsonPdvExistencia.Item2, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Returns true only when a local terminal exists and the API reports it as activated; a
        /// missing local record returns false without calling the API.
        /// </summary>
        public bool VerificaPdvLiberado()
        {
            var repositorioPdv = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.Pdv>(new Data.Local.BancoDados());
            var pdv = repositorioPdv.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();

            if (pdv == null)
                return false;

            var http = new Http();
            var jsonPdv = http.Get(Program.ApiMelbeTro + "Pdv/Buscar?idPdv=" + pdv.pdv_id.ToString(), true);
            if (jsonPdv.Item1 == HttpStatusCode.OK)
            {
                dynamic json = JObject.Parse(jsonPdv.Item2);

                if ((bool)json.pdv_ativado)
                {
                    // Server and local values of the last DAV number and last receipt number are
                    // each passed to PdvAppService.NumeroMaisAlto, and its result is stored
                    // locally.
                    var dav = PdvAppService.NumeroMaisAlto((long?)json.pdv_nroultimadav, pdv.pdv_nroultimadav);

                    pdv.AtivadoEm = DateTime.Now;
                    pdv.pdv_nroultimadav = dav;
                    pdv.pdv_nroultimorecibo = PdvAppService.NumeroMaisAlto((long?)json.pdv_nroultimorecibo, pdv.pdv_nroultimorecibo);
                    // The NFe series is taken from the server as-is and may be null.
                    pdv.ser_idnfe = (long?)json.ser_idnfe;
                    repositorioPdv.Editar(pdv);

                    return true;
                }

                return false;
            }

            // When the error body is blank, the status code name such as NotFound is shown
            // instead.
            MessageBox.Show(String.IsNullOrWhiteSpace(jsonPdv.Item2) ? jsonPdv.Item1.ToString() : jsonPdv.Item2, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        public Data.Local.Entidades.Pdv RetornaDadosPdv()
        {
            var repositorioPdv = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.Pdv>(new Data.Local.BancoDados());

            return repositorioPdv.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();
        }

        /// <summary>
        /// Finds the TEF configuration linked to the local terminal's pdv_id, or null when none is
        /// stored.
        /// </summary>
        public Data.Local.Entidades.TefConfig RetornaDadosTef()
        {
            var repositorioPdv = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.Pdv>(new Data.Local.BancoDados());
            var pdv = repositorioPdv.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();

            var repositorioTefconfig = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.TefConfig>(new Data.Local.BancoDados());

            return repositorioTefconfig.Consultar<Data.Local.Entidades.TefConfig>(p => p.pdv_id == pdv.pdv_id).DefaultIfEmpty(null).FirstOrDefault();
        }

        public string RetornaConfiguracaoPdvTef()
        {
            var repositorioPdv = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.Pdv>(new Data.Local.BancoDados());
            var pdv = repositorioPdv.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();

            var repositorioTefconfig = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.TefConfig>(new Data.Local.BancoDados());
            var tefConfig = repositorioTefconfig.Consultar<Data.Local.Entidades.TefConfig>(p => p.pdv_id == pdv.pdv_id).DefaultIfEmpty(null).FirstOrDefault();

            // Serializes the result, so when no configuration exists the returned JSON is null.
            return JsonConvert.SerializeObject(tefConfig);
        }

        /// <summary>
        /// Saves TEF settings from JSON: a present Id updates the stored row field by field,
        /// otherwise a new row is linked to the local terminal; either way the result is then
        /// queued for the API.
        /// </summary>
        public bool SalvarConfiguracoesTef(string dadosConfig)
        {
            try
            {
                var tefConfig = JsonConvert.DeserializeObject<Data.Local.Entidades.TefConfig>(dadosConfig);

                var repositorioPdv = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.Pdv>(new Data.Local.BancoDados());
                var pdv = repositorioPdv.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();

                var repoRegTef = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.TefConfig>(new Data.Local.BancoDados());
                if (tefConfig.Id.HasValue)
                {
                    var editarTef = repoRegTef.BuscarPorId(tefConfig.Id);

                    editarTef.tef_enderecoservidor = tefConfig.tef_enderecoservidor;
                    // Store and terminal ids are left-padded with zeros to eight characters, so
                    // "123" becomes "00000123"; longer values are unchanged, and a null value
                    // throws, which the catch turns into false.
                    editarTef.tef_idloja = tefConfig.tef_idloja.PadLeft(8, '0');
                    editarTef.tef_idterminal = tefConfig.tef_idterminal.PadLeft(8, '0');
                    editarTef.tef_mensagempinpad = tefConfig.tef_mensagempinpad;
                    editarTef.tef_devolvestringqrcode = tefConfig.tef_devolvestringqrcode;

                    repoRegTef.Editar(editarTef);

                    EnviaTefConfiAPi(editarTef);

                    return true;
                }

                // New rows take their location and terminal ids from the local Pdv record rather
                // than from the incoming JSON.
                tefConfig.loc_id = pdv.loc_id;
                tefConfig.pdv_id = pdv.pdv_id;
                tefConfig.tef_idloja = tefConfig.tef_idloja.PadLeft(8, '0');
                tefConfig.tef_idterminal = tefConfig.tef_idterminal.PadLeft(8, '0');

                repoRegTef.Incluir(tefConfig);

                EnviaTefConfiAPi(tefConfig);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Queues the TEF configuration as a pending synchronization record and then asks
        /// SincronizaDadosAppService to send it right away.
        /// </summary>
        private void EnviaTefConfiAPi(Data.Local.Entidades.TefConfig dados)
        {
            var sincronizaDadosAppService = new SincronizaDadosAppService();

            string dto = JsonConvert.SerializeObject(dados);
            string chave = "TefConfig/Incluir";
            // A positive tef_id selects the TefConfig/Editar endpoint; zero or less keeps
            // TefConfig/Incluir.
            if (dados.tef_id > 0)
            {
                chave = "TefConfig/Editar";
            }

            // dados.Id.Value throws if Id is null, so this must run after the row has a local Id.
            var sincronizacao = new Data.Local.Entidades.SincronizacaoDadosPendentes(chave.ToString(), "POST", dto, "TefConfig", dados.Id.Value, "tef_id", null, false, false, 0, 0);
            sincronizaDadosAppService.Incluir(sincronizacao);
            // Incluir runs first so that sincronizacao.Id is available for Enviar.
            sincronizaDadosAppService.Enviar(sincronizacao.Id);
        }

        /// <summary>
        /// Returns the stored ConfigPdv row as JSON, or JSON null when no configuration has been
        /// saved.
        /// </summary>
        public string RetornaConfiguracaoPdv()
        {
            var repositorioPdv = new Data.Local.Repositorios.RepositorioBase<Data.Local.Entidades.ConfigPdv>(new Data.Local.BancoDados());
            var pdv = repositorioPdv.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();

            return JsonConvert.SerializeObject(pdv);
        }


        /// <summary>
        /// Runs TefAppService.TesteSitefDLL and always returns true.
        /// </summary>
        public bool  Teste()
        {
            var tef = new TefAppService();
            tef.TesteSitefDLL();

            return true;
        }

        public Entidades.TEF.TEF MenuAdm()
        {
            var tef = new TefAppService();
            // Delegates to TefAppService.MenuAdm with the arguments 110 and "0" and returns its
            // TEF result unchanged.
            return tef.MenuAdm(110, "0");
        }
    }
}
