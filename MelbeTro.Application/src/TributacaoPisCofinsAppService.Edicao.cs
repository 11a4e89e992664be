/*
 * Updates a stored PIS/COFINS tax rule from a dynamic payload. It loads the record by pis_id
 * through a repository on a new context, copies the payload's fields onto it through its setters,
 * then saves it with Editar and Commit. Because the payload is dynamic, every member access and
 * cast is resolved at run time.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;
using System.Web.UI;
using System.IO.Compression;
using MelbeTro.Helpers;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public partial class TributacaoPisCofinsAppService : EntidadeDownloadAppService, ITributacaoPisCofinsAppService
    {
        public TributacaoPisCofins Editar(int codigoEmpresa, dynamic piscofins)
        {
            long idPisCofins;
            MelbeTroContext context;
            TributacaoPisCofinsRepository tributacaoPisCofinsRepository;
            TributacaoPisCofins oTributacaoPisCofins;
            context = new MelbeTroContext();
            tributacaoPisCofinsRepository = new TributacaoPisCofinsRepository(context);

            idPisCofins = (long)piscofins.pis_id;
            oTributacaoPisCofins = tributacaoPisCofinsRepository.BuscarPorId(idPisCofins);
            // The company id comes from the caller, not from the payload, so it overwrites
            // whatever company the stored record held.
            oTributacaoPisCofins.SetEmp_Id(codigoEmpresa);
            oTributacaoPisCofins.SetPis_Descricao((string)piscofins.pis_descricao);
            // Output CST codes are read from nested objects through cpc_id with no null check, so
            // both cpc_saidacstpis and cpc_saidacstcofins must be present in the payload.
            oTributacaoPisCofins.SetCpc_SaidaCstPis((string)piscofins.cpc_saidacstpis.cpc_id);
            oTributacaoPisCofins.SetNat_Id((int?)piscofins.nat_id);
            oTributacaoPisCofins.SetCpc_SaidaCstCofins((string)piscofins.cpc_saidacstcofins.cpc_id);
            oTributacaoPisCofins.SetPis_SaidaPercPis((decimal?)piscofins.pis_saidapercpis);
            oTributacaoPisCofins.SetPis_SaidaPercRedBCPis((decimal?)piscofins.pis_saidapercredbcpis);
            oTributacaoPisCofins.SetPis_SaidaPercCofins((decimal?)piscofins.pis_saidaperccofins);
            oTributacaoPisCofins.SetPis_SaidaPercRedBCCofins((decimal?)piscofins.pis_saidapercredbccofins);

            // Each of the four entry CST codes is set only when its object is present in the
            // payload; otherwise the stored code is kept.
            if (piscofins.cpc_entradacstpispf != null)
                oTributacaoPisCofins.SetCpc_EntradaCstPisPF((string)piscofins.cpc_entradacstpispf.cpc_id);
            if (piscofins.cpc_entradacstpispj != null)
                oTributacaoPisCofins.SetCpc_EntradaCstPisPJ((string)piscofins.cpc_entradacstpispj.cpc_id);
            if (piscofins.cpc_entradacstcofinspf != null)
                oTributacaoPisCofins.SetCpc_EntradaCstCofinsPF((string)piscofins.cpc_entradacstcofinspf.cpc_id);
            if (piscofins.cpc_entradacstcofinspj != null)
                oTributacaoPisCofins.SetCpc_EntradaCstCofinsPJ((string)piscofins.cpc_entradacstcofinspj.cpc_id);

            // Unlike the entry codes, the entry percentages are always passed to their setters,
            // including null values.
            oTributacaoPisCofins.SetPis_EntradaPercPisPF((decimal?)piscofins.pis_entradapercpispf);
            oTributacaoPisCofins.SetPis_EntradaPercRedBCPisPF((decimal?)piscofins.pis_entradapercredbcpispf);
            oTributacaoPisCofins.SetPis_EntradaPercPisPJ((decimal?)piscofins.pis_entradapercpispj);
            oTributacaoPisCofins.SetPis_EntradaPercRedBCPisPJ((decimal?)piscofins.pis_entradapercredbcpispj);
            oTributacaoPisCofins.SetPis_EntradaPercCofinsPF((decimal?)piscofins.pis_entradaperccofinspf);
            oTributacaoPisCofins.SetPis_EntradaPercRedBCCofinsPF((decimal?)piscofins.pis_entradapercredbccofinspf);
            oTributacaoPisCofins.SetPis_EntradaPercCofinsPJ((decimal?)piscofins.pis_entradaperccofinspj);
            oTributacaoPisCofins.SetPis_EntrdaPercRedBCCofinsPJ((decimal?)piscofins.pis_entradapercredbccofinspj);

            // A null pis_ativo cannot be cast to bool and fails at run time.
            oTributacaoPisCofins.SetPis_Ativo((bool)piscofins.pis_ativo);

            // Editar and Commit both act on the context created at the start, so the loaded record
            // and the save share one unit of work.
            tributacaoPisCofinsRepository.Editar(oTributacaoPisCofins);
            tributacaoPisCofinsRepository.Commit();

            return oTributacaoPisCofins;
        }
    }
}
