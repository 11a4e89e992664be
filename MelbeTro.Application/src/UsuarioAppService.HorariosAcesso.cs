/*
 * Replaces a user's weekly access-hour entries with those sent in a JSON payload. One
 * MelbeTroContext is shared by the user and access repositories, so removing the old entries and
 * inserting the new ones are both saved by the single Commit at the end. The payload's usu_id
 * picks the user. Its optional listaDefinicaoHorario object holds one array per weekday key (dom,
 * seg, ter, qua, qui, sex, sab), and every element of those arrays becomes one UsuarioAcesso
 * tagged with the matching DiasDaSemana value and the given company code. Keys other than these
 * seven are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Helpers;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
 
        #region AppServicesMethods

        /// <summary>
        /// dadosUsuario is read as a Json.NET object: it is cast to a sequence of key/JToken pairs
        /// for the key checks and accessed dynamically for the values. The existing entries are
        /// always deleted first, so a payload without listaDefinicaoHorario, or with every weekday
        /// array empty, leaves the user with no access entries once the commit runs.
        /// </summary>
        public void AdicionarHorariosAcesso(int codigoEmpresa, dynamic dadosUsuario)
        {
            //Atribuindo o contexto do banco de dados da aplicação a uma variavel
            MelbeTroContext contexto = new MelbeTroContext();

            //Instanciando o repositorio de usuario para manter o mesmo contexto
            UsuarioRepository usuarioRepository = new UsuarioRepository(contexto);

            //Buscando o objeto completo do usuario informado pelo usuário
            Usuario _usuario = usuarioRepository.BuscarPorId((int)dadosUsuario.usu_id);

            //Carregando os dados de horario do usuario        
            usuarioRepository.carregarDadosRelacionados(_usuario, "UsuariosAcessos");

            //Apagando os horarios de acesso daquele usuário para criar os novos
            if (_usuario.UsuariosAcessos.Count > 0)
            {                

                //Ususario acesso repo
                UsuarioAcessoRepository usuarioAcessoRepo = new UsuarioAcessoRepository(contexto);


                // The loop walks a copy made by ToList, so it does not rely on the live
                // UsuariosAcessos collection, which deletions on the same context may change while
                // the loop runs.
                foreach (UsuarioAcesso _purgeAcess in _usuario.UsuariosAcessos.ToList())
                {
                    // The entry is fetched again through the repository by uac_id and deleted on
                    // the same context; the deletions are saved by the final commit, together with
                    // the new entries.
                    var _acess = usuarioAcessoRepo.BuscarPorId(_purgeAcess.uac_id);
                    new UsuarioAcessoRepository(contexto).Deletar(_acess);
                }

            }

            //Verificando se há algo na Lista de definição de acesso
            if (((IEnumerable<KeyValuePair<string, JToken>>)dadosUsuario).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()).ContainsKey("listaDefinicaoHorario"))             
            {


                //Criando novos registros de Usuario Acesso
                #region Domingo

                //Verificando se há algo na listaDefinicaoHorario.dom
                if (((IEnumerable<KeyValuePair<string, JToken>>)dadosUsuario.listaDefinicaoHorario).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()).ContainsKey("dom"))
                {
                    // Each element of the dom array gives one entry, so an array with two
                    // elements, for example one from 08:00 to 12:00 and one from 14:00 to 18:00,
                    // gives two Dom entries, and an empty array gives none. The key test is an
                    // exact, case-sensitive match, so a key written as Dom is skipped.
                    foreach (var _domingo in dadosUsuario.listaDefinicaoHorario.dom)
                    {


                        // usu_id is converted to int before being widened to Int64, so it must fit
                        // in an int; the same user id is stamped on every entry this method
                        // creates.
                        Int64 cod_usuario = (int)dadosUsuario.usu_id;
                        int codigo_empresa = codigoEmpresa;
                        // The weekday comes from the block the element sits in, not from the
                        // element itself; only horaInicial, horaFinal and bloqueado are read from
                        // each item.
                        Domain.Enuns.DiasDaSemana _dia = Domain.Enuns.DiasDaSemana.Dom;
                        // Start and end times are nullable, so a JSON null here yields a null time
                        // instead of making the cast fail.
                        DateTime? horario_inicial = (DateTime?)_domingo.horaInicial;
                        DateTime? horario_final = (DateTime?)_domingo.horaFinal;
                        // bloqueado is cast to a non-nullable bool, so every element must carry it
                        // as true or false; a null or absent flag makes the cast throw before the
                        // commit, and nothing from this call is saved.
                        bool bloqueado = (bool)_domingo.bloqueado;

                        // The constructor takes user id, company code, weekday, start time, end
                        // time and blocked flag in that order.
                        UsuarioAcesso _usuarioAcesso = new UsuarioAcesso(cod_usuario, codigo_empresa, _dia, horario_inicial, horario_final, bloqueado);

                        // New entries go into the user's loaded collection rather than through
                        // UsuarioAcessoRepository; they reach the database through the
                        // usuarioRepository.Commit call at the end.
                        _usuario.UsuariosAcessos.Add(_usuarioAcesso);

                    }


                }

                #endregion

                #region Segunda

                //Verificando se há algo na listaDefinicaoHorario.seg
                if (((IEnumerable<KeyValuePair<string, JToken>>)dadosUsuario.listaDefinicaoHorario).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()).ContainsKey("seg"))
                {
                    // Same steps as the dom block, reading the seg array and tagging each entry
                    // DiasDaSemana.Seg; a change to how one day's elements are parsed has to be
                    // repeated in all seven blocks.
                    foreach (var _segunda in dadosUsuario.listaDefinicaoHorario.seg)
                    {


                        Int64 cod_usuario = (int)dadosUsuario.usu_id;
                        int codigo_empresa = codigoEmpresa;
                        Domain.Enuns.DiasDaSemana _dia = Domain.Enuns.DiasDaSemana.Seg;
                        DateTime? horario_inicial = (DateTime?)_segunda.horaInicial;
                        DateTime? horario_final = (DateTime?)_segunda.horaFinal;
                        bool bloqueado = (bool)_segunda.bloqueado;


                        UsuarioAcesso _usuarioAcesso = new UsuarioAcesso(cod_usuario, codigo_empresa, _dia, horario_inicial, horario_final, bloqueado);

                        _usuario.UsuariosAcessos.Add(_usuarioAcesso);

                    }
                }

                #endregion

                #region Terça                

                //Verificando se há algo na listaDefinicaoHorario.ter
                if (((IEnumerable<KeyValuePair<string, JToken>>)dadosUsuario.listaDefinicaoHorario).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()).ContainsKey("ter"))
                {
                    // The ter block follows the same per-element fields and rules, tagging each
                    // entry DiasDaSemana.Ter.
                    foreach (var _terça in dadosUsuario.listaDefinicaoHorario.ter)
                    {


                        Int64 cod_usuario = (int)dadosUsuario.usu_id;
                        int codigo_empresa = codigoEmpresa;
                        Domain.Enuns.DiasDaSemana _dia = Domain.Enuns.DiasDaSemana.Ter;
                        DateTime? horario_inicial = (DateTime?)_terça.horaInicial;
                        DateTime? horario_final = (DateTime?)_terça.horaFinal;
                        bool bloqueado = (bool)_terça.bloqueado;


                        UsuarioAcesso _usuarioAcesso = new UsuarioAcesso(cod_usuario, codigo_empresa, _dia, horario_inicial, horario_final, bloqueado);

                        _usuario.UsuariosAcessos.Add(_usuarioAcesso);

                    }
                }


                #endregion

                #region Quarta

                //Verificando se há algo na listaDefinicaoHorario.qua
                if (((IEnumerable<KeyValuePair<string, JToken>>)dadosUsuario.listaDefinicaoHorario).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()).ContainsKey("qua"))
                {
                    // The qua block produces Qua entries; bloqueado is required here as in every
                    // other block.
                    foreach (var _quarta in dadosUsuario.listaDefinicaoHorario.qua)
                    {


                        Int64 cod_usuario = (int)dadosUsuario.usu_id;
                        int codigo_empresa = codigoEmpresa;
                        Domain.Enuns.DiasDaSemana _dia = Domain.Enuns.DiasDaSemana.Qua;
                        DateTime? horario_inicial = (DateTime?)_quarta.horaInicial;
                        DateTime? horario_final = (DateTime?)_quarta.horaFinal;
                        bool bloqueado = (bool)_quarta.bloqueado;


                        UsuarioAcesso _usuarioAcesso = new UsuarioAcesso(cod_usuario, codigo_empresa, _dia, horario_inicial, horario_final, bloqueado);

                        _usuario.UsuariosAcessos.Add(_usuarioAcesso);

                    }
                }
                #endregion

                #region Quinta

                //Verificando se há algo na listaDefinicaoHorario.qui
                if (((IEnumerable<KeyValuePair<string, JToken>>)dadosUsuario.listaDefinicaoHorario).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()).ContainsKey("qui"))
                {
                    // The qui block produces Qui entries for the same user and company code.
                    foreach (var _quinta in dadosUsuario.listaDefinicaoHorario.qui)
                    {


                        Int64 cod_usuario = (int)dadosUsuario.usu_id;
                        int codigo_empresa = codigoEmpresa;
                        Domain.Enuns.DiasDaSemana _dia = Domain.Enuns.DiasDaSemana.Qui;
                        DateTime? horario_inicial = (DateTime?)_quinta.horaInicial;
                        DateTime? horario_final = (DateTime?)_quinta.horaFinal;
                        bool bloqueado = (bool)_quinta.bloqueado;


                        UsuarioAcesso _usuarioAcesso = new UsuarioAcesso(cod_usuario, codigo_empresa, _dia, horario_inicial, horario_final, bloqueado);

                        _usuario.UsuariosAcessos.Add(_usuarioAcesso);

                    }
                }
                #endregion

                #region Sexta

                //Verificando se há algo na listaDefinicaoHorario.sex
                if (((IEnumerable<KeyValuePair<string, JToken>>)dadosUsuario.listaDefinicaoHorario).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()).ContainsKey("sex"))
                {
                    // The sex block produces Sex entries in the same way.
                    foreach (var _sexta in dadosUsuario.listaDefinicaoHorario.sex)
                    {


                        Int64 cod_usuario = (int)dadosUsuario.usu_id;
                        int codigo_empresa = codigoEmpresa;
                        Domain.Enuns.DiasDaSemana _dia = Domain.Enuns.DiasDaSemana.Sex;
                        DateTime? horario_inicial = (DateTime?)_sexta.horaInicial;
                        DateTime? horario_final = (DateTime?)_sexta.horaFinal;
                        bool bloqueado = (bool)_sexta.bloqueado;


                        UsuarioAcesso _usuarioAcesso = new UsuarioAcesso(cod_usuario, codigo_empresa, _dia, horario_inicial, horario_final, bloqueado);

                        _usuario.UsuariosAcessos.Add(_usuarioAcesso);

                    }
                }
                #endregion

                #region Sabado

                //Verificando se há algo na listaDefinicaoHorario.sab
                if (((IEnumerable<KeyValuePair<string, JToken>>)dadosUsuario.listaDefinicaoHorario).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString()).ContainsKey("sab"))
                {
                    // The sab block produces Sab entries and is the last block to run before the
                    // single commit.
                    foreach (var _sabado in dadosUsuario.listaDefinicaoHorario.sab)
                    {


                        Int64 cod_usuario = (int)dadosUsuario.usu_id;
                        int codigo_empresa = codigoEmpresa;
                        Domain.Enuns.DiasDaSemana _dia = Domain.Enuns.DiasDaSemana.Sab;
                        DateTime? horario_inicial = (DateTime?)_sabado.horaInicial;
                        DateTime? horario_final = (DateTime?)_sabado.horaFinal;
                        bool bloqueado = (bool)_sabado.bloqueado;

                        UsuarioAcesso _usuarioAcesso = new UsuarioAcesso(cod_usuario, codigo_empresa, _dia, horario_inicial, horario_final, bloqueado);

                        _usuario.UsuariosAcessos.Add(_usuarioAcesso);

                    }

                }
                #endregion
            }

            // One commit saves the deletions above and all new entries added across the weekday
            // blocks, so a failure before it leaves the old access hours in place.
            usuarioRepository.Commit();
        }
   


        #endregion

    }


}
