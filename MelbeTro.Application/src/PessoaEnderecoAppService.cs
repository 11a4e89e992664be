/*
 * Manages a person's addresses (PessoaEndereco rows). It can look up, insert, edit and delete
 * single rows, build a DTO listing enriched with address type, state registration and street and
 * city data, and import addresses from API DTOs. The import paths first resolve or create the
 * supporting records in a fixed order: postal code and city, then neighbourhood, then street, then
 * the LogradouroCidade row that ties them together. Only after that do they insert or update the
 * PessoaEndereco that points at that LogradouroCidade id. Each repository in these methods is
 * built over its own new MelbeTroContext, and the nested PessoaEnderecoAppService.Incluir commits
 * on its own. DownloadDados feeds synchronisation with a raw SQL join over the same tables.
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
using System.Linq.Expressions;
using Cep = MelbeTro.Domain.Entities.Cep;

namespace MelbeTro.Application
{
    /// <summary>
    /// Derives from EntidadeDownloadAppService, whose DownloadDados this class overrides to supply
    /// the address synchronisation feed.
    /// </summary>
    public class PessoaEnderecoAppService : EntidadeDownloadAppService, IPessoaEnderecoAppService
    {
        MelbeTroContext _contexto;
        public PessoaEnderecoAppService(MelbeTroContext contexto = null)
        {
            // A null argument (the default) makes the service create its own context, so new
            // PessoaEnderecoAppService() works without arguments, as the bulk methods below use
            // it.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }
        public PessoaEndereco Buscar(long idPessoa)
        {
            // Looks the row up through the repository's BuscarPorId with the value passed in, and
            // returns whatever that call yields, including when nothing matches.
            var repositorio = new PessoaEnderecoRepository(new MelbeTroContext());
            return repositorio.BuscarPorId(idPessoa);
        }
        public PessoaEndereco Incluir(int idTipoEndereco, long idPessoa, int idLogradouroCidade, string complementoEndereco, string localReferencia, bool enderecoAtivo, bool enderecoPrincipal, string numeroEndereco, string latitudeEndereco, string longitudeEndereco)
        {
            var repositorio = new PessoaEnderecoRepository(new MelbeTroContext());
            // A type id of 0 is replaced by type 2 before the entity is built, so a caller that
            // leaves the type unset still stores one; every other value, negative ones included,
            // passes through unchanged.
            if (idTipoEndereco == 0) {
                idTipoEndereco = 2;
            }
            var Endereco = new PessoaEndereco(idTipoEndereco, idPessoa, idLogradouroCidade, complementoEndereco, localReferencia, enderecoAtivo,
                                              enderecoPrincipal, numeroEndereco, latitudeEndereco, longitudeEndereco);
            // Insert and Commit run on the same repository before returning, and the bulk methods
            // read the returned entity's pee_id right after this call to link state registrations
            // and track kept ids.
            repositorio.Inserir(Endereco);
            repositorio.Commit();
            return Endereco;
        }
        public PessoaEndereco Editar(long idPessoaEndereco, int idTipoEndereco, long idPessoa, int idLogradouroCidade, string complementoEndereco, string localReferencia, bool enderecoAtivo, bool enderecoPrincipal, string numeroEndereco, string latitudeEndereco, string longitudeEndereco)
        {
            var repositorio = new PessoaEnderecoRepository(new MelbeTroContext());
            // Loads the existing row and then overwrites every editable field from the arguments,
            // so callers must pass the full current state of the address, not only the values that
            // changed.
            var Endereco = repositorio.BuscarPorId(idPessoaEndereco);
            Endereco.SetTpe_id(idTipoEndereco);
            Endereco.SetPes_id(idPessoa);
            Endereco.SetLcd_id(idLogradouroCidade);
            Endereco.SetPee_complemento(complementoEndereco);
            Endereco.SetPee_localReferencia(localReferencia);
            Endereco.SetPee_ativo(enderecoAtivo);
            Endereco.SetPee_enderecoPrincipal(enderecoPrincipal);
            Endereco.SetPee_numero(numeroEndereco);
            Endereco.SetPee_latitude(latitudeEndereco);
            Endereco.SetPee_longitude(longitudeEndereco);
            // The entity is marked for update and saved through the same repository that loaded
            // it.
            repositorio.Editar(Endereco);
            repositorio.Commit();
            return Endereco;
        }
        public void Excluir(long idPessoaEndereco)
        {
            var repositorio = new PessoaEnderecoRepository(new MelbeTroContext());
            // The row is fetched first because Deletar takes the entity rather than the id.
            var Endereco = repositorio.BuscarPorId(idPessoaEndereco);
            repositorio.Deletar(Endereco);
            repositorio.Commit();
        }
        public IQueryable<PessoaEnderecoDTO> ListaEndereco(long idPessoa)
        {
            var repositorio = new PessoaEnderecoRepository(new MelbeTroContext());
            // Rows are filtered by person id; the loop below turns each one into a
            // PessoaEnderecoDTO.
            var enderecos = repositorio.Consultar(n => n.pes_id == idPessoa);
            var tipoEndRepository = new TipoEnderecoRepository(new MelbeTroContext());
            var incEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());
            System.Collections.Generic.List<PessoaEnderecoDTO> listaEnderecoDTO = new System.Collections.Generic.List<PessoaEnderecoDTO>();
            foreach (var endereco in enderecos)
            {
                PessoaEnderecoDTO enderecodto = new PessoaEnderecoDTO();
                enderecodto.pes_id = idPessoa;
                enderecodto.lcd_id = endereco.lcd_id;
                enderecodto.pee_ativo = endereco.pee_ativo;
                enderecodto.pee_complemento = endereco.pee_complemento;
                enderecodto.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                enderecodto.pee_id = endereco.pee_id;
                enderecodto.pee_latitude = endereco.pee_latitude;
                enderecodto.pee_localreferencia = endereco.pee_localreferencia;
                enderecodto.pee_longitude = endereco.pee_longitude;
                enderecodto.pee_numero = endereco.pee_numero;
                enderecodto.tpe_id = endereco.tpe_id;
                // Type description, icon and icon colour come from a separate lookup by tpe_id
                // made for every address.
                var tipoEnd = tipoEndRepository.BuscarPorId(endereco.tpe_id);
                enderecodto.tpe_descricao = tipoEnd.tpe_descricao;
                enderecodto.tpe_icone = tipoEnd.tpe_icone;
                enderecodto.tpe_iconecor = tipoEnd.tpe_iconecor;

                // A state registration is attached only when one exists for this address;
                // otherwise pie_inscricaoestadual and pie_ativa keep the DTO's defaults.
                var ie = incEstadualRepository.Buscar(x => x.pee_id == endereco.pee_id);
                if (ie != null)
                {
                    enderecodto.pie_inscricaoestadual = ie.pie_inscricaoestadual.NumeroInscricaoEstadual;
                    enderecodto.pie_ativa = ie.pie_ativo;
                }
                // The person is read for each address to choose the person-type flag passed to
                // BuscarLogradouroCidade: pes_fisicajuridica 3 gives 1, any other value gives 0,
                // so for example 1 gives 0.
                var pessoaRepositorio = new PessoaRepository(new MelbeTroContext());
                var pessoa = pessoaRepositorio.BuscarPorId(idPessoa);
                int idTipoPessoa;
                if (pessoa.pes_fisicajuridica == 3)
                    idTipoPessoa = 1;
                else
                    idTipoPessoa = 0;
                LogradouroCidadeAppService logradouroCidadeAppService = new LogradouroCidadeAppService();
                // Street, neighbourhood, postal code, city, state and country fields all come from
                // this one DTO, resolved from the address's lcd_id.
                LogradouroCidadeDTO logradouroCidadeDTO = logradouroCidadeAppService.BuscarLogradouroCidade(endereco.lcd_id, idTipoPessoa);
                enderecodto.log_logradouro = logradouroCidadeDTO.log_logradouro;
                enderecodto.bai_id = logradouroCidadeDTO.bai_id;
                enderecodto.bai_nome = logradouroCidadeDTO.bai_nome;
                enderecodto.cep_cep = logradouroCidadeDTO.cep_cep;
                // cid_id and pse_id are nullable on the source DTO; a null leaves the target at
                // its default instead of failing on the cast.
                if (logradouroCidadeDTO.cid_id != null)
                    enderecodto.cid_id = (int)logradouroCidadeDTO.cid_id;
                enderecodto.cid_nome = logradouroCidadeDTO.cid_descricao;
                enderecodto.cid_descricao = logradouroCidadeDTO.cid_descricao;
                enderecodto.est_sigla = logradouroCidadeDTO.est_sigla;
                enderecodto.pse_nome = logradouroCidadeDTO.pse_nome;
                enderecodto.pse_codigobacen = logradouroCidadeDTO.pse_codigobacen;
                if (logradouroCidadeDTO.pse_id != null)
                    enderecodto.pse_id = (int)logradouroCidadeDTO.pse_id;

                listaEnderecoDTO.Add(enderecodto);
            }
            // The list is already built in memory, so AsQueryable yields a LINQ to Objects query
            // and any later filters run in memory, not in the database.
            return listaEnderecoDTO.AsQueryable();
        }
        /// <summary>
        /// Registers one address from an API DTO for an existing person and makes it that person's
        /// main address.
        /// </summary>
        public PessoaEndereco Incluir(MelbeTro.Domain.DTO.API.PessoaEndereco endereco)
        {
            var enderecoRepository = new PessoaEnderecoRepository(new MelbeTroContext());
            var cepRepository = new CepRepository(new MelbeTroContext());
            Cep cep = null;
            string siglaEstado;
            int codigoCidade;
            // The city is resolved only when the caller sent no city id. The postal code is
            // resolved, or created, in both cases.
            if (endereco.cid_id == null)
            {
                siglaEstado = endereco.uf;
                var estadoRepository = new EstadoRepository(new MelbeTroContext());
                var estado = estadoRepository.Buscar(e => e.est_sigla == siglaEstado);
                var cidadeRepository = new CidadeRepository(new MelbeTroContext());
                var descricaoCidade = endereco.cid_descricao;
                // City names compare case-insensitively and only within the state found by the uf
                // abbreviation; uf must match a stored state, since estado.est_id is read
                // directly.
                var cidade = cidadeRepository.Buscar(c => c.est_id == estado.est_id && c.cid_descricao.ToUpper() == descricaoCidade.ToUpper());
                // A missing city, or one with id 0, is treated as not yet registered and is created
                // under the state found by abbreviation.
                if (cidade == null || cidade.cid_id == 0)
                {
                    CidadeAppService cidadeAppService = new CidadeAppService();
                    // The IBGE code falls back to 0 when cidade_info is absent; for example
                    // cidade_info with codigo_ibge 1234 passes 1234, and null passes 0.
                    int codigoIBGE = endereco.cidade_info == null ? 0 : endereco.cidade_info.codigo_ibge;
                    cidade = cidadeAppService.Incluir(estado.est_id, endereco.cid_descricao, codigoIBGE, endereco.cep_cep);
                }
                codigoCidade = cidade.cid_id;
            }
            else
            {
                // A city id supplied by the caller is used as is; nothing checks it against uf.
                codigoCidade = (int)endereco.cid_id;
                siglaEstado = endereco.uf;
            }
            // The postal code is matched by CodigoCep against what TextoHelper.RetornaNumeros
            // returns for cep_cep; when no row matches, a new one is created under codigoCidade
            // from the raw cep_cep string.
            var cepSoNumeros = Helpers.TextoHelper.RetornaNumeros(endereco.cep_cep);
            cep = cepRepository.Buscar(c => c.cep_cep.CodigoCep.Equals(cepSoNumeros));
            if (cep == null)
            {
                CepAppService cepAppService = new CepAppService();
                cep = cepAppService.Incluir(codigoCidade, endereco.cep_cep);
            }
            var logradouroRepository = new LogradouroRepository(new MelbeTroContext());
            var descricaoLogradouro = endereco.logradouro;
            // Streets match by name alone, case-insensitively, across all cities; an unknown name
            // creates a new street.
            var logradouro = logradouroRepository.Buscar(l => l.log_logradouro.ToUpper() == descricaoLogradouro.ToUpper());
            if (logradouro == null)
            {
                LogradouroAppService logradouroAppService = new LogradouroAppService();
                logradouro = logradouroAppService.Incluir(descricaoLogradouro);
            }
            var bairroRepository = new BairroRepository(new MelbeTroContext());
            var nomeBairro = endereco.bairro;
            long? codigoBairro = null;
            // The neighbourhood is optional, and an empty or null name leaves codigoBairro null. A
            // named neighbourhood is reused only if it already has a LogradouroCidade in this
            // city; otherwise a new one is created.
            if (!String.IsNullOrEmpty(nomeBairro))
            {
                var bairro = bairroRepository.Buscar(b => b.bai_nome.ToUpper() == nomeBairro.ToUpper() && b.LogradouroCidades.Any(l => l.cid_id == codigoCidade));
                if (bairro == null)
                {
                    BairroAppService bairroAppService = new BairroAppService();
                    bairro = bairroAppService.Incluir(nomeBairro, true);
                }
                codigoBairro = bairro.bai_id;
            }
            var logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
            // An existing LogradouroCidade is reused when postal code, neighbourhood and street
            // all match; the city is not part of this match, though a newly created row gets
            // codigoCidade.
            var logradouroCidade = logradouroCidadeRepository.Buscar(lc => lc.cep_id == cep.cep_id && lc.bai_id == codigoBairro && lc.log_id == logradouro.log_id);
            if (logradouroCidade == null)
            {
                LogradouroCidadeAppService logradouroCidadeAppService = new LogradouroCidadeAppService();
                logradouroCidade = logradouroCidadeAppService.Incluir(cep.cep_id, logradouro.log_id, codigoCidade, codigoBairro);
            }

            // Every stored address of the person is unflagged as main before the new one is added;
            // these edits and the insert share this repository and are saved by the single Commit
            // below.
            var codigoPessoa = (long)endereco.pes_id;
            foreach (var end in enderecoRepository.Consultar(n => n.pes_id == codigoPessoa))
            {
                end.SetPee_enderecoPrincipal(false);
                enderecoRepository.Editar(end);
            }
            // The new address is always active and main, with empty latitude and longitude;
            // tipoEndereco.tpe_id must have a value because .Value is read.
            var pessoaEndereco = new PessoaEndereco(endereco.tipoEndereco.tpe_id.Value, (long)endereco.pes_id, logradouroCidade.lcd_id,
                                            endereco.pee_complemento, endereco.pee_localreferencia, true,
                                            true, endereco.pee_numero, "", "");
            enderecoRepository.Inserir(pessoaEndereco);
            enderecoRepository.Commit();
            return pessoaEndereco;
        }
        /// <summary>
        /// Synchronises a person's addresses with the received list. Items carrying a pee_id update
        /// that row, items without one create a row, and stored addresses whose id is not in the
        /// list are deleted at the end.
        /// </summary>
        public void IncluirEndereco(long codPessoa, List<MelbeTro.Domain.DTO.API.PessoaEndereco> listaEnderecos, bool produtorRural, long? codPessfisica)
        {
            var enderecoRepository = new PessoaEnderecoRepository(new MelbeTroContext());
            // Stored rows are snapshotted before any change. idsRecebidos starts with the ids the
            // caller sent and grows with the ids of new rows, so the cleanup loop never removes a
            // received or freshly created address.
            var enderecosDb = enderecoRepository.Consultar(x => x.pes_id == codPessoa).ToList();
            var idsRecebidos = listaEnderecos.Where(x => x.pee_id != null).Select(x => (long)x.pee_id).ToList();
            int codigocep, codigologradouro;
            long? codigobairro = null;
            int codPais;
            foreach (var endereco in listaEnderecos)
            {
                // Reset for each address so a neighbourhood id from the previous item cannot carry
                // into one that has no neighbourhood.
                codigobairro = null;
                // A non-blank cep_cep overwrites cep, so cep_cep wins when both are given; the
                // second check also rejects whitespace-only values, which IsNullOrEmpty lets
                // through.
                if (!string.IsNullOrEmpty(endereco.cep_cep) && !string.IsNullOrWhiteSpace(endereco.cep_cep))
                {
                    endereco.cep = endereco.cep_cep;
                }
                // Without a country id the address is treated as country id 33; for example, both
                // a null pais and a null pais.pse_id give 33.
                if (endereco.pais?.pse_id == null)
                {
                    codPais = 33;
                }
                else
                {
                    codPais = (int)endereco.pais.pse_id;
                }
                var paisRepository = new PaisRepository(new MelbeTroContext());
                // Only addresses whose country has pse_codigobacen "1058" are processed here;
                // others are skipped, but any pee_id they carry is already in idsRecebidos, so
                // their stored rows are kept.
                if (paisRepository.BuscarPorId((long)codPais).pse_codigobacen == "1058") //Brasil
                {
                    var cepRepository = new CepRepository(new MelbeTroContext());
                    string codCep;
                    if (endereco.cep != null)
                    {
                        codCep = endereco.cep;
                    }
                    else
                    {
                        codCep = endereco.cep_cep;
                    }
                    codCep = Helpers.TextoHelper.RetornaNumeros(codCep);
                    var cep = cepRepository.Buscar(c => c.cep_cep.CodigoCep.Equals(codCep));
                    int codigoCidade;
                    // When the postal code is new, the city must be found, created or taken from
                    // cid_id first so the code can be stored under it; when the code exists, its
                    // own cid_id is used and any cid_id sent is ignored.
                    if (cep == null)
                    {
                        if (endereco.cid_id == null)
                        {
                            var nomeCidade = endereco.cid_descricao;
                            // Name and state abbreviation compare case-insensitively; a missing
                            // city is created under the state looked up by exact uf, with no IBGE
                            // code.
                            var cidade = new CidadeRepository(new MelbeTroContext()).Buscar(cid => cid.cid_descricao.ToLower() == nomeCidade.ToLower() &&
                                                                                            cid.Estado.est_sigla.ToLower() == endereco.uf.ToLower());
                            if (cidade == null)
                            {
                                var siglaEstado = endereco.uf;
                                var codEstado = new EstadoRepository(new MelbeTroContext()).Buscar(e => e.est_sigla.Equals(siglaEstado)).est_id;
                                CidadeAppService cidadeAppService = new CidadeAppService();
                                cidade = cidadeAppService.Incluir(codEstado, nomeCidade, null, endereco.cep);
                                codigoCidade = cidade.cid_id;
                            }
                            else
                            {
                                codigoCidade = cidade.cid_id;
                            }
                        }
                        else
                        {
                            codigoCidade = (int)endereco.cid_id;
                        }

                        CepAppService cepAppService = new CepAppService();
                        cep = cepAppService.Incluir(codigoCidade, endereco.cep);
                        codigocep = cep.cep_id;
                    }
                    else
                    {
                        codigocep = cep.cep_id;
                        codigoCidade = cep.cid_id;
                    }
                    // A non-blank bai_nome replaces bairro as the neighbourhood name.
                    if (!string.IsNullOrEmpty(endereco.bai_nome) && !string.IsNullOrWhiteSpace(endereco.bai_nome))
                    {
                        endereco.bairro = endereco.bai_nome;
                    }
                    var nomeBairro = endereco.bairro;
                    if (!String.IsNullOrEmpty(nomeBairro))
                    {
                        BairroAppService bairroAppService = new BairroAppService();
                        var bairroRepository = new BairroRepository(new MelbeTroContext());
                        // The neighbourhood here matches by name alone, in any city, unlike the
                        // single-address Incluir, which also requires a LogradouroCidade in the
                        // city.
                        var bairro = bairroRepository.Buscar(b => b.bai_nome.ToUpper() == nomeBairro.ToUpper());
                        if (bairro == null)
                        {
                            bairro = bairroAppService.Incluir(nomeBairro, true);
                        }
                        codigobairro = bairro.bai_id;
                    }
                    var logradouroRepository = new LogradouroRepository(new MelbeTroContext());
                    string logradouroDesc;
                    // The street name comes from logradouro, or from log_logradouro when
                    // logradouro is null or empty, and is matched case-insensitively.
                    if (!string.IsNullOrEmpty(endereco.logradouro))
                    {
                        logradouroDesc = endereco.logradouro;
                    }
                    else
                    {
                        logradouroDesc = endereco.log_logradouro;
                    }
                    var logradouro = logradouroRepository.Buscar(l => l.log_logradouro.ToLower() == logradouroDesc.ToLower());
                    if (logradouro == null)
                    {
                        LogradouroAppService logradouroAppService = new LogradouroAppService();
                        logradouro = logradouroAppService.Incluir(logradouroDesc);
                        codigologradouro = logradouro.log_id;
                    }
                    else
                    {
                        codigologradouro = logradouro.log_id;
                    }
                 
                     var logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
                    // Reuse here requires the city to match as well as postal code, street and
                    // neighbourhood.
                    var logradouroCidade = logradouroCidadeRepository.Buscar(lc => lc.cep_id == codigocep && lc.log_id == codigologradouro &&
                                                                                   lc.bai_id == codigobairro && lc.cid_id == codigoCidade);
                    
                    int idLogradouroCidade;
                    if (logradouroCidade == null)
                    {
                        LogradouroCidadeAppService logradouroCidadeAppService = new LogradouroCidadeAppService();
                        idLogradouroCidade = logradouroCidadeAppService.Incluir(codigocep, codigologradouro, codigoCidade, codigobairro).lcd_id;
                    }
                    else
                    {
                        idLogradouroCidade = logradouroCidade.lcd_id;
                    }

                    int tpe_id;
                    // The type id comes from the nested tipoEndereco when present, otherwise from
                    // tpe_id.
                    if (endereco.tipoEndereco != null)
                    {
                        tpe_id = (int)endereco.tipoEndereco.tpe_id;
                    }
                    else
                    {
                        tpe_id = (int)endereco.tpe_id;
                    }
                    PessoaEndereco pessoaEnd;
                    // An existing row is updated through this method's repository; its type and
                    // owner stay as stored, and the change is saved by the final Commit.
                    if (endereco.pee_id != null)
                    {
                        pessoaEnd = enderecoRepository.BuscarPorId((long)endereco.pee_id);
                        pessoaEnd.SetLcd_id(idLogradouroCidade);
                        pessoaEnd.SetPee_complemento(endereco.pee_complemento);
                        pessoaEnd.SetPee_localReferencia(endereco.pee_localreferencia);
                        pessoaEnd.SetPee_ativo(endereco.pee_ativo);
                        pessoaEnd.SetPee_enderecoPrincipal(endereco.pee_enderecoprincipal);
                        pessoaEnd.SetPee_numero(endereco.pee_numero);
                        pessoaEnd.SetPee_latitude(endereco.pee_latitude);
                        pessoaEnd.SetPee_longitude(endereco.pee_longitude);
                        enderecoRepository.Editar(pessoaEnd);
                    }
                    else
                    {
                        // A new row is saved at once through a separate service instance that
                        // commits on its own repository, so it persists even if the final Commit
                        // here fails.
                        PessoaEnderecoAppService pessoaEnderecoAppService = new PessoaEnderecoAppService();
                        pessoaEnd = pessoaEnderecoAppService.Incluir(tpe_id, codPessoa, idLogradouroCidade, endereco.pee_complemento,
                                                                     endereco.pee_localreferencia, endereco.pee_ativo, endereco.pee_enderecoprincipal,
                                                                     endereco.pee_numero, endereco.pee_latitude, endereco.pee_longitude);

                        // A state registration is created only for a rural producer with a
                        // non-empty number and a physical-person id; it uses the address's uf and
                        // the new pee_id.
                        if (produtorRural && !string.IsNullOrEmpty(endereco.pie_inscricaoestadual) && codPessfisica != null)
                        {
                            InscricaoEstadual ie = new InscricaoEstadual(endereco.pie_inscricaoestadual, endereco.uf);
                            PessoaFisicaInscEstadualAppService ieAppService = new PessoaFisicaInscEstadualAppService();
                            ieAppService.IncluirIE((long)codPessfisica, ie, pessoaEnd.pee_id, endereco.pie_ativa);
                        }
                        // Recording the new id keeps the cleanup loop from deleting this address.
                        idsRecebidos.Add(pessoaEnd.pee_id);
                    }
                }
            }
            // The filtered stored rows are materialised before deleting; the deletions and the
            // pending edits are saved by the one Commit that follows.
            foreach (var endAntigo in enderecosDb.Where(t => !idsRecebidos.Contains(t.pee_id)).ToList())
            {
                enderecoRepository.Deletar(endAntigo);
            }
            enderecoRepository.Commit();
        }
        /// <summary>
        /// Replaces all of a person's addresses. When the list is non-empty, the stored state
        /// registrations of codPessfisica and every stored address of codPessoa are deleted and
        /// committed, and then each received address is re-created; an empty list deletes nothing
        /// and adds nothing.
        /// </summary>
        public void Incluir(long codPessoa, List<MelbeTro.Domain.DTO.API.PessoaEndereco> listaEnderecos, bool produtorRural, long? codPessfisica)
        {
            int codigocep, codigologradouro;
            if (listaEnderecos.Count > 0)
            {
                var incEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());
                var ies = incEstadualRepository.Consultar(pi => pi.pef_id == codPessfisica);
                // Each delete batch commits separately, so registrations and old addresses are
                // removed and saved before any re-creation starts.
                if (ies.Count() > 0)
                {
                    foreach (var ie in ies)
                    {
                        incEstadualRepository.Deletar(ie);
                    }
                    incEstadualRepository.Commit();
                }
                var enderecoRepository = new PessoaEnderecoRepository(new MelbeTroContext());
                var enderecosDb = enderecoRepository.Consultar(en => en.pes_id == codPessoa);
                if (enderecosDb.Count() > 0)
                {
                    foreach (var enderecoDb in enderecosDb)
                    {
                        enderecoRepository.Deletar(enderecoDb);
                    }
                    enderecoRepository.Commit();
                }
            }
            // codigobairro is reset at the top of each iteration; codigocep and codigologradouro
            // are assigned on every path before they are used.
            long? codigobairro = null;
            var paisRepository = new PaisRepository(new MelbeTroContext());
            int codPais;
            foreach (var endereco in listaEnderecos)
            {
                codigobairro = null;
                if (!string.IsNullOrEmpty(endereco.cep_cep) && !string.IsNullOrWhiteSpace(endereco.cep_cep))
                {
                    endereco.cep = endereco.cep_cep;
                }
                if (endereco.pais?.pse_id == null)
                {
                    codPais = 33;
                }
                else
                {
                    codPais = (int)endereco.pais.pse_id;
                }
                // Addresses of the country with pse_codigobacen "1058" take the postal-code path;
                // every other country goes to the else branch, which builds state, city and street
                // without a postal code.
                if (paisRepository.BuscarPorId((long)codPais).pse_codigobacen == "1058") // Brasil
                {
                    var cepRepository = new CepRepository(new MelbeTroContext());
                    string codCep;
                    if (endereco.cep != null)
                    {
                        codCep = endereco.cep;
                    }
                    else
                    {
                        codCep = endereco.cep_cep;
                    }
                    codCep = Helpers.TextoHelper.RetornaNumeros(codCep);
                    // From here to the LogradouroCidade lookup, resolution follows the same rules
                    // as IncluirEndereco: a known postal code supplies the city, and an unknown
                    // one is created under a found, created or supplied city.
                    var cep = cepRepository.Buscar(c => c.cep_cep.CodigoCep.Equals(codCep));
                    int codigoCidade;
                    if (cep == null)
                    {
                        if (endereco.cid_id == null)
                        {
                            var nomeCidade = endereco.cid_descricao;
                            var cidade = new CidadeRepository(new MelbeTroContext()).Buscar(cid => cid.cid_descricao.ToLower() == nomeCidade.ToLower() && cid.Estado.est_sigla.ToLower() == endereco.uf.ToLower());
                            if (cidade == null)
                            {
                                var siglaEstado = endereco.uf;
                                var codEstado = new EstadoRepository(new MelbeTroContext()).Buscar(e => e.est_sigla.Equals(siglaEstado)).est_id;
                                CidadeAppService cidadeAppService = new CidadeAppService();
                                cidade = cidadeAppService.Incluir(codEstado, nomeCidade, null, endereco.cep);
                                codigoCidade = cidade.cid_id;
                            }
                            else
                            {
                                codigoCidade = cidade.cid_id;
                            }
                        }
                        else
                        {
                            codigoCidade = (int)endereco.cid_id;
                        }

                        CepAppService cepAppService = new CepAppService();
                        cep = cepAppService.Incluir(codigoCidade, endereco.cep);
                        codigocep = cep.cep_id;
                    }
                    else
                    {
                        codigocep = cep.cep_id;
                        codigoCidade = cep.cid_id;
                    }
                    if (!string.IsNullOrEmpty(endereco.bai_nome) && !string.IsNullOrWhiteSpace(endereco.bai_nome)) {
                        endereco.bairro = endereco.bai_nome;
                    }
                    var nomeBairro = endereco.bairro;
                    if (!String.IsNullOrEmpty(nomeBairro))
                    {
                        BairroAppService bairroAppService = new BairroAppService();
                        var bairroRepository = new BairroRepository(new MelbeTroContext());
                        var bairro = bairroRepository.Buscar(b => b.bai_nome.ToUpper() == nomeBairro.ToUpper());
                        if (bairro == null)
                        {
                            bairro = bairroAppService.Incluir(nomeBairro, true);
                        }
                        codigobairro = bairro.bai_id;
                    }
                    var logradouroRepository = new LogradouroRepository(new MelbeTroContext());
                    string logradouroDesc;
                    if (!string.IsNullOrEmpty(endereco.logradouro))
                    {
                        logradouroDesc = endereco.logradouro;
                    }
                    else
                    {
                        logradouroDesc = endereco.log_logradouro;
                    }
                    var logradouro = logradouroRepository.Buscar(l => l.log_logradouro.ToLower() == logradouroDesc.ToLower());
                    if (logradouro == null)
                    {
                        LogradouroAppService logradouroAppService = new LogradouroAppService();
                        logradouro = logradouroAppService.Incluir(logradouroDesc);
                        codigologradouro = logradouro.log_id;
                    }
                    else
                    {
                        codigologradouro = logradouro.log_id;
                    }
                    var logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
                    var logradouroCidade = logradouroCidadeRepository.Buscar(lc => lc.cep_id == codigocep && lc.log_id == codigologradouro &&
                                                                                   lc.bai_id == codigobairro && lc.cid_id == codigoCidade);

                    int idLogradouroCidade;
                    if (logradouroCidade == null)
                    {
                        LogradouroCidadeAppService logradouroCidadeAppService = new LogradouroCidadeAppService();
                        idLogradouroCidade = logradouroCidadeAppService.Incluir(codigocep, codigologradouro, codigoCidade, codigobairro).lcd_id;
                    }
                    else
                    {
                        idLogradouroCidade = logradouroCidade.lcd_id;
                    }

                    int tpe_id;
                    if (endereco.tipoEndereco != null)
                    {
                        tpe_id = (int)endereco.tipoEndereco.tpe_id;
                    }
                    else
                    {
                        tpe_id = (int)endereco.tpe_id;
                    }
                    PessoaEnderecoAppService pessoaEnderecoAppService = new PessoaEnderecoAppService();
                    // Each address is inserted and committed on its own through a new service
                    // instance, so a failure part way leaves the earlier addresses saved and the
                    // old ones already deleted.
                    var pessoaEnd = pessoaEnderecoAppService.Incluir(tpe_id, codPessoa, idLogradouroCidade, endereco.pee_complemento,
                                                                     endereco.pee_localreferencia, endereco.pee_ativo, endereco.pee_enderecoprincipal,
                                                                     endereco.pee_numero, endereco.pee_latitude, endereco.pee_longitude);

                    // As in IncluirEndereco, the registration is tied to the just-created pee_id;
                    // only this postal-code branch creates registrations.
                    if (produtorRural && !string.IsNullOrEmpty(endereco.pie_inscricaoestadual) && codPessfisica != null)
                    {
                        InscricaoEstadual ie = new InscricaoEstadual(endereco.pie_inscricaoestadual, endereco.uf);
                        PessoaFisicaInscEstadualAppService ieAppService = new PessoaFisicaInscEstadualAppService();
                        ieAppService.IncluirIE((long)codPessfisica, ie, pessoaEnd.pee_id, endereco.pie_ativa);
                    }
                  
                }
                else
                {
                    int? codigoEstado = null;
                    int? codigoCidade = null;
                    var estadoRepository = new EstadoRepository(new MelbeTroContext());
                    var nomeEstado = endereco.nomeEstadoEstrangeiro;
                    // codPais is re-read from pais.pse_id here, so this branch requires pais with
                    // an id.
                    codPais = (int)endereco.pais.pse_id;
                    // The state is found by exact name within the country or created; an empty or
                    // null siglaEstadoEstrangeiro gives "EX" as its abbreviation.
                    var siglaEstado = !string.IsNullOrEmpty(endereco.siglaEstadoEstrangeiro) ? endereco.siglaEstadoEstrangeiro : "EX";
                    var estado = estadoRepository.Buscar(e => e.est_descricao == nomeEstado && e.pse_id == codPais);
                    if (estado != null)
                    {
                        codigoEstado = estado.est_id;
                    }
                    else
                    {
                        EstadoAppService estadoAppService = new EstadoAppService();
                        estado = estadoAppService.Incluir(codPais, nomeEstado, siglaEstado, true, null, null, "EX", "");
                        codigoEstado = estado.est_id;
                    }
                    var nomeCidade = endereco.cid_descricao;
                    // The city matches by exact name within that state; a new one is created with
                    // no IBGE code and an empty string as its last argument.
                    var cidade = new CidadeRepository(new MelbeTroContext()).Buscar(cid => cid.cid_descricao == nomeCidade && cid.est_id == codigoEstado);
                    if (cidade == null)
                    {
                        string uf = "";
                        var cidadeAppService = new CidadeAppService();
                        cidade = cidadeAppService.Incluir((int)codigoEstado, endereco.cid_descricao, null, uf);
                        codigoCidade = cidade.cid_id;
                    }
                    else
                    {
                        codigoCidade = cidade.cid_id;
                    }
                    // A supplied bai_id is used directly. Otherwise a neighbourhood is created
                    // from bairro, or from bai_nome when bairro is empty, without looking for an
                    // existing one, and none is created when both are empty.
                    if (endereco.bai_id == null)
                    {
                        var bairroAppService = new BairroAppService();
                        string nomeBairro;
                        if (!string.IsNullOrEmpty(endereco.bairro))
                        {
                            nomeBairro = endereco.bairro;
                        }
                        else
                        {
                            nomeBairro = endereco.bai_nome;
                        }
                        if (!string.IsNullOrEmpty(nomeBairro))
                        {
                            var bairro = bairroAppService.Incluir(nomeBairro, true);
                            codigobairro = bairro.bai_id;
                        }
                    }
                    else
                    {
                        codigobairro = endereco.bai_id;
                    }

                    var logradouroRepository = new LogradouroRepository(new MelbeTroContext());
                    var logradouroDesc = endereco.logradouro;
                    // Street names match exactly here, not case-insensitively as in the
                    // postal-code path.
                    var logradouro = logradouroRepository.Buscar(l => l.log_logradouro == logradouroDesc);
                    var logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
                    if (logradouro == null)
                    {
                        LogradouroAppService logradouroAppService = new LogradouroAppService();
                        var novoLogradouro = logradouroAppService.Incluir(endereco.logradouro);
                        codigologradouro = novoLogradouro.log_id;
                    }
                    else
                    {
                        codigologradouro = logradouro.log_id;
                    }

                    // Reuse here matches only street and neighbourhood, and a newly created
                    // LogradouroCidade is stored with a null postal code.
                    var logradouroCidade = logradouroCidadeRepository.Buscar(lc => lc.log_id == codigologradouro && lc.bai_id == codigobairro);
                    int idLogradouroCidade;
                    if (logradouroCidade == null)
                    {
                        LogradouroCidadeAppService logradouroCidadeAppService = new LogradouroCidadeAppService();
                        idLogradouroCidade = logradouroCidadeAppService.Incluir(null, codigologradouro, codigoCidade, codigobairro).lcd_id;
                    }
                    else
                    {
                        idLogradouroCidade = logradouroCidade.lcd_id;
                    }

                    PessoaEnderecoAppService pessoaEnderecoAppService = new PessoaEnderecoAppService();
                    // tipoEndereco is read directly here, without the tpe_id fallback used in the
                    // postal-code path.
                    pessoaEnderecoAppService.Incluir((int)endereco.tipoEndereco.tpe_id, codPessoa, idLogradouroCidade, endereco.pee_complemento,
                                                     endereco.pee_localreferencia, endereco.pee_ativo, endereco.pee_enderecoprincipal,
                                                     endereco.pee_numero, endereco.pee_latitude, endereco.pee_longitude);
                }

            }

        }
        /// <summary>
        /// Returns this company's client addresses for synchronisation, optionally only those whose
        /// client changed after dataSincro.
        /// </summary>
        public override MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var talvinoRepository = new RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.PessoaEnderecoDTO>(new MelbeTroContext());
            var valoresParametros = new List<object>();
            valoresParametros.Add(codigoEmpresa);
            // Inner joins drop any address whose LogradouroCidade lacks a city, state, country,
            // postal code, neighbourhood or street, and any person without a cliente row. The left
            // join keeps addresses with no state registration, while an address with several
            // registrations yields one row per registration.
            var sqlFrom = "SELECT PessoaEndereco.pee_id, PessoaEndereco.tpe_id, Pais.pse_id, Cep.cep_cep as pee_cep, Cidade.cid_descricao as pee_cidade, " +
                          "Bairro.bai_nome as pee_bairro, Logradouro.log_logradouro as pee_endereco, PessoaEndereco.pee_numero, PessoaEndereco.pee_complemento, " +
                          "PessoaEndereco.pee_localreferencia as pee_referencia, Estado.est_sigla as pee_uf, PessoaEndereco.pee_enderecoprincipal as pee_enderecoprincipal, " +
                          "PessoaEndereco.pes_id,cidade.cid_ibge, pessoafisicainscestadual.pie_inscricaoestadual FROM PessoaEndereco left join pessoafisicainscestadual on(pessoafisicainscestadual.pee_id = PessoaEndereco.pee_id) " +
                          "INNER JOIN LogradouroCidade ON (LogradouroCidade.lcd_id = PessoaEndereco.lcd_id) INNER JOIN Cidade ON (Cidade.cid_id = LogradouroCidade.cid_id) " +
                          "INNER JOIN Estado ON (Estado.est_id = Cidade.est_id) INNER JOIN Pais ON (Pais.pse_id = Estado.pse_id) INNER JOIN Cep ON (Cep.cep_id = LogradouroCidade.cep_id) " +
                          "INNER JOIN Bairro ON (Bairro.bai_id = LogradouroCidade.bai_id) INNER JOIN Logradouro ON (Logradouro.log_id = LogradouroCidade.log_id) " +
                          "INNER JOIN Pessoa ON (Pessoa.pes_id = PessoaEndereco.pes_id)inner join cliente on(cliente.pes_id = pessoa.pes_id) where Pessoa.emp_id = {0}";
            // Placeholder {0} is codigoEmpresa, added first, and {1} exists only when dataSincro
            // is given, added second, so the list order must match the placeholder numbers.
            if (dataSincro.HasValue)
            {
                valoresParametros.Add(dataSincro);
                sqlFrom += " and Cliente.data_sincro > {1}";
            }
            // total is set to 1 regardless of how many rows come back.
            var dados = new MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO()
            {
                dados = talvinoRepository.ComandoSql(sqlFrom, valoresParametros),
                total = 1
            };
            return dados;
        }
    }
}
