/*
 * Lists the additional client fields configured for the company that owns this point of sale and
 * returns them as a JSON string. It reads the point-of-sale data to get the company id, then runs
 * one SQL query through a generic repository on the local database. The rows come back from the
 * repository and are serialized without further changes.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using System.Linq;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class CampoAdicionalClienteAppService
    {
        public string Listar()
        {
            var repCampoAdicionalCliente = new RepositorioBase<CampoAdicionalEntidadeDTO>(new Data.Local.BancoDados());
            var appService = new PdvAppService();
            // The point-of-sale record supplies emp_id, which is the only filter in the query
            // below.
            var pdv = appService.RetornaDadosPdv();

            // The inner join keeps only fields that have a client layout row, and the aliases
            // (identidade, linha, coluna, tamanho, campoobrigatorio, html) name the layout columns
            // in the result.
            var sql = @"select campoadicional.cac_id, campoadicional.cac_titulo, campoadicional.cac_nome,
                            campoadicional.cac_descricao, campoadicional.cac_tipocampo, campoadicional.cac_opcoesselect,
                            campoadicional.cac_numerocasasdecimais, campoadicional.cac_numeromaximocaracteres,
                            campoadicional.cac_placeholder, campoadicional.cac_valorpadrao,
                            campoadicionalcliente.cal_id as identidade, campoadicionalcliente.cal_linha as linha, campoadicionalcliente.cal_coluna as coluna,
                            campoadicionalcliente.cal_tamanho as tamanho, campoadicionalcliente.cal_campoobrigatorio as campoobrigatorio, campoadicionalcliente.cal_html as html
                            from campoadicionalcliente
                            inner join campoadicional on (campoadicionalcliente.cac_id = campoadicional.cac_id)
                            where campoadicional.emp_id = " + pdv.emp_id;

            var result = repCampoAdicionalCliente.ComandoSql(sql);
          
            // The JSON holds whatever ComandoSql returned, in the same order.
            return JsonConvert.SerializeObject(result);
        }
    }
}
