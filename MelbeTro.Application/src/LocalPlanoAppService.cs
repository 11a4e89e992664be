/*
 * Manages the link between a location and its subscription plan: creating it, looking it up,
 * checking whether it is currently valid, and switching it to another plan. Each method builds its
 * own repository over a new MelbeTroContext, so no tracked state is shared between calls or
 * between the repositories used inside one call. Switching plans commits the change first and then
 * reads the plan, location and company to build and send an HTML notification email.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public class LocalPlanoAppService:ILocalPlanoAppService
    {
        /// <summary>
        /// Builds the LocalPlano from the given values and commits it at once, so the returned
        /// entity is already persisted. numeroPdvs defaults to 0 and periodoAssinatura to 1 when
        /// omitted.
        /// </summary>
        public LocalPlano Incluir(int codigoPlano, long codigoLocal, bool planoLocalAtivoInativo, bool periodoTeste, DateTime dataInclusao, DateTime dataValidade, int numeroPdvs = 0, int periodoAssinatura = 1)
        {
            LocalPlanoRepository localPlanoRepository = new LocalPlanoRepository(new MelbeTroContext());
            LocalPlano _localPlano = new LocalPlano(codigoPlano, codigoLocal, planoLocalAtivoInativo, periodoTeste, dataInclusao, dataValidade, numeroPdvs, periodoAssinatura);

            localPlanoRepository.Inserir(_localPlano);
            localPlanoRepository.Commit();

            return _localPlano;
        }

        public LocalPlano BuscarPorId(long localPlanoId)
        {
            LocalPlanoRepository localPlanoRepository = new LocalPlanoRepository(new MelbeTroContext());

            return localPlanoRepository.BuscarPorId(localPlanoId);
        }

        public bool LocalPossuiPlanoAtualmente(long codigoLocal)
        {
            LocalPlanoRepository localPlanoRepository = new LocalPlanoRepository(new MelbeTroContext());
            // A plan counts as current only if it is both active and its validity date is strictly
            // later than the local clock. An active plan whose validity has passed returns false.
            LocalPlano _localPlano = localPlanoRepository.Buscar(lp => lp.loc_id == codigoLocal &&  lp.lcp_ativo==true && lp.lcp_validadeplano > DateTime.Now);

            if (_localPlano == null)
                return false;
            else
                return true;
        }

        public LocalPlano RetornaPlanoAtual(long codigoLocal)
        {
            LocalPlanoRepository localPlanoRepository = new LocalPlanoRepository(new MelbeTroContext());
            // Unlike LocalPossuiPlanoAtualmente, this looks only at the active flag and ignores
            // the validity date, so it can return an active but expired plan.
            LocalPlano _localPlano = localPlanoRepository.Buscar(lp => lp.loc_id == codigoLocal && lp.lcp_ativo == true);
            if (_localPlano!=null)
            {
               // The Plano navigation is loaded only when a row was found, so callers can read the
               // plan's data from the result without touching the context again.
               localPlanoRepository.carregarEntidadeRelacionada(_localPlano, "Plano");
            }
            return _localPlano;
        }

        public LocalPlano MudarLocalPlanoUsuario(long codigoLocalPlano, int novoPlano)
        {
            LocalPlanoRepository localPlanoRepository = new LocalPlanoRepository(new MelbeTroContext());
            LocalPlano _localPlano = localPlanoRepository.BuscarPorId(codigoLocalPlano);
            // The new validity is counted from the stored validity, not from today: 365 days are
            // added to whatever end date the plan already had.
            DateTime dataValidade = Convert.ToDateTime(_localPlano.lcp_validadeplano) ;
            dataValidade=dataValidade.AddDays(365);
            _localPlano.SetLcp_PlanoLocalDataValidade(dataValidade);
            _localPlano.SetLcp_PlanoId(novoPlano);
            localPlanoRepository.Editar(_localPlano);
            // The plan change is committed before any email work, so a failure while loading the
            // company data or sending the message leaves the upgrade saved.
            localPlanoRepository.Commit();
            //Envaiar email informando upgrade de plano
             PlanoRepository planoRepository = new PlanoRepository(new MelbeTroContext());
            // Plan, location and company each come from a separate repository on its own context;
            // the company is reached through the location's emp_id.
            Plano _plano = planoRepository.BuscarPorId(novoPlano);

             LocalRepository localRepository = new LocalRepository(new MelbeTroContext());
            Local _local = localRepository.BuscarPorId(_localPlano.loc_id);

            EmpresaRepository empresaRepository = new EmpresaRepository(new MelbeTroContext());
            Empresa _empresa = empresaRepository.BuscarPorId(_local.emp_id);


            // The body is HTML (the send call passes true as its third argument) and embeds the
            // trade name, legal name, CNPJ number, new plan name and price as-is.
            string msgEmail = "Olá, o Cliente <strong>"+ _empresa.emp_nomefantasia+ "</strong>! " +
                              "<br>Razão Social: "+ _empresa.emp_razaosocial+ 
                              "<br> CNPJ: "+_local.loc_cnpj.Numero+
                              "<br>Acabou de realizar o upgrade do Plano."+
                              "<br>O novo Plano passa a ser o  "+_plano.pla_nome+
                              "<br>no valor de R$: "+_plano.pla_valor; 
            string titulo = "Upgrade de Plano";

            // The attachment list is empty; it is passed because the send method takes one.
            List<ArquivoAnexoEmail> _Anexos = new List<ArquivoAnexoEmail>();
            EnviaEmailAppService envio = new EnviaEmailAppService();
            List<string> todos = new List<string>();
            string emailDestinatario;
            emailDestinatario = "comercial.gestor@empresa.example";  

            todos.Add(emailDestinatario);

            emailDestinatario = "financeiro@empresa.example ";

            todos.Add(emailDestinatario);
            

            envio.EnviarEmailMelbeTro(titulo, msgEmail, true, todos, _Anexos);

            return _localPlano;
        }

        public LocalPlano RetornaLocalPlanoUsuario(long codigoUsuario, long codigoLocal)
        {
            LocalPlanoRepository localPlanoRepository = new LocalPlanoRepository(new MelbeTroContext());
            UsuarioRepository usuarioRepository = new UsuarioRepository(new MelbeTroContext());
            // The user's Locais are loaded so the requested location can be checked against the
            // ones linked to this user before any plan is read.
            Usuario _usuario = usuarioRepository.BuscarPorId(codigoUsuario);
            usuarioRepository.carregarDadosRelacionados(_usuario, "Locais");

            long? codigoLocalUsuario = null;
            // codigoLocalUsuario stays null unless codigoLocal appears among the user's locations;
            // a match only copies back the same id.
            foreach (Local _local in _usuario.Locais)
            {
                if (_local.loc_id == codigoLocal)
                {
                    codigoLocalUsuario = _local.loc_id;
                }
            }
            LocalPlano _localPlano = null;
            if (codigoLocalUsuario != null)
            {
                // The lookup filters by location alone, with no active or validity condition. When
                // the user is not linked to the location the method returns null without querying
                // plans.
                _localPlano  = localPlanoRepository.Buscar(lp => lp.loc_id == codigoLocalUsuario);
            }
             
            return _localPlano;
        }
    }
}
