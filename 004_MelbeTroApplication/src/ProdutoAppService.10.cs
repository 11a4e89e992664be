using Microsoft.CSharp.RuntimeBinder;
using MelbeTro.Application.Infrastructure;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.Interface;
using MelbeTro.Domain.DTO.Neogrid;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using SyncProduto;
using System.Data.Entity.Infrastructure;
using System.Runtime.CompilerServices;
using System.Web.Mvc;

namespace MelbeTro.Application
{
  public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
  {
  }
}
