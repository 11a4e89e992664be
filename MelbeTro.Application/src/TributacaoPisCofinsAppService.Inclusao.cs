/*
 * Turns one dynamic payload into one or more TributacaoPisCofins entities and saves them through a
 * repository built on a fresh MelbeTroContext. When the payload carries a nat_id list, one entity
 * is built for each listed id, with every other field shared, and each is inserted and committed
 * on its own. Without that list, a single entity with a null nat_id is saved. The last entity
 * built is returned.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using Newtonsoft.Json;
using System.Web;

namespace MelbeTro.Application
{
    public partial class TributacaoPisCofinsAppService : EntidadeDownloadAppService, ITributacaoPisCofinsAppService
    {
        /// <summary>
        /// For example, with nat_id [3, 7] two rows are saved that differ only in nat_id, and the
        /// one with 7 is returned. With nat_id [] the loop never runs, nothing is saved and null is
        /// returned.
        /// </summary>
        public TributacaoPisCofins Incluir(int codigoEmpresa, dynamic piscofins)
        {
            // Each call builds its own context, so nothing tracked here is shared with other
            // calls.
            TributacaoPisCofinsRepository piscofinsRepository = new TributacaoPisCofinsRepository(new MelbeTroContext());
            // Reassigned on every insert, so after the loop it holds only the last entity built.
            TributacaoPisCofins _PisCofins = null;

            // Only null on nat_id chooses the single-record branch; an empty list still takes the
            // loop branch.
            if (piscofins.nat_id != null)
            {
                for (int i = 0; i < piscofins.nat_id.Count; i++)
                {
                    // The four entry CST objects are optional: a null object becomes "", otherwise
                    // its cpc_id is read. These values do not depend on i.
                    string cpc_entradacstpispf = piscofins.cpc_entradacstpispf == null ? "" : piscofins.cpc_entradacstpispf.cpc_id;
                    string cpc_entradacstpispj = piscofins.cpc_entradacstpispj == null ? "" : piscofins.cpc_entradacstpispj.cpc_id;
                    string cpc_entradacstcofinspf = piscofins.cpc_entradacstcofinspf == null ? "" : piscofins.cpc_entradacstcofinspf.cpc_id;
                    string cpc_entradacstcofinspj = piscofins.cpc_entradacstcofinspj == null ? "" : piscofins.cpc_entradacstcofinspj.cpc_id;
                    // The only field that changes between iterations; each element must convert to
                    // int.
                    int nat_id = (int)piscofins.nat_id[i];
                    string pis_descricao = (string)piscofins.pis_descricao;
                    // The output CST objects get no null check, so a missing cpc_saidacstpis or
                    // cpc_saidacstcofins fails here at runtime before anything in this iteration
                    // is saved.
                    string cpc_saidacstpis = (string)piscofins.cpc_saidacstpis.cpc_id;
                    string cpc_saidacstcofins = (string)piscofins.cpc_saidacstcofins.cpc_id;
                    // Casting to decimal? keeps a null percentage as null instead of turning it
                    // into zero.
                    decimal? pis_saidapercpis = (decimal?)piscofins.pis_saidapercpis;
                    decimal? pis_saidapercredbcpis = (decimal?)piscofins.pis_saidapercredbcpis;
                    decimal? pis_saidaperccofins = (decimal?)piscofins.pis_saidaperccofins;
                    decimal? pis_saidapercredbccofins = (decimal?)piscofins.pis_saidapercredbccofins;
                    decimal? pis_entradapercpispf = (decimal?)piscofins.pis_entradapercpispf;
                    decimal? pis_entradapercredbcpispf = (decimal?)piscofins.pis_entradapercredbcpispf;
                    decimal? pis_entradapercpispj = (decimal?)piscofins.pis_entradapercpispj;
                    decimal? pis_entradapercredbcpispj = (decimal?)piscofins.pis_entradapercredbcpispj;
                    decimal? pis_entradaperccofinspf = (decimal?)piscofins.pis_entradaperccofinspf;
                    decimal? pis_entradapercredbccofinspf = (decimal?)piscofins.pis_entradapercredbccofinspf;
                    decimal? pis_entradaperccofinspj = (decimal?)piscofins.pis_entradaperccofinspj;
                    decimal? pis_entradapercredbccofinspj = (decimal?)piscofins.pis_entradapercredbccofinspj;
                    // pis_ativo must be present and its Value convertible to bool; a null here
                    // throws.
                    bool pis_ativo = (bool)piscofins.pis_ativo.Value;

                    _PisCofins = new TributacaoPisCofins(
                           codigoEmpresa, nat_id, pis_descricao, cpc_saidacstpis, cpc_entradacstpispf, cpc_entradacstpispj, cpc_saidacstcofins, cpc_entradacstcofinspf, cpc_entradacstcofinspj,
                           pis_saidapercpis, pis_saidapercredbcpis, pis_saidaperccofins, pis_saidapercredbccofins, pis_entradapercpispf, pis_entradapercredbcpispf,
                           pis_entradapercpispj, pis_entradapercredbcpispj, pis_entradaperccofinspf, pis_entradapercredbccofinspf, pis_entradaperccofinspj,
                           pis_entradapercredbccofinspj, pis_ativo
                    );

                    // Committing inside the loop means each record is saved on its own, so if a
                    // later element fails, the records already committed stay in the store.
                    piscofinsRepository.Inserir(_PisCofins);
                    piscofinsRepository.Commit();
                }
            }
            else
            {
                string cpc_entradacstpispf = piscofins.cpc_entradacstpispf == null ? "" : piscofins.cpc_entradacstpispf.cpc_id;
                string cpc_entradacstpispj = piscofins.cpc_entradacstpispj == null ? "" : piscofins.cpc_entradacstpispj.cpc_id;
                string cpc_entradacstcofinspf = piscofins.cpc_entradacstcofinspf == null ? "" : piscofins.cpc_entradacstcofinspf.cpc_id;
                string cpc_entradacstcofinspj = piscofins.cpc_entradacstcofinspj == null ? "" : piscofins.cpc_entradacstcofinspj.cpc_id;
                // A null nat_id marks a record that is not tied to any listed id.
                int? nat_id = null;
                string pis_descricao = (string)piscofins.pis_descricao;
                // As in the loop, these output CST objects are read without a null check.
                string cpc_saidacstpis = (string)piscofins.cpc_saidacstpis.cpc_id;
                string cpc_saidacstcofins = (string)piscofins.cpc_saidacstcofins.cpc_id;
                decimal? pis_saidapercpis = (decimal?)piscofins.pis_saidapercpis;
                decimal? pis_saidapercredbcpis = (decimal?)piscofins.pis_saidapercredbcpis;
                decimal? pis_saidaperccofins = (decimal?)piscofins.pis_saidaperccofins;
                decimal? pis_saidapercredbccofins = (decimal?)piscofins.pis_saidapercredbccofins;
                decimal? pis_entradapercpispf = (decimal?)piscofins.pis_entradapercpispf;
                decimal? pis_entradapercredbcpispf = (decimal?)piscofins.pis_entradapercredbcpispf;
                decimal? pis_entradapercpispj = (decimal?)piscofins.pis_entradapercpispj;
                decimal? pis_entradapercredbcpispj = (decimal?)piscofins.pis_entradapercredbcpispj;
                decimal? pis_entradaperccofinspf = (decimal?)piscofins.pis_entradaperccofinspf;
                decimal? pis_entradapercredbccofinspf = (decimal?)piscofins.pis_entradapercredbccofinspf;
                decimal? pis_entradaperccofinspj = (decimal?)piscofins.pis_entradaperccofinspj;
                decimal? pis_entradapercredbccofinspj = (decimal?)piscofins.pis_entradapercredbccofinspj;
                bool pis_ativo = (bool)piscofins.pis_ativo.Value;

                _PisCofins = new TributacaoPisCofins(
                       codigoEmpresa, nat_id, pis_descricao, cpc_saidacstpis, cpc_entradacstpispf, cpc_entradacstpispj, cpc_saidacstcofins, cpc_entradacstcofinspf, cpc_entradacstcofinspj,
                       pis_saidapercpis, pis_saidapercredbcpis, pis_saidaperccofins, pis_saidapercredbccofins, pis_entradapercpispf, pis_entradapercredbcpispf,
                       pis_entradapercpispj, pis_entradapercredbcpispj, pis_entradaperccofinspf, pis_entradapercredbccofinspf, pis_entradaperccofinspj,
                       pis_entradapercredbccofinspj, pis_ativo
                );

                // One insert and one commit, so the returned entity is the one just saved.
                piscofinsRepository.Inserir(_PisCofins);
                piscofinsRepository.Commit();
            }

            // The result is null only when the payload held an empty nat_id list.
            return _PisCofins;
        }
    }
}
