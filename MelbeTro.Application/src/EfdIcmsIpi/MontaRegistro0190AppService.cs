/*
 * Adds a unit-of-measure record to the caller's list only when no entry with that unit code is
 * present, taking the description from the unit repository and returning the same list.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application.EfdIcmsIpi
{
    class MontaRegistro0190AppService
    {
        public static List<Registro0190> MontaRegistro0190(List<Registro0190> listaRegistro0190, string codigoUnidadeMedida)
        {
            // A new unit of work is opened on every call, before the duplicate check runs.
            UnitOfWork contexto = new UnitOfWork();

            //verifica se a unid já existe, caso não: monta o registro 0190
            if (listaRegistro0190.Where(n => n.Unid == codigoUnidadeMedida).ToList().Count == 0)
            {
                Registro0190 registro0190 = new Registro0190();
                // Finds the unit whose ump_id equals the given code.
                UnidadeMedida unidadeMedida = new UnidadeMedidaRepository(contexto.contexto).Buscar(un => un.ump_id == codigoUnidadeMedida);
                registro0190.Unid = codigoUnidadeMedida;
                registro0190.Descr = unidadeMedida.ump_descricao;
                listaRegistro0190.Add(registro0190);
            }

            // Returns the list passed in, changed in place. For example, a list already holding
            // "KG" with code "KG" comes back unchanged.
            return listaRegistro0190;
        }
    }
}
