/*
 * Reads EFD revenue-nature records, either by PIS/COFINS CST code or by id, each call over a new
 * context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;
namespace MelbeTro.Application
{
    public class NaturezaReceitaEfdAppService:INaturezaReceitaEfdAppService
    {
        public IQueryable<NaturezaReceitaEfd> Listar(string cstPis, string cstCofins)
        {
            NaturezaReceitaEfdRepository repository = new NaturezaReceitaEfdRepository(new MelbeTroContext());
            // A record is returned if its CST equals either code, so PIS and COFINS records come
            // back in one query.
            return repository.Consultar(n=>n.nat_cst == cstPis || n.nat_cst == cstCofins);

        } //fim listar


        public IQueryable<NaturezaReceitaEfd>ListarDescricao(int natId)
        {
            NaturezaReceitaEfdRepository repository = new NaturezaReceitaEfdRepository(new MelbeTroContext());
            // Filters on nat_id and returns a query rather than a single record.
            return repository.Consultar(n=>n.nat_id == natId);
        }
    }//fim classe
}
