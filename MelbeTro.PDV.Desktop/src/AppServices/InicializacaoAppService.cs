/*
 * Answers three startup questions from the local database: whether a PDV record exists, whether it
 * has been activated, and whether a PDV configuration exists.
 */
using System;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;
using MelbeTro.PDV.Desktop.DTO;
using System.Linq;
using Newtonsoft.Json;

using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class InicializacaoAppService
    {

        public bool PdvRegistrado()
        {
            var repPdvLocal = new RepositorioBase<Pdv>(new BancoDados());
            return repPdvLocal.ListarTodos().Count() > 0;
        }

        /// <summary>
        /// Reads the first Pdv row. First throws when the table is empty, so PdvRegistrado should
        /// be called before this.
        /// </summary>
        public bool PdvAtivado()
        {
            var repPdvLocal = new RepositorioBase<Pdv>(new BancoDados());
            return repPdvLocal.ListarTodos().First().AtivadoEm.HasValue;
        }

        public bool PdvConfigurado()
        {
            var repConfig = new RepositorioBase<ConfigPdv>(new BancoDados());
            return repConfig.ListarTodos().Count() > 0;
        }

    }
}
