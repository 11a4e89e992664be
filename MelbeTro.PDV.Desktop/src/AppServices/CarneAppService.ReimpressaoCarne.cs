/*
 * Reprints an installment booklet for a fiscal note and returns a JSON description of how to print
 * it. The note is looked up by primary key, then by its ntf_id column. Its receivable record is
 * found the same way, by NotaFiscalId and then by ntf_id. Both results are stored in the class's
 * notaFiscal and contaPagarReceber fields before ModeloNaoFiscal runs. The PDV configuration's
 * report model picks the Grape path or the Fortes parameter payload.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.PDV.Desktop.Util;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class CarneAppService
    {
        private RepositorioBase<NotaFiscalFormaPgto> _notaFiscalFrmaPgtoRepositoy = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados());
        private RepositorioBase<NotaFiscal> _notaFiscalRepositoy = new RepositorioBase<NotaFiscal>(new BancoDados());
        private RepositorioBase<ContaPagarReceber> _contaPagarReceberRepositoy = new RepositorioBase<ContaPagarReceber>(new BancoDados());
        private RepositorioBase<Cliente> _clienteRepositoy = new RepositorioBase<Cliente>(new BancoDados());
        private PdvAppService _pdvAppService = new PdvAppService();


        public string ReImprimirCarne(int idNotaFiscal)
        {
            // First() throws when no ConfigPdv row exists, and only the first row's settings are
            // used.
            var configPdv = new RepositorioBase<ConfigPdv>(new BancoDados()).ListarTodos().First();

            // When BuscarPorId finds nothing, the ntf_id column is matched instead, so either
            // identifier can be passed in.
            notaFiscal = _notaFiscalRepositoy.BuscarPorId(idNotaFiscal);
            if (notaFiscal == null)
                notaFiscal = _notaFiscalRepositoy.Buscar(ntf => ntf.ntf_id == idNotaFiscal);

            // The receivable link uses the same two-step fallback: first by NotaFiscalId, then by
            // ntf_id.
            contaPagarReceber = _contaPagarReceberRepositoy.Buscar(c => c.NotaFiscalId == notaFiscal.Id);

            if (contaPagarReceber == null)
                contaPagarReceber = _contaPagarReceberRepositoy.Buscar(c => c.ntf_id == notaFiscal.ntf_id);

            dynamic retorno = new System.Dynamic.ExpandoObject();

            if (configPdv.ModeloRelatorio == ModeloRelatorio.Grape)
            {
                ModeloNaoFiscal();
                retorno.modelo = ModeloRelatorio.Grape;
            }
            else
            {
                retorno.modelo = ModeloRelatorio.Fortes;
                // Starts as true and becomes false only when Util.Internet.Conectado reports no
                // connection.
                retorno.conectadoInternet = true;

                if (!Util.Internet.Conectado())
                {
                    retorno.conectadoInternet = false;
                }

                retorno.idRelatorio = configPdv.IdRelatorioCarne;

                // The report receives one parameter, the receivable's document number, serialized
                // as {"nome":"cpr_numerodocumento","valor":...} inside the parametros array.
                var list = new List<dynamic>();
                dynamic item = new System.Dynamic.ExpandoObject();
                item.nome = "cpr_numerodocumento";
                item.valor = contaPagarReceber.cpr_numerodocumento;
                list.Add(item);
                retorno.parametros = list;
            }

            // The Grape result carries only modelo, while the Fortes result also carries
            // conectadoInternet, idRelatorio and parametros.
            return JsonConvert.SerializeObject(retorno);
        }
    }
}
