/*
 * Lists, counts, creates, updates, deactivates, deletes and loads carrier (transportador) records
 * for a company, built on the shared person (pessoa) records and their individual or company rows,
 * contacts and addresses. Listing and counting build raw SQL text with numbered placeholders whose
 * positions match the parameter list passed to RepositoryBase.ComandoSql, then append filter,
 * ordering and paging clauses in that order. Incluir and Editar save in a fixed order: the person
 * first, then its CPF or CNPJ row, then phones, e-mails, other contacts and addresses, then the
 * carrier row, and only after that commit the vehicles and extra fields that need its trn_id. Most
 * methods open a fresh MelbeTroContext for every repository, so each Commit stands alone, and only
 * ListaTransportadorCodigo reads through the context held by the instance.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using TipoTransporteInternacional = MelbeTro.Domain.Enuns.TipoTransporteInternacional;
using TipoTelefone = MelbeTro.Domain.Entities.TipoTelefone;
using TipoEndereco = MelbeTro.Domain.Entities.TipoEndereco;
using Pais = MelbeTro.Domain.Entities.Pais;
using FretePorConta = MelbeTro.Domain.Enuns.FretePorConta;
using Cep = MelbeTro.Domain.Entities.Cep;
using Transportador = MelbeTro.Domain.Entities.Transportador;

namespace MelbeTro.Application
{
    /// <summary>
    /// Implements ITransportadorAppService; apart from _contexto it keeps no state between calls,
    /// because every other method builds its repositories and helper services locally.
    /// </summary>
    public class TransportadorAppService : ITransportadorAppService
    {
        /// <summary>
        /// Context shared by the repositories of ListaTransportadorCodigo only; the other methods
        /// ignore it and open their own contexts.
        /// </summary>
        private MelbeTroContext _contexto;


        /// <summary>
        /// A null argument, which is the default, makes the service create its own MelbeTroContext,
        /// so _contexto is never null after construction.
        /// </summary>
        public TransportadorAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }


        /// <summary>
        /// Returns only active carriers whose person belongs to codigoEmpresa, projected straight
        /// into TransportadorDTO by the SQL below; ordering and paging are optional and are applied
        /// only when ordem is given.
        /// </summary>
        public IQueryable<TransportadorDTO> ListarTransportador(int codigoEmpresa, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            // parametros is positional: its first item fills {0} in comando, so later entries must
            // be added in the order of the placeholder numbers used in the text.
            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            var repository = new RepositoryBase<TransportadorDTO>(new MelbeTroContext());
            // The column list must match the properties of TransportadorDTO that ComandoSql fills,
            // so a column added here needs a matching property there.
            var comando = @" select Transportador.trn_id, Transportador.pes_id, Pessoa.pes_nome, Transportador.trn_freteporconta, Transportador.trn_valorfretefixo, 
                         Transportador.trn_tipotransporte, Transportador.trn_percentualfrete, Transportador.trn_contato
                         from Transportador
                         inner join Pessoa on(Transportador.pes_id = Pessoa.pes_id)
                         where Transportador.trn_ativo = true and Pessoa.emp_id = {0}";

            if (!string.IsNullOrEmpty(ordem))
            {
                // ordem is a direction sign followed by a column: the first character is always
                // dropped, a leading '-' gives DESC and anything else ASC, and every remaining
                // character other than letters, digits, underscore and dot is removed. So
                // "-pes_nome" becomes " ORDER BY pes_nome DESC", and "pes_nome" with no sign loses
                // its "p" and becomes "es_nome ASC".
                comando = comando + " ORDER BY " + Regex.Replace(ordem.Substring(1, ordem.Length - 1), @"[^A-Za-z0-9_\.]", "") + " " + ((ordem[0] == '-') ? "DESC" : "ASC");
                if (pagina != null && nroRegistros != null)
                {
                    // pagina is 1-based: pagina 3 with nroRegistros 20 gives " OFFSET 40 ROWS
                    // FETCH NEXT 20 ROWS ONLY". Paging sits inside the ordem check and needs both
                    // values, so with no ordem, or with only one of the two, every matching row
                    // comes back.
                    comando = comando + @" OFFSET " + ((pagina - 1) * nroRegistros).ToString() + " ROWS FETCH NEXT " + nroRegistros.ToString() + " ROWS ONLY";
                }
            }
            return repository.ComandoSql(comando, parametros);
        }

        /// <summary>
        /// Returns the company's carriers flattened with person type, CPF or CNPJ data, and the
        /// principal phone, e-mail and address, narrowed by an optional text filter, extra-field
        /// filter and status switch, then ordered and paged as in ListarTransportador.
        /// </summary>
        public IQueryable<TransportadorDTO> ListarTodos(long codigoEmpresa, string filtro = null, string filtroAdicional = null, string ordem = null, int? pagina = null, int? nroRegistros = null, Boolean gestorWeb = false, int? transportadorAtivo = null)
        {
            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            var repository = new RepositoryBase<TransportadorDTO>(new MelbeTroContext());
            // Every join after Pessoa is a left join, and the phone, e-mail and address joins keep
            // only rows flagged principal, so a carrier with none of them still appears once with
            // nulls there; a person with two principal rows of one kind appears once per row.
            var comando = @" select Transportador.trn_id, Transportador.pes_id, Pessoa.pes_nome, Transportador.trn_freteporconta, Transportador.trn_valorfretefixo, 
                                   Transportador.trn_tipotransporte, Transportador.trn_percentualfrete, Transportador.trn_contato, Transportador.trn_ativo,
                                   pessoa.pes_fisicajuridica, pessoafisica.pef_id, pessoafisica.pef_cpf, pessoafisica.pef_datanascimento, pessoafisica.pef_rg, 
                                   pessoajuridica.pej_id, pessoajuridica.pej_cnpj, pessoajuridica.pej_datafundacao, pessoajuridica.pej_nomefantasia, 
                                   pessoajuridica.pej_inscricaoestadual, PessoaTelefone.psc_numero, PessoaEmail.pem_email, pessoa.pes_idestrangeiro,
                                   logradouro.log_logradouro, PessoaEndereco.pee_numero, bairro.bai_nome, cep.cep_cep, cidade.cid_descricao, estado.est_sigla
                            from Transportador 
                            inner join Pessoa on(Transportador.pes_id = Pessoa.pes_id)
	                        left join pessoafisica on(pessoafisica.pes_id = Transportador.pes_id)
                            left join pessoajuridica on(pessoajuridica.pes_id = Transportador.pes_id)
                            left join PessoaTelefone on(PessoaTelefone.pes_id = Transportador.pes_id and PessoaTelefone.psc_principal = true)
                            left join PessoaEmail on(PessoaEmail.pes_id = Transportador.pes_id and PessoaEmail.pem_emailprincipal = true)
                            left join PessoaEndereco on(PessoaEndereco.pes_id = Transportador.pes_id and PessoaEndereco.pee_enderecoprincipal = true)
                            left join logradourocidade on(logradourocidade.lcd_id = PessoaEndereco.lcd_id)
                            left join bairro on(bairro.bai_id = logradourocidade.bai_id)
                            left join cep on(cep.cep_id = logradourocidade.cep_id)
                            left join cidade on(cidade.cid_id = logradourocidade.cid_id)
                            left join logradouro on(logradouro.log_id = logradourocidade.log_id)
                            left join estado on(estado.est_id = cidade.est_id)
                            Where pessoa.emp_id = {0}";

            // Nothing is added to the where clause for a null or empty filtro, and parametros then
            // holds only {0}.
            if (!string.IsNullOrEmpty(filtro))
            {
                // {1} is the RetornaNumeros result for filtro followed by "%", used for prefix
                // matches on document columns, or an empty string when that result is empty. If
                // RetornaNumeros gives "123", {1} is "123%".
                parametros.Add((!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                // {2} wraps the whole filtro in "%" for matches anywhere in name columns: "Transp"
                // becomes "%Transp%"; the parameter is added even when the clause below would not
                // use {1}, so the numbering stays fixed.
                parametros.Add("%" + filtro + "%");

                // Name, nickname and trade name are compared to {2} with ilike, the
                // case-insensitive like; the carrier id is compared to the RetornaNumeros result
                // converted to Int64 and written into the text itself. The parenthesis opened here
                // is closed after the optional document clause.
                comando = comando + @" and (pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or transportador.trn_id = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString() +
                                      @" or pessoajuridica.pej_nomefantasia ilike {2}";

                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)))
                {
                    // Document columns (CPF, CNPJ, state registration and RG) are searched only
                    // when the number part has more than six characters, so a short number matches
                    // names and ids only: "12345" does not reach these columns, "1234567" does.
                    if ((TextoHelper.RetornaNumeros(filtro)).Length > 6)
                    {
                        comando = comando + @" or pessoafisica.pef_cpf ilike {1} or pessoajuridica.pej_cnpj ilike {1} or pessoajuridica.pej_inscricaoestadual ilike {1} or pessoafisica.pef_rg ilike {1}";
                    }
                }

                // Closes the group opened with the name comparisons, so the "or" terms stay joined
                // to the rest of the where clause by a single "and".
                comando = comando + ")";
            }

            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                // Extra-field filters are converted to SQL by FuncoesFiltrosAdicionaisAppService
                // and appended directly after the last condition, with no connective added here.
                FuncoesFiltrosAdicionaisAppService appCampoAdicional = new FuncoesFiltrosAdicionaisAppService();
                comando = comando + appCampoAdicional.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            // transportadorAtivo is a three-way switch: null or 2 leaves status unfiltered, 1
            // keeps active carriers and any other value keeps inactive ones.
            if (transportadorAtivo != null && transportadorAtivo != 2)
            {
                Boolean ativo = (transportadorAtivo == 1) ? true : false;
                // The bool is concatenated as C# renders it, "True" or "False", which the SQL
                // reads as a boolean literal.
                comando = comando + " and transportador.trn_ativo = " + ativo;
            }


            if (!string.IsNullOrEmpty(ordem))
            {
                // Same ordem handling as in ListarTransportador: first character gives direction
                // and is dropped, the rest keeps only letters, digits, underscore and dot.
                comando = comando + " ORDER BY " + Regex.Replace(ordem.Substring(1, ordem.Length - 1), @"[^A-Za-z0-9_\.]", "") + " " + ((ordem[0] == '-') ? "DESC" : "ASC");
                if (pagina != null && nroRegistros != null)
                {
                    // Same 1-based paging: pagina 2 with nroRegistros 50 skips 50 rows and fetches
                    // the next 50; it applies only when ordem, pagina and nroRegistros are all
                    // given.
                    comando = comando + @" OFFSET " + ((pagina - 1) * nroRegistros).ToString() + " ROWS FETCH NEXT " + nroRegistros.ToString() + " ROWS ONLY";
                }
            }
            return repository.ComandoSql(comando, parametros);
        }

        /// <summary>
        /// Turns a JSON list of extra-field filters into SQL conditions on Transportador.trn_id, or
        /// hands the whole job to RetornaSql.RetornaSQLCampoPersonalizado when gestorWeb is true.
        /// Each filter supplies cac_id, cac_tipocampo, condicao and filtro; conditions are joined
        /// with "and", and the first carries no leading connective, so the caller provides one.
        /// </summary>
        public string retornaSQLCampoAdicionalTransportador(string filtroAdicional, Boolean gestorWeb = false)
        {
            if (!gestorWeb)
            {
                // Accumulates one condition per filter; it stays empty, and is returned empty, for
                // an empty JSON list.
                string condicao = string.Empty;

                // Parsed as dynamic JSON, so malformed text makes JsonConvert throw before any
                // condition is built, and missing keys only fail when read below.
                dynamic jsonFiltroAdicional = JsonConvert.DeserializeObject(filtroAdicional);

                foreach (var Filtro in jsonFiltroAdicional)
                {
                    // The first child token of each entry is read as the filter object holding the
                    // four keys.
                    var oFiltro = Filtro.First;

                    // valor becomes the SQL literal for the filter value, shaped by the field
                    // type; a type not listed below leaves it as an empty string.
                    string valor = string.Empty;
                    switch ((TipoCampoAdicional)oFiltro["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.MemoTextoData:
                        case TipoCampoAdicional.Selecionar:
                            // Text, date and selection values become single-quoted literals with
                            // inner quotes doubled, so a'b becomes 'a''b'; an empty filtro leaves
                            // valor empty.
                            valor = (string.IsNullOrEmpty((string)oFiltro["filtro"]) == true) ? string.Empty : "'" + ((string)oFiltro["filtro"]).Replace("'", "''") + "'";

                            break;
                        case TipoCampoAdicional.Numero:
                        case TipoCampoAdicional.ValorMonetario:
                            // Numbers and money keep only digits, dot, comma and minus, unquoted:
                            // "R$ 1.234,50" becomes "1.234,50". An empty filtro gives null, which
                            // string.Format later writes as nothing.
                            valor = (string.IsNullOrEmpty((string)oFiltro["filtro"]) == true) ? null : Regex.Replace((string)oFiltro["filtro"], @"[^0-9\.,\-]", "");
                            break;
                        case TipoCampoAdicional.Marcador:
                            if (string.IsNullOrEmpty((string)oFiltro["filtro"]) == false)
                            {
                                // A checkbox filter gives 'true' only when RetornaLetras of
                                // RemoverAcentos of the text, upper-cased, equals "SIM"; any other
                                // non-empty text gives 'false', and an empty filtro leaves valor
                                // empty.
                                if (Helpers.TextoHelper.RetornaLetras(Helpers.TextoHelper.RemoverAcentos((string)oFiltro["filtro"])).ToUpper() == "SIM")
                                    valor = "'true'";
                                else
                                    valor = "'false'";
                            }
                            break;
                    }

                    // condicional is the SQL operator chosen from condicao; an unrecognised value
                    // leaves it empty.
                    string condicional = string.Empty;
                    switch ((CondicaoFiltroCampoAdicional)oFiltro["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.Igual:
                            // Equality with an empty filtro becomes "is null", so it matches
                            // fields with no stored value; valor is empty in that case and adds
                            // nothing after the operator.
                            if (string.IsNullOrEmpty((string)oFiltro["filtro"]))
                            {
                                condicional = "is null";
                            }
                            else
                            {
                                condicional = " = ";
                            }
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQue:
                            condicional = " > ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQue:
                            condicional = " < ";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                            condicional = " >= ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                            condicional = " <= ";
                            break;
                        case CondicaoFiltroCampoAdicional.DiferenteDe:
                            condicional = " <> ";
                            break;
                        case CondicaoFiltroCampoAdicional.IniciaCom:
                            condicional = " ilike ";
                            // The three like-style conditions first strip every single quote from
                            // valor, removing both the quotes added above and any doubled inner
                            // quote, then re-quote it with wildcards. Text "a'b" with
                            // ContemEmAlgumaParte becomes "'a''b'", then "ab", then "'%ab%'".
                            valor = "'" + valor.Replace("'", "") + "%'";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            condicional = " ilike ";
                            // TerminaCom puts the wildcard in front only: "abc" becomes "'%abc'",
                            // matching values that end in abc regardless of case.
                            valor = "'%" + valor.Replace("'", "") + "'";
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            condicional = " ilike ";
                            valor = "'%" + valor.Replace("'", "") + "%'";
                            break;
                    }

                    // Default form compares the stored value as text: cac_id 5, " = " and 'abc'
                    // give " and campoadicional.cac_id = 5  and
                    // transportadorcampoadicional.tca_valor  =  'abc' ".
                    string auxJoin = " and campoadicional.cac_id = {0}  and transportadorcampoadicional.tca_valor {1} {2} {3} ";

                    auxJoin = string.Format(auxJoin, (long)oFiltro["cac_id"], condicional, valor, (condicional == "is null") ? "" : "");
                    // Date-type fields replace the text comparison: both the stored value and the
                    // filter are cast to date and compared as YYYY-MM-DD text, so time parts are
                    // ignored and text order matches date order.
                    if ((TipoCampoAdicional)oFiltro["cac_tipocampo"] == TipoCampoAdicional.MemoTextoData)
                    {
                        auxJoin = " and campoadicional.cac_id = {0} and to_char(cast(transportadorcampoadicional.cca_valor as date), 'YYYY-MM-DD') {1} to_char(cast({2} as date), 'YYYY-MM-DD') ";

                        auxJoin = string.Format(auxJoin, (long)oFiltro["cac_id"], condicional, valor);
                    }
                    // Number and money fields replace it again with a comparison of the stored
                    // value cast to float, so " > " with valor 10 keeps fields whose numeric value
                    // exceeds 10.
                    if (((TipoCampoAdicional)oFiltro["cac_tipocampo"] == TipoCampoAdicional.Numero) || ((TipoCampoAdicional)oFiltro["cac_tipocampo"] == TipoCampoAdicional.ValorMonetario))
                    {
                        auxJoin = " and campoadicional.cac_id = {0}  and cast(transportadorcampoadicional.tca_valor as float) {1} {2} ";

                        auxJoin = string.Format(auxJoin, (long)oFiltro["cac_id"], condicional, valor);
                    }

                    // Each filter adds a correlated subquery that returns the carrier's own trn_id
                    // when it has a matching extra-field row and null otherwise, and the equality
                    // with null fails, dropping the carrier. "and" is prefixed only from the
                    // second filter on.
                    condicao = condicao + String.Format(@" {0} Transportador.trn_id = (select 
                                                             (select transportadorcampoadicional.trn_id
                                                                from campoadicional 
                                                                left join transportadorcampoadicional on (transportadorcampoadicional.cac_id = campoadicional.cac_id)
                                                                where transportadorcampoadicional.trn_id = Transportador.trn_id 
                                                                {1}
                                                              )
                                                            )", (string.IsNullOrEmpty(condicao) ? "" : "and"), auxJoin);
                }
                return condicao;
            }
            else
            {
                // The gestorWeb path passes the personalised-field value column and the carrier
                // key column, and its result is returned unchanged.
                return MelbeTro.Domain.Services.RetornaSql.RetornaSQLCampoPersonalizado(filtroAdicional, "transportadorcampopersonalizado.tcp_valor", "transportador.trn_id");

            }
        }

        /// <summary>
        /// Saves a carrier from the API DTO for codigoEmpresa, reusing the person when pes_id
        /// points to one of this company's persons and creating one otherwise, then returns the new
        /// Transportador entity. A carrier row is always inserted here, even when the person
        /// already had one.
        /// </summary>
        public Transportador Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Transportador transportador)
        {
            // Each repository below gets its own new context, so every Commit saves only what that
            // repository changed; a failure midway leaves the earlier saves in place.
            var repositoryTransportador = new TransportadorRepository(new MelbeTroContext());
            int tipoPessoa = transportador.pes_fisicajuridica;
            long codigoPessoaFisica = 0;
            // A null pes_id becomes 0 for the lookup; when no person matches, a new one is created
            // below and its id replaces the 0.
            long codigoPessoa = (transportador.pes_id == null) ? 0 : transportador.pes_id.Value;

            // The lookup is limited to codigoEmpresa, so a pes_id belonging to another company is
            // not edited and a new person is created instead.
            Pessoa pessoaModel = new PessoaRepository(new MelbeTroContext()).Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            PessoaAppService pessoaAppService = new PessoaAppService();

            if (pessoaModel != null)
            {
                // The existing person keeps its cliente, fornecedor, vendedor, funcionario,
                // motorista and orgaopublico flags as stored, while name, type, foreign id,
                // today's date and the two literal true arguments are written over.
                pessoaAppService.Editar(pessoaModel.pes_id, codigoEmpresa, transportador.pes_nome, (FisicaJuridica)tipoPessoa, true, DateTime.Now.Date, pessoaModel.pes_cliente, pessoaModel.pes_fornecedor, pessoaModel.pes_vendedor, true, pessoaModel.pes_funcionario, pessoaModel.pes_motorista, transportador.pes_idestrangeiro, pessoaModel.pes_orgaopublico);

                codigoPessoa = pessoaModel.pes_id;
            }
            else
            {
                // A new person gets today's date for both date arguments and pes_idestrangeiro
                // from the DTO; its generated id is what every later step keys on.
                pessoaModel = pessoaAppService.Incluir(codigoEmpresa, transportador.pes_nome, (FisicaJuridica)tipoPessoa, DateTime.Now.Date, true, DateTime.Now.Date, false, false, false, true, false, false, transportador.pes_idestrangeiro, false);

                codigoPessoa = pessoaModel.pes_id;
            }

            if (tipoPessoa == (int)FisicaJuridica.Fisica)
            {
                // CPF is wrapped in its value object after the person is saved but before the
                // individual row is read or written, so whatever that constructor does with a bad
                // number happens between those two saves.
                CPF pef_cpf = new CPF(transportador.pef_cpf);

                PessoaFisicaRepository PFrepository = new PessoaFisicaRepository(new MelbeTroContext());
                PessoaFisicaAppService pessoaFisicaAppService = new PessoaFisicaAppService();

                // The individual row is found by person id; when present it is edited, and either
                // way its pef_id is kept for nationalities and addresses.
                PessoaFisica pessoaFisicaModel = PFrepository.Buscar(pf => pf.pes_id == codigoPessoa);

                if (pessoaFisicaModel != null)
                {
                    pessoaFisicaModel = pessoaFisicaAppService.Editar(pessoaFisicaModel.pef_id, codigoPessoa, transportador.ecv_id, transportador.pef_datanascimento, transportador.pef_codigocidadenascimento, DateTime.Now.Date, transportador.pef_sexo, pef_cpf, transportador.pef_rg, transportador.pef_rgorgaoexpedidor, transportador.pef_rgdataexpedicao, transportador.pef_rguf, transportador.pef_apelido, transportador.pef_nomepai, transportador.pef_nomemae, transportador.pef_renda, transportador.pef_produtorrural);

                    codigoPessoaFisica = pessoaFisicaModel.pef_id;
                }
                else
                {
                    // The insert takes pef_rg as its last argument, while Editar takes it right
                    // after the CPF, and it passes the DTO's pef_dataalteracao where Editar passes
                    // today's date; arguments must follow each method's own order.
                    pessoaFisicaModel = pessoaFisicaAppService.Incluir(codigoPessoa, transportador.ecv_id, transportador.pef_datanascimento, transportador.pef_codigocidadenascimento, transportador.pef_dataalteracao, transportador.pef_sexo, pef_cpf, transportador.pef_rgorgaoexpedidor, transportador.pef_rgdataexpedicao, transportador.pef_rguf, transportador.pef_apelido, transportador.pef_nomepai, transportador.pef_nomemae, transportador.pef_renda, transportador.pef_produtorrural, transportador.pef_rg);

                    codigoPessoaFisica = pessoaFisicaModel.pef_id;
                }

                PessoaNacionalidadeAppService nacionalidade = new PessoaNacionalidadeAppService();
                // Nationalities are linked to pef_id rather than pes_id, so codigoPessoaFisica
                // must already be set by the branch above.
                nacionalidade.IncluirNacionalidade(codigoPessoaFisica, transportador.listaNacionalidade);
            }
            else if (tipoPessoa == (int)FisicaJuridica.Juridica)
            {
                CNPJ pej_cnpj = new CNPJ(transportador.pej_cnpj);

                // The state registration defaults to an empty number and UF pair, and is built
                // from the DTO only when both values are non-blank, so a number without UF, or the
                // reverse, is dropped.
                InscricaoEstadual pej_inscricaoestadual = new InscricaoEstadual("", "");

                if (!string.IsNullOrWhiteSpace(transportador.pej_inscricaoestadual) && !string.IsNullOrWhiteSpace(transportador.pej_inscuf))
                {
                    pej_inscricaoestadual = new InscricaoEstadual(transportador.pej_inscricaoestadual, transportador.pej_inscuf);
                }

                // The contact e-mail value object is built from the DTO even when that field is
                // empty.
                Email pej_emailpessoacontato = new Email(transportador.pej_emailpessoacontato);

                PessoaJuridicaRepository PJrepository = new PessoaJuridicaRepository(new MelbeTroContext());
                PessoaJuridicaAppService pessoaJuridicaAppService = new PessoaJuridicaAppService();

                // The company row is found by person id, so a person that already has one is
                // edited rather than given a second.
                PessoaJuridica pessoaJuridicaModel = PJrepository.Buscar(pj => pj.pes_id == codigoPessoa);

                if (pessoaJuridicaModel != null)
                {
                    pessoaJuridicaModel = pessoaJuridicaAppService.Editar(pessoaJuridicaModel.pej_id, codigoPessoa, transportador.pej_datafundacao, pej_cnpj, pej_inscricaoestadual, transportador.pej_nomefantasia, transportador.pej_inscricaomunicipal, transportador.pej_pessoacontato, pej_emailpessoacontato, transportador.pej_baixadoreceita.Value, transportador.pej_databaixasefaz, false);
                }
                else
                {
                    // pej_baixadoreceita is set to false before a new company row is inserted,
                    // because .Value is read in the call below.
                    if (!transportador.pej_baixadoreceita.HasValue)
                    {
                        transportador.pej_baixadoreceita = false;
                    }

                    pessoaJuridicaModel = pessoaJuridicaAppService.Incluir(codigoPessoa, transportador.pej_datafundacao, pej_cnpj, pej_inscricaoestadual, transportador.pej_nomefantasia, transportador.pej_inscricaomunicipal, transportador.pej_pessoacontato, pej_emailpessoacontato, transportador.pej_baixadoreceita.Value, transportador.pej_databaixasefaz, false);
                }
            }

            //incluir telefones
            PessoaTelefoneAppService telefoneAppService = new PessoaTelefoneAppService();
            // Phones, e-mails, other contacts and addresses are handed as whole DTO lists to their
            // own services, all keyed by the person id found or created above.
            telefoneAppService.IncluirTelefone(codigoPessoa, transportador.listaTelefones);

            //incluir email
            PessoaEmailAppService emailAppService = new PessoaEmailAppService();
            emailAppService.IncluirEmail(codigoPessoa, transportador.listaEmails);

            //incluir outros contatos
            PessoaOutroContatoAppService outroAppService = new PessoaOutroContatoAppService();
            outroAppService.IncluirOutroContato(codigoPessoa, transportador.listaOutrosContatos);

            //incluir endereco
            PessoaEnderecoAppService enderecoAppService = new PessoaEnderecoAppService(null);
            // Addresses also receive pef_produtorrural and codigoPessoaFisica, which stays 0 for
            // companies and for person types that are neither individual nor company.
            enderecoAppService.Incluir(codigoPessoa, transportador.listaEnderecos, transportador.pef_produtorrural, codigoPessoaFisica);

            decimal trn_valorfretefixo = 0;
            decimal trn_percentualfrete = 0;

            // decimal.TryParse uses the current culture and yields 0 on failure, so an empty or
            // unreadable freight value is stored as 0 without error; "1,5" reads as 1.5 only under
            // a comma-decimal culture.
            decimal.TryParse(transportador.trn_valorfretefixo, out trn_valorfretefixo);
            decimal.TryParse(transportador.trn_percentualfrete, out trn_percentualfrete);

            // The carrier is created active; trn_freteporconta and trn_tipotransporte arrive as
            // key/value pairs whose key is cast to the enums.
            Transportador transportadorModel = new Transportador(codigoPessoa, transportador.trn_contato, (FretePorConta)transportador.trn_freteporconta.key, (TipoTransporteInternacional)transportador.trn_tipotransporte.key, transportador.trn_observacao, trn_percentualfrete, trn_valorfretefixo, true);
            repositoryTransportador.Inserir(transportadorModel);
            repositoryTransportador.Commit();

            // trn_id is read only after Commit, so the vehicles and extra fields below are linked
            // to the key produced by the insert.
            long codigoTransportador = transportadorModel.trn_id;

            VeiculoTransportadorAppService appVeiculoTransportador = new VeiculoTransportadorAppService();
            appVeiculoTransportador.Salvar(codigoTransportador, transportador.listaVeiculo);

            // Extra fields are saved last, so an exception there reaches the caller after the
            // carrier and vehicles are already committed.
            SalvarDadosCamposAdicionaisTransportador(codigoEmpresa, transportadorModel.trn_id, transportador);

            return transportadorModel;
        }
        /// <summary>
        /// Updates the carrier of the person given by pes_id, creating the person, its individual
        /// or company row, or the carrier row when any of them is missing, and returns the carrier
        /// entity. pes_id must be set: .Value throws InvalidOperationException on null.
        /// </summary>
        public Transportador Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.Transportador transportador)
        {
            var repositoryTransportador = new TransportadorRepository(new MelbeTroContext());
            int tipoPessoa = transportador.pes_fisicajuridica;
            long codigoPessoaFisica = 0;

            long codigoPessoa = transportador.pes_id.Value;

            Pessoa pessoaModel = new PessoaRepository(new MelbeTroContext()).Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            PessoaAppService pessoaAppService = new PessoaAppService();

            bool Ativo = true;
            // When pej_baixadoreceita is true and pej_databaixasefaz is set, both the person and
            // the carrier are saved inactive; otherwise the person is saved active and trn_ativo
            // keeps the DTO's value.
            if (transportador.pej_baixadoreceita.GetValueOrDefault() && transportador.pej_databaixasefaz != null)
            {
                Ativo = false;
                transportador.trn_ativo = false;

            }

            if (pessoaModel != null)
            {
                // Unlike Incluir, the person's active flag follows Ativo here instead of a fixed
                // true.
                pessoaAppService.Editar(pessoaModel.pes_id, codigoEmpresa, transportador.pes_nome, (FisicaJuridica)tipoPessoa, Ativo, DateTime.Now.Date, pessoaModel.pes_cliente, pessoaModel.pes_fornecedor, pessoaModel.pes_vendedor, true, pessoaModel.pes_funcionario, pessoaModel.pes_motorista, transportador.pes_idestrangeiro, pessoaModel.pes_orgaopublico);

                codigoPessoa = pessoaModel.pes_id;
            }
            else
            {
                // The fallback creation mirrors Incluir except for Ativo, so a deactivating
                // company edit still produces an inactive new person.
                pessoaModel = pessoaAppService.Incluir(codigoEmpresa, transportador.pes_nome, (FisicaJuridica)tipoPessoa, DateTime.Now.Date, Ativo, DateTime.Now.Date, false, false, false, true, false, false, transportador.pes_idestrangeiro, false);

                codigoPessoa = pessoaModel.pes_id;
            }

            if (tipoPessoa == (int)FisicaJuridica.Fisica)
            {
                CPF pef_cpf = new CPF(transportador.pef_cpf);

                var repositoryPessoaFisica = new PessoaFisicaRepository(new MelbeTroContext());

                PessoaFisicaAppService pessoaFisicaAppService = new PessoaFisicaAppService();

                // The individual row is looked up by the DTO's pef_id rather than by person, so a
                // missing or unknown pef_id leads to a new row being inserted for the person.
                PessoaFisica pessoaFisicaModel = repositoryPessoaFisica.BuscarPorId(transportador.pef_id);

                if (pessoaFisicaModel != null)
                {
                    pessoaFisicaModel = pessoaFisicaAppService.Editar(pessoaFisicaModel.pef_id, codigoPessoa, transportador.ecv_id, transportador.pef_datanascimento, transportador.pef_codigocidadenascimento, DateTime.Now.Date, transportador.pef_sexo, pef_cpf, transportador.pef_rg, transportador.pef_rgorgaoexpedidor, transportador.pef_rgdataexpedicao, transportador.pef_rguf, transportador.pef_apelido, transportador.pef_nomepai, transportador.pef_nomemae, transportador.pef_renda, transportador.pef_produtorrural);

                    codigoPessoaFisica = pessoaFisicaModel.pef_id;
                }
                else
                {
                    pessoaFisicaModel = pessoaFisicaAppService.Incluir(codigoPessoa, transportador.ecv_id, transportador.pef_datanascimento, transportador.pef_codigocidadenascimento, transportador.pef_dataalteracao, transportador.pef_sexo, pef_cpf, transportador.pef_rgorgaoexpedidor, transportador.pef_rgdataexpedicao, transportador.pef_rguf, transportador.pef_apelido, transportador.pef_nomepai, transportador.pef_nomemae, transportador.pef_renda, transportador.pef_produtorrural, transportador.pef_rg);

                    codigoPessoaFisica = pessoaFisicaModel.pef_id;
                }
                //incluir nacionalidade
                if (transportador.listaNacionalidade != null)
                {
                    // Nationalities are only saved when a list is sent, so a null list leaves
                    // stored nationalities untouched.
                    PessoaNacionalidadeAppService nacionalidade = new PessoaNacionalidadeAppService();
                    nacionalidade.IncluirNacionalidade(codigoPessoaFisica, transportador.listaNacionalidade);
                }
            }
            else if (tipoPessoa == (int)FisicaJuridica.Juridica)
            {
                CNPJ pej_cnpj = new CNPJ(transportador.pej_cnpj);


                InscricaoEstadual pej_inscricaoestadual = new InscricaoEstadual("", "");

                if (!string.IsNullOrWhiteSpace(transportador.pej_inscricaoestadual) && !string.IsNullOrWhiteSpace(transportador.pej_inscuf))
                {
                    pej_inscricaoestadual = new InscricaoEstadual(transportador.pej_inscricaoestadual, transportador.pej_inscuf);
                }

                Email pej_emailpessoacontato = new Email(transportador.pej_emailpessoacontato);

                // The company row is found by person id, unlike the individual branch above, which
                // uses pef_id.
                PessoaJuridica pessoaJuridicaModel = new PessoaJuridicaRepository(new MelbeTroContext()).Buscar(pj => pj.pes_id == codigoPessoa);
                PessoaJuridicaAppService pessoaJuridicaAppService = new PessoaJuridicaAppService();

                if (pessoaJuridicaModel != null)
                {
                    pessoaJuridicaModel = pessoaJuridicaAppService.Editar(pessoaJuridicaModel.pej_id, codigoPessoa, transportador.pej_datafundacao, pej_cnpj, pej_inscricaoestadual, transportador.pej_nomefantasia, transportador.pej_inscricaomunicipal, transportador.pej_pessoacontato, pej_emailpessoacontato, transportador.pej_baixadoreceita.Value, transportador.pej_databaixasefaz, false);
                }
                else
                {

                    if (!transportador.pej_baixadoreceita.HasValue)
                    {
                        // Defaulted to false only on this insert path so .Value below has
                        // something to read.
                        transportador.pej_baixadoreceita = false;
                    }

                    pessoaJuridicaModel = pessoaJuridicaAppService.Incluir(codigoPessoa, transportador.pej_datafundacao, pej_cnpj, pej_inscricaoestadual, transportador.pej_nomefantasia, transportador.pej_inscricaomunicipal, transportador.pej_pessoacontato, pej_emailpessoacontato, transportador.pej_baixadoreceita.Value, transportador.pej_databaixasefaz, false);
                }
            }

            //incluir telefones
            PessoaTelefoneAppService telefoneAppService = new PessoaTelefoneAppService();
            telefoneAppService.IncluirTelefone(codigoPessoa, transportador.listaTelefones);

            //incluir email
            PessoaEmailAppService emailAppService = new PessoaEmailAppService();
            emailAppService.IncluirEmail(codigoPessoa, transportador.listaEmails);

            //incluir outros contatos
            PessoaOutroContatoAppService outroAppService = new PessoaOutroContatoAppService();
            outroAppService.IncluirOutroContato(codigoPessoa, transportador.listaOutrosContatos);

            //incluir endereco
            PessoaEnderecoAppService enderecoAppService = new PessoaEnderecoAppService(null);
            enderecoAppService.Incluir(codigoPessoa, transportador.listaEnderecos, transportador.pef_produtorrural, codigoPessoaFisica);

            decimal trn_valorfretefixo = 0;
            decimal trn_percentualfrete = 0;

            // Same parsing as in Incluir: unreadable or empty text becomes 0.
            decimal.TryParse(transportador.trn_valorfretefixo, out trn_valorfretefixo);
            decimal.TryParse(transportador.trn_percentualfrete, out trn_percentualfrete);

            // The carrier is found by person, not by trn_id, so the DTO's trn_id plays no part in
            // choosing the row to update.
            Transportador transportadorModel = repositoryTransportador.Buscar(tr => tr.pes_id == codigoPessoa);

            if (transportadorModel != null)
            {
                // The setters copy every DTO field, including trn_ativo already forced to false
                // above when applicable, and Editar plus Commit then save them together.
                transportadorModel.SetPes_ID(codigoPessoa);
                transportadorModel.SetTrn_Ativo(transportador.trn_ativo);
                transportadorModel.SetTrn_Contato(transportador.trn_contato);
                transportadorModel.SetTrn_FretePorConta(transportador.trn_freteporconta.key);
                transportadorModel.SetTrn_PercentualFrete(trn_percentualfrete);
                transportadorModel.SetTrn_TipoTransporte(transportador.trn_tipotransporte.key);
                transportadorModel.SetTrn_ValorFreteFixo(trn_valorfretefixo);
                transportadorModel.SetTrn_Observacao(transportador.trn_observacao);

                repositoryTransportador.Editar(transportadorModel);
                repositoryTransportador.Commit();

                long codigoTransportador = transportadorModel.trn_id;

                VeiculoTransportadorAppService appVeiculoTransportador = new VeiculoTransportadorAppService();
                // Vehicles and extra fields are saved only after the carrier commit, keyed by the
                // existing trn_id.
                appVeiculoTransportador.Salvar(codigoTransportador, transportador.listaVeiculo);

                SalvarDadosCamposAdicionaisTransportador(codigoEmpresa, transportadorModel.trn_id, transportador);

                return transportadorModel;
            }
            else
            {
                // With no carrier row for the person, one is inserted with the DTO's trn_ativo
                // instead of the fixed true used by Incluir.
                Transportador objTransportador = new Transportador(codigoPessoa, transportador.trn_contato, (FretePorConta)transportador.trn_freteporconta.key, (TipoTransporteInternacional)transportador.trn_tipotransporte.key, transportador.trn_observacao, trn_percentualfrete, trn_valorfretefixo, transportador.trn_ativo);
                repositoryTransportador.Inserir(objTransportador);
                repositoryTransportador.Commit();

                // As in Incluir, trn_id is only available after the Commit above.
                long codigoTransportador = objTransportador.trn_id;

                VeiculoTransportadorAppService appVeiculoTransportador = new VeiculoTransportadorAppService();
                appVeiculoTransportador.Salvar(codigoTransportador, transportador.listaVeiculo);

                SalvarDadosCamposAdicionaisTransportador(codigoEmpresa, objTransportador.trn_id, transportador);


                return objTransportador;
            }
        }

        /// <summary>
        /// Stores extra data for one carrier from two DTO sources, the personalised-field list and
        /// the camposAdicionais JSON object, committing each field on its own. The catch rethrows
        /// the same exception object, so any failure reaches the caller after earlier fields are
        /// committed.
        /// </summary>
        private void SalvarDadosCamposAdicionaisTransportador(int codigoEmpresa, long idTransportador, MelbeTro.Domain.DTO.API.Transportador dadosTransportador)
        {
            try
            {
                // The personalised list is saved as given, without idTransportador being passed,
                // and only when it has at least one item.
                if ((dadosTransportador.transportadorCampoPersonalizado != null) && (dadosTransportador.transportadorCampoPersonalizado.Count() > 0))
                {
                    TransportadorCampoPersonalizadoAppService campo = new TransportadorCampoPersonalizadoAppService(null);
                    campo.Salvar(dadosTransportador.transportadorCampoPersonalizado);
                }

                if (!string.IsNullOrEmpty(dadosTransportador.camposAdicionais))
                {
                    var transportadorCampoAdicionalRepository = new TransportadorCampoAdicionalRepository(new MelbeTroContext());
                    var campoAdicionalRepository = new CampoAdicionalRepository(new MelbeTroContext());

                    // camposAdicionais is a JSON object whose property names are field models and
                    // whose values are the values to store, for example {"cor": "azul"} for a
                    // field whose cac_model is cor.
                    var dictCampos = JsonConvert.DeserializeObject<Dictionary<string, Object>>(dadosTransportador.camposAdicionais);

                    foreach (var campo in dictCampos)
                    {
                        // A key matches a field of codigoEmpresa by cac_model ignoring case, and
                        // only fields linked to carriers through CampoAdicionalTransportador
                        // count; keys with no such field are skipped without error.
                        var campoAdicional = campoAdicionalRepository.Buscar(c => c.emp_id == codigoEmpresa && c.cac_model.ToLower() == campo.Key.ToLower() && c.CampoAdicionalTransportador.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);

                        if (campoAdicional != null)
                        {
                            // A JSON null keeps valor null, so the stored value is cleared rather
                            // than the field skipped.
                            string valor = null;
                            if (campo.Value != null)
                            {
                                if (campoAdicional.cac_tipocampo == (int)TipoCampoAdicional.MemoTextoData)
                                {
                                    // Date-type values go through DateTime.Parse, which throws on
                                    // text it cannot read, and are rewritten by
                                    // DataHelpers.RetornaData; other values are stored as their
                                    // ToString text.
                                    valor = DataHelpers.RetornaData(DateTime.Parse(campo.Value.ToString()));
                                }
                                else
                                {
                                    valor = campo.Value.ToString();
                                }
                            }

                            // One row per carrier and field: an existing row gets the new value,
                            // otherwise one is inserted.
                            var transportadorCampoAdicional = transportadorCampoAdicionalRepository.Buscar(cc => cc.trn_id == idTransportador && cc.cac_id == campoAdicional.cac_id);
                            if (transportadorCampoAdicional != null)
                            {
                                transportadorCampoAdicional.SetTca_valor(valor);
                                transportadorCampoAdicionalRepository.Editar(transportadorCampoAdicional);
                            }
                            else
                            {
                                transportadorCampoAdicional = new TransportadorCampoAdicional(idTransportador, campoAdicional.cac_id, valor);
                                transportadorCampoAdicionalRepository.Inserir(transportadorCampoAdicional);
                            }
                            // Each key is committed before the next one is read, so a later
                            // failure keeps the earlier fields saved.
                            transportadorCampoAdicionalRepository.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Looks up a person by CPF or CNPJ and returns a TransportadorDTO filled with that
        /// person's data, its carrier fields and vehicles, phones, e-mails, addresses and other
        /// contacts; with no match it returns an empty DTO whose pes_id is left unset.
        /// </summary>
        public TransportadorDTO ListaTransportadorPorCpfCnpj(int codigoEmpresa, string cpfCnpj)
        {
            TransportadorRepository repositoryTransportador = new TransportadorRepository(new MelbeTroContext());
            TransportadorDTO transportadorModel = new TransportadorDTO();

            long codigoPessoa = 0;

            // Exactly 11 characters is treated as a CPF; any other length, including a CPF written
            // with punctuation, goes to the CNPJ branch.
            if (cpfCnpj.Length == 11)
            {
                CPF pef_cpf = new CPF(cpfCnpj);
                var repositoryEstado = new EstadoRepository(new MelbeTroContext());

                var parametrosPessoa = new List<object>();
                parametrosPessoa.Add(codigoEmpresa);
                parametrosPessoa.Add(cpfCnpj);

                var repositoryPessoa = new RepositoryBase<PessoaFisicaDTO>(new MelbeTroContext());
                // Only persons of codigoEmpresa are searched, the CPF is compared exactly as
                // passed, and the most recently changed individual row comes first and is the one
                // used.
                var pessoaFisicas = repositoryPessoa.ComandoSql("select pessoafisica.*, pessoa.* from pessoafisica inner join pessoa on (pessoa.pes_id = pessoafisica.pes_id) where pessoa.emp_id = {0} and pessoafisica.pef_cpf = {1} order by pessoafisica.pef_dataalteracao desc", parametrosPessoa);

                if (pessoaFisicas.Count() > 0)
                {
                    PessoaFisicaDTO pessoaFisicaDTO = pessoaFisicas.First();
                    codigoPessoa = pessoaFisicaDTO.pes_id;

                    transportadorModel.pef_sexo = pessoaFisicaDTO.pef_sexo;
                    transportadorModel.pef_rguf = pessoaFisicaDTO.pef_rguf;
                    transportadorModel.pef_rgorgaoexpedidor = pessoaFisicaDTO.pef_rgorgaoexpedidor;
                    transportadorModel.pef_rgdataexpedicao = pessoaFisicaDTO.pef_rgdataexpedicao;
                    transportadorModel.pef_rg = pessoaFisicaDTO.pef_rg;
                    transportadorModel.pef_nomepai = pessoaFisicaDTO.pef_nomepai;
                    transportadorModel.pef_nomemae = pessoaFisicaDTO.pef_nomemae;
                    transportadorModel.pef_id = pessoaFisicaDTO.pef_id;
                    transportadorModel.pef_dataalteracao = pessoaFisicaDTO.pef_dataalteracao;
                    transportadorModel.pef_codigocidadenascimento = pessoaFisicaDTO.pef_codigocidadenascimento;
                    transportadorModel.pef_apelido = pessoaFisicaDTO.pef_apelido;
                    // The CPF returned is the value object's Numero rather than the raw argument.
                    transportadorModel.pef_cpf = pef_cpf.Numero;
                    transportadorModel.pef_datanascimento = pessoaFisicaDTO.pef_datanascimento;
                    transportadorModel.pef_renda = pessoaFisicaDTO.pef_renda;
                    transportadorModel.pef_produtorrural = pessoaFisicaDTO.pef_produtorrural;
                    transportadorModel.pes_idestrangeiro = pessoaFisicaDTO.pes_idestrangeiro;

                    // est_id comes from the state whose sigla equals the RG's UF, and stays unset
                    // when none matches.
                    Estado estadoModel = repositoryEstado.Buscar(es => es.est_sigla == pessoaFisicaDTO.pef_rguf);
                    if (estadoModel != null)
                    {
                        transportadorModel.est_id = estadoModel.est_id;
                    }

                    // The carrier row is found by person, so a person without one still returns
                    // its personal data.
                    Transportador dadosTransportador = repositoryTransportador.Buscar(trn => trn.pes_id == codigoPessoa);

                    if (dadosTransportador != null)
                    {
                        transportadorModel.emp_id = pessoaFisicaDTO.emp_id;
                        transportadorModel.trn_contato = dadosTransportador.trn_contato;
                        transportadorModel.trn_freteporconta = dadosTransportador.trn_freteporconta;
                        transportadorModel.trn_tipotransporte = dadosTransportador.trn_tipotransporte;
                        transportadorModel.trn_observacao = dadosTransportador.trn_observacao;
                        transportadorModel.trn_percentualfrete = dadosTransportador.trn_percentualfrete;
                        transportadorModel.trn_valorfretefixo = dadosTransportador.trn_valorfretefixo;
                        transportadorModel.trn_ativo = dadosTransportador.trn_ativo;
                        // trn_id is reported only when the person belongs to codigoEmpresa and is
                        // 0 otherwise, while the other carrier fields are still copied.
                        transportadorModel.trn_id = (pessoaFisicaDTO.emp_id != codigoEmpresa) ? 0 : dadosTransportador.trn_id;

                        var veiculoRepository = new TransportadorVeiculoRepository(new MelbeTroContext());
                        // All vehicles linked to the carrier's trn_id are added as returned by the
                        // repository.
                        var veiculo = veiculoRepository.Consultar(x => x.trn_id == dadosTransportador.trn_id);

                        foreach (var vc in veiculo)
                        {
                            transportadorModel.Veiculos.Add(vc);
                        }

                    }
                    else
                    {
                        // Without a carrier row, the freight and transport-type fields are set to
                        // null.
                        transportadorModel.trn_freteporconta = null;
                        transportadorModel.trn_tipotransporte = null;
                    }

                    var PessoaNacionalidadeepository = new PessoaNacionalidadeRepository(new MelbeTroContext());
                    var pessoaNacionalidades = PessoaNacionalidadeepository.Consultar(n => n.pef_id == pessoaFisicaDTO.pef_id);
                    var paisRepository = new PaisRepository(new MelbeTroContext());

                    foreach (var pessoaNacionalidade in pessoaNacionalidades)
                    {
                        PessoaNacionalidadeDTO nacionalidadeModel = new PessoaNacionalidadeDTO();

                        nacionalidadeModel.pef_id = pessoaNacionalidade.pef_id;
                        nacionalidadeModel.pen_dataentradapais = pessoaNacionalidade.pen_dataentradapais;
                        nacionalidadeModel.pen_id = pessoaNacionalidade.pen_id;
                        nacionalidadeModel.pen_naturalizadobrasil = pessoaNacionalidade.pen_naturalizadobrasil;
                        nacionalidadeModel.pen_observacao = pessoaNacionalidade.pen_observacao;
                        nacionalidadeModel.pse_id = pessoaNacionalidade.pse_id;

                        // Each nationality gets its country name; the country must exist, because
                        // pse_nome is read without a null check.
                        Pais paisDados = paisRepository.BuscarPorId(pessoaNacionalidade.pse_id);

                        nacionalidadeModel.pse_nome = paisDados.pse_nome;

                        transportadorModel.Nacionalidades.Add(nacionalidadeModel);
                    }
                }
            }
            else
            {
                CNPJ pej_cnpj = new CNPJ(cpfCnpj);

                var parametrosPessoa = new List<object>();
                parametrosPessoa.Add(codigoEmpresa);
                parametrosPessoa.Add(cpfCnpj);

                var repositoryPessoa = new RepositoryBase<PessoaJuridicaDTO>(new MelbeTroContext());
                // The company search first looks in codigoEmpresa and orders by highest pej_id
                // first.
                var pessoaJuridicas = repositoryPessoa.ComandoSql("select pessoajuridica.*, pessoa.* from pessoajuridica inner join pessoa on (pessoa.pes_id = pessoajuridica.pes_id) where pessoa.emp_id = {0} and pessoajuridica.pej_cnpj = {1} order by pessoajuridica.pej_id desc", parametrosPessoa);

                if (pessoaJuridicas.Count() == 0)
                {
                    var parametrosCnpj = new List<object>();
                    parametrosCnpj.Add(cpfCnpj);

                    // When nothing is found in the company, every company is searched by CNPJ
                    // alone; a match elsewhere returns its data with that company's emp_id and,
                    // below, trn_id 0.
                    pessoaJuridicas = repositoryPessoa.ComandoSql("select pessoajuridica.*, pessoa.* from pessoajuridica inner join pessoa on (pessoa.pes_id = pessoajuridica.pes_id) where pessoajuridica.pej_cnpj = {0} order by pessoajuridica.pej_id desc", parametrosCnpj);
                }

                if (pessoaJuridicas.Count() > 0)
                {
                    PessoaJuridicaDTO pessoaJuridicaDTO = pessoaJuridicas.First();
                    codigoPessoa = pessoaJuridicaDTO.pes_id;

                    transportadorModel.emp_id = pessoaJuridicaDTO.emp_id;
                    transportadorModel.pej_baixadoreceita = pessoaJuridicaDTO.pej_baixadoreceita;
                    transportadorModel.pej_databaixasefaz = pessoaJuridicaDTO.pej_databaixasefaz;
                    transportadorModel.pej_datafundacao = pessoaJuridicaDTO.pej_datafundacao;
                    transportadorModel.pej_emailpessoacontato = pessoaJuridicaDTO.pej_emailpessoacontato;
                    transportadorModel.pej_id = pessoaJuridicaDTO.pej_id;
                    transportadorModel.pej_inscricaoestadual = pessoaJuridicaDTO.pej_inscricaoestadual;
                    transportadorModel.pej_inscricaomunicipal = pessoaJuridicaDTO.pej_inscricaomunicipal;
                    transportadorModel.pej_nomefantasia = pessoaJuridicaDTO.pej_nomefantasia;
                    transportadorModel.pej_pessoacontato = pessoaJuridicaDTO.pej_pessoacontato;
                    transportadorModel.pes_idestrangeiro = pessoaJuridicaDTO.pes_idestrangeiro;

                    // The CNPJ returned is the value object's Numero rather than the raw argument.
                    transportadorModel.pej_cnpj = pej_cnpj.Numero;

                    Transportador dadosTransportador = repositoryTransportador.Buscar(trn => trn.pes_id == codigoPessoa);

                    if (dadosTransportador != null)
                    {
                        transportadorModel.trn_contato = dadosTransportador.trn_contato;
                        transportadorModel.trn_freteporconta = dadosTransportador.trn_freteporconta;
                        transportadorModel.trn_tipotransporte = dadosTransportador.trn_tipotransporte;
                        transportadorModel.trn_observacao = dadosTransportador.trn_observacao;
                        transportadorModel.trn_percentualfrete = dadosTransportador.trn_percentualfrete;
                        transportadorModel.trn_valorfretefixo = dadosTransportador.trn_valorfretefixo;
                        transportadorModel.trn_ativo = dadosTransportador.trn_ativo;
                        // Same rule as the CPF branch: a person from another company yields trn_id
                        // 0, so the DTO cannot point at a carrier outside codigoEmpresa.
                        transportadorModel.trn_id = (pessoaJuridicaDTO.emp_id != codigoEmpresa) ? 0 : dadosTransportador.trn_id;


                        var veiculoRepository = new TransportadorVeiculoRepository(new MelbeTroContext());
                        var veiculo = veiculoRepository.Consultar(x => x.trn_id == dadosTransportador.trn_id);

                        foreach (var vc in veiculo)
                        {
                            transportadorModel.Veiculos.Add(vc);
                        }

                    }
                    else
                    {
                        transportadorModel.trn_freteporconta = null;
                        transportadorModel.trn_tipotransporte = null;
                    }
                }
            }

            // Contacts and addresses are loaded only when a person was found, since codigoPessoa
            // stays 0 otherwise.
            if (codigoPessoa > 0)
            {
                Pessoa pessoaDadosModel = new PessoaRepository(new MelbeTroContext()).Buscar(pes => pes.pes_id == codigoPessoa);

                transportadorModel.pes_id = pessoaDadosModel.pes_id;
                transportadorModel.pes_nome = pessoaDadosModel.pes_nome;
                transportadorModel.pes_ativa = pessoaDadosModel.pes_ativo;
                transportadorModel.pes_dataalteracao = pessoaDadosModel.pes_dataalteracao;
                transportadorModel.pes_datainclusao = pessoaDadosModel.pes_datainclusao;
                transportadorModel.pes_fisicajuridica = pessoaDadosModel.pes_fisicajuridica;

                var telefoneRepository = new PessoaTelefoneRepository(new MelbeTroContext());
                // Each phone is copied with its type's description, icon and colour, each type
                // read one by one by id.
                var telefones = telefoneRepository.Consultar(t => t.pes_id == codigoPessoa).ToList();
                var tipoTelefoneRepository = new TipoTelefoneRepository(new MelbeTroContext());

                foreach (var telefone in telefones)
                {
                    PessoaTelefoneDTO telefoneModel = new PessoaTelefoneDTO();

                    telefoneModel.psc_ativo = telefone.psc_ativo;
                    telefoneModel.psc_id = telefone.psc_id;
                    telefoneModel.psc_numero = telefone.psc_numero;
                    telefoneModel.psc_observacao = telefone.psc_observacao;
                    telefoneModel.psc_principal = telefone.psc_principal;
                    telefoneModel.psc_ramal = telefone.psc_ramal;
                    telefoneModel.tpt_id = telefone.tpt_id;

                    TipoTelefone tipoTelefoneModel = tipoTelefoneRepository.BuscarPorId(telefone.tpt_id);
                    telefoneModel.tpt_descricao = tipoTelefoneModel.tpt_descricao;
                    telefoneModel.tpt_icone = tipoTelefoneModel.tpt_icone;
                    telefoneModel.tpt_iconecor = tipoTelefoneModel.tpt_iconecor;

                    transportadorModel.Telefones.Add(telefoneModel);
                }

                var emailRepository = new PessoaEmailRepository(new MelbeTroContext());
                var emails = emailRepository.Consultar(e => e.pes_id == codigoPessoa);

                foreach (var email in emails)
                {
                    PessoaEmailDTO emailModel = new PessoaEmailDTO();

                    emailModel.pem_ativo = email.pem_ativo;
                    // The address text is taken from the Email value object's Endereco.
                    emailModel.pem_email = email.pem_email.Endereco;
                    emailModel.pem_emailprincipal = email.pem_emailprincipal;
                    emailModel.pem_enviarboleto = email.pem_enviarboleto;
                    emailModel.pem_enviarcartacobranca = email.pem_enviarcobranca;
                    emailModel.pem_enviarnfe = email.pem_enviarnfe;
                    emailModel.pem_enviarpromocao = email.pem_enviarpromocao;
                    emailModel.pem_enviarvencparcela = email.pem_enviarvencparcela;
                    emailModel.pem_id = email.pem_id;

                    transportadorModel.Emails.Add(emailModel);
                }

                var enderecoRepository = new PessoaEnderecoRepository(new MelbeTroContext());
                // Every address of the person is loaded, active or not, and each one costs several
                // lookups below.
                var enderecos = enderecoRepository.Consultar(n => n.pes_id == codigoPessoa);

                var tipoEnderecoRepository = new TipoEnderecoRepository(new MelbeTroContext());
                var logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
                var logradouroRepository = new LogradouroRepository(new MelbeTroContext());
                var cepRepository = new CepRepository(new MelbeTroContext());
                var bairroRepository = new BairroRepository(new MelbeTroContext());
                var cidadeRepository = new CidadeRepository(new MelbeTroContext());
                var estadoRepository = new EstadoRepository(new MelbeTroContext());
                var paisRepository = new PaisRepository(new MelbeTroContext());
                var pessoaFisicaInscEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

                foreach (var endereco in enderecos)
                {
                    PessoaEnderecoDTO enderecoModel = new PessoaEnderecoDTO();

                    enderecoModel.lcd_id = endereco.lcd_id;
                    enderecoModel.pee_ativo = endereco.pee_ativo;
                    enderecoModel.pee_complemento = endereco.pee_complemento;
                    enderecoModel.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                    enderecoModel.pee_id = endereco.pee_id;
                    enderecoModel.pee_latitude = endereco.pee_latitude;
                    enderecoModel.pee_localreferencia = endereco.pee_localreferencia;
                    enderecoModel.pee_longitude = endereco.pee_longitude;
                    enderecoModel.pee_numero = endereco.pee_numero;
                    enderecoModel.tpe_id = endereco.tpe_id;

                    TipoEndereco tipoEnderecoModel = tipoEnderecoRepository.BuscarPorId(endereco.tpe_id);
                    enderecoModel.tpe_descricao = tipoEnderecoModel.tpe_descricao;
                    enderecoModel.tpe_icone = tipoEnderecoModel.tpe_icone;
                    enderecoModel.tpe_iconecor = tipoEnderecoModel.tpe_iconecor;

                    // Each address is resolved through its logradourocidade link: the street
                    // always, then city, state and country through the CEP when the link has one,
                    // or directly through the link's city otherwise; with neither, those fields
                    // stay empty.
                    LogradouroCidade logradourocidadeModel = logradouroCidadeRepository.BuscarPorId(endereco.lcd_id);

                    Logradouro logradouroModel = logradouroRepository.BuscarPorId(logradourocidadeModel.log_id);
                    enderecoModel.log_logradouro = logradouroModel.log_logradouro;
                    enderecoModel.bai_id = logradourocidadeModel.bai_id;

                    if (logradourocidadeModel.cep_id != null)
                    {
                        // In the CEP branch the city comes from the CEP row, not from the link's
                        // cid_id.
                        Cep cepModel = cepRepository.BuscarPorId(logradourocidadeModel.cep_id.Value);

                        enderecoModel.cep_cep = cepModel.cep_cep.CodigoCep;
                        enderecoModel.cid_id = cepModel.cid_id;

                        Cidade cidadeModel = cidadeRepository.BuscarPorId(cepModel.cid_id);

                        enderecoModel.cid_nome = cidadeModel.cid_descricao;

                        Estado estadoModel = estadoRepository.BuscarPorId(cidadeModel.est_id);
                        enderecoModel.est_sigla = estadoModel.est_sigla;

                        Pais paisModel = paisRepository.BuscarPorId(estadoModel.pse_id);
                        enderecoModel.pse_id = estadoModel.pse_id;
                        enderecoModel.pse_nome = paisModel.pse_nome;
                        enderecoModel.pse_codigobacen = paisModel.pse_codigobacen;
                    }
                    else if (logradourocidadeModel.cid_id != null)
                    {
                        enderecoModel.cid_id = logradourocidadeModel.cid_id;

                        Cidade cidadeModel = cidadeRepository.BuscarPorId(enderecoModel.cid_id.Value);

                        enderecoModel.cid_nome = cidadeModel.cid_descricao;

                        Estado estadoModel = estadoRepository.BuscarPorId(cidadeModel.est_id);
                        enderecoModel.est_sigla = estadoModel.est_sigla;
                        enderecoModel.est_nome = estadoModel.est_descricao;

                        Pais paisModel = paisRepository.BuscarPorId(estadoModel.pse_id);
                        enderecoModel.pse_id = estadoModel.pse_id;
                        enderecoModel.pse_nome = paisModel.pse_nome;
                        enderecoModel.pse_codigobacen = paisModel.pse_codigobacen;
                    }

                    // A state registration tied to this address, when one exists, is added to it
                    // with its active flag.
                    PessoaFisicaInscEstadual ieModel = pessoaFisicaInscEstadualRepository.Buscar(ie => ie.pee_id == endereco.pee_id);
                    if (ieModel != null)
                    {
                        enderecoModel.pie_inscricaoestadual = ieModel.pie_inscricaoestadual.NumeroInscricaoEstadual;
                        enderecoModel.pie_ativa = ieModel.pie_ativo;
                    }

                    if (logradourocidadeModel.bai_id != null)
                    {
                        // The neighbourhood id is cast to int for BuscarPorId.
                        Bairro bairroModel = bairroRepository.BuscarPorId((int)logradourocidadeModel.bai_id.Value);
                        enderecoModel.bai_nome = bairroModel.bai_nome;
                    }

                    transportadorModel.Enderecos.Add(enderecoModel);
                }

                var outroContatoRepository = new PessoaOutroContatoRepository(new MelbeTroContext());
                var outroContatos = outroContatoRepository.Consultar(o => o.pes_id == codigoPessoa);

                var tipoOutroContatoRepository = new TipoOutroContatoRepository(new MelbeTroContext());

                // Other contacts are copied with their type's description, icon and colour, like
                // phones.
                foreach (var outroContato in outroContatos)
                {
                    PessoaOutroContatoDTO outroContatoModel = new PessoaOutroContatoDTO();

                    outroContatoModel.out_ativo = outroContato.out_ativo;
                    outroContatoModel.out_descricao = outroContato.out_descricao;
                    outroContatoModel.out_id = outroContato.out_id;
                    outroContatoModel.toc_id = outroContato.toc_id;

                    TipoOutroContato tipoOutroContatoModel = tipoOutroContatoRepository.BuscarPorId(outroContato.toc_id);
                    outroContatoModel.toc_descricao = tipoOutroContatoModel.toc_descricao;
                    outroContatoModel.toc_icone = tipoOutroContatoModel.toc_icone;
                    outroContatoModel.toc_iconecor = tipoOutroContatoModel.toc_iconecor;

                    transportadorModel.outrosContatos.Add(outroContatoModel);
                }

            }

            return transportadorModel;
        }
        /// <summary>
        /// Deletes the carrier row by id and commits, always returning true; the id must exist,
        /// because BuscarPorId's result goes to Deletar unchecked.
        /// </summary>
        public bool Excluir(long codigoTransportador)
        {

            var repositoryTransportador = new TransportadorRepository(new MelbeTroContext());

            Transportador transportadorModel = repositoryTransportador.BuscarPorId(codigoTransportador);

            repositoryTransportador.Deletar(transportadorModel);
            repositoryTransportador.Commit();
            return true;
        }

        /// <summary>
        /// Marks the carrier inactive and commits through the same repository that loaded it, then
        /// returns null rather than the entity.
        /// </summary>
        public Transportador Inativar(long codigoTransportador)
        {
            var repositoryTransportador = new TransportadorRepository(new MelbeTroContext());

            Transportador transportadorModel = repositoryTransportador.BuscarPorId(codigoTransportador);
            transportadorModel.SetTrn_Ativo(false);
            repositoryTransportador.Commit();

            return null;
        }
        /// <summary>
        /// Builds a detailed TransportadorDTO for trn_id through the shared _contexto, filling
        /// carrier, person, document, phone, e-mail, address and other-contact data, plus flat
        /// fields from the principal address.
        /// </summary>
        public TransportadorDTO ListaTransportadorCodigo(long emp_id, long trn_id)
        {
            var repositoryTransportador = new TransportadorRepository(_contexto);
            var repositoryPessoa = new PessoaRepository(_contexto);

            TransportadorDTO dadosTransportador = new TransportadorDTO();

            // The carrier is found by trn_id only, without any company check.
            var transportadores = repositoryTransportador.Buscar(trn => trn.trn_id == trn_id);
            if (transportadores != null)
            {

                dadosTransportador.trn_id = transportadores.trn_id;
                dadosTransportador.trn_contato = transportadores.trn_contato;
                dadosTransportador.trn_freteporconta = transportadores.trn_freteporconta;
                dadosTransportador.trn_tipotransporte = transportadores.trn_tipotransporte;
                dadosTransportador.trn_observacao = transportadores.trn_observacao;
                dadosTransportador.trn_percentualfrete = transportadores.trn_percentualfrete;
                dadosTransportador.trn_valorfretefixo = transportadores.trn_valorfretefixo;
                dadosTransportador.trn_ativo = transportadores.trn_ativo;

            }
            // The person lookup adds emp_id, and the code after it reads pessoa and
            // transportadores without null checks, so trn_id must exist and its person must belong
            // to emp_id.
            var pessoa = repositoryPessoa.Buscar(pes => pes.pes_id == transportadores.pes_id && pes.emp_id == emp_id);

            dadosTransportador.pes_id = pessoa.pes_id;
            dadosTransportador.emp_id = pessoa.emp_id;
            dadosTransportador.pes_nome = pessoa.pes_nome;
            dadosTransportador.pes_ativa = pessoa.pes_ativo;
            dadosTransportador.pes_dataalteracao = pessoa.pes_dataalteracao;
            dadosTransportador.pes_datainclusao = pessoa.pes_datainclusao;
            dadosTransportador.pes_fisicajuridica = pessoa.pes_fisicajuridica;
            dadosTransportador.pes_idestrangeiro = pessoa.pes_idestrangeiro;

            // pes_fisicajuridica 1 loads CPF and RG, 2 loads CNPJ and state registration; any
            // other value loads neither.
            if (pessoa.pes_fisicajuridica == 1) // Pessoa Fisica
            {
                var repositoryFisica = new PessoaFisicaRepository(_contexto);
                var fisica = repositoryFisica.Buscar(pef => pef.pes_id == pessoa.pes_id);

                dadosTransportador.pef_cpf = fisica.pef_cpf.Numero;
                dadosTransportador.pef_rguf = fisica.pef_rguf;
                dadosTransportador.pef_rg = fisica.pef_rg;

            }
            else if (pessoa.pes_fisicajuridica == 2) //Pessoa Juridica
            {
                var repositoryJuridica = new PessoaJuridicaRepository(_contexto);
                var juridica = repositoryJuridica.Buscar(pej => pej.pes_id == pessoa.pes_id);

                dadosTransportador.pej_cnpj = juridica.pej_cnpj.Numero;
                dadosTransportador.pej_inscricaoestadual = juridica.pej_inscricaoestadual.NumeroInscricaoEstadual;
            }
            var repositoryTelefone = new PessoaTelefoneRepository(_contexto);
            // Phones are materialised with ToList before the type lookups run on the same context.
            var telefones = repositoryTelefone.Consultar(t => t.pes_id == transportadores.pes_id).ToList();
            var tipoTelefoneRepository = new TipoTelefoneRepository(_contexto);

            foreach (var telefone in telefones)
            {
                PessoaTelefoneDTO telefoneModel = new PessoaTelefoneDTO();

                telefoneModel.psc_ativo = telefone.psc_ativo;
                telefoneModel.psc_id = telefone.psc_id;
                telefoneModel.psc_numero = telefone.psc_numero;
                telefoneModel.psc_observacao = telefone.psc_observacao;
                telefoneModel.psc_principal = telefone.psc_principal;
                telefoneModel.psc_ramal = telefone.psc_ramal;
                telefoneModel.tpt_id = telefone.tpt_id;

                TipoTelefone tipoTelefoneModel = tipoTelefoneRepository.BuscarPorId(telefone.tpt_id);
                telefoneModel.tpt_descricao = tipoTelefoneModel.tpt_descricao;
                telefoneModel.tpt_icone = tipoTelefoneModel.tpt_icone;
                telefoneModel.tpt_iconecor = tipoTelefoneModel.tpt_iconecor;

                dadosTransportador.Telefones.Add(telefoneModel);
            }

            var repositoryEmail = new PessoaEmailRepository(_contexto);
            // E-mails are likewise listed in full before being copied, with the address text taken
            // from the value object.
            foreach (var email in repositoryEmail.Consultar(e => e.pes_id == transportadores.pes_id).ToList())
            {
                PessoaEmailDTO emailModel = new PessoaEmailDTO();

                emailModel.pem_ativo = email.pem_ativo;
                emailModel.pem_email = email.pem_email.Endereco;
                emailModel.pem_emailprincipal = email.pem_emailprincipal;
                emailModel.pem_enviarboleto = email.pem_enviarboleto;
                emailModel.pem_enviarcartacobranca = email.pem_enviarcobranca;
                emailModel.pem_enviarnfe = email.pem_enviarnfe;
                emailModel.pem_enviarpromocao = email.pem_enviarpromocao;
                emailModel.pem_enviarvencparcela = email.pem_enviarvencparcela;
                emailModel.pem_id = email.pem_id;

                dadosTransportador.Emails.Add(emailModel);
            }

            var repositoryEndereco = new PessoaEnderecoRepository(_contexto);
            // Addresses are materialised first, since each one triggers further reads on the
            // shared context.
            var enderecos = repositoryEndereco.Consultar(n => n.pes_id == transportadores.pes_id).ToList();

            var tipoEnderecoRepository = new TipoEnderecoRepository(_contexto);

            var logradouroCidadeRepository = new LogradouroCidadeRepository(_contexto);

            var logradouroRepository = new LogradouroRepository(_contexto);

            var cepRepository = new CepRepository(_contexto);

            var bairroRepository = new BairroRepository(_contexto);

            var cidadeRepository = new CidadeRepository(_contexto);

            var estadoRepository = new EstadoRepository(_contexto);

            var paisRepository = new PaisRepository(_contexto);

            var pessoaFisicaInscEstadualRepository = new PessoaFisicaInscEstadualRepository(_contexto);

            foreach (var endereco in enderecos)
            {
                PessoaEnderecoDTO enderecoModel = new PessoaEnderecoDTO();

                enderecoModel.lcd_id = endereco.lcd_id;
                enderecoModel.pee_ativo = endereco.pee_ativo;
                enderecoModel.pee_complemento = endereco.pee_complemento;
                enderecoModel.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                enderecoModel.pee_id = endereco.pee_id;
                enderecoModel.pee_latitude = endereco.pee_latitude;
                enderecoModel.pee_localreferencia = endereco.pee_localreferencia;
                enderecoModel.pee_longitude = endereco.pee_longitude;
                enderecoModel.pee_numero = endereco.pee_numero;
                enderecoModel.tpe_id = endereco.tpe_id;

                TipoEndereco tipoEnderecoModel = tipoEnderecoRepository.BuscarPorId(endereco.tpe_id);
                enderecoModel.tpe_descricao = tipoEnderecoModel.tpe_descricao;
                enderecoModel.tpe_icone = tipoEnderecoModel.tpe_icone;
                enderecoModel.tpe_iconecor = tipoEnderecoModel.tpe_iconecor;

                LogradouroCidade logradourocidadeModel = logradouroCidadeRepository.BuscarPorId(endereco.lcd_id);

                Logradouro logradouroModel = logradouroRepository.BuscarPorId(logradourocidadeModel.log_id);
                enderecoModel.log_logradouro = logradouroModel.log_logradouro;

                // Assigned in both branches below so the country lookup after them always has a
                // state.
                Estado estadoModel;

                // With a CEP, the city comes from the CEP row and bai_id is copied from the link.
                if (logradourocidadeModel.cep_id != null)
                {
                    Cep cepModel = cepRepository.BuscarPorId(logradourocidadeModel.cep_id.Value);

                    enderecoModel.cep_cep = cepModel.cep_cep.CodigoCep;
                    enderecoModel.bai_id = logradourocidadeModel.bai_id;
                    enderecoModel.cid_id = cepModel.cid_id;

                    Cidade cidadeModel = cidadeRepository.BuscarPorId(cepModel.cid_id);

                    enderecoModel.cid_nome = cidadeModel.cid_descricao;

                    estadoModel = estadoRepository.BuscarPorId(cidadeModel.est_id);
                    enderecoModel.est_sigla = estadoModel.est_sigla;
                    enderecoModel.est_nome = estadoModel.est_descricao;
                }
                else
                {
                    // Without a CEP the city comes from the link's cid_id, which must be set here,
                    // because .Value is read unconditionally.
                    Cidade cidadeModel = cidadeRepository.BuscarPorId(logradourocidadeModel.cid_id.Value);

                    enderecoModel.cid_nome = cidadeModel.cid_descricao;

                    estadoModel = estadoRepository.BuscarPorId(cidadeModel.est_id);
                    enderecoModel.est_sigla = estadoModel.est_sigla;
                    enderecoModel.est_nome = estadoModel.est_descricao;
                }

                // The country is optional here: when BuscarPorId finds none, the pse fields stay
                // empty.
                Pais paisModel = paisRepository.BuscarPorId(estadoModel.pse_id);

                if (paisModel != null)
                {
                    enderecoModel.pse_id = estadoModel.pse_id;
                    enderecoModel.pse_nome = paisModel.pse_nome;
                    enderecoModel.pse_codigobacen = paisModel.pse_codigobacen;
                }

                // A state registration tied to this address, when one exists, is copied with its
                // active flag.
                PessoaFisicaInscEstadual ieModel = pessoaFisicaInscEstadualRepository.Buscar(ie => ie.pee_id == endereco.pee_id);
                if (ieModel != null)
                {
                    enderecoModel.pie_inscricaoestadual = ieModel.pie_inscricaoestadual.NumeroInscricaoEstadual;
                    enderecoModel.pie_ativa = ieModel.pie_ativo;
                }

                if (logradourocidadeModel.bai_id != null)
                {
                    Bairro bairroModel = bairroRepository.BuscarPorId((int)logradourocidadeModel.bai_id.Value);
                    enderecoModel.bai_nome = bairroModel.bai_nome;
                }

                // The principal address is also copied into the DTO's flat fields; when several
                // addresses are principal, the last one read wins.
                if (enderecoModel.pee_enderecoprincipal)
                {
                    dadosTransportador.est_sigla = enderecoModel.est_sigla;
                    dadosTransportador.log_logradouro = enderecoModel.log_logradouro;
                    dadosTransportador.pee_numero = enderecoModel.pee_numero;
                    dadosTransportador.bai_nome = enderecoModel.bai_nome;
                    dadosTransportador.cid_descricao = enderecoModel.cid_nome;
                }

                dadosTransportador.Enderecos.Add(enderecoModel);
            }
            var outroContatoRepository = new PessoaOutroContatoRepository(_contexto);
            // Other contacts are copied with their type's description, icon and colour, as in
            // ListaTransportadorPorCpfCnpj.
            var outroContatos = outroContatoRepository.Consultar(o => o.pes_id == transportadores.pes_id).ToList();

            var tipoOutroContatoRepository = new TipoOutroContatoRepository(_contexto);

            foreach (var outroContato in outroContatos)
            {
                PessoaOutroContatoDTO outroContatoModel = new PessoaOutroContatoDTO();

                outroContatoModel.out_ativo = outroContato.out_ativo;
                outroContatoModel.out_descricao = outroContato.out_descricao;
                outroContatoModel.out_id = outroContato.out_id;
                outroContatoModel.toc_id = outroContato.toc_id;

                TipoOutroContato tipoOutroContatoModel = tipoOutroContatoRepository.BuscarPorId(outroContato.toc_id);
                outroContatoModel.toc_descricao = tipoOutroContatoModel.toc_descricao;
                outroContatoModel.toc_icone = tipoOutroContatoModel.toc_icone;
                outroContatoModel.toc_iconecor = tipoOutroContatoModel.toc_iconecor;

                dadosTransportador.outrosContatos.Add(outroContatoModel);
            }

            return dadosTransportador;
        }
        /// <summary>
        /// Counts the company's carriers with the joins of ListarTodos and its own form of the
        /// filtro clause, plus any extra-field filter; ordering, paging and the status switch do
        /// not apply, and gestorWeb is not read.
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, bool gestorWeb = false)
        {
            var repository = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            // codigoEmpresa is tested both in the Pessoa join and in the where clause;
            // count(trn_id) counts joined rows, so a carrier with two principal rows of one kind
            // is counted twice.
            var comando = @"select count(transportador.trn_id) as TotalRegistros
                           from transportador
                           inner join pessoa on(pessoa.pes_id = transportador.pes_id and pessoa.emp_id = {0})
                           left join pessoafisica on(pessoafisica.pes_id = transportador.pes_id)
                           left join pessoajuridica on(pessoajuridica.pes_id = transportador.pes_id)
                            left join PessoaTelefone on(PessoaTelefone.pes_id = Transportador.pes_id and PessoaTelefone.psc_principal = true)
                            left join PessoaEmail on(PessoaEmail.pes_id = Transportador.pes_id and PessoaEmail.pem_emailprincipal = true)
                            left join PessoaEndereco on(PessoaEndereco.pes_id = Transportador.pes_id and PessoaEndereco.pee_enderecoprincipal = true)
                            left join logradourocidade on(logradourocidade.lcd_id = PessoaEndereco.lcd_id)
                            left join bairro on(bairro.bai_id = logradourocidade.bai_id)
                            left join cep on(cep.cep_id = logradourocidade.cep_id)
                            left join cidade on(cidade.cid_id = logradourocidade.cid_id)
                            left join logradouro on(logradouro.log_id = logradourocidade.log_id)
                            left join estado on(estado.est_id = cidade.est_id)
                            Where pessoa.emp_id  = {0}
";
            if (!string.IsNullOrEmpty(filtro))
            {
                // {1} and {2} are built exactly as in ListarTodos: the RetornaNumeros result plus
                // "%", and filtro wrapped in "%".
                parametros.Add((!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                parametros.Add("%" + filtro + "%");

                // Here CPF, RG, CNPJ, names and trn_id are always part of the clause, whatever the
                // length of the number part.
                comando = comando +
                          @" and (pessoafisica.pef_cpf ilike {1} or pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or pessoafisica.pef_rg ilike {1} or pessoajuridica.pej_cnpj ilike {1} or pessoajuridica.pej_nomefantasia ilike {2} or transportador.trn_id = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString();
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)))
                {
                    // The state registration is added only when the number part is non-empty; the
                    // closing parenthesis follows either way.
                    comando += " or pessoajuridica.pej_inscricaoestadual ilike {1} ";
                }

                comando = comando + ")";

            }
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService appCampoAdicional = new FuncoesFiltrosAdicionaisAppService();
                // Extra-field SQL is appended as returned, with no connective added here.
                comando = comando + appCampoAdicional.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }
            // The query returns a single row whose TotalRegistros holds the count.
            return repository.ComandoSql(comando, parametros).First().TotalRegistros;
        }
    }
}
