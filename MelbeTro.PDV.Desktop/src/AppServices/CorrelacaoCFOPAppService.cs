/*
 * Maps an output CFOP to its paired input CFOP by searching correlation records of note type 2
 * through a repository over the local database.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class CorrelacaoCFOPAppService
    {
        public string CorrelacaoCFOP(string cfop)
        {
            RepositorioBase<Pdv> _PDV = new RepositorioBase<Pdv>(new BancoDados());
            // First throws when the Pdv table has no rows, so the lookup needs at least one PDV.
            Int32 idLocal = (int)_PDV.ListarTodos().First().loc_id;
            var crCfop = _repositorio.Buscar(c => c.crr_tiponota == 2 && c.cfop_saida == cfop);
            return crCfop == null ? null : crCfop.cfop_entrada;
        }

        RepositorioBase<CorrelacaoCfop> _repositorio = new RepositorioBase<CorrelacaoCfop>(new BancoDados());
    }
    
}
