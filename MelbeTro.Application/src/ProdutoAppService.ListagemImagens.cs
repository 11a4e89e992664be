/*
 * Reads a product's stored images from the MongoDB repository and returns them as PNG data URIs
 * ready for display.
 */
using System.Linq;
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System.Data.Entity.Infrastructure;
using System.Runtime.CompilerServices;

namespace MelbeTro.Application
{
  public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
  {
    /// <summary>
    /// Images of a product of the company, main image first, as data URIs like ProdutoAppService.Grades builds them.
    /// </summary>
    public List<ImagemProdutoDTO> ListarImagens(int codigoEmpresa, long codigoProduto)
    {
      var repositorio = new MongoDbRepository<ProdutoImagem>();
      // Images flagged principal sort first, because true follows false and the order is
      // descending; the rest follow by sequencia. conteudoImagem is embedded as the base64 payload
      // without change.
      return repositorio.BuscarPor(i => i.emp_id == codigoEmpresa && i.pro_id == codigoProduto)
                        .OrderByDescending(i => i.principal).ThenBy(i => i.sequencia)
                        .Select(i => new ImagemProdutoDTO { arquivo = $"data:image/png;base64,{i.conteudoImagem}", principal = i.principal })
                        .ToList();
    }
  }
}
