using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MelbeTro.Application
{
    public class ImportarDadosEntidadeAppService : IImportarDadosEntidadeAppService
    {
        /// <summary>
        /// Searched in order; the first importer whose TipoEntidade matches is used.
        /// </summary>
        private List<ImportarDados> _importarDados;

        public ImportarDadosEntidadeAppService()
        {
            _importarDados = new List<ImportarDados>();
            _importarDados.Add(new ImportarDadosProduto());
            _importarDados.Add(new ImportarDadosCliente());
            _importarDados.Add(new ImportarDadosFornecedorAppService());
            _importarDados.Add(new ImportarDadosTransportador());
            _importarDados.Add(new ImportarDadosFuncionario());
            _importarDados.Add(new ImportarDadosVendedor());
        }

        public ValidacaoImportacaoDTO Importar(int empresa, long local, string entidade, string dados)
        {
            // An unknown entity name makes Find return null and the call throws
            // NullReferenceException.
            return _importarDados.Find(e => e.TipoEntidade(entidade)).Importar(empresa,local,dados);
        }
    }
}
