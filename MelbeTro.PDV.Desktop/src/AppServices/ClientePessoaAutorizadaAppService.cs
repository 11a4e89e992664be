/*
 * Manages a customer's authorized persons (PessoaAutorizada rows) in the local database. It
 * inserts and updates them from DTO lists, deletes all of a customer's rows, returns active or all
 * rows as JSON with the kinship description joined in, back-fills ClienteId from the Cliente
 * table, stores a base64 digital code, and prints a non-fiscal authorization slip. Most methods
 * share the repositorio field, while queries that return the joined ListaPessoaAutorizadaPdvDTO
 * shape build their own repository. A row is tied to its customer by both ClienteId (the local
 * customer Id) and cli_id, and every lookup here filters by ClienteId.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ClientePessoaAutorizadaAppService
    {
        /// <summary>
        /// Repository over its own BancoDados, created with the instance and used by Incluir,
        /// Editar, Excluir, AtualizarClienteId and CadastrarDigital.
        /// </summary>
        private RepositorioBase<PessoaAutorizada> repositorio = new RepositorioBase<PessoaAutorizada>(new BancoDados());

        /// <summary>
        /// Inserts one PessoaAutorizada per DTO, linked only by ClienteId and passing null as the
        /// last constructor argument, with no lookup for existing rows. An empty list inserts
        /// nothing, and the method always returns true; each DTO must carry a grauParentesco
        /// because grp_id is read from it.
        /// </summary>
        public bool Incluir(long ClienteId, List<ClientePessoaAutorizadaDTO> listaPessoasAutorizadas)
        {
            foreach(ClientePessoaAutorizadaDTO item in listaPessoasAutorizadas)
            {
                repositorio.Incluir(new PessoaAutorizada(ClienteId, item.pes_nome, item.pef_cpf,
                                                         item.grauParentesco.grp_id, item.pea_ativo, item.pea_codigodigital, null));
            }
            return true;
        }

        public bool Editar(long ClienteId, List<ClientePessoaAutorizadaDTO> listaPessoasAutorizadas)
        {
            // Loads the customer only to read its cli_id; the result is used without a null check,
            // so the customer must exist before any person row is touched.
            RepositorioBase<Cliente> repositorioCliente = new RepositorioBase<Cliente>(new BancoDados());
            var cliente = repositorioCliente.BuscarPorId(ClienteId);
            Int64 codigoClienteEncontrado = Convert.ToInt64(cliente.cli_id);
            foreach (ClientePessoaAutorizadaDTO item in listaPessoasAutorizadas)
            {
                // Matches on the DTO's local Id; a found row gets name, kinship, active flag,
                // digital code and cli_id overwritten, while pef_cpf and ClienteId keep their
                // stored values.
                var pessoaAutorizada = repositorio.BuscarPorId(item.Id);
                if(pessoaAutorizada != null)
                {
                    pessoaAutorizada.pes_nome = item.pes_nome;
                    pessoaAutorizada.grp_id = item.grauParentesco.grp_id;
                    pessoaAutorizada.pea_ativo = item.pea_ativo;
                    pessoaAutorizada.pea_codigodigital = item.pea_codigodigital;
                    pessoaAutorizada.cli_id = codigoClienteEncontrado;
                    repositorio.Editar(pessoaAutorizada);

                } else
                {
                    // A DTO with no stored row is created with both ClienteId and the customer's
                    // cli_id, unlike Incluir, which passes null for the last argument.
                    repositorio.IncluirOuEditar(new PessoaAutorizada(ClienteId, item.pes_nome, item.pef_cpf,
                                                         item.grauParentesco.grp_id, item.pea_ativo, item.pea_codigodigital, codigoClienteEncontrado));
                }
            }
            return true;
        }

        /// <summary>
        /// Removes every row of the customer, active or not, with a raw SQL command; always returns
        /// true.
        /// </summary>
        public bool Excluir(long ClienteId)
        {
            string comandoExcluir = "DELETE from PessoaAutorizada where ClienteId=" + ClienteId;
            repositorio.ComandoSql(comandoExcluir);
            return true;
    }

        /// <summary>
        /// Returns only active persons (pea_ativo = 1) as JSON; the left join keeps persons whose
        /// grp_id has no GrauParentesco row, leaving grp_descricao null.
        /// </summary>
        public string Buscar(long ClienteId)
        {
            string query = @"SELECT PessoaAutorizada.pea_id, PessoaAutorizada.cli_id, PessoaAutorizada.pef_id, PessoaAutorizada.pes_nome,
                            PessoaAutorizada.pef_cpf, PessoaAutorizada.pea_ativo, PessoaAutorizada.grp_id, PessoaAutorizada.Id, PessoaAutorizada.ClienteId,
                            GrauParentesco.grp_descricao, PessoaAutorizada.pea_codigodigital, PessoaAutorizada.Id
                            from PessoaAutorizada
                            left join GrauParentesco on (PessoaAutorizada.grp_id = GrauParentesco.grp_id)
                            where PessoaAutorizada.pea_ativo = 1 and PessoaAutorizada.ClienteId = "+ ClienteId;

            RepositorioBase<ListaPessoaAutorizadaPdvDTO> repositorioPessoaAutorizada = new RepositorioBase<ListaPessoaAutorizadaPdvDTO>(new BancoDados());
            return JsonConvert.SerializeObject(repositorioPessoaAutorizada.ComandoSql(query));
        }

        /// <summary>
        /// Same query and JSON shape as Buscar without the pea_ativo filter, so inactive persons
        /// are included.
        /// </summary>
        public string ListarTodas(long ClienteId)
        {
            string query = @"SELECT PessoaAutorizada.pea_id, PessoaAutorizada.cli_id, PessoaAutorizada.pef_id, PessoaAutorizada.pes_nome,
                            PessoaAutorizada.pef_cpf, PessoaAutorizada.pea_ativo, PessoaAutorizada.grp_id, PessoaAutorizada.Id, PessoaAutorizada.ClienteId,
                            GrauParentesco.grp_descricao, PessoaAutorizada.pea_codigodigital, PessoaAutorizada.Id
                            from PessoaAutorizada
                            left join GrauParentesco on (PessoaAutorizada.grp_id = GrauParentesco.grp_id)
                            where PessoaAutorizada.ClienteId = " + ClienteId;

            RepositorioBase<ListaPessoaAutorizadaPdvDTO> repositorioPessoaAutorizada = new RepositorioBase<ListaPessoaAutorizadaPdvDTO>(new BancoDados());
            return JsonConvert.SerializeObject(repositorioPessoaAutorizada.ComandoSql(query));
        }

        /// <summary>
        /// Fills PessoaAutorizada.ClienteId from the local Cliente row whose cli_id matches; rows
        /// without a matching customer keep their ClienteId.
        /// </summary>
        public void AtualizarClienteId()
	    {
            // The SELECT below runs through repositorio, and only UpdateAll and Commit go through
            // this connection and its transaction.
            using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(new BancoDados().arquivoBancoDados, false))
            {
                conn.BeginTransaction();

                // Aliasing Cliente.Id as ClienteId makes each returned row already carry the
                // corrected value; for example, a person with cli_id 500 and ClienteId 3, where
                // the Cliente with cli_id 500 has Id 7, comes back with ClienteId 7.
                var query = @"SELECT PessoaAutorizada.Id, Cliente.Id AS ClienteId, PessoaAutorizada.pea_id, PessoaAutorizada.cli_id,
                               PessoaAutorizada.pef_id, PessoaAutorizada.pes_nome,
                               PessoaAutorizada.pef_cpf, PessoaAutorizada.pea_ativo,
                               PessoaAutorizada.GrauParentescoId, PessoaAutorizada.grp_id,
                               PessoaAutorizada.pea_datainclusao, PessoaAutorizada.pea_codigodigital
                               FROM PessoaAutorizada
                               LEFT JOIN Cliente ON (PessoaAutorizada.cli_id = Cliente.cli_id)
                               WHERE Cliente.cli_id IS NOT NULL AND Cliente.Id <> PessoaAutorizada.ClienteId";

                var r = repositorio.ComandoSql(query);
                // UpdateAll writes each returned object back by its primary key, so every selected
                // column is rewritten with the values just read, not only ClienteId.
                conn.UpdateAll(r);
                conn.Commit();
                conn.Close();
            }
        }

        /// <summary>
        /// Saves the base64 string in pea_codigodigital of the row with that local Id; the lookup
        /// result is used without a null check. Always returns true.
        /// </summary>
        public bool CadastrarDigital (long codigoPessoaAutorizada, string base64)
        {
            var encontrado = repositorio.BuscarPorId(codigoPessoaAutorizada);
            encontrado.pea_codigodigital = base64;
            repositorio.Editar(encontrado);
            return true;
        }

        /// <summary>
        /// Builds and prints a slip with the store header, then the customer's name, CPF or CNPJ
        /// and main phone, then each active authorized person with CPF and kinship, then a
        /// signature block with date, cashier number and operator. Nothing is returned.
        /// </summary>
        public void ImpressaoNaoFiscalRelatorioPessoasAutorizadas(long ClienteId)
        {
            BancoDados bancoDados = new BancoDados();
            var repPdv = new RepositorioBase<Pdv>(bancoDados);
            // First() requires at least one Pdv row; that row supplies the location, the company
            // and the cashier number printed at the end.
            var pdv = repPdv.ListarTodos().First();
            var repLocaisEmpresa = new RepositorioBase<LocaisEmpresa>(bancoDados);
            var local = repLocaisEmpresa.BuscarPorId(pdv.loc_id);
            var repEmpresa = new RepositorioBase<Empresa>(bancoDados);
            var empresa = repEmpresa.BuscarPorId(pdv.emp_id);

            CNPJ cnpjLoja = new CNPJ(local.loc_cnpj);
            var linhas = new List<LinhaImpressaoSpooler>()
                        {
                            new LinhaImpressaoSpooler(empresa.emp_razaosocial),
                            new LinhaImpressaoSpooler("CNPJ: " + cnpjLoja.RetornaCnpjFormatado()),
                            new LinhaImpressaoSpooler("Rua: " + local.loc_logradouro + ", Numero: " + local.loc_numeroestabelecimento + ", "+ local.loc_complemento),
                            new LinhaImpressaoSpooler(" Bairro: " + local.loc_bairro + " Cidade: " + local.loc_cidade + " - " + local.loc_uf),
                            new LinhaImpressaoSpooler(" Fone: " + local.loc_telefone),
                            new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Linha),
                            new LinhaImpressaoSpooler(),
                        };

            var repoCliente = new RepositorioBase<Cliente>(bancoDados);
            var cliente = repoCliente.BuscarPorId(ClienteId);
            linhas.Add(new LinhaImpressaoSpooler(cliente.pes_nome));

            // CPF takes precedence over CNPJ, and when both are empty no document line is printed;
            // the signature block repeats the same rule.
            if (!string.IsNullOrEmpty(cliente.pef_cpf))
            {
                CPF cpf = new CPF(cliente.pef_cpf);
                linhas.Add(new LinhaImpressaoSpooler("CPF: " + cpf.RetornaCpfFormatado()));
            }
            else if (!string.IsNullOrEmpty(cliente.pej_cnpj))
            {
                CNPJ cnpj = new CNPJ(cliente.pej_cnpj);
                linhas.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
            }

            var repoTelefone = new RepositorioBase<ClienteTelefone>(bancoDados);
            // Only the phone flagged psc_principal is printed; when none is found the phone line
            // is left out.
            var telefone = repoTelefone.Buscar(c => c.ClienteId == ClienteId && c.psc_principal == true);
            if (telefone != null)
            {
                linhas.Add(new LinhaImpressaoSpooler("Fone: " + TextoHelper.FormatarTelefone(telefone.psc_numero)));
            }

            linhas.Add(new LinhaImpressaoSpooler(""));
            linhas.Add(new LinhaImpressaoSpooler("PESSOAS AUTORIZADAS"));
            linhas.Add(new LinhaImpressaoSpooler(""));

            // Same active-only filter as Buscar, without the digital code column.
            var query = String.Format(@"SELECT PessoaAutorizada.pea_id, PessoaAutorizada.cli_id, PessoaAutorizada.pef_id, PessoaAutorizada.pes_nome,
                            PessoaAutorizada.pef_cpf, PessoaAutorizada.pea_ativo, PessoaAutorizada.grp_id, PessoaAutorizada.Id, PessoaAutorizada.ClienteId,
                            GrauParentesco.grp_descricao 
                            from PessoaAutorizada
                            left join GrauParentesco on (PessoaAutorizada.grp_id = GrauParentesco.grp_id)
                            where PessoaAutorizada.ClienteId = {0} and PessoaAutorizada.pea_ativo = 1", ClienteId);

            RepositorioBase<ListaPessoaAutorizadaPdvDTO> repositorioPessoaAutorizada = new RepositorioBase<ListaPessoaAutorizadaPdvDTO>(new BancoDados());
            var listaPessoaAut = repositorioPessoaAutorizada.ComandoSql(query);
            foreach (var pessoa in listaPessoaAut)
            {
                linhas.Add(new LinhaImpressaoSpooler("Nome: " + pessoa.pes_nome, null, StringFormatFlags.DisplayFormatControl, null, false));
                linhas.Add(new LinhaImpressaoSpooler(""));
                // The person's CPF is formatted with no empty check, unlike the customer's CPF
                // above.
                CPF cpf = new CPF(pessoa.pef_cpf);
                linhas.Add(new LinhaImpressaoSpooler("CPF: " + cpf.RetornaCpfFormatado(), null, StringFormatFlags.DisplayFormatControl, null, false));
                linhas.Add(new LinhaImpressaoSpooler(""));
                // A person without a kinship description prints an empty line instead of failing
                // on null.
                linhas.Add(new LinhaImpressaoSpooler(pessoa.grp_descricao ?? "", null, StringFormatFlags.DisplayFormatControl, null, false));
                linhas.Add(new LinhaImpressaoSpooler(""));
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Linha));
            }
            
            linhas.Add(new LinhaImpressaoSpooler(""));
            linhas.Add(new LinhaImpressaoSpooler(""));
            linhas.Add(new LinhaImpressaoSpooler(""));
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Linha));
            linhas.Add(new LinhaImpressaoSpooler("AUTORIZO AS PESSOAS ACIMA A COMPRAR EM MEU NOME"));
            linhas.Add(new LinhaImpressaoSpooler(cliente.pes_nome));
            if (!string.IsNullOrEmpty(cliente.pef_cpf))
            {
                CPF cpf = new CPF(cliente.pef_cpf);
                linhas.Add(new LinhaImpressaoSpooler(cpf.RetornaCpfFormatado()));
            }
            else if (!string.IsNullOrEmpty(cliente.pej_cnpj))
            {
                CNPJ cnpj = new CNPJ(cliente.pej_cnpj);
                linhas.Add(new LinhaImpressaoSpooler(cnpj.RetornaCnpjFormatado()));
            }
            linhas.Add(new LinhaImpressaoSpooler(""));
            linhas.Add(new LinhaImpressaoSpooler("Data/Hora:", null, StringFormatFlags.DisplayFormatControl, null, false));
            // Each value is added with DirectionRightToLeft right after its label, which uses
            // DisplayFormatControl, so label and value form a pair of lines.
            linhas.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(DateTime.Now), null, StringFormatFlags.DirectionRightToLeft));
            linhas.Add(new LinhaImpressaoSpooler("Caixa Nº:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhas.Add(new LinhaImpressaoSpooler(pdv.NroCaixa.ToString(), null, StringFormatFlags.DirectionRightToLeft));
            linhas.Add(new LinhaImpressaoSpooler("Operador do Caixa:", null, StringFormatFlags.DisplayFormatControl, null, false));
            // Program.DadosLogin is read without a check, so a user must be logged in before this
            // report runs.
            linhas.Add(new LinhaImpressaoSpooler(Program.DadosLogin.nome, null, StringFormatFlags.DirectionRightToLeft));
            linhas.Add(new LinhaImpressaoSpooler());
            // The spooler receives the whole list in one call, only after every line has been
            // built.
            ImpressaoNaoFiscalSpooler impressaoSpooler = new ImpressaoNaoFiscalSpooler();
            impressaoSpooler.Imprimir(linhas);

        }
    }
}
