/*
 * Routes an import request to one importer chosen by entity name. The constructor builds the
 * registry once. Importar picks the entry whose TipoEntidade accepts the name and passes the
 * company, location and data on to it. Importers whose Importar returns bool are wrapped, so every
 * entry yields a ValidacaoImportacaoDTO.
 */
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
            // The product importer builds its own MelbeTroContext here, which lives as long as
            // this service instance and is reused across calls.
            _importarDados.Add(new ImportarDadosProduto());
            _importarDados.Add(new ImportarDadosCliente());
            _importarDados.Add(new ImportarDadosFornecedorAppService());
            _importarDados.Add(new ImportarDadosTransportador());
            _importarDados.Add(new ImportarDadosFuncionario());
            _importarDados.Add(new ImportarDadosVendedor());
            // Wrapped importers are passed as object, so a missing TipoEntidade or Importar
            // surfaces only at run time, on the first call that reaches it.
            _importarDados.Add(new ImportarDadosBool(new ImportarArmazemEstoque()));
            _importarDados.Add(new ImportarDadosBool(new ImportarCondicaoPagamento()));
            _importarDados.Add(new ImportarDadosBool(new ImportarDadosContaCorrente()));
            _importarDados.Add(new ImportarDadosBool(new ImportarDadosContaGerencial()));
            _importarDados.Add(new ImportarDadosBool(new ImportarDadosGrupo()));
            _importarDados.Add(new ImportarDadosBool(new ImportarDadosMarca()));
            _importarDados.Add(new ImportarDadosBool(new ImportarDadosNcm()));
            _importarDados.Add(new ImportarDadosBool(new ImportarDadosSerieFiscal()));
            _importarDados.Add(new ImportarDadosBool(new ImportarDadosSubGrupo()));
            _importarDados.Add(new ImportarDadosBool(new ImportarDadosTributacaoIcms()));
            _importarDados.Add(new ImportarDadosBool(new ImportarOperacaoFiscal()));
        }

        public ValidacaoImportacaoDTO Importar(int empresa, long local, string entidade, string dados)
        {
            // An unknown entity name makes Find return null and the call throws
            // NullReferenceException.
            return _importarDados.Find(e => e.TipoEntidade(entidade)).Importar(empresa,local,dados);
        }

        /// <summary>
        /// Um importador sem a base ImportarDados (TipoEntidade e Importar que devolve bool): sem erro quando Importar devolve true.
        /// </summary>
        private class ImportarDadosBool : ImportarDados
        {
            /// <summary>
            /// Typed dynamic so members are bound at call time, without a shared base type.
            /// </summary>
            private readonly dynamic _importador;

            public ImportarDadosBool(object importador)
            {
                _importador = importador;
            }

            public override bool TipoEntidade(string entidade)
            {
                // The dynamic result is converted to bool on return; a non-bool result throws at
                // run time.
                return _importador.TipoEntidade(entidade);
            }

            public override ValidacaoImportacaoDTO Importar(int empresa, long local, string dados)
            {
                // A true result means no error. A false result sets only the flag, with no message
                // or row, unlike the product importer.
                return new ValidacaoImportacaoDTO { possuiErro = !_importador.Importar(empresa, local, dados) };
            }
        }
    }
}
