/*
 * Serves plan data to the application layer. It maps active plans and their items into DTOs, looks
 * up plans and local-plan links by id or by raw SQL, and extends a local's plan validity by a
 * year. Every method builds its own repositories, each over a new MelbeTroContext, so no context
 * or tracked entity is shared between methods, nor between repositories inside one method. The
 * renewal method reads the active local-plan row, updates and commits the matching LocalPlano, and
 * then loads the local and its company to compose a notification e-mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Application
{
   public class PlanoAppService : IPlanoAppService
   {

      /// <summary>
      /// Returns active plans ordered from highest to lowest pla_valor. Each plan costs one query
      /// for its PlanoItemPlano rows plus one lookup per row for the item details, so the number of
      /// queries grows with plans times items.
      /// </summary>
      public IEnumerable<PlanoDTO> ListarPlanosAtivos()
      {

         PlanoRepository repositorio = new PlanoRepository(new MelbeTroContext());
         var planos = repositorio.Consultar(p => p.pla_ativo == true).OrderByDescending(p => p.pla_valor);

         var planoItemService = new PlanoItemPlanoRepository(new MelbeTroContext());
         var itemPlanoService = new ItemPlanoRepository(new MelbeTroContext());

         List<PlanoDTO> retorno = new List<PlanoDTO>();

         foreach (var plano in planos)
         {

            PlanoDTO planoDto = new PlanoDTO();

            planoDto.pla_id = plano.pla_id;
            planoDto.pla_nome = plano.pla_nome;
            planoDto.pla_descricao = plano.pla_descricao;
            planoDto.pla_valor = plano.pla_valor;
            planoDto.pla_numeropdvs = plano.pla_numeropdvs;
            planoDto.pla_matrizfilial = plano.pla_matrizfilial;
            planoDto.pla_ativo = plano.pla_ativo;
            planoDto.pla_textocontrato = plano.pla_textocontrato;
            planoDto.pla_corbanner = plano.pla_corbanner;
            planoDto.pla_possuiteste = plano.pla_possuiteste;
            planoDto.pla_icone = plano.pla_icone;
            planoDto.pla_recomendado = plano.pla_recomendado;
            planoDto.pla_precoanterior = plano.pla_precoanterior;
            planoDto.pla_diferenciais = plano.pla_diferenciais;
            planoDto.pla_recursos = plano.pla_recursos;
            planoDto.pla_nivel = plano.pla_nivel;

            var itens = planoItemService.Consultar(p => p.pla_id == plano.pla_id);
            foreach (var planoItem in itens)
            {
               var item = itemPlanoService.Buscar(i => i.itp_id == planoItem.itp_id);
               ItemPlanoDTO itemPlanoDTO = new ItemPlanoDTO();
               itemPlanoDTO.pip_id = planoItem.pip_id;
               itemPlanoDTO.pip_ativo = planoItem.pip_ativo;
               itemPlanoDTO.pip_disponivel = planoItem.pip_disponivel;
               itemPlanoDTO.itp_id = item.itp_id;
               itemPlanoDTO.itp_descricao = item.itp_descricao;
               itemPlanoDTO.itp_exibir = item.itp_exibir;
               // Relies on PlanoDTO providing a non-null ItemPlano collection, since it is not
               // created here.
               planoDto.ItemPlano.Add(itemPlanoDTO);
            }
            retorno.Add(planoDto);
         }

         return retorno;
      }


      /// <summary>
      /// The first argument is matched against localplano.loc_id, not pla_id. The result is the
      /// joined plano row for an active local-plan link whose local includes the given user, or
      /// null when none matches.
      /// </summary>
      public Plano PlanoLocalUsuario(long codigoPlano, long codigoUsuario)
      {

         PlanoRepository servico = new PlanoRepository(new MelbeTroContext());

         String sql = " select plano.*  from localplano  inner join plano on (localplano.pla_id = plano.pla_id)  inner join usuario_local on (localplano.loc_id = usuario_local.loc_id)  where localplano.loc_id = " + codigoPlano.ToString() + " and localplano.lcp_ativo = true and usuario_local.usu_id = " + codigoUsuario.ToString();

         return servico.ComandoSql(sql).FirstOrDefault();

      }

      public Plano RetornaPlano(int codigoPlano)
      {

         var servico = new PlanoRepository(new MelbeTroContext());

         return servico.BuscarPorId(codigoPlano);

      }

      public List<PlanoItemPlano> ListaItensPlano(int codigoPlano)
      {

         var servico = new PlanoRepository(new MelbeTroContext());
         Plano plano = servico.BuscarPorId(codigoPlano);
         // The PlanoItensPlanos navigation is loaded explicitly after the plan itself, so the list
         // returned below reflects its PlanoItemPlano rows.
         servico.carregarDadosRelacionados(plano, "PlanoItensPlanos");

         return plano.PlanoItensPlanos.ToList<PlanoItemPlano>();

      }

      /// <summary>
      /// Uses the same join as PlanoLocalUsuario, minus the user filter, and selects localplano
      /// columns into LocalPlanoUsuarioDTO. A local with several linked users yields repeated rows,
      /// and only the first is returned.
      /// </summary>
      public LocalPlanoUsuarioDTO PlanoLocalUsuarioPDV(long codigoLocal)
      {


         RepositoryBase<LocalPlanoUsuarioDTO> localService = new RepositoryBase<LocalPlanoUsuarioDTO>(new MelbeTroContext());

         String sql = " select localplano.*  from localplano  inner join plano on (localplano.pla_id = plano.pla_id)  inner join usuario_local on (localplano.loc_id = usuario_local.loc_id)  where localplano.loc_id = " + codigoLocal.ToString() + " and localplano.lcp_ativo = true";

         return localService.ComandoSql(sql).FirstOrDefault();

      }


      #region Renova Contrato

      public LocalPlano AlteraDataValidadePlano(long codigoLocal)
      {

         RepositoryBase<LocalPlanoUsuarioDTO> localService = new RepositoryBase<LocalPlanoUsuarioDTO>(new MelbeTroContext());

         String sql = " select localplano.*  from localplano  inner join plano on (localplano.pla_id = plano.pla_id)  inner join usuario_local on (localplano.loc_id = usuario_local.loc_id)  where localplano.loc_id = " + codigoLocal.ToString() + " and localplano.lcp_ativo = true";

         LocalPlanoUsuarioDTO localPlano = new LocalPlanoUsuarioDTO();
         // First rather than FirstOrDefault throws InvalidOperationException when the local has no
         // active plan row, before anything is changed.
         localPlano = localService.ComandoSql(sql).First();

         LocalPlanoRepository planoService = new LocalPlanoRepository(new MelbeTroContext());
         // The raw-query DTO is only read from. The entity to update is reloaded by lcp_id through
         // its own repository, so that Editar and Commit act on a LocalPlano from that context.
         LocalPlano plano = planoService.BuscarPorId(localPlano.lcp_id);

         // The new date counts from the stored validity, not from today, so two renewals in a row
         // add 730 days. Because AddDays(365) is a fixed count, a span that contains a leap day
         // ends one calendar day before the same date next year.
         System.DateTime validade = Convert.ToDateTime(localPlano.lcp_validadeplano);
         validade = validade.AddDays(365);
         plano.SetLcp_PlanoLocalDataValidade(validade);

         planoService.Editar(plano);
         // The commit happens before the e-mail is built, so the new validity stays saved even if
         // the lookups or the sending below fail.
         planoService.Commit();

         LocalRepository localRepository = new LocalRepository(new MelbeTroContext());
         var retorno = localRepository.BuscarPorId(plano.loc_id);
         EmpresaRepository empresaRepository = new EmpresaRepository(new MelbeTroContext());
         var retornoEmpresa = empresaRepository.BuscarPorId(retorno.emp_id);

         // The HTML body is built from the company's trade and legal names and the local's CNPJ
         // number.
         String empresa = "Olá, o Cliente <strong>" + retornoEmpresa.emp_nomefantasia + "</strong>! <br>Razão Social: " + retornoEmpresa.emp_razaosocial + "<br> CNPJ: " + retorno.loc_cnpj.Numero + "<br>Acabou de renovar o Contrato.<br>";
         String assuntoEmail = "Renovação de Contrato";
         List<ArquivoAnexoEmail> arquivos = new List<ArquivoAnexoEmail>();
         EnviaEmailAppService emailService = new EnviaEmailAppService();

         var retornoCopiasOrcamentosEnviarEmail = new List<String>();
         String copiasOrcamentosEnviarEmail = "comercial.gestor@empresa.example";
         retornoCopiasOrcamentosEnviarEmail.Add(copiasOrcamentosEnviarEmail);

         copiasOrcamentosEnviarEmail = "financeiro@empresa.example";
         retornoCopiasOrcamentosEnviarEmail.Add(copiasOrcamentosEnviarEmail);

         copiasOrcamentosEnviarEmail = "contato@empresa.example";
         retornoCopiasOrcamentosEnviarEmail.Add(copiasOrcamentosEnviarEmail);

         // Sends the HTML body (the true flag) with the three fixed copy recipients and an empty
         // attachment list.
         emailService.EnviarEmailMelbeTro(assuntoEmail, empresa, true, retornoCopiasOrcamentosEnviarEmail, arquivos);


         // Returns the entity from planoService's context, carrying the new validity date.
         return plano;

      }
      #endregion

   }
}
