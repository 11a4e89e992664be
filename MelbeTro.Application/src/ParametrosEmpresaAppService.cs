/*
 * Keeps one parameters record per company and serves it to sync clients.
 * ManutencaoParametrosEmpresa inserts the record when the company has none and otherwise patches
 * it, overwriting only the fields the incoming DTO carries. In the patch path it then hands the
 * same DTO to EmpresaAppService to update the company as well. BuscarParametros and DownloadDados
 * read the record by emp_id, the latter either whole or only when it changed after a sync date.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using System;
using System.Linq;
using System.Linq.Expressions;
using MelbeTro.Helpers.FilterHelper;

namespace MelbeTro.Application
{
    public class ParametrosEmpresaAppService : EntidadeDownloadAppService, IParametrosEmpresaAppService
    {
        /// <summary>
        /// Looks up the company's record by emp_id to choose between insert and update; the emp_id
        /// written on insert is codigoEmpresa.
        /// </summary>
        public ParametrosEmpresa ManutencaoParametrosEmpresa(int codigoEmpresa, Domain.DTO.API.ParametrosEmpresa parametros)
        {
            ParametrosEmpresaRepository repositorio = new ParametrosEmpresaRepository(new MelbeTroContext());
            ParametrosEmpresa entity = repositorio.Buscar(p => p.emp_id == codigoEmpresa);

            // A null entity means the company has no record yet, so one is created.
            if (entity == null)
            {
                // The constructor takes these four flags as plain bool through .Value, so a
                // missing flag is set to false first; .Value on null would throw.
                if (parametros.par_69 == null)
                    parametros.par_69 = false;
                if (parametros.par_usanotapromissoria == null)
                    parametros.par_usanotapromissoria = false;
                if (parametros.par_usalimitecredito == null)
                    parametros.par_usalimitecredito = false;
                if (parametros.par_imprimirdescontocadaitem == null)
                    parametros.par_imprimirdescontocadaitem = false;


                // Nullable integers from the DTO are cast to the ImpressaoComprovantes and
                // TipoPrecoUtilizar enums, keeping null as null; the other values are passed as
                // received, nulls included.
                ParametrosEmpresa parametro = new ParametrosEmpresa(codigoEmpresa, parametros.par_contagerencialvalepresente, parametros.par_contagervalepresenteprazo, parametros.par_contagerencialsuprimentopdv,
                                                                    parametros.par_contagerencialsangriapdv, parametros.ope_id, parametros.par_percentuallimitecredito, parametros.par_69.Value, parametros.par_diastoleranciaparcela, 
                                                                    parametros.par_percjuromesparcelavencida, parametros.par_diastoleranciacobrancajuro, parametros.par_descritivopromissoria, parametros.par_usalimitecredito.Value, 
                                                                    parametros.par_ctgrecebimentoparcela, parametros.par_markupproduto, parametros.par_diasretornocondicional, parametros.par_usanotapromissoria.Value, (ImpressaoComprovantes?)parametros.par_impressaodavls, 
                                                                    (ImpressaoComprovantes?)parametros.par_impressaocondicional, parametros.par_viasimpressaocondicional, (ImpressaoComprovantes?)parametros.par_impressaorecbtoparcela, 
                                                                    parametros.par_viasimpressaorecbtoparcela, (TipoPrecoUtilizar?)parametros.par_custopadraonftransferencia, parametros.par_viasimpressaonfce, 
                                                                    parametros.par_viasimpressaodavls, parametros.par_imprimirdescontocadaitem.Value, (ImpressaoComprovantes?)parametros.par_impressaonfce, null, null
                    );

                repositorio.Inserir(parametro);
                // The new record is committed and returned at once; unlike the update path, no
                // company edit follows.
                repositorio.Commit();
                return parametro;
            }
            else
            {
                

                // From here the update is a patch: each field is written only when the DTO carries
                // a value, so null means keep the stored value, and no field can be cleared to
                // null this way.
                if (parametros.par_contagerencialvalepresente != null)
                    entity.SetPar_ContaGerencialValePresente(parametros.par_contagerencialvalepresente);

                if (parametros.par_contagervalepresenteprazo != null)
                    entity.SetPar_ContaGerencialValePresentePrazo(parametros.par_contagervalepresenteprazo);

                if (parametros.ope_id != null)
                    entity.SetPar_OperacaoId(parametros.ope_id);

                if (parametros.par_contagerencialsuprimentopdv != null)
                    entity.SetPar_ContaGerencialSuprimentoPDV(parametros.par_contagerencialsuprimentopdv);

                if (parametros.par_contagerencialsangriapdv != null)
                    entity.SetPar_ContaGerencialSangriaPDV(parametros.par_contagerencialsangriapdv);

                if (parametros.par_percentuallimitecredito != null)
                    entity.SetPar_PercentualLimiteCredito(parametros.par_percentuallimitecredito);

                // For the boolean flags a null DTO value leaves the stored flag alone, whereas the
                // insert path turns it into false; par_69 null keeps a stored true.
                if (parametros.par_69 != null)
                    entity.SetPar_69(parametros.par_69.Value);

                if(parametros.par_diastoleranciaparcela != null)
                    entity.SetPar_DiasToleranciaParcela(parametros.par_diastoleranciaparcela);

                if (parametros.par_percjuromesparcelavencida != null)
                    entity.SetPar_PercJuroMesParcelaVencida(parametros.par_percjuromesparcelavencida);

                if (parametros.par_diastoleranciacobrancajuro != null)
                    entity.SetPar_DiasToleranciaCobrancaJuro(parametros.par_diastoleranciacobrancajuro);

                if (parametros.par_descritivopromissoria != null)
                    entity.SetPar_DescritivoPromissoria(parametros.par_descritivopromissoria);

                if (parametros.par_usalimitecredito != null)
                    entity.SetPar_UsaLimiteCredito(parametros.par_usalimitecredito.Value);

                if (parametros.par_ctgrecebimentoparcela != null)
                    entity.SetPar_CtgRecebimentoParcela(parametros.par_ctgrecebimentoparcela);

                if (parametros.par_markupproduto != null)
                    entity.SetPar_MarkupProduto(parametros.par_markupproduto);

                if (parametros.par_diasretornocondicional != null)
                    entity.SetPar_DiasRetornoCondicional(parametros.par_diasretornocondicional);

                if (parametros.par_usanotapromissoria != null)
                    entity.SetPar_UsaNotaPromissoria(parametros.par_usanotapromissoria.Value);

                if (parametros.par_viasimpressaonfce != null)
                    entity.SetPar_ViasImpressaoNfce(parametros.par_viasimpressaonfce);

                // Print-mode integers are cast to ImpressaoComprovantes the same way as on insert.
                if (parametros.par_impressaodavls != null)
                    entity.SetPar_ImpressaoDavLS( (ImpressaoComprovantes?)parametros.par_impressaodavls);

                if (parametros.par_viasimpressaodavls != null)
                    entity.SetPar_ViasImpressaoDavls(parametros.par_viasimpressaodavls);

                if (parametros.par_impressaocondicional != null)
                    entity.SetPar_ImpressaoCondicional((ImpressaoComprovantes?)parametros.par_impressaocondicional);

                if (parametros.par_viasimpressaocondicional != null)
                    entity.SetPar_ViasImpressaoCondicional(parametros.par_viasimpressaocondicional);

                if (parametros.par_impressaorecbtoparcela != null)
                    entity.SetPar_ImpressaoRecbtoParcela((ImpressaoComprovantes?)parametros.par_impressaorecbtoparcela);

                if (parametros.par_viasimpressaorecbtoparcela != null)
                    entity.SetPar_ViasImpressaoRecbtoParcela(parametros.par_viasimpressaorecbtoparcela);

                if (parametros.par_custopadraonftransferencia != null)
                    entity.SetPar_CustoPadraoNfTransferencia((TipoPrecoUtilizar?)parametros.par_custopadraonftransferencia);

                if (parametros.par_imprimirdescontocadaitem != null)
                    entity.SetPar_ImprimirDescontoCadaItem(parametros.par_imprimirdescontocadaitem.Value);

                if (parametros.par_impressaonfce != null)
                    entity.SetPar_ImpressaoNfce((ImpressaoComprovantes?)parametros.par_impressaonfce);

                // Carne printing mode and copies are set only here; the constructor call on insert
                // does not read these two DTO fields.
                if (parametros.par_impressaocarne != null)
                    entity.SetPar_ImpressaoCarne((ImpressaoComprovantes?)parametros.par_impressaocarne);

                if (parametros.par_viasimpressaocarne != null)
                    entity.SetPar_ViasImpressaoCarne(parametros.par_viasimpressaocarne);

                // The patched record is committed before the company edit below, so if that edit
                // fails the parameter changes are already saved.
                repositorio.Editar(entity);
                repositorio.Commit();

                // The same DTO also updates the company itself, through an EmpresaAppService built
                // with a null argument.
                EmpresaAppService empresaRepositorio = new EmpresaAppService(null);
                empresaRepositorio.Editar(codigoEmpresa, parametros);

                return entity;
            }



        }

        /// <summary>
        /// Returns the record whose emp_id equals codigoEmpresa, read through a new context.
        /// </summary>
        public ParametrosEmpresa BuscarParametros(int codigoEmpresa)
        {
            ParametrosEmpresaRepository repositorio = new ParametrosEmpresaRepository(new MelbeTroContext());
            return repositorio.Buscar(p => p.emp_id == codigoEmpresa);
        }

        /// <summary>
        /// Sends the company's parameters record for sync: in full on first sync, and afterwards
        /// only if it changed after dataSincro.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            ParametrosEmpresaRepository repositorio = new ParametrosEmpresaRepository(new MelbeTroContext());
            if (dataSincro == null)
            {
                // Without a date the whole row is read by raw SQL, with the company id appended to
                // the text.
                retorno.dados = repositorio.ComandoSql("select * from parametrosempresa where emp_id = " + codigoEmpresa.ToString());
            }
            else
            {
                // With a date, the record is sent only when its data_sincro is later; an unchanged
                // record yields no rows.
                retorno.dados = repositorio.Consultar(p => p.emp_id == codigoEmpresa && p.data_sincro > dataSincro);

            }
            // total is fixed at 1 in both branches, even when the date filter leaves no row.
            retorno.total = 1;
            return retorno;
        }
    }

}
