/*
 * Builds the navigation menu tree sent to the client. Root menu groups become GrupoMenuDTO entries
 * holding their own menu items and, after those, one level of child groups with their items. Both
 * RetornaMenu overloads share one MelbeTroContext per call across all repositories and look up the
 * local's plan once. They then check each item against the PlanoItemPlano rows for that plan to
 * decide whether it keeps its real route or the no-access route. One overload starts from all root
 * groups, the other from the groups linked to a module, and both end with the same accent- and
 * case-insensitive title filter built on RemoveDiacritics.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelbeTro.Application
{
    public class GrupoMenuAppService : IGrupoMenuAppService
    {
        public IEnumerable<GrupoMenuDTO> RetornaMenu(long codigoLocal, string filtro)
        {
            MelbeTroContext _Context = new MelbeTroContext();
            GrupoMenuRepository _GrupoMenuRepository = new GrupoMenuRepository(_Context);
            LocalPlanoRepository _LocalPlanoRepository = new LocalPlanoRepository(_Context);

            // A null local (no LocalPlano row for codigoLocal) leaves every access flag false, so
            // every item then gets the no-access route.
            var local = _LocalPlanoRepository.Buscar(lp => lp.loc_id == codigoLocal);

            var retorno = new List<GrupoMenuDTO>();

            // Starts from every group whose grm_pai is null, ordered by grm_ordem; deeper groups
            // are reached only through the child-group loop below, so nesting beyond one level is
            // never loaded.
            var menus = _GrupoMenuRepository.Consultar(m => m.grm_pai == null).OrderBy(x => x.grm_ordem);

            PlanoItemPlanoRepository _PlanoItemPlanoRepository = new PlanoItemPlanoRepository(_Context);
            ItemMenuRepository _ItemMenuRepository = new ItemMenuRepository(_Context);

            foreach (var menu in menus.ToList())
            {
                var menuDTO = new GrupoMenuDTO();
                // acessoMenu belongs to the group but is overwritten by each direct item, so each
                // item's pagina uses the value just computed and the group ends with the result of
                // its last item; a group with no direct items keeps false.
                menuDTO.acessoMenu = false;
                menuDTO.titulo = menu.grm_descricao;
                menuDTO.pagina = "";
                menuDTO.classe = "sub-menu";
                menuDTO.classeAberta = "sub-menu toggled";
                menuDTO.icone = menu.grm_icone;
                menuDTO.ordemMenu = menu.grm_ordem;

                //Primeiro, adiciona todos os subMenus
                foreach (var item in _ItemMenuRepository.Consultar(i => i.grm_id == menu.grm_id).OrderBy(x => x.itm_ordem).ToList())
                {
                    

                    if (local != null)
                    {
                        PlanoItemPlano pip = _PlanoItemPlanoRepository.Buscar(pip1 => pip1.pla_id == local.pla_id && pip1.itp_id == item.itp_id);
                        // At this level a missing PlanoItemPlano row grants access, and only an
                        // existing row with pip_ativo false denies it. Example: no row gives true,
                        // so the item keeps itm_rota.
                        menuDTO.acessoMenu = pip == null || pip.pip_ativo;
                    }

                    menuDTO.subMenu.Add(new ItemMenuDTO()
                    {
                        itm_id = item.itm_id,
                        titulo = item.itm_descricao,
                        pagina = menuDTO.acessoMenu ? item.itm_rota : "#/melbetro/sem-acesso",
                        classe = "",
                        classeAberta = "",
                    });
                }

                //Depois adiciona os subGrupos
                foreach (var mPai in _GrupoMenuRepository.Consultar(pai => pai.grm_pai == menu.grm_id).ToList())
                {
                    // Child groups are added after the direct items, as ItemMenuDTO entries whose
                    // own subMenu holds their items; in this overload they are not sorted by
                    // grm_ordem.
                    var itemMenuDTO = new ItemMenuDTO();
                    itemMenuDTO.titulo = mPai.grm_descricao;
                    itemMenuDTO.pagina = "";
                    itemMenuDTO.classe = "sub-menu";
                    itemMenuDTO.classeAberta = "sub-menu toggled";

                    foreach (var item in _ItemMenuRepository.Consultar(i => i.grm_id == mPai.grm_id).OrderBy(x => x.itm_ordem).ToList())
                    {
                        var acessoMenu = false;

                        if (local != null)
                        {
                            PlanoItemPlano pip = _PlanoItemPlanoRepository.Buscar(pip1 => pip1.pla_id == local.pla_id && pip1.itp_id == item.itp_id);
                            // Unlike the direct items, a child-group item needs an existing,
                            // active row: a missing PlanoItemPlano row denies access and routes it
                            // to the no-access page.
                            acessoMenu = pip != null && pip.pip_ativo;
                        }

                        itemMenuDTO.subMenu.Add(new ItemMenuDTO()
                        {
                            itm_id = item.itm_id,
                            titulo = item.itm_descricao,
                            pagina = acessoMenu ? item.itm_rota : "#/melbetro/sem-acesso",
                            classe = "",
                            classeAberta = "",
                        });
                    }

                    menuDTO.subMenu.Add(itemMenuDTO);
                }

                retorno.Add(menuDTO);
            }

            // A whole root group is kept when its title or any direct subMenu title (item or child
            // group) contains the filter, after both sides are lowercased and stripped of accents;
            // items inside child groups are not searched. Example: filtro "Relatório" and title
            // "RELATORIOS" become "relatorio" and "relatorios", so the group matches.
            if (!string.IsNullOrEmpty(filtro))
            {
                // The result is a lazy Where over the built list, so the normalization runs again
                // each time the caller enumerates it.
                return retorno.Where(l => RemoveDiacritics(l.titulo.ToLower()).Contains(RemoveDiacritics(filtro.ToLower())) ||
                l.subMenu.Any(x => RemoveDiacritics(x.titulo.ToLower()).Contains(RemoveDiacritics(filtro.ToLower()))));
            }

            return retorno;
        }

        /// <summary>
        /// Builds the same tree, but the roots are the GrupoMenus linked to the GrupoModulo with id
        /// moduloId, whatever their grm_pai, and child groups are ordered by grm_ordem.
        /// </summary>
        public IEnumerable<GrupoMenuDTO> RetornaMenu(long codigoLocal, int moduloId, string filtro)
        {
            MelbeTroContext _Context = new MelbeTroContext();

            GrupoModuloRepository _GrupoModuloRepository = new GrupoModuloRepository(_Context);
            GrupoMenuRepository _GrupoMenuRepository = new GrupoMenuRepository(_Context);
            LocalPlanoRepository _LocalPlanoRepository = new LocalPlanoRepository(_Context);

            var local = _LocalPlanoRepository.Buscar(lp => lp.loc_id == codigoLocal);

            var retorno = new List<GrupoMenuDTO>();

            var gruposModulo = _GrupoModuloRepository.BuscarPorId(moduloId);
            // The GrupoMenus collection is loaded explicitly before the loop below iterates it.
            _GrupoModuloRepository.carregarDadosRelacionados(gruposModulo, "GrupoMenus");

            PlanoItemPlanoRepository _PlanoItemPlanoRepository = new PlanoItemPlanoRepository(_Context);
            ItemMenuRepository _ItemMenuRepository = new ItemMenuRepository(_Context);

            foreach (var menu in gruposModulo.GrupoMenus.ToList().OrderBy(x => x.grm_ordem))
            {
                var menuDTO = new GrupoMenuDTO();
                menuDTO.acessoMenu = false;
                menuDTO.titulo = menu.grm_descricao;
                menuDTO.pagina = "";
                menuDTO.classe = "sub-menu";
                menuDTO.classeAberta = "sub-menu toggled";
                menuDTO.icone = menu.grm_icone;
                menuDTO.ordemMenu = menu.grm_ordem;
                //Primeiro, adiciona todos os subMenus
                foreach (var item in _ItemMenuRepository.Consultar(i => i.grm_id == menu.grm_id).OrderBy(x => x.itm_ordem).ToList())
                {
                    

                    if (local != null)
                    {
                        PlanoItemPlano pip = _PlanoItemPlanoRepository.Buscar(pip1 => pip1.pla_id == local.pla_id && pip1.itp_id == item.itp_id);
                        menuDTO.acessoMenu = pip == null || pip.pip_ativo;
                    }

                    // Only direct items carry itm_icone here; items inside child groups are built
                    // without an icon.
                    menuDTO.subMenu.Add(new ItemMenuDTO()
                    {
                        itm_id = item.itm_id,
                        titulo = item.itm_descricao,
                        pagina = menuDTO.acessoMenu ? item.itm_rota : "#/melbetro/sem-acesso",
                        classe = "",
                        icone = item.itm_icone,
                        classeAberta = "",
                    });
                }

                //Depois adiciona os subGrupos
                foreach (var mPai in _GrupoMenuRepository.Consultar(pai => pai.grm_pai == menu.grm_id).ToList().OrderBy(x => x.grm_ordem))
                {
                    var itemMenuDTO = new ItemMenuDTO();
                    itemMenuDTO.titulo = mPai.grm_descricao;
                    itemMenuDTO.pagina = "";
                    itemMenuDTO.classe = "sub-menu";
                    itemMenuDTO.classeAberta = "sub-menu toggled";

                    foreach (var item in _ItemMenuRepository.Consultar(i => i.grm_id == mPai.grm_id).OrderBy(x => x.itm_ordem).ToList())
                    {
                       

                        var acessoMenu = false;

                        if (local != null)
                        {
                            PlanoItemPlano pip = _PlanoItemPlanoRepository.Buscar(pip1 => pip1.pla_id == local.pla_id && pip1.itp_id == item.itp_id);
                            acessoMenu = pip != null && pip.pip_ativo;
                        }

                        itemMenuDTO.subMenu.Add(new ItemMenuDTO()
                        {
                            itm_id = item.itm_id,
                            titulo = item.itm_descricao,
                            pagina = acessoMenu ? item.itm_rota : "#/melbetro/sem-acesso",
                            classe = "",
                            classeAberta = ""
                        });
                    }

                    menuDTO.subMenu.Add(itemMenuDTO);
                }

                retorno.Add(menuDTO);
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                return retorno.Where(l => RemoveDiacritics(l.titulo.ToLower()).Contains(RemoveDiacritics(filtro.ToLower())) ||
                l.subMenu.Any(x => RemoveDiacritics(x.titulo.ToLower()).Contains(RemoveDiacritics(filtro.ToLower()))));
            }

            return retorno;
        }

        /// <summary>
        /// Decomposes the text to FormD so an accented letter becomes its base letter plus a
        /// combining mark (UnicodeCategory.NonSpacingMark), drops those marks and recomposes to
        /// FormC. Example: "ação" becomes "acao".
        /// </summary>
        private string RemoveDiacritics(string text)
        {
            return new string(text
                                .Normalize(NormalizationForm.FormD)
                                .Where(ch => System.Globalization.CharUnicodeInfo.GetUnicodeCategory(ch) != System.Globalization.UnicodeCategory.NonSpacingMark)
                                .ToArray())
                                .Normalize(NormalizationForm.FormC);
        }
    }
}
