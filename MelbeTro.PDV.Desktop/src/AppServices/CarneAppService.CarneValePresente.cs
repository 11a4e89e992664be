/*
 * Builds the JSON print request for a gift voucher booklet. The voucher's payable/receivable
 * record is found by document number and stored in the contaPagarReceber field. The first PDV
 * configuration row then chooses the non-fiscal or the fiscal model.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class CarneAppService
    {
        #region "Methods"

        #region public string ImprimirCarneValePresente(string codigoValePresente)

        public string ImprimirCarneValePresente(string codigoValePresente)
        {
            var repositorio = new RepositorioBase<ConfigPdv>(new BancoDados());
            // First() throws when the configuration table has no rows.
            var _configPdv = repositorio.ListarTodos().First();

            contaPagarReceber = _contaPagarReceberRepositoy.Buscar(c => c.cpr_numerodocumento == codigoValePresente);

            // An unknown voucher code returns null instead of JSON.
            if (contaPagarReceber == null)
                return null;
            
            dynamic parametros = new ExpandoObject();

            if (_configPdv.ModeloRelatorio == ModeloRelatorio.NaoFiscal)
            {
                // Its result is not used here, so the non-fiscal JSON carries only the model.
                ModeloNaoFiscalValePresente(codigoValePresente);
                parametros.modelo = ModeloRelatorio.NaoFiscal;
            }
            else
            {
                parametros.modelo = ModeloRelatorio.Fiscal;
                parametros.conectadoInternet = true;

                // The flag starts as true and is set to false only when the connectivity check
                // fails.
                if (!Internet.Conectado())
                    parametros.conectadoInternet = false;
                
                parametros.idRelatorio = _configPdv.IdRelatorioCarne;
                var listaParametros = new List<object>();
                dynamic parametro = new ExpandoObject();
                parametro.nome = "cpr_numerodocumento";
                parametro.valor = contaPagarReceber.cpr_numerodocumento;
                listaParametros.Add(parametro);

                parametros.parametros = listaParametros;
            }

            // Only the members set on the branch taken are serialized.
            return JsonConvert.SerializeObject(parametros);
        }

        #endregion public string ImprimirCarneValePresente(string codigoValePresente)
        #endregion "Methods"
    }
}
