using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IGrupoProdutoAppService
    {
        /// <summary>
        /// Lista todos os grupos cadastrados no sistema
        /// </summary>
        IQueryable<Grupo> ListarTodas(int codigoEmpresa, string filtro = null, bool apenasAtivos = false);

        /// <summary>
        /// Lista todos os grupos ativos
        /// </summary>
        IQueryable<Grupo> ListarAtivos(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);

        /// <summary>
        /// Counts with the same company and filter as ListarAtivos for paging.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, string filtro = null);

        /// <summary>
        /// Busca um grupo conforme id passado
        /// </summary>
        Grupo Buscar(int codigoEmpresa, long codigoGrupo);

        /// <summary>
        /// Inclui uma nova grupo
        /// </summary>

        Grupo Incluir(int codigoEmpresa, string nomeGrupo, bool grupoAtivo);

        /// <summary>
        /// Edita uma grupo conforme id passado
        /// </summary>
        Grupo Editar(long codigoGrupo, int codigoEmpresa, string nomeGrupo, bool grupoAtivo);


        /// <summary>
        /// Exclui uma grupo conforme id passado
        /// </summary>
        bool Excluir(long codigoGrupo);

        /// <summary>
        /// Searches by group name within one company.
        /// </summary>
        IEnumerable<Grupo> BuscarGrupo(int codigoEmpresa, string nomeGrupo);
        
    }
}
