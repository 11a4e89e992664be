/*
 * Lists, deletes and deactivates authorized persons and builds their sync download payload. Each
 * method creates its own MelbeTroContext and repository, so calls share no state and need no set
 * order. Reads run raw SQL whose rows map onto ListaPessoaAutorizadaDTO. Writes load the entity by
 * id, change it, then commit.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Application
{
    public class PessoaAutorizadaAppService : EntidadeDownloadAppService, IPessoaAutorizadaAppService
    {
        #region PUBLIC
        /// <summary>
        /// Inner joins to PessoaFisica, Pessoa and GrauParentesco drop any authorized person
        /// lacking one of those rows. The client id is formatted into the text, so cli_id 42 yields
        /// "WHERE cli_id = 42".
        /// </summary>
        public IQueryable<Domain.DTO.ListaPessoaAutorizadaDTO> ListarTodas(long cli_id)
        {
            var sql = string.Format(@"SELECT PessoaAutorizada.pea_id,
                                PessoaAutorizada.cli_id,
                                PessoaAutorizada.pea_ativo,
                                PessoaAutorizada.grp_id,
                                PessoaAutorizada.pef_id,
                                Pessoa.pes_nome,
                                PessoaFisica.pef_cpf,
                                GrauParentesco.grp_descricao
                            FROM PessoaAutorizada
                            JOIN PessoaFisica ON (PessoaAutorizada.pef_id = PessoaFisica.pef_id)
                            JOIN Pessoa ON (PessoaFisica.pes_id = Pessoa.pes_id)
                            JOIN GrauParentesco ON (GrauParentesco.grp_id = PessoaAutorizada.grp_id)
                            WHERE cli_id = {0}",
                cli_id);


            return new RepositoryBase<Domain.DTO.ListaPessoaAutorizadaDTO>(new MelbeTroContext()).ComandoSql(sql);
        }

        public PessoaAutorizada Incluir(Object dados)
        {
            throw new NotImplementedException();
        }

        public PessoaAutorizada Editar(Object dados)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Loads the row by pea_id, marks it deleted and commits. It returns true whenever no
        /// exception is raised.
        /// </summary>
        public bool Excluir(long pea_id)
        {
            var db = new PessoaAutorizadaRepository(new MelbeTroContext());
            var entidade = db.BuscarPorId(pea_id);
            db.Deletar(entidade);
            db.Commit();
            return true;
        }
        #endregion

        #region INATIVAR
        /// <summary>
        /// Deactivation is a soft change: the row stays and only pea_ativo becomes false through
        /// the entity's setter. The committed entity is then returned to the caller.
        /// </summary>
        public PessoaAutorizada Inativar(long pea_id)
        {
            var db = new PessoaAutorizadaRepository(new MelbeTroContext());
            PessoaAutorizada entidade = db.BuscarPorId(pea_id);
            entidade.SetPea_Ativo(false);

            db.Editar(entidade);
            db.Commit();
            return entidade;
        }
        #endregion

        #region MÉTODOS DE DOWNLOAD
        /// <summary>
        /// Rows are selected by the company on the linked Pessoa, through PessoaFisica, rather than
        /// by a column of PessoaAutorizada itself.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            List<object> parameters = new List<object>();

            var sql = string.Format(@"SELECT PessoaAutorizada.*,
                             Pessoa.pes_nome,
                             PessoaFisica.pef_cpf
                            FROM PessoaAutorizada
                            JOIN PessoaFisica ON (PessoaAutorizada.pef_id = PessoaFisica.pef_id)
                            JOIN Pessoa ON (PessoaFisica.pes_id = Pessoa.pes_id)
                            WHERE Pessoa.emp_id = {0}", codigoEmpresa);

            // With a sync date, only rows whose data_sincro is strictly later are returned. The
            // "{0}" is appended after string.Format has run, so it stays a placeholder paired with
            // parameters[0], the first and only entry.
            if (dataSincro != null)
            {
                sql = sql + " AND PessoaAutorizada.data_sincro > {0}";
                parameters.Add(dataSincro);
            }

            var melbeTro = new MelbeTroContext();
            var dados = new RepositoryBase<Domain.DTO.ListaPessoaAutorizadaDTO>(melbeTro);

            return new RetornoSincroDTO()
            {
                dados = dados.ComandoSql(sql, parameters),
                total = 1
            };
        }
        #endregion
    }
}
