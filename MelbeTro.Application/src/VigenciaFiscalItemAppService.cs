/*
 * Adds and removes the items of a fiscal validity period. Each item links a product to the
 * IdIcmAtual and IdIcmNovo ids. Each change is saved immediately on the service's context, which
 * is shared with the caller when one is passed to the constructor.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;

namespace MelbeTro.Application
{
    public class VigenciaFiscalItemAppService : IVigenciaFiscalItemAppService
    {
        private MelbeTroContext _contexto;
        public VigenciaFiscalItemAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }
        public VigenciaFiscalItem Incluir(Int32 IdVigencia, Int64 IdProduto, Int64 IdIcmAtual, Int64 IdIcmNovo)
        {
            var repository = new VigenciaFiscalItemRepository(_contexto);
            
            // The remaining constructor arguments are fixed: null, false, and the current local
            // time from DateTime.Now.
            var item = new VigenciaFiscalItem(IdVigencia, IdProduto, IdIcmAtual, IdIcmNovo, null, false, DateTime.Now);
            repository.Inserir(item);
            repository.Salvar();
            return item;
        }
        public Boolean Excluir(Int64 vii_id)
        {
            var repository = new VigenciaFiscalItemRepository(_contexto);
            // Loads the item by vii_id, deletes it and saves, then returns true.
            var vigencia = repository.BuscarPorId(vii_id);
            repository.Deletar(vigencia);
            repository.Salvar();
            return true;
        }
    }
}
