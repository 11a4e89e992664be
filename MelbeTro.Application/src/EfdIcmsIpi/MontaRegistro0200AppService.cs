#region Includes

using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;

#endregion

namespace MelbeTro.Application.EfdIcmsIpi
{
    /// <summary>
    /// Description: Monta Registro 0200 Tabela de Identificação de Itens ( Mercadorias e Serviços)
    /// </summary>
    public class MontaRegistro0200AppService
    {
        /// <summary>
        /// Description: Gera Monta Registro Tabela de Identificação de Itens ( Mercadorias e Serviços)
        /// </summary>
        /// <param name="listaRegistro0200">Lista Registro 0200</param>
        /// <param name="codigoItem">Codigo Item</param>
        /// <param name="dadosProduto">Dados Produtos</param>
        /// <param name="descricaoItem">Descricao Item</param>
        /// <param name="unidadeMedida">Unidade Medida</param>
        /// <param name="aliquotaIcms">Aliquota do ICMS</param>
        /// <returns>Lista Registro 0200</returns>
        public static List<Registro0200> MontaRegistro0200(List<Registro0200> listaRegistro0200, string codigoItem, dynamic dadosProduto, string descricaoItem,string unidadeMedida, decimal? aliquotaIcms)
        {
            // Instaciando para Unidade de Trabalho
            UnitOfWork uow = new UnitOfWork();

            // verifica se o produto ja foi incluido no registro
            if (listaRegistro0200.Where(p=>p.CodItem == codigoItem).ToList().Count == 0 )
            {
                // Pegando Codigo do Ncm
                long? codigoNcm = dadosProduto.ncm_id;

                // Instaciando Repositorio Ncm
                var ncmRepository = new NcmRepository(uow.contexto);

                // Localiza o Ncm
                var ncm = codigoNcm == null ? null : ncmRepository.BuscarPorId(codigoNcm.Value);

                // Instaciando Classe de Registro0200
                var registro = new Registro0200();

                // Pegando Codigo Lista de Serviço
                int? codigoListaServico = dadosProduto.csv_id;

                // Fields are read from a dynamic object, so wrong member names or types only fail
                // at run time.
                registro.CodItem = codigoItem;
                registro.CodAntItem = "";
                registro.DescrItem = descricaoItem;
                registro.CodBarra = dadosProduto.pro_ean;
                registro.UnidInv = unidadeMedida;
                registro.TipoItem = dadosProduto.tpi_id?.ToString();
                // A product without NCM (or whose ncm_id finds no NCM record) gets empty NCM fields.
                registro.CodNcm = ncm?.ncm_codigo.CodigoNcm.ToString();
                registro.ExIpi = ncm?.ncm_extipi;
                // The genre code is the first two digits of the NCM code; a code shorter than two
                // characters makes Substring throw.
                registro.CodGen = ncm?.ncm_codigo.CodigoNcm.ToString().Substring(0, 2);
                // A null service list id becomes an empty string here, so items that are not
                // services get an empty field.
                registro.CodLst = codigoListaServico.ToString();
                // aliquotaIcms.Value throws InvalidOperationException when the rate is null, so
                // callers must always pass a rate even for items without ICMS.
                registro.AliqIcms = aliquotaIcms.Value;
                registro.Cest = dadosProduto.cei_id;

                // The list passed in is changed in place and also returned.
                listaRegistro0200.Add(registro);
            }

            return listaRegistro0200;
        }
    }
}
