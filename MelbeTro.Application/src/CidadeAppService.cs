/*
 * Resolves a postal code into city data. It first reads the street-to-city links stored for the
 * code. When those look incomplete, it queries Postmon and then ViaCEP, inserts any missing
 * street, neighborhood, city, code and link rows, and reads the result back with raw SQL. Incluir
 * creates a city whose start and end code are both the given code and also adds the code row, so
 * buscaCidadeCep reads the code again after creating a city. The other lookups give each
 * repository a new context instead of the one held by the instance.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Cep = MelbeTro.Domain.Entities.Cep;

namespace MelbeTro.Application {
    public class CidadeAppService : ICidadeAppService {
        /// <summary>
        /// Shared by every repository and nested service that buscaCidadeCep builds; Incluir,
        /// buscaCidadeEstado, buscaCidade and retornaDadosCidade give their repositories new
        /// contexts instead.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// With no argument a new context is created, so an instance built without arguments works
        /// on its own context.
        /// </summary>
        public CidadeAppService(MelbeTroContext contexto = null) {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }
        /// <summary>
        /// Returns the city rows for a code, with street and neighborhood when exactly one link
        /// exists. It throws "Cep não cadastrado!" when local links are incomplete and neither
        /// service knows the code. Example: a stored code with one link that has a neighborhood
        /// skips both services and goes straight to the detailed query.
        /// </summary>
        public IEnumerable<CidadeDTO> buscaCidadeCep(string cep) {
            RepositoryBase<CidadeDTO> _cidadeDTORepository = new RepositoryBase<CidadeDTO>(_contexto);
            CepRepository _cepRepository = new CepRepository(_contexto);
            LogradouroCidadeRepository _logcidRepository = new LogradouroCidadeRepository(_contexto);
            LogradouroRepository _logradouroRepository = new LogradouroRepository(_contexto);
            BairroRepository _bairroRepository = new BairroRepository(_contexto);
            RepositoryBase<Estado> _estadoRepository = new RepositoryBase<Estado>(_contexto);
            // A second instance on the same context, used only to call Incluir.
            CidadeAppService _cidAppService = new CidadeAppService(_contexto);
            BairroAppService _baiAppService = new BairroAppService(_contexto);
            LogradouroAppService _logAppService = new LogradouroAppService(_contexto);
            LogradouroCidadeAppService _logCidAppService = new LogradouroCidadeAppService(_contexto);
            CepAppService _cepAppService = new CepAppService(_contexto);
            RepositoryBase<Cidade> _cidadeRepository = new RepositoryBase<Cidade>(_contexto);

            CEP newCep = new CEP(cep);
            // The match uses the value object's CodigoCep rather than the raw input string.
            Cep _cep = _cepRepository.Buscar(cp => cp.cep_cep.CodigoCep == newCep.CodigoCep);

            List<LogradouroCidade> logCidList = null;

            if (_cep != null) {
                logCidList = _logcidRepository.Consultar(l => l.cep_id == _cep.cep_id).ToList();
            }

            // The services are called when the code has no row, has no links, or has a single link
            // without a neighborhood. Two or more links count as complete even if none has a
            // neighborhood.
            if (logCidList == null || logCidList.Count == 0 || (logCidList.Count == 1 && !logCidList.First().bai_id.HasValue)) {
                Postmon.Endereco enderecoPostmon = Postmon.PostmonClient.ConsultarCEP(cep);

                if (enderecoPostmon != null) {
                    // The city is matched by IBGE code and the state by its abbreviation, so a
                    // city stored under a different name is still found.
                    int codIbge = enderecoPostmon.Cidade.CodigoIBGE;

                    Cidade cidade = _cidadeRepository.Buscar(c => c.cid_ibge == codIbge);
                    Estado estado = _estadoRepository.Buscar(e => e.est_sigla == enderecoPostmon.Cidade.Estado.Sigla);
                    Bairro bairro = null;

                    if (!string.IsNullOrEmpty(enderecoPostmon.Logradouro)) {
                        // Both sides are upper-cased, so a stored "Rua A" matches "RUA A" and no
                        // second street row is inserted.
                        Logradouro logradouro = _logradouroRepository.Buscar(l => l.log_logradouro.ToUpper().Equals(enderecoPostmon.Logradouro.ToUpper()));

                        if (logradouro == null) {
                            logradouro = _logAppService.Incluir(enderecoPostmon.Logradouro);
                        }

                        if (!string.IsNullOrEmpty(enderecoPostmon.Bairro)) {
                            bairro = _bairroRepository.Buscar(b => b.bai_nome.ToUpper().Equals(enderecoPostmon.Bairro.ToUpper()));

                            if (bairro == null) {
                                bairro = _baiAppService.Incluir(enderecoPostmon.Bairro, true);
                            }
                        }

                        // Incluir also inserts the code row, so _cep is read again here; without
                        // this re-read the check below would add a second row for the same code.
                        if (cidade == null) {
                            cidade = _cidAppService.Incluir(estado.est_id, enderecoPostmon.Cidade.Nome, codIbge, cep);
                            _cep = _cepRepository.Buscar(cp => cp.cep_cep.CodigoCep == newCep.CodigoCep);
                        }

                        if (_cep == null) {
                            _cep = _cepAppService.Incluir(cidade.cid_id, newCep.CodigoCep);
                        }

                        // Links the code, street and city, passing a null neighborhood id when the
                        // service gave no neighborhood.
                        _logCidAppService.Incluir(_cep.cep_id, logradouro.log_id, cidade.cid_id, bairro != null ? (long?)bairro.bai_id : null);
                    } else {
                        // Without a street name, only the city is stored, along with the postal
                        // code used as its only code. When the city already exists, the code row is
                        // added for it if it is still missing.
                        if (cidade == null) {
                            cidade = _cidAppService.Incluir(estado.est_id, enderecoPostmon.Cidade.Nome, codIbge, cep);
                            _cep = _cepRepository.Buscar(cp => cp.cep_cep.CodigoCep == newCep.CodigoCep);
                        }
                        if (_cep == null) {
                            _cep = _cepAppService.Incluir(cidade.cid_id, newCep.CodigoCep);
                        }
                    }
                } else {
                    // ViaCEP is tried only when Postmon returned null.
                    EnderecoViaCep viaCep = BuscaCepViaCep.ConsultarCEP(cep);

                    // A response without a cep value is treated as not found and ends in the
                    // exception below.
                    if (viaCep != null && !string.IsNullOrEmpty(viaCep.cep)) {
                        // Convert.ToInt32 returns 0 for a null string and throws FormatException
                        // for non-numeric text.
                        int codIbge = Convert.ToInt32(viaCep.ibge);

                        Cidade cidade = _cidadeRepository.Buscar(c => c.cid_ibge == codIbge);
                        Estado estado = _estadoRepository.Buscar(e => e.est_sigla.Equals(viaCep.uf));
                        Bairro bairro = null;

                        Logradouro logradouro = null;
                        if (!string.IsNullOrEmpty(viaCep.logradouro)) {
                            logradouro = _logradouroRepository.Buscar(l => l.log_logradouro.ToUpper().Equals(viaCep.logradouro.ToUpper()));

                            if (logradouro == null) {
                                logradouro = _logAppService.Incluir(viaCep.logradouro);
                            }

                            if (!string.IsNullOrEmpty(viaCep.bairro)) {
                                bairro = _bairroRepository.Buscar(b => b.bai_nome.ToUpper().Equals(viaCep.bairro.ToUpper()));

                                if (bairro == null) {
                                    bairro = _baiAppService.Incluir(viaCep.bairro, true);
                                }
                            }

                            if (cidade == null) {
                                // Unlike the Postmon branch, the code given to the new city and
                                // code row is the service's viaCep.cep value rather than the
                                // caller's input.
                                cidade = _cidAppService.Incluir(estado.est_id, viaCep.localidade, codIbge, viaCep.cep);
                                _cep = _cepRepository.Buscar(cp => cp.cep_cep.CodigoCep == newCep.CodigoCep);
                            }

                            if (_cep == null) {
                                _cep = _cepAppService.Incluir(cidade.cid_id, viaCep.cep);
                            }

                            _logCidAppService.Incluir(_cep.cep_id, logradouro.log_id, cidade.cid_id, bairro != null ? (long?)bairro.bai_id : null);
                        } else {
                            if (cidade == null) {
                                cidade = _cidAppService.Incluir(estado.est_id, viaCep.localidade, codIbge, cep);
                                _cep = _cepRepository.Buscar(cp => cp.cep_cep.CodigoCep == newCep.CodigoCep);
                            }
                            if (_cep == null) {
                                _cep = _cepAppService.Incluir(cidade.cid_id, viaCep.cep);
                            }
                        }
                    } else {
                        // Reached only when local data was incomplete and both services returned
                        // nothing usable.
                        throw new Exception("Cep não cadastrado!");
                    }
                }
            }
            // Links are read again for the final _cep, which on every path that did not throw was
            // either found or created above.
            logCidList = _logcidRepository.Consultar(l => l.cep_id == _cep.cep_id).ToList();
            // With exactly one link, the detailed query returns street and neighborhood; otherwise
            // the city-level query is used, and its distinct collapses the rows that several links
            // would repeat.
            if (logCidList != null && logCidList.Count() == 1) {
                string comando = " SELECT Cep.cep_id, Cep.cep_cep, c.cid_id, c.cid_descricao, c.cid_ibge,\r\n                         e.est_id, e.est_descricao, e.est_sigla,\r\n                         l.bai_id,b.bai_nome, \r\n                         l.log_id ,lo.log_logradouro,\r\n                         p.pse_id, p.pse_nome, p.pse_codigobacen \r\n                         FROM logradourocidade l\r\n                         LEFT JOIN bairro b ON (l.bai_id = b.bai_id)\r\n                         LEFT JOIN logradouro lo ON (l.log_id = lo.log_id)\r\n                         INNER JOIN Cidade c ON (l.cid_id = c.cid_id)\r\n                         INNER JOIN Cep ON (l.cep_id = Cep.cep_id) \r\n                         INNER JOIN Estado e ON(c.est_id = e.est_id)\r\n                         inner join pais p ON(e.pse_id = p.pse_id)\r\n                         WHERE Cep.cep_cep = {0}";
                List<object> parametros = new List<object>();
                // Only the digits are passed, so an input such as 01001-000 is compared as
                // 01001000.
                parametros.Add(TextoHelper.RetornaNumeros(newCep.CodigoCep));
                return _cidadeDTORepository.ComandoSql(comando, parametros).ToList();
            } else {
                List<object> parametros = new List<object>();
                parametros.Add(TextoHelper.RetornaNumeros(newCep.CodigoCep));
                // Joins through the code row rather than through links, so it also finds codes
                // stored with no street.
                string comando = " SELECT distinct Cep.cep_id, Cep.cep_cep, Cidade.cid_id, Cidade.cid_descricao,\r\n                         Estado.est_id, Estado.est_descricao, Estado.est_sigla,\r\n                         Cidade.cid_ibge,Pais.pse_id, Pais.pse_nome, Pais.pse_codigobacen \r\n                         FROM Cidade \r\n                         INNER JOIN Cep ON (Cidade.cid_id = Cep.cid_id) \r\n                         INNER JOIN Estado ON(Cidade.est_id = Estado.est_id)\r\n                         inner join pais ON(estado.pse_id = pais.pse_id)\r\n                         WHERE Cep.cep_cep = {0}";

                List<CidadeDTO> list = _cidadeDTORepository.ComandoSql(comando, parametros).ToList();

                // When no code row matches exactly, the query is rerun with the same parameter
                // used twice, also matching any city whose numeric range contains the code.
                if (!list.Any()) {
                    comando += " or {0} between Cidade.cid_numcepinicial and Cidade.cid_numcepfinal";
                    list = _cidadeDTORepository.ComandoSql(comando, parametros).ToList();
                }
                return list.AsEnumerable();
            }
        }

        /// <summary>
        /// Creates a city whose start and end code are both the given code, commits it, then adds
        /// the code row using cid.cid_id. Callers do not need to add that row themselves.
        /// </summary>
        public Cidade Incluir(int codigoEstado, string nomeCidade, int? codigoIbge, string cep) {
            CidadeRepository _cidRepository = new CidadeRepository(new MelbeTroContext());

            CEP cepInicial = new CEP(cep);
            CEP cepFinal = new CEP(cep);

            // Both range ends are the same code, so the range fallback in buscaCidadeCep matches
            // this city only for that exact code.
            Cidade cid = new Cidade(codigoEstado, nomeCidade, false, false, codigoIbge, "", cepInicial, cepFinal, "", "", true);

            _cidRepository.Inserir(cid);
            _cidRepository.Commit();

            CepAppService _cepAppService = new CepAppService();
            // The code row is added here as well; callers in buscaCidadeCep read it back instead
            // of adding another for the same code.
            _cepAppService.Incluir(cid.cid_id, cep);
            return cid;
        }

        /// <summary>
        /// The query runs only when the result is enumerated, against the new context created here.
        /// </summary>
        public IQueryable<Cidade> buscaCidadeEstado(int estId) {
            CidadeRepository _cidadeRepository = new CidadeRepository(new MelbeTroContext());
            return _cidadeRepository.Consultar(c => c.est_id == estId);
        }

        /// <summary>
        /// Filters by IBGE code; the result can hold several cities if the code is stored more than
        /// once.
        /// </summary>
        public IQueryable<Cidade> buscaCidade(int ibge) {
            CidadeRepository _cidadeRepository = new CidadeRepository(new MelbeTroContext());
            return _cidadeRepository.Consultar(c => c.cid_ibge == ibge);
        }

        /// <summary>
        /// Looks the code up without the CEP value object, so the input must be in the format
        /// stored in CodigoCep. Returns null when no code row matches.
        /// </summary>
        public DadosCidadeDTO retornaDadosCidade(string cep) {
            var _cepRepository = new CepRepository(new MelbeTroContext());
            Cep _cep = _cepRepository.Buscar(cp => cp.cep_cep.CodigoCep == cep);
            if(_cep != null) {
                var _cidadeRepository = new CidadeRepository(new MelbeTroContext());
                // City and state are read by id through separate repositories, each on its own new
                // context.
                Cidade _cidade = _cidadeRepository.BuscarPorId(_cep.cid_id);

                var _estadoRepository = new EstadoRepository(new MelbeTroContext());
                Estado _estado = _estadoRepository.BuscarPorId(_cidade.est_id);

                DadosCidadeDTO _cidadeDTO = new DadosCidadeDTO() {
                    cep = cep,
                    cidade = _cidade.cid_descricao,
                    estado = _estado.est_sigla,
                    
                };

                cidadeInfo inf_cidade = new cidadeInfo();
                estadoInfo inf_estado = new estadoInfo();


                // The city's IBGE code is returned as a string, while the state's code comes from
                // est_codigocno.
                inf_cidade.codigo_ibge = Convert.ToString(_cidade.cid_ibge);
                _cidadeDTO.cidade_info = inf_cidade;

                inf_estado.nome = _estado.est_descricao;
                inf_estado.codigo_ibge = _estado.est_codigocno;
                _cidadeDTO.estado_info = inf_estado;

                return _cidadeDTO;
            }
            return null;
        }
    }
}
