/*
 * Builds the grade (variant) list of one product for a given location, with each grade's sale
 * price, last-purchase cost, attributes and images. ListarGrades reads the product's grades, then
 * for each grade looks up its price in the principal active price list, asks EstoqueAppService for
 * its costs at codigoLocal, runs a SQL join for its attributes and reads its images from a MongoDB
 * repository. The result holds one GradeProdutoDTO per grade, in the order the grade repository
 * returns them.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web;

namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {

        public List<GradeProdutoDTO> ListarGrades(long codigoLocal, long codigoProduto)
        {
            // These repositories each get their own new context, while the shared _contexto is
            // handed only to EstoqueAppService.
            ProdutoGradeRepository _produtoGradeRepository = new ProdutoGradeRepository(new MelbeTroContext());
            RepositoryBase<AtributosGradeProdutoDTO> _atributosGrade = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
            MongoDbRepository<ProdutoImagem> _produtoImagemRepository = new MongoDbRepository<ProdutoImagem>();
            List<GradeProdutoDTO> retorno = new List<GradeProdutoDTO>();

            // A product with no grades yields an empty list.
            foreach (var produtoGrade in _produtoGradeRepository.Consultar(p => p.pro_id == codigoProduto))
            {
                // Only items of a price list that is both principal and active count; with no
                // match, valorVenda becomes 0.
                ListaPrecoItem precoItem = new RepositoryBase<ListaPrecoItem>(new MelbeTroContext()).Buscar(li => li.prg_id == produtoGrade.prg_id && li.ListaPreco.ltp_principal == true && li.ListaPreco.ltp_ativa == true);
                decimal valorVenda = precoItem == null ? 0 : precoItem.lpi_valorvenda;
                EstoqueAppService estAppServ = new EstoqueAppService(_contexto);
                // Costs are looked up per product, location and grade; a null result and a null
                // last-purchase cost both give 0.
                RetornoCustosProdutoDTO custos = estAppServ.BuscaCustosProduto(codigoProduto, codigoLocal, produtoGrade.prg_id);
                decimal ultimaCompra = 0;
                if(custos != null)
                    ultimaCompra = custos.pre_custoultimacompra == null ? 0 : (decimal)custos.pre_custoultimacompra;
                GradeProdutoDTO gradeProduto = new GradeProdutoDTO();
                gradeProduto.prg_id = produtoGrade.prg_id;
                gradeProduto.ativa = produtoGrade.prg_ativa;
                gradeProduto.ean = produtoGrade.prg_ean;
                gradeProduto.etiqueta = produtoGrade.prg_codigoetiqueta;
                gradeProduto.valorVenda = valorVenda;
                gradeProduto.pre_custoultimacompra = ultimaCompra;
                gradeProduto.prg_markup = produtoGrade.prg_markup;
                gradeProduto.atributos = new List<AtributosGradeProdutoDTO>();
                gradeProduto.imagens = new List<ImagemProdutoDTO>();
                // The grade id is joined into the query text; the two selected columns fill the
                // mgp_id and mgp_descricao fields of AtributosGradeProdutoDTO.
                string query = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) where produto_modalidadegrade.prg_id =" + produtoGrade.prg_id.ToString();
                foreach (AtributosGradeProdutoDTO atributo in _atributosGrade.ComandoSql(query).ToList())
                {
                    // A new DTO keeps only the id and description of each row.
                    AtributosGradeProdutoDTO atributos = new AtributosGradeProdutoDTO();
                    atributos.mgp_id = atributo.mgp_id;
                    atributos.mgp_descricao = atributo.mgp_descricao;

                    gradeProduto.atributos.Add(atributos);
                }

                foreach (ProdutoImagem produtoImagem in _produtoImagemRepository.BuscarPor(i => i.pro_id == codigoProduto && i.prg_id == produtoGrade.prg_id))
                {
                    ImagemProdutoDTO imagem = new ImagemProdutoDTO();
                    // The stored content gets a PNG data-URI prefix so it can serve directly as an
                    // image source; for example, the content abc becomes
                    // data:image/png;base64,abc.
                    imagem.arquivo = $"data:image/png;base64,{produtoImagem.conteudoImagem}";
                    imagem.principal = produtoImagem.principal;
                    gradeProduto.imagens.Add(imagem);
                }

                retorno.Add(gradeProduto);
            }

            return retorno;
        }
    }
}
