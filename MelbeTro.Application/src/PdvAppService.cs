/*
 * Manages the point-of-sale terminals (PDVs) of a location. It covers lookups limited to one
 * location, activation held to the license count of the location's plan, edits, deletion, a
 * raw-SQL listing and the data download used for synchronisation. Both registration paths, Incluir
 * and IncluirPdvWeb, chain three records: a fiscal series "CF" plus the register number with model
 * "65", the Pdv row, and a current account with a zero opening balance. Once those exist, the
 * series and account ids are written back onto the Pdv. Each method builds its own repositories on
 * new MelbeTroContext instances and commits every insert or edit before the next step reads it.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;

namespace MelbeTro.Application
{
    using Context = MelbeTro.Data.Context.MelbeTroContext;

    /// <summary>
    /// Serves the PDV operations of IPdvAppService and supplies the PDV data for the download base
    /// class through DownloadDados.
    /// </summary>
    public class PdvAppService : EntidadeDownloadAppService, IPdvAppService
    {
        MelbeTroContext _contexto;

        /// <summary>
        /// When the caller passes no context, a new MelbeTroContext is created, so the parameter
        /// can be left out.
        /// </summary>
        public PdvAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        /// <summary>
        /// Looks the PDV up by id alone, then enforces the location. A PDV that exists but belongs
        /// to another location gives null, just as a missing id does.
        /// </summary>
        public Pdv Buscar(long codigoLocal, long id)
        {
            var dao = new PdvRepository(new MelbeTroContext());
            var result = dao.BuscarPorId(id);

            if (result != null && result.loc_id == codigoLocal)
            {
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Matches on location and registration string together. The same registration under
        /// another location is not found.
        /// </summary>
        public Pdv BuscarPorRegistro(long codigoLocal, string registro)
        {
            var dao = new PdvRepository(new MelbeTroContext());
            return dao.Buscar(p => p.loc_id == codigoLocal && p.pdv_registro == registro);
        }

        /// <summary>
        /// Sets the activation flag of one PDV. Activation first has to pass the license limit of
        /// the plan linked to the location; deactivation skips that check.
        /// </summary>
        public bool AtivarInativarPdv(long codigoLocal, long id, bool ativo)
        {
            var dao = new PdvRepository(new MelbeTroContext());
            var planoDao = new PlanoRepository(new MelbeTroContext());

            var loc_PlaDao = new LocalPlanoRepository(new MelbeTroContext());
            // The location's plan link decides the license count; the plan is then loaded by the
            // pla_id it holds.
            var local_plano = loc_PlaDao.Buscar(locPla => locPla.loc_id == codigoLocal);

            var plano = planoDao.BuscarPorId(local_plano.pla_id);
            if (ativo)
            {
                var nroPdvs = plano.pla_numeropdvs;

                // Counts the PDVs of this location that are already active. For example, with
                // pla_numeropdvs = 3 and three active PDVs, any activation throws, even
                // re-activating one of those three, because the count does not exclude the target.
                var registros = dao.Consultar(p => p.loc_id == codigoLocal && p.pdv_ativado == true);

                if (registros.Count() >= nroPdvs)
                {
                    // The limit check runs before the target PDV is looked up, so this exception
                    // can be raised even for an id that would then return false.
                    throw new Exception($"O número de Licenças de PDV foi excedido. Você possui no total {nroPdvs} licenças de PDV.");
                }
            }

            // The target is matched by both location and id, so a PDV of another location counts
            // as not found.
            var result = dao.Buscar(p => p.loc_id == codigoLocal && p.pdv_id == id);

            if (result == null)
                return false;

            // The change is saved and committed right away; true means the row was found and
            // updated, not that the flag changed.
            result.SetPdv_Ativado(ativo);
            dao.Editar(result);
            dao.Commit();

            return true;
        }

        /// <summary>
        /// Updates an existing PDV of the location from API data. pdv_id is read with .Value, so
        /// the DTO has to carry an id; null comes back when no PDV matches.
        /// </summary>
        public Pdv Editar(long codigoLocal, Domain.DTO.API.Pdv dadosPdv)
        {
            var dao = new PdvRepository(new MelbeTroContext());
            var idPdv = dadosPdv.pdv_id.Value;
            var result = dao.Buscar(p => p.loc_id == codigoLocal && p.pdv_id == idPdv);

            if (result != null)
            {
                // Configuration and current version are always overwritten, even with null or
                // empty values from the DTO.
                result.SetPdv_Configuracao(dadosPdv.pdv_configuracao);

                result.SetPdv_VersaoAtualPdv(dadosPdv.pdv_versaoatualpdv);

                // Network IP and computer name are only replaced when the DTO sends a non-empty
                // value, so blank fields keep what is stored.
                if (!string.IsNullOrEmpty(dadosPdv.pdv_ipredelocal))    
                    result.SetPdv_IpRedeLocal(dadosPdv.pdv_ipredelocal);

                if (!string.IsNullOrEmpty(dadosPdv.pdv_nomecomputador))
                    result.SetPdv_NomeComputador(dadosPdv.pdv_nomecomputador);

                dao.Editar(result);
                dao.Commit();
            }

            return result;
        }

        /// <summary>
        /// Removes a PDV only when it belongs to the given location; false means nothing matched
        /// and nothing was deleted.
        /// </summary>
        public bool Excluir(long codigoLocal, long id)
        {
            var dao = new PdvRepository(new MelbeTroContext());
            var result = dao.Buscar(p => p.loc_id == codigoLocal && p.pdv_id == id);

            if (result == null)
                return false;

            dao.Deletar(result);
            dao.Commit();

            return true;
        }

        /// <summary>
        /// Registers or refreshes a PDV keyed by register number within the location. It ensures
        /// the fiscal series for that register, then creates or updates the PDV, and links the
        /// series and a current account to it.
        /// </summary>
        public Pdv Incluir(int codigoEmpresa, long codigoLocal, long idUsuario, Domain.DTO.API.Pdv dadosPdv)
        {
            var dao = new PdvRepository(new MelbeTroContext());
            var fpg = new SerieFiscalRepository(new MelbeTroContext());

            var caixa = dadosPdv.pdv_numerocaixa;

            // Series name is "CF" followed by the register number with model "65"; register 3
            // looks for series "CF3".
            var serieFiscal = fpg.Buscar(s => s.loc_id == codigoLocal && s.ser_serie == "CF" + caixa && s.mdf_id == "65");
            if (serieFiscal == null)
            {
                // A new series gets the next sequential code of the location from
                // GerarCodigoSerieFiscal.
                var serieFiscalCodigo = GerarCodigoSerieFiscal(codigoLocal);
                serieFiscal = new Domain.Entities.SerieFiscal("65", codigoLocal, "CF" + dadosPdv.pdv_numerocaixa, 0, EmitenteDocumento.Propria, caixa, true, serieFiscalCodigo);

                fpg.Inserir(serieFiscal);
                fpg.Commit();
                // After the commit the series is read back by location, ser_numero and model to
                // obtain its ser_id; the ser_numero was set to the register number in the
                // constructor call above.
                serieFiscal = fpg.Buscar(s => s.loc_id == codigoLocal && s.ser_numero == caixa && s.mdf_id == "65");
            }
            fpg.Dispose();

            string registro = dadosPdv.pdv_registro;
            // Fixed registration date used for the new current account and for its opening balance
            // row.
            DateTime dataregistro = new DateTime(1753, 01, 01);

            // An existing PDV is matched by location and register number, so calling again with
            // the same register updates the same row instead of adding another.
            var pdv = dao.Buscar(p => p.loc_id == codigoLocal && p.pdv_numerocaixa == caixa);
            if (pdv == null)
            {
                // New PDVs start with the activation flag false; activation is left to
                // AtivarInativarPdv and its license check.
                pdv = new Domain.Entities.Pdv(codigoLocal, idUsuario, serieFiscal.ser_id, null, registro, 0, false, dadosPdv.pdv_nomecomputador, dadosPdv.pdv_ipredelocal, dadosPdv.pdv_cpu, dadosPdv.pdv_ram, dadosPdv.pdv_disco, dadosPdv.pdv_resolucaotela, dadosPdv.pdv_sistemaoperacional, dadosPdv.pdv_numerocaixa, 0, 0, 0, 0, 0, "", 0, 0);
                dao.Inserir(pdv);
                // Committed before the account work because the account lookup and the new account
                // both use pdv.pdv_id.
                dao.Commit();

                var contaDAO = new ContaCorrenteRepository(new MelbeTroContext());

                // The current account of a register is the one tied to this PDV whose account
                // number is the register number as text, e.g. "3".
                var conta = contaDAO.Buscar(c => c.pdv_id == pdv.pdv_id
                    && c.ctc_numeroconta == pdv.pdv_numerocaixa.ToString());
                if (conta == null
                    || (pdv.pdv_numerocaixa != dadosPdv.pdv_numerocaixa))
                {
                    // Builds the register account: number is the register number, description
                    // "Caixa: " plus the number (e.g. "Caixa: 3"), linked to the PDV id and dated
                    // with dataregistro.
                    conta = new ContaCorrente(
                       codigoEmpresa,
                       codigoLocal,
                       null,
                       1,
                       pdv.pdv_numerocaixa.ToString(),
                       null,
                       null,
                       null,
                       "Caixa: " + pdv.pdv_numerocaixa.ToString(),
                       0
                       , DateTime.Now
                       ,null
                       ,""
                       ,null
                       ,null
                       ,null
                       ,null
                       ,null,
                       null,
                       null,
                       null,
                       null,
                       null,
                       true,
                       null
                       , null
                       , pdv.pdv_id, dataregistro
                       );

                    contaDAO.Inserir(conta);
                    contaDAO.Commit();

                    var saldosContaCorrenteRepository = new SaldosContaCorrenteRepository(new MelbeTroContext());

                    // Every account created here gets an opening balance row of 0 on the same
                    // fixed date.
                    var saldosContaCorrente = new SaldosContaCorrente(conta.ctc_id, dataregistro, 0);

                    saldosContaCorrenteRepository.Inserir(saldosContaCorrente);
                    saldosContaCorrenteRepository.Commit();                                       
                }
                contaDAO.Dispose();

                // The PDV is reloaded by id before the series and account ids are set on it and
                // saved.
                pdv = dao.BuscarPorId(pdv.pdv_id);
                pdv.SetSer_Id(serieFiscal.ser_id);
                pdv.SetCtc_Id(conta.ctc_id);
                dao.Editar(pdv);
                dao.Commit();
                return pdv;
            }
            else
            {
                // Same account lookup and creation as the new-PDV branch, keyed on the stored
                // PDV's id and register number.
                var contaDAO = new ContaCorrenteRepository(new MelbeTroContext());

                var conta = contaDAO.Buscar(c => c.pdv_id == pdv.pdv_id
                    && c.ctc_numeroconta == pdv.pdv_numerocaixa.ToString());
                if (conta == null
                    || (pdv.pdv_numerocaixa != dadosPdv.pdv_numerocaixa))
                {
                    conta = new ContaCorrente(
                       codigoEmpresa,
                       codigoLocal,
                       null,
                       1,
                       pdv.pdv_numerocaixa.ToString(),
                       null,
                       null,
                       null,
                       "Caixa: " + pdv.pdv_numerocaixa.ToString(), 0
                       , DateTime.Now
                       , null
                       , ""
                       , null
                       , null
                       , null
                       , null
                       , null,
                       null,
                       null,
                       null,
                       null,
                       null,
                       true,
                       null
                       , null
                       , pdv.pdv_id, dataregistro
                       );

                    contaDAO.Inserir(conta);
                    contaDAO.Commit();

                    var saldosContaCorrenteRepository = new SaldosContaCorrenteRepository(new MelbeTroContext());

                    var saldosContaCorrente = new SaldosContaCorrente(conta.ctc_id, dataregistro, 0);

                    saldosContaCorrenteRepository.Inserir(saldosContaCorrente);
                    saldosContaCorrenteRepository.Commit();
                }
                contaDAO.Dispose();

                // Refreshes location, user and machine data from the request and re-links series
                // and account. pdv_cpu, configuration and registration are not copied in this
                // branch.
                pdv.SetLoc_Id(codigoLocal);
                pdv.SetUsu_Id(idUsuario);
                pdv.SetPdv_ResolucaoTela(dadosPdv.pdv_resolucaotela);
                pdv.SetPdv_SistemaOperacional(dadosPdv.pdv_sistemaoperacional);
                pdv.SetPdv_NomeComputador(dadosPdv.pdv_nomecomputador);
                pdv.SetPdv_IpRedeLocal(dadosPdv.pdv_ipredelocal);
                pdv.SetPdv_Ram(dadosPdv.pdv_ram);
                pdv.SetPdv_Disco(dadosPdv.pdv_disco);
                pdv.SetPdv_NumeroCaixa(dadosPdv.pdv_numerocaixa);
                pdv.SetSer_Id(serieFiscal.ser_id);
                pdv.SetCtc_Id(conta.ctc_id);
                dao.Editar(pdv);
                dao.Commit();

                return pdv;
            }           
        }

        /// <summary>
        /// Returns the next series code for a location: the highest ser_codigo plus one, or 1 when
        /// the location has no series. For example, if the highest code is 7 the result is 8.
        /// </summary>
        private long GerarCodigoSerieFiscal(long codigoLocal)
        {
            var repositorio = new SerieFiscalRepository(new MelbeTroContext());
            var parametros = new List<object>();
            parametros.Add(codigoLocal);
            // The query orders by ser_codigo descending and keeps one row; DefaultIfEmpty(null)
            // with LastOrDefault yields null when the location has no series at all.
            var serie = repositorio.ComandoSql("Select * from seriefiscal where loc_id = {0} order by ser_codigo desc limit 1", parametros).DefaultIfEmpty(null).LastOrDefault();
            if (serie == null)
                return 1;
            else
                return serie.ser_codigo.Value + 1;
        }

        /// <summary>
        /// Lists the PDVs of a location with user, series and account data, narrowed by optional
        /// filters. The result is the IQueryable returned by the repository for this SQL.
        /// </summary>
        public IQueryable<PdvDTO> Listar(long codigoLocal, string filtro = null, string dataRegistro = null, long? codigoUsuario = null)
        {
            var dao = new RepositoryBase<PdvDTO>(new MelbeTroContext());

            var parametros = new List<object>();
            parametros.Add(codigoLocal);

            // Left joins keep PDVs with no series or account, while the inner join on usuario
            // drops any PDV whose user row is absent.
            string comandoSql = "SELECT pdv.pdv_id, pdv.usu_id, usuario.usu_nome, usuario.usu_email, pdv.pdv_configuracao, pdv.pdv_numerocaixa, \r\n                            pdv.pdv_registro, pdv.pdv_dataregistro, pdv.pdv_ativado, pdv.pdv_nomecomputador, pdv.pdv_ipredelocal, pdv.pdv_cpu, \r\n                            pdv.pdv_ram, pdv.pdv_disco, pdv.pdv_resolucaotela, pdv.pdv_sistemaoperacional,pdv.ser_id,seriefiscal.ser_serie,contacorrente.ctc_id, contacorrente.ctc_descricao FROM pdv \r\n                            left join seriefiscal on (seriefiscal.ser_id = pdv.ser_id)\r\n                            left join contacorrente on (contacorrente.ctc_id = pdv.ctc_id)\r\n                            INNER JOIN usuario ON (usuario.usu_id = pdv.usu_id) WHERE pdv.loc_id = {0}";

            // Each parameter is appended first and then referenced as {Count-1}, so placeholders
            // follow the order of addition. With a filter and a user only, codigoLocal is {0}, the
            // filter {1} and the user {2}.
            if (!string.IsNullOrEmpty(filtro))
            {
                // The filter is wrapped in % and matched case-insensitively with ilike against
                // user name, computer name, IP and operating system.
                parametros.Add("%" + filtro + "%");
                comandoSql = comandoSql + " AND (usuario.usu_nome ilike {" + (parametros.Count() - 1) + "}";
                comandoSql = comandoSql + " OR pdv.pdv_nomecomputador ilike {" + (parametros.Count() - 1) + "}";
                comandoSql = comandoSql + " OR pdv.pdv_ipredelocal ilike {" + (parametros.Count() - 1) + "}";
                comandoSql = comandoSql + " OR pdv.pdv_sistemaoperacional ilike {" + (parametros.Count() - 1) + "}";
                // When the filter contains digits, they are extracted and also compared with the
                // register number, e.g. filter "Caixa 12" also matches pdv_numerocaixa = 12.
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)))
                    comandoSql = comandoSql + " OR pdv.pdv_numerocaixa = " + TextoHelper.RetornaNumeros(filtro);

                comandoSql = comandoSql + ")";
            }

            // The registration date is passed as the string received and compared for equality
            // with pdv_dataregistro.
            if (!string.IsNullOrEmpty(dataRegistro))
            {
                parametros.Add(dataRegistro);
                comandoSql = comandoSql + " AND pdv.pdv_dataregistro = {" + (parametros.Count() - 1) + "}";
            }
            // A null codigoUsuario makes the comparison false, so null and zero both skip the user
            // filter.
            if (codigoUsuario > 0)
            {
                parametros.Add(codigoUsuario);
                comandoSql = comandoSql + " AND pdv.usu_id = {" + (parametros.Count() - 1) + "}";
            }
            return dao.ComandoSql(comandoSql, parametros);
        }

        /// <summary>
        /// Returns the location's PDVs for synchronisation as PdvPdvDTO items, all of them when no
        /// date is given or only those with data_sincro later than dataSincro.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var dao = new PdvRepository(new MelbeTroContext());
            var result = new List<Pdv>();
            var resultPdvPdvDTO = new List<PdvPdvDTO>();

            if (!dataSincro.HasValue)
            {
                result = dao.Consultar(f => f.loc_id == codigoLocal).ToList();
            }
            else
            {
                result = dao.Consultar(f => f.loc_id == codigoLocal && f.data_sincro > dataSincro).ToList();
            }

            // Company and location are loaded once and reused for every item, giving each DTO the
            // company trade name and the location CNPJ number.
            var daoEmpresa = new EmpresaRepository(new MelbeTroContext());
            var daoLocal = new LocalRepository(new MelbeTroContext());

            var empresa = daoEmpresa.BuscarPorId(codigoEmpresa);
            var local = daoLocal.BuscarPorId(codigoLocal);

            foreach (var item in result)
            {
                var pdv = new PdvPdvDTO();

                pdv.pdv_id = item.pdv_id;
                pdv.emp_id = codigoEmpresa;
                pdv.loc_id = codigoLocal;
                pdv.NroCaixa = item.pdv_numerocaixa;
                pdv.Cnpj = local.loc_cnpj.Numero;
                pdv.NomeEmpresa = empresa.emp_nomefantasia;
                pdv.NumeroRegistro = item.pdv_registro;
                pdv.DataRegistro = item.pdv_dataregistro;
                resultPdvPdvDTO.Add(pdv);
            }

            // total is set to 1 whatever the number of items in dados.
            return new RetornoSincroDTO
            {
                dados = resultPdvPdvDTO.AsQueryable(),
                total = 1
            };
        }

        /// <summary>
        /// True when some PDV of the location already uses this register number; the type pattern
        /// on the lookup result is false only when it is null.
        /// </summary>
        public bool VerificaCaixaExistente(long codigoLocal, int numeroCaixa)
        {
            var dao = new PdvRepository(new Context());
            return dao.Buscar(p => p.pdv_numerocaixa == numeroCaixa && p.loc_id == codigoLocal) is Pdv pdv;
        }

        /// <summary>
        /// True only when the company's parameters exist and have an ope_id set; false when there
        /// is no parameter row or ope_id is null.
        /// </summary>
        public bool VerificaConfiguracaoOperacao(int codigoEmpresa)
        {
            var dao = new ParametrosEmpresaRepository(new Context());
            var result = dao.Buscar(p => p.emp_id == codigoEmpresa);
            bool retorno = false;
            if (result != null)
            {
                if (result.ope_id.HasValue) retorno = true;
            }
            return retorno;
        }

        /// <summary>
        /// Registers the PDV from the web side. A location with no active PDV gets a new active
        /// PDV, its series and its account; otherwise the active PDV found is updated in place with
        /// the request data.
        /// </summary>
        public Pdv IncluirPdvWeb(int codigoEmpresa, long codigoLocal, long idUsuario, Domain.DTO.API.Pdv dadosPdv)
        {
            var dao = new PdvRepository(new MelbeTroContext());

            string registro = dadosPdv.pdv_registro;
            DateTime dataregistro = new DateTime(1753, 01, 01);

            var serieDao = new SerieFiscalRepository(new MelbeTroContext());

            //Buscando pdv ativado não é a melhor forma, porém a sincronização fazia com que o caixa ativado fosse desativado e
            //ficasse parecendo uma inclusão nova, desta forma com o inserir o pdv é ativado erroneamente.
            //Buscando apenas os pdv ativos vi amenizar, porém necessita de melhoria, pois no caso se existir dois caixas ativos a lógica cai por terra
            //A serie fiscal de um pdv não vai ser atualizada caso ela já tenha sido setada abaixo, por esse motivo vou buscar o pdv da base do Web e atualizar as propriedades, 
            //Buscando pelo número do caixa poderíamos ter problemas, pois a série fiscal tem atrelado a ela o número do caixa.

            var pdv = dao.Buscar(p => p.loc_id == codigoLocal && p.pdv_ativado == true); 
            if (pdv == null)
            {
                var numeroCaixa = dadosPdv.pdv_numerocaixa;
                // Same "CF" plus register number series with model "65" as in Incluir.
                var serieFiscal = serieDao.Buscar(s => s.loc_id == codigoLocal && s.ser_serie == "CF" + numeroCaixa && s.mdf_id == "65");
                if (serieFiscal == null)
                {
                    // Unlike Incluir, a series created here gets code 0 instead of the next
                    // sequential code.
                    serieFiscal = new Domain.Entities.SerieFiscal("65", codigoLocal, "CF" + dadosPdv.pdv_numerocaixa, 0, EmitenteDocumento.Propria, numeroCaixa, true, 0);
                    serieDao.Inserir(serieFiscal);
                    serieDao.Commit();
                    // Read back by ser_numero, which the constructor set to the register number,
                    // to obtain the committed ser_id.
                    serieFiscal = serieDao.Buscar(s => s.loc_id == codigoLocal && s.ser_numero == numeroCaixa && s.mdf_id == "65");
                }

                serieDao.Dispose();

                // Created with the activation flag already true, without the license check that
                // AtivarInativarPdv applies.
                pdv = new Domain.Entities.Pdv(codigoLocal, idUsuario, serieFiscal.ser_id, null, registro,0, true
                       , dadosPdv.pdv_nomecomputador, dadosPdv.pdv_ipredelocal, dadosPdv.pdv_cpu, dadosPdv.pdv_ram, dadosPdv.pdv_disco
                       , dadosPdv.pdv_resolucaotela, dadosPdv.pdv_sistemaoperacional, dadosPdv.pdv_numerocaixa, 0, 0, 0, 0, 0, "", 0, 0);

                dao.Inserir(pdv);
                // Committed first so pdv.pdv_id is available for the account lookup and the new
                // account.
                dao.Commit();

                #region conta corrente

                var contaDAO = new ContaCorrenteRepository(new MelbeTroContext());

                // Account of the register: tied to this PDV with the register number as account
                // number.
                var conta = contaDAO.Buscar(c => c.pdv_id == pdv.pdv_id
                    && c.ctc_numeroconta == pdv.pdv_numerocaixa.ToString());
                
                if (conta == null
                    || (pdv.pdv_numerocaixa != dadosPdv.pdv_numerocaixa))
                {
                    conta = new ContaCorrente(
                       codigoEmpresa,
                       codigoLocal,
                       null,
                       1,
                       pdv.pdv_numerocaixa.ToString(),
                       null,
                       null,
                       null,
                       "Caixa: " + pdv.pdv_numerocaixa.ToString(), 0
                       , DateTime.Now
                       , null
                       , ""
                       , null
                       , null
                       , null
                       , null
                       , null,
                       null,
                       null,
                       null,
                       null,
                       null,
                       true,
                       null
                       , null
                       , pdv.pdv_id, dataregistro
                       );

                    contaDAO.Inserir(conta);
                    contaDAO.Commit();

                    var saldosContaCorrenteRepository = new SaldosContaCorrenteRepository(new MelbeTroContext());

                    var saldosContaCorrente = new SaldosContaCorrente(conta.ctc_id, dataregistro, 0);

                    saldosContaCorrenteRepository.Inserir(saldosContaCorrente);
                    saldosContaCorrenteRepository.Commit();
                }
                contaDAO.Dispose();
                #endregion

                // Reloaded by id, then linked to the series and account and committed again.
                pdv = dao.BuscarPorId(pdv.pdv_id);
                pdv.SetSer_Id(serieFiscal.ser_id);
                pdv.SetCtc_Id(conta.ctc_id);
                dao.Editar(pdv);
                dao.Commit();
                return pdv;
            }
            else
            {
                // The series is taken from the one already linked to the PDV, not from the
                // register number in the request.
                var serieFiscal = serieDao.Buscar(s => s.loc_id == codigoLocal && s.ser_id == pdv.ser_id);
                #region conta corrente

                var contaDAO = new ContaCorrenteRepository(new MelbeTroContext());

                var conta = contaDAO.Buscar(c => c.pdv_id == pdv.pdv_id
                    && c.ctc_numeroconta == pdv.pdv_numerocaixa.ToString());
               
                // If the request carries a different register number, a new account is created
                // under that new number; otherwise an existing one is reused.
                if (conta == null || (pdv.pdv_numerocaixa != dadosPdv.pdv_numerocaixa))
                {
                    // In this branch the account number and description come from the request's
                    // register number, e.g. request register 5 gives account "5" and "Caixa: 5".
                    conta = new ContaCorrente(
                       codigoEmpresa,
                       codigoLocal,
                       null,
                       1,
                       dadosPdv.pdv_numerocaixa.ToString(),
                       null,
                       null,
                       null,
                       "Caixa: " + dadosPdv.pdv_numerocaixa.ToString(), 0
                       , DateTime.Now
                       , null
                       , ""
                       , null
                       , null
                       , null
                       , null
                       , null,
                       null,
                       null,
                       null,
                       null,
                       null,
                       true,
                       null
                       , null
                       , pdv.pdv_id, dataregistro
                       );

                    contaDAO.Inserir(conta);
                    contaDAO.Commit();

                    var saldosContaCorrenteRepository = new SaldosContaCorrenteRepository(new MelbeTroContext());

                    var saldosContaCorrente = new SaldosContaCorrente(conta.ctc_id, dataregistro, 0);

                    saldosContaCorrenteRepository.Inserir(saldosContaCorrente);
                    saldosContaCorrenteRepository.Commit();
                }
                contaDAO.Dispose();
                #endregion

                pdv.SetLoc_Id(codigoLocal);
                pdv.SetUsu_Id(idUsuario);
                pdv.SetPdv_ResolucaoTela(dadosPdv.pdv_resolucaotela);
                pdv.SetPdv_SistemaOperacional(dadosPdv.pdv_sistemaoperacional);
                pdv.SetPdv_NomeComputador(dadosPdv.pdv_nomecomputador);
                pdv.SetPdv_IpRedeLocal(dadosPdv.pdv_ipredelocal);
                pdv.SetPdv_Ram(dadosPdv.pdv_ram);
                pdv.SetPdv_Disco(dadosPdv.pdv_disco);
                // The register number is overwritten, while ser_id is set back to the series found
                // from the PDV's current link.
                pdv.SetPdv_NumeroCaixa(dadosPdv.pdv_numerocaixa);
                pdv.SetSer_Id(serieFiscal.ser_id);
                pdv.SetCtc_Id(conta.ctc_id);
                dao.Editar(pdv);
                dao.Commit();

                return pdv;
            }
        }

        /// <summary>
        /// Returns the active PDV of the location with the lowest register number. First throws
        /// InvalidOperationException when the location has no active PDV.
        /// </summary>
        public Pdv BuscarPorLocal(long codigoLocal)
        {
            var dao = new PdvRepository(new Context());
            return dao.Consultar(p => p.loc_id == codigoLocal && p.pdv_ativado == true).OrderBy(p => p.pdv_numerocaixa).First();
        }

    }
}
