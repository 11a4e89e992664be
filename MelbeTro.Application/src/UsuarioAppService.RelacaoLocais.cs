/*
 * Replaces a user's links to locations of one company with the branches listed in the incoming
 * dynamic data, keeping links to other companies' locations, then saves the user through
 * repositories that share one context.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        private void relacionaUsuarioLocais(dynamic dadosUsuario, int codigoEmpresa)
        {
            // Both repositories use this one context, so the locations added below belong to the
            // same unit of work that Commit saves.
            MelbeTroContext ctx = new MelbeTroContext();
            UsuarioRepository usuarioRepository = new UsuarioRepository(ctx);
            Usuario usuario = usuarioRepository.BuscarPorId((int)dadosUsuario.usu_id);

			usuarioRepository.carregarDadosRelacionados(usuario, "Locais");

			// Only links whose emp_id equals codigoEmpresa are dropped, so the list below rebuilds
			// that company's links.
			usuario.Locais = usuario.Locais.Where(x => x.emp_id != codigoEmpresa).ToList();

			LocalRepository localRepository = new LocalRepository(ctx);

			// Each branch entry must carry a loc_id.
			foreach (var filial in dadosUsuario.listaFiliais)
			{
				Local local = localRepository.BuscarPorId((int)filial.loc_id);
				usuario.Locais.Add(local);
			}
  
            usuarioRepository.Editar(usuario);
            usuarioRepository.Commit();
		}
    }
}
