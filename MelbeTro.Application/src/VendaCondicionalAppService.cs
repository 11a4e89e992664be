/*
 * Application service for conditional sales (VendaCondicional) and their items, always scoped by a
 * location id (loc_id). Incluir, Editar and DevolucaoCondicional run inside a UnitOfWork whose
 * context is shared by every repository they create; they commit once at the end, and any
 * exception rolls back and is rethrown. Excluir, EditarSituacaoCondicional and
 * EditarStatusCondicional save through a single repository. Listings build raw SQL with positional
 * {n} placeholders, run by RepositoryBase.ComandoSql with a parameter list whose order must match
 * those indices. Imprimir lays out a PDF receipt with iTextSharp, and DownloadDados feeds the
 * location sync.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Data;
using System.Web;

namespace MelbeTro.Application
{
    public class VendaCondicionalAppService : EntidadeDownloadAppService, IVendaCondicionalAppService
    {
        /// <summary>
        /// Never assigned, so it stays 0, iTextSharp's normal style, while TextoNegrito is 1, the
        /// bold style. Both are passed as the style argument of every Font in Imprimir.
        /// </summary>
        private int TextoRegular;
        /// <summary>
        /// Recreated, opened and closed within each Imprimir call.
        /// </summary>
        private Document DocumentoPdf;
        /// <summary>
        /// Used only by EditarStatusCondicional; every other method opens its own MelbeTroContext
        /// or UnitOfWork.
        /// </summary>
        private MelbeTroContext _contexto;
        /// <summary>
        /// Only its BaseFont is used: each paragraph builds a new Font from it with its own size
        /// and style.
        /// </summary>
        private Font arial = FontFactory.GetFont("Arial");
        private int TextoNegrito = 1;
        /// <summary>
        /// Provides the logo image that heads the receipt in Imprimir.
        /// </summary>
        private EmpresaAppService empresaAppService = new EmpresaAppService(null);

        public VendaCondicionalAppService(MelbeTroContext contexto = null)
        {
            // A caller can pass its own context so that EditarStatusCondicional writes into it;
            // with none, a fresh context is created.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public MelbeTro.Domain.Entities.VendaCondicional BuscarCondicional(long codigoLocal, long IdCondicional)
        {
            // Same filter as Buscar, loc_id plus vnc_id, so an id from another location is not
            // found.
            var _repositorio = new VendaCondicionalRepository(new MelbeTroContext());
            var vendacondicional = _repositorio.Buscar(c => c.loc_id == codigoLocal && c.vnc_id == IdCondicional);
            // Loads the VendaCondicionalItens navigation, so callers get the items together with
            // the header.
            _repositorio.carregarDadosRelacionados(vendacondicional, "VendaCondicionalItens");
            return vendacondicional;
        }

        public MelbeTro.Domain.Entities.VendaCondicional Buscar(long codigoLocal, long IdCondicional)
        {
            var _repositorio = new VendaCondicionalRepository(new MelbeTroContext());
            // Filtering by loc_id as well as vnc_id keeps a caller from reading another location's
            // sale by id.
            return _repositorio.Buscar(c => c.loc_id == codigoLocal && c.vnc_id == IdCondicional);
        }

        public MelbeTro.Domain.Entities.VendaCondicional BuscarPorNumero(long codigoLocal, string numeroCondicional)
        {
            var _repositorio = new VendaCondicionalRepository(new MelbeTroContext());
            // vnc_numero is text; numbers generated by Incluir look like '42N'.
            return _repositorio.Buscar(c => c.loc_id == codigoLocal && c.vnc_numero == numeroCondicional);
        }

        public MelbeTro.Domain.Entities.VendaCondicional Editar(long codigoLocal, MelbeTro.Domain.DTO.API.VendaCondicional condicional)
        {
            // All repositories below share unitOfWork.contexto. The header edit and each item
            // change are saved as they go, and the whole set is committed only at the end.
            using (var unitOfWork = new UnitOfWork())
            {
                try
                {
                    var _repositorio = new VendaCondicionalRepository(unitOfWork.contexto);
                    long id = condicional.vnc_id;
                    var vendacondicionalorig = _repositorio.BuscarPorId(id);

                    // The record must exist and belong to codigoLocal; the location always comes
                    // from the argument, never from the DTO.
                    if (vendacondicionalorig == null)
                    {
                        throw new Exception("Registro de venda condicional não encontrado");
                    }
                    if (vendacondicionalorig.loc_id != codigoLocal)
                    {
                        throw new Exception("O registro de venda condicional não pertence ao local");
                    }

                    DateTime? dataEntrega;
                    dataEntrega = null;

                    // A scheduled delivery is converted with ToLocalTime. Without one, the stored
                    // date is cleared to null by SetVnc_EntregaAgendada below.
                    if (condicional.vnc_entregaagendada.HasValue)
                    {
                        dataEntrega = condicional.vnc_entregaagendada;
                        dataEntrega = dataEntrega.Value.ToLocalTime();
                    }
                    // A cli_id of 0 or less keeps the current client. Seller, address, delivery
                    // flag, phone and notes are always overwritten from the DTO.
                    if (condicional.cli_id > 0)
                    {
                        vendacondicionalorig.SetCli_Id(condicional.cli_id);
                    }
                    vendacondicionalorig.SetVen_Id(condicional.ven_id);
                    vendacondicionalorig.SetVnc_EnderecoEntrega(condicional.vnc_enderecoentrega);
                    vendacondicionalorig.SetVnc_LevarParaCliente(condicional.vnc_levarparacliente);
                    // A return deadline is required here: .Value on a null vnc_prazoretorno throws
                    // and rolls back. The date is also stored without the ToLocalTime conversion
                    // that Incluir applies.
                    vendacondicionalorig.SetVnc_PrazoRetorno(condicional.vnc_prazoretorno.Value);
                    vendacondicionalorig.SetVnc_EntregaAgendada(dataEntrega);
                    vendacondicionalorig.SetVnc_TelefoneCliente(condicional.vnc_telefonecliente);
                    vendacondicionalorig.SetVnc_Observacao(condicional.vnc_observacao);

                    // The situation keeps its stored value unless the DTO sends vnc_situacao,
                    // which is cast straight to SituacaoVendaCondicional.
                    var situacao = (SituacaoVendaCondicional)vendacondicionalorig.vnc_situacao;

                    if (condicional.vnc_situacao != null)
                    {
                        situacao = (SituacaoVendaCondicional)condicional.vnc_situacao.Value;
                    }

                    vendacondicionalorig.SetVnc_Situacao(situacao);
                    _repositorio.Editar(vendacondicionalorig);
                    // The header is saved before the items, but it stays inside the same unit of
                    // work, so a later item error still rolls it back.
                    _repositorio.Salvar();

                    var _repositorioItens = new VendaCondicionalItemRepository(unitOfWork.contexto);

                    // Items are upserted: ones with vci_id are updated in place and ones without
                    // are inserted. Stored items missing from the DTO are left untouched, whereas
                    // DevolucaoCondicional replaces them all.
                    foreach (MelbeTro.Domain.DTO.API.VendaCondicionalItem itemvenda in condicional.itens)
                    {
                        // Reset for every item, so a null vci_devolvido saves as 0 returned, never
                        // as the previous item's value.
                        decimal devolvido = 0;
                        var _repositorioItemCondicional = new VendaCondicionalItemRepository(unitOfWork.contexto);

                        if (itemvenda.vci_id != null)
                        {
                            if (itemvenda.vci_devolvido != null)
                            {
                                devolvido = itemvenda.vci_devolvido.Value;
                            }

                            var itemNotaOriginal = _repositorioItemCondicional.BuscarPorId(itemvenda.vci_id.Value);

                            // An item id that is unknown or belongs to another sale aborts the
                            // whole edit, undoing the header changes saved above.
                            if (itemNotaOriginal == null || itemNotaOriginal.vnc_id != id)
                            {
                                throw new Exception("O item não pertence ao registro de venda condicional");
                            }

                            // Only unit price, returned amount and quantity change; product, grid
                            // and sequence of an existing item are kept.
                            itemNotaOriginal.SetVci_ValorUn(itemvenda.vci_valorun);
                            itemNotaOriginal.SetVci_Devolvido(devolvido);
                            itemNotaOriginal.SetVci_Quantidade(itemvenda.vci_quantidade);

                            _repositorioItemCondicional.Editar(itemNotaOriginal);
                            _repositorioItemCondicional.Salvar();
                        }
                        else
                        {
                            if (itemvenda.vci_devolvido != null)
                            {
                                devolvido = itemvenda.vci_devolvido.Value;
                            }
                            // New items take the header id together with the DTO's product, grid,
                            // sequence, quantity, unit price and returned amount.
                            var criarVendaCondicional = new MelbeTro.Domain.Entities.VendaCondicionalItem(id, itemvenda.pro_id, itemvenda.prg_id, itemvenda.vci_sequencia, itemvenda.vci_quantidade, itemvenda.vci_valorun, devolvido);
                            _repositorioItemCondicional.Inserir(criarVendaCondicional);
                            _repositorioItemCondicional.Salvar();
                        }
                    }
                    // Reached only after every item has been saved, so the edit commits as a
                    // whole.
                    unitOfWork.Commit();
                    return vendacondicionalorig;
                }
                catch (Exception e)
                {
                    unitOfWork.Rollback();
                    // After the rollback the same exception goes back to the caller.
                    throw e;
                }
            }
        }

        public MelbeTro.Domain.Entities.VendaCondicional DevolucaoCondicional(long codigoLocal, long codigoCondicional, List<MelbeTro.Domain.DTO.API.VendaCondicionalItem> itensCond)
        {
            // Records returns by replacing the item list. All stored items of the sale are
            // deleted, and itensCond is inserted fresh, each with its own returned quantity. The
            // sale becomes Cancelada when every item is fully returned.
            using (var unitOfWork = new UnitOfWork())
            {
                try
                {
                    var _repositorio = new VendaCondicionalRepository(unitOfWork.contexto);
                    var _repositorioItemCondicional = new VendaCondicionalItemRepository(unitOfWork.contexto);

                    var vendaCondicionalOriginal = _repositorio.BuscarPorId(codigoCondicional);

                    if (vendaCondicionalOriginal == null)
                    {
                        throw new Exception("Registro de venda condicional não encontrado");
                    }
                    // Same existence and location checks as Editar; both throw and roll back
                    // before any item is touched.
                    if (vendaCondicionalOriginal.loc_id != codigoLocal)
                    {
                        throw new Exception("O registro de venda condicional não pertence ao local");
                    }

                    var vendaCondicionalItens = _repositorioItemCondicional.Consultar(i => i.vnc_id == codigoCondicional);

                    // Starts true and drops to false as soon as one item still has a quantity
                    // above its returned amount.
                    bool itensDevolvidos = true;

                    // Deletions are saved before the inserts but remain inside the unit of work,
                    // so a failed insert restores the old items on rollback.
                    if (vendaCondicionalItens.Count() > 0)
                    {
                        foreach (var item in vendaCondicionalItens)
                        {
                            _repositorioItemCondicional.Deletar(item);
                        }
                        _repositorioItemCondicional.Salvar();
                    }

                    // An empty itensCond leaves the sale with no items and its situation
                    // unchanged, because the Cancelada check sits inside this block.
                    if (itensCond.Count > 0)
                    {
                        foreach (MelbeTro.Domain.DTO.API.VendaCondicionalItem itemCondicional in itensCond)
                        {
                            var _repositorioItemCond = new VendaCondicionalItemRepository(unitOfWork.contexto);
                            decimal devolvido = 0;
                            if (itemCondicional.vci_devolvido != null)
                            {
                                devolvido = itemCondicional.vci_devolvido.Value;
                            }

                            // verificando se os itens da condicional foram todos devolvidos
                            if (itemCondicional.vci_quantidade > devolvido)
                            {
                                itensDevolvidos = false;
                            }

                            // The returned amount is stored per item; a null vci_devolvido counts
                            // as 0, so that item is treated as not returned.
                            var criarVendaCondicional = new MelbeTro.Domain.Entities.VendaCondicionalItem(codigoCondicional, itemCondicional.pro_id, itemCondicional.prg_id, itemCondicional.vci_sequencia, itemCondicional.vci_quantidade, itemCondicional.vci_valorun, devolvido);

                            _repositorioItemCond.Inserir(criarVendaCondicional);
                            _repositorioItemCond.Salvar();
                        }

                        // Worked example: items (quantidade 2, devolvido 2) and (1, 1) keep
                        // itensDevolvidos true, so the sale becomes Cancelada. With (2, 1) as one
                        // of them, the current situation stays.
                        if (itensDevolvidos)
                        {
                            var situacao = SituacaoVendaCondicional.Cancelada;

                            vendaCondicionalOriginal.SetVnc_Situacao(situacao);
                        }
                    }

                    // The header is saved even when its situation did not change.
                    _repositorio.Editar(vendaCondicionalOriginal);
                    _repositorio.Salvar();
                    unitOfWork.Commit();

                    return vendaCondicionalOriginal;
                }
                catch (Exception e)
                {
                    unitOfWork.Rollback();
                    throw e;
                }
            }
        }

        /// <summary>
        /// Deletes a sale and then its header. The header is removed only when
        /// VendaCondicionalItemAppService.Excluir reports true for the items, and the method
        /// returns true either way once the location checks pass.
        /// </summary>
        public bool Excluir(long codigoLocal, long id)
        {
            var _repositorioVendaCondicional = new VendaCondicionalRepository(new MelbeTroContext());

            var vendaCondicionalOriginal = _repositorioVendaCondicional.BuscarPorId(id);

            if (vendaCondicionalOriginal == null)
            {
                // A missing id throws instead of returning false.
                throw new Exception("Registro de venda condicional não encontrado para realizar a exclusão");
            }
            else
            {
                //não deletar se a loja for diferente
                if (vendaCondicionalOriginal.loc_id != codigoLocal)
                {
                    throw new Exception("O registro de venda condicional não pertence ao local");
                }
            }

            var appItem = new VendaCondicionalItemAppService();

            if (appItem.Excluir(vendaCondicionalOriginal.vnc_id))
            {
                _repositorioVendaCondicional.Deletar(vendaCondicionalOriginal);
                // Commit only follows the header deletion, which is not part of any unit of work
                // shared with the item removal.
                _repositorioVendaCondicional.Commit();
            }

            return true;
        }

        /// <summary>
        /// Creates a sale and its items inside one unit of work. It fills defaults for number,
        /// dates, address and situation before building the entity.
        /// </summary>
        public MelbeTro.Domain.Entities.VendaCondicional Incluir(long codigoLocal, MelbeTro.Domain.DTO.API.VendaCondicional condicional)
        {
            using (var unitOfWork = new UnitOfWork())
            {
                try
                {
                    var _repositorio = new VendaCondicionalRepository(unitOfWork.contexto);

                    var numero = condicional.vnc_numero;
                    // Without a number, one is derived from this location's sale count: 41
                    // existing sales give '42N'. Numbers removed by Excluir lower the count, so a
                    // number can repeat.
                    if (String.IsNullOrEmpty(numero))
                    {
                        var tendacondicional = _repositorio.Consultar(c => c.loc_id == codigoLocal);
                        numero = ((tendacondicional.Count() + 1).ToString()) + "N";
                    }

                    // Defaults: no delivery address, return deadline and launch date of now, no
                    // scheduled delivery, and situation Pendente.
                    string endereco = "";
                    DateTime dataRetorno = DateTime.Now;
                    DateTime dataLancamento = DateTime.Now;
                    DateTime? dataEntrega;
                    dataEntrega = null;

                    SituacaoVendaCondicional situacao = SituacaoVendaCondicional.Pendente;

                    // Incoming dates are converted with ToLocalTime before storage.
                    if (condicional.vnc_prazoretorno != null)
                    {
                        dataRetorno = condicional.vnc_prazoretorno.Value;
                        dataRetorno = dataRetorno.ToLocalTime();
                    }

                    if (condicional.vnc_datalancamento != null)
                    {
                        dataLancamento = condicional.vnc_datalancamento.Value.ToLocalTime();
                    }

                    // Delivery to the client is the only case where the address and scheduled date
                    // are kept, and it switches the default situation to AguardandoEntrega.
                    // Otherwise the DTO's address is discarded.
                    if (condicional.vnc_levarparacliente)
                    {
                        endereco = condicional.vnc_enderecoentrega;

                        if (condicional.vnc_entregaagendada.HasValue)
                        {
                            dataEntrega = condicional.vnc_entregaagendada;
                            dataEntrega = dataEntrega.Value.ToLocalTime();
                        }
                        situacao = SituacaoVendaCondicional.AguardandoEntrega;
                    }

                    if (condicional.vnc_situacao != null)
                    {
                        // An explicit vnc_situacao overrides both Pendente and AguardandoEntrega.
                        situacao = (SituacaoVendaCondicional)condicional.vnc_situacao.Value;
                    }

                    //Transforma a string da assinatura em base64 para bytes caso ela exista, se nao será null
                    byte[] imagem = null;

                    if (!String.IsNullOrEmpty(condicional.vnc_imagemassinaturacliente))
                    {
                        // Text that is not valid Base64 makes FromBase64String throw, which rolls
                        // back the whole insert.
                        imagem = System.Convert.FromBase64String(condicional.vnc_imagemassinaturacliente);
                    }

                    MelbeTro.Domain.Entities.VendaCondicional criarVendaCondicional = new MelbeTro.Domain.Entities.VendaCondicional(codigoLocal, condicional.ven_id, condicional.cli_id, numero, dataLancamento, dataRetorno, condicional.vnc_levarparacliente, dataEntrega, endereco, condicional.vnc_telefonecliente, condicional.vnc_observacao, situacao, imagem);

                    _repositorio.Inserir(criarVendaCondicional);
                    _repositorio.Salvar();

                    // vnc_id is read only after Salvar, and every item below is linked to it.
                    long vendaCondicionalId = criarVendaCondicional.vnc_id;

                    // A null itens list throws here, after the header was saved, and the rollback
                    // undoes it.
                    if (condicional.itens.Count > 0)
                    {
                        foreach (MelbeTro.Domain.DTO.API.VendaCondicionalItem itemNota in condicional.itens)
                        {
                            var _repositorioItemVenda = new VendaCondicionalItemRepository(unitOfWork.contexto);
                            // New items always start with 0 returned, whatever vci_devolvido the
                            // DTO carries.
                            var criarVendaCondicionalItem = new MelbeTro.Domain.Entities.VendaCondicionalItem(vendaCondicionalId, itemNota.pro_id, itemNota.prg_id, itemNota.vci_sequencia, itemNota.vci_quantidade, itemNota.vci_valorun, 0);

                            _repositorioItemVenda.Inserir(criarVendaCondicionalItem);
                            _repositorioItemVenda.Salvar();
                        }
                    }
                    unitOfWork.Commit();
                    return criarVendaCondicional;
                }
                catch (Exception e)
                {
                    unitOfWork.Rollback();
                    throw e;
                }
            }
        }

        public IQueryable<VendaCondicionalDTO> Listar(long codigoLocal, string filtro = null, DateTime? dataInicial = null, DateTime? dataFinal = null, string situacao = null, string dataRetorno = null, long? produtoId = null, long? vendedorId = null, string filtroAdicional = null)
        {
            LocalRepository _repositorioLocal = new LocalRepository(new MelbeTroContext());
            // The location's emp_id limits the client's Pessoa to the same company; an unknown
            // codigoLocal throws here.
            var emp_id = _repositorioLocal.BuscarPorId(codigoLocal).emp_id;
            _repositorioLocal.Dispose();

            RepositoryBase<VendaCondicionalDTO> _repositorio = new RepositoryBase<VendaCondicionalDTO>(new MelbeTroContext());

            // Placeholder order: {0} emp_id and {1} codigoLocal; then, only when filtro is given,
            // {2} the digits pattern and {3} the text pattern. Every later filter uses
            // parameters.Count - 1 as its index, so it follows whatever came before.
            var parameters = new List<object>();

            parameters.Add(emp_id);
            parameters.Add(codigoLocal);

            // vnc_totalitens sums the full quantity of items not yet fully returned (devolvido <
            // quantidade), while vnc_valortotal prices only the outstanding part of every item. An
            // item of 3 units at 10 with 1 returned adds 3 to totalitens and 20 to valortotal.
            string sqlInicial = "select VendaCondicional.*, Pessoa.pes_nome as cli_nome, (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = VendaCondicional.loc_id \r\n                        and Vendedor.ven_id = VendaCondicional.ven_id and Pessoa.pes_id = Vendedor.pes_id) as ven_nome,  coalesce((select sum(VendaCondicionalItem.vci_quantidade) \r\n                        from VendaCondicionalItem where VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id and VendaCondicionalItem.vci_devolvido < VendaCondicionalItem.vci_quantidade),0) as vnc_totalitens, \r\n                        (select sum((VendaCondicionalItem.vci_valorun * (VendaCondicionalItem.vci_quantidade - VendaCondicionalItem.vci_devolvido))) from VendaCondicionalItem where VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id) as vnc_valortotal from VendaCondicional \r\n                        inner join Cliente on (Cliente.cli_id = VendaCondicional.cli_id) \r\n                        inner join Pessoa on (Pessoa.pes_id = Cliente.pes_id and Pessoa.emp_id = {0}) \r\n                        left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id) \r\n                        left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id) \r\n                        where VendaCondicional.loc_id = {1}";

            if (!String.IsNullOrEmpty(filtro))
            {
                // {2} is TextoHelper.RetornaNumeros of the filter plus '%', a prefix match used
                // for CPF and CNPJ. When that result is empty the parameter is '', which ilike
                // matches only against empty values.
                parameters.Add(!String.IsNullOrEmpty(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro)) ? MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro) + "%" : "");
                parameters.Add("%" + filtro + "%");
                // Number, client names, fantasy name and nickname use the text pattern {3}. The
                // client code is compared numerically with the filter's digits, written into the
                // SQL text.
                sqlInicial += " and (VendaCondicional.vnc_numero ilike {3} or pessoa.pes_nome ilike {3} or pessoafisica.pef_cpf ilike {2} \r\n                        or pessoajuridica.pej_cnpj ilike {2} or pessoajuridica.pej_nomefantasia ilike {3} or pessoafisica.pef_apelido ilike {3} \r\n                        or Cliente.cli_codigo = " + System.Convert.ToInt64(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro));
                // The closing parenthesis ends the OR group opened above, adding the seller name
                // as one more alternative.
                sqlInicial += " or (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = VendaCondicional.loc_id and Vendedor.ven_id = VendaCondicional.ven_id and Pessoa.pes_id = Vendedor.pes_id) ilike {3})";
            }

            if (!dataInicial.HasValue)
            {
                // Without a start date the range begins at new DateTime(), the year-1 value, so in
                // practice there is no lower bound.
                dataInicial = new DateTime().ToLocalTime();
            }

            parameters.Add(dataInicial);
            // Both bounds compare dates only, so a sale launched at any time on dataFinal's day is
            // included.
            sqlInicial += " and cast(VendaCondicional.vnc_datalancamento as date) >= cast({" + (parameters.Count - 1) + "} as date)";

            if (!dataFinal.HasValue)
            {
                // Without an end date, DateTime.MaxValue leaves the range open on that side.
                dataFinal = DateTime.MaxValue;
            }
            parameters.Add(dataFinal);
            sqlInicial += " and cast(VendaCondicional.vnc_datalancamento as date) <= cast({" + (parameters.Count - 1) + "} as date)";

            // situacao is a comma list. Each non-empty part goes through RetornaNumeros and is
            // written into an in list, so empty parts such as the middle of '0,,1' are skipped.
            if (!String.IsNullOrEmpty(situacao))
            {
                string listaSituacoesParaFiltrar = null;

                foreach (string sit in situacao.Split(','))
                {
                    if (!String.IsNullOrEmpty(sit))
                    {
                        if (!String.IsNullOrEmpty(listaSituacoesParaFiltrar))
                        {
                            listaSituacoesParaFiltrar += ",";
                        }
                        listaSituacoesParaFiltrar += MelbeTro.Helpers.TextoHelper.RetornaNumeros(sit);
                    }
                }
                sqlInicial += " and VendaCondicional.vnc_situacao in (" + listaSituacoesParaFiltrar + ")";
            }
            else
            {
                // With no situation filter, Cancelada and Concluida sales are hidden;
                // ListarPorVendedor has no such default.
                int cancelada = Convert.ToInt32(SituacaoVendaCondicional.Cancelada);
                int fechada = Convert.ToInt32(SituacaoVendaCondicional.Concluida);
                sqlInicial += " and VendaCondicional.vnc_situacao <> " + cancelada + "  and vendaCondicional.vnc_situacao <> " + fechada;
            }

            if (!String.IsNullOrEmpty(dataRetorno))
            {
                // dataRetorno arrives as text and is converted by
                // DataHelpers.RetornaDataComHoraAtual. The return deadline must fall on or before
                // it.
                parameters.Add(MelbeTro.Helpers.DataHelpers.RetornaDataComHoraAtual(dataRetorno));
                sqlInicial += " and VendaCondicional.vnc_prazoretorno <= {" + (parameters.Count - 1) + "}";
            }

            if (produtoId != null && produtoId > 0)
            {
                parameters.Add(produtoId);
                // exists keeps one row per sale, however many of its items match the product.
                sqlInicial += " and exists (select VendaCondicionalItem.pro_id from VendaCondicionalItem where VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id and VendaCondicionalItem.pro_id = {" + (parameters.Count - 1) + "})";
            }

            if (vendedorId != null && vendedorId > 0)
            {
                // vendedorId is appended as a literal, not as a placeholder, so the parameter list
                // and the indices of later filters are unchanged.
                sqlInicial += " and VendaCondicional.ven_id =" + vendedorId;
            }

            if (!String.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService filtrosApp = new FuncoesFiltrosAdicionaisAppService();
                // The additional-filter clause is appended last, after all placeholder numbering
                // is done.
                sqlInicial += filtrosApp.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            return _repositorio.ComandoSql(sqlInicial, parameters);
        }

        public IQueryable<VendaCondicionalItemDTO> ListarItens(long codigoLocal, long vendaCondicionalId, bool listarTodos)
        {
            // Ownership check: a sale outside codigoLocal yields an empty list instead of an
            // error.
            if (new VendaCondicionalRepository(new MelbeTroContext()).Buscar(c => c.loc_id == codigoLocal && c.vnc_id == vendaCondicionalId) == null)
            {
                return new List<VendaCondicionalItemDTO>().AsQueryable();
            }

            var _repositorio = new RepositoryBase<VendaCondicionalItemDTO>(new MelbeTroContext());
            var parameters = new List<object>();

            // The only parameter, so vendaCondicionalId is {0} in both WHERE variants.
            parameters.Add(vendaCondicionalId);

            var sql = @"select VendaCondicionalItem.*, Produto.pro_codigo, Produto.pro_ean,ProdutoGrade.prg_ean, Produto.pro_referencia, Produto.pro_descricao, Produto.pro_modelo 
                            from VendaCondicionalItem 
                            inner join Produto on (Produto.pro_id = VendaCondicionalItem.pro_id)
                            left join ProdutoGrade on (VendaCondicionalItem.prg_id = ProdutoGrade.prg_id) ";

            if (listarTodos)
            {
                sql += " where VendaCondicionalItem.vnc_id = {0}";
            }
            else
            {
                // listarTodos false keeps only items with quantity still out, where devolvido <
                // quantidade.
                sql += " where VendaCondicionalItem.vci_devolvido < VendaCondicionalItem.vci_quantidade and VendaCondicionalItem.vnc_id = {0}";
            }

            var vendaCondicionalItens = _repositorio.ComandoSql(sql, parameters);
            List<VendaCondicionalItemDTO> listaItens = new List<VendaCondicionalItemDTO>();

            // Items with a grid variant (prg_id) get their ModalidadeGrade attributes through one
            // extra query each; items without one are added as they came.
            foreach (VendaCondicionalItemDTO cond in vendaCondicionalItens)
            {
                if (cond.prg_id != null)
                {
                    cond.atributos = new List<AtributosGradeProdutoDTO>();

                    var _repositorioAtributos = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
                    // prg_id is written into the SQL as a number and no parameter list is passed.
                    var queryAtributos = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) where produto_modalidadegrade.prg_id =" + cond.prg_id;

                    var registrosParaAdicionar = _repositorioAtributos.ComandoSql(queryAtributos).ToList();

                    foreach (AtributosGradeProdutoDTO atrib in registrosParaAdicionar)
                    {
                        // Each attribute is copied into a fresh DTO that carries only mgp_id and
                        // mgp_descricao.
                        AtributosGradeProdutoDTO atributo = new AtributosGradeProdutoDTO();
                        atributo.mgp_id = atrib.mgp_id;
                        atributo.mgp_descricao = atrib.mgp_descricao;
                        cond.atributos.Add(atributo);
                    }
                    listaItens.Add(cond);
                }
                else
                {
                    listaItens.Add(cond);
                }
            }
            // The items are already held in a list, so the returned IQueryable no longer reaches
            // the database.
            return listaItens.AsQueryable();
        }

        public IQueryable<VendaCondicionalDTO> ListarPorVendedor(long codigoLocal, long codigoVendedor, string filtro = null, DateTime? dataInicial = null, DateTime? dataFinal = null, string situacao = null, string dataRetorno = null, long? produtoId = null)
        {
            LocalRepository _repositorioLocal = new LocalRepository(new MelbeTroContext());
            // The company id comes from the location, as in Listar.
            var emp_id = _repositorioLocal.BuscarPorId(codigoLocal).emp_id;
            _repositorioLocal.Dispose();

            RepositoryBase<VendaCondicionalDTO> _repositorio = new RepositoryBase<VendaCondicionalDTO>(new MelbeTroContext());

            var parameters = new List<object>();

            parameters.Add(emp_id);
            parameters.Add(codigoLocal);
            // Placeholders: {0} emp_id, {1} codigoLocal and {2} codigoVendedor, so the filter
            // patterns here are {3} and {4}, one higher than in Listar.
            parameters.Add(codigoVendedor);

            // Unlike Listar, vnc_totalitens counts item rows and vnc_valortotal prices full
            // quantities, ignoring returns. An item of 3 units at 10 with 1 returned counts 1 and
            // adds 30.
            string sqlInicial = "select VendaCondicional.*, Pessoa.pes_nome as cli_nome, (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = VendaCondicional.loc_id \r\n                           and Vendedor.ven_id = VendaCondicional.ven_id and Pessoa.pes_id = Vendedor.pes_id) as ven_nome, (select count(VendaCondicionalItem.vci_id) \r\n                           from VendaCondicionalItem where VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id) as vnc_totalitens, \r\n                           (select sum((VendaCondicionalItem.vci_valorun * VendaCondicionalItem.vci_quantidade)) from VendaCondicionalItem where VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id) as vnc_valortotal from VendaCondicional \r\n                           inner join Cliente on (Cliente.cli_id = VendaCondicional.cli_id) \r\n                           inner join Pessoa on (Pessoa.pes_id = Cliente.pes_id and Pessoa.emp_id = {0})\r\n                           left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)\r\n                           left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id)\r\n                           where VendaCondicional.loc_id = {1} and VendaCondicional.ven_id = {2}";

            if (!String.IsNullOrEmpty(filtro))
            {
                parameters.Add(!String.IsNullOrEmpty(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro)) ? MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro) + "%" : "");
                parameters.Add("%" + filtro + "%");
                // Same filter columns as Listar, shifted to {3} for digits and {4} for text.
                sqlInicial += " and (VendaCondicional.vnc_numero ilike {4} or pessoa.pes_nome ilike {4} or pessoafisica.pef_cpf ilike {3} \r\n                        or pessoajuridica.pej_cnpj ilike {3} or pessoajuridica.pej_nomefantasia ilike {4} or pessoafisica.pef_apelido ilike {4} \r\n                        or Cliente.cli_codigo = " + Convert.ToInt64(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro));
                sqlInicial += " or (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = VendaCondicional.loc_id and Vendedor.ven_id = VendaCondicional.ven_id and Pessoa.pes_id = Vendedor.pes_id) ilike {4})";
            }

            if (!dataInicial.HasValue)
            {
                dataInicial = new DateTime().ToLocalTime();
            }

            parameters.Add(dataInicial);
            // Unlike Listar, both bounds compare full timestamps, so a dataFinal at midnight
            // leaves out later sales from that same day.
            sqlInicial += " and VendaCondicional.vnc_datalancamento >= {" + (parameters.Count - 1) + "}";

            if (!dataFinal.HasValue)
            {
                dataFinal = DateTime.MaxValue;
            }
            parameters.Add(dataFinal);
            sqlInicial += " and VendaCondicional.vnc_datalancamento <= {" + (parameters.Count - 1) + "}";

            // With no situation filter every situation is returned, including Cancelada and
            // Concluida; there is also no additional-filter or seller clause here.
            if (!String.IsNullOrEmpty(situacao))
            {
                string listaSituacoesParaFiltrar = null;
                foreach (string sit in situacao.Split(','))
                {
                    if (!String.IsNullOrEmpty(sit))
                    {
                        if (!String.IsNullOrEmpty(listaSituacoesParaFiltrar))
                        {
                            listaSituacoesParaFiltrar += ",";
                        }
                        listaSituacoesParaFiltrar += MelbeTro.Helpers.TextoHelper.RetornaNumeros(sit);
                    }
                }
                sqlInicial += " and VendaCondicional.vnc_situacao in (" + listaSituacoesParaFiltrar + ")";
            }

            if (!String.IsNullOrEmpty(dataRetorno))
            {
                parameters.Add(MelbeTro.Helpers.DataHelpers.RetornaDataComHoraAtual(dataRetorno));
                sqlInicial += " and VendaCondicional.vnc_prazoretorno <= {" + (parameters.Count - 1) + "}";
            }

            if (produtoId != null && produtoId > 0)
            {
                parameters.Add(produtoId);
                sqlInicial += " and exists (select VendaCondicionalItem.pro_id from VendaCondicionalItem where VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id and VendaCondicionalItem.pro_id = {" + (parameters.Count - 1) + "})";
            }
            return _repositorio.ComandoSql(sqlInicial, parameters);
        }

        public IEnumerable<VendaCondicionalEvolucaoDTO> ListarEvolucaoVendaCondicional(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            // Counts sales per launch date for one location. dataInicial, dataFinal and
            // codigoLocal are interpolated into the SQL text, so the dates appear in the current
            // culture's DateTime format, and no defaults are applied when they are null.
            var sql = "select cast(VendaCondicional.vnc_datalancamento as date) as vnc_datalancamento,\r\n                           count(VendaCondicional.vnc_id) as totalVendasCondicional " +
            $"from VendaCondicional where cast(VendaCondicional.vnc_datalancamento as date) between '{dataInicial}' " +
            $"and '{dataFinal}' and loc_id = {codigoLocal} " +
            "group by cast(vnc_datalancamento as date)";

            var repositorio = new RepositoryBase<VendaCondicionalEvolucaoDTO>(new MelbeTroContext());

            // Called without a parameter list, since everything is already in the text.
            return repositorio.ComandoSql(sql);
        }

        public override MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var _repositorio = new VendaCondicionalRepository(new MelbeTroContext());
            var parameters = new List<object>();

            //consultar o registros gerados no local atual - nao mandar o que o local enviou 

            parameters.Add(codigoLocal);
            // Only sales launched within the last 365 days, current_date - 365 in the database's
            // date arithmetic, are sent.
            var sql = "select * from vendacondicional where vendacondicional.loc_id = {0} and vnc_datalancamento > (current_date - 365) ";

            // Incremental download: with dataSincro, only rows whose data_sincro is later are
            // returned; without it, the whole 365-day window is sent.
            if (dataSincro != null)
            {
                parameters.Add(dataSincro);
                sql += " AND vendacondicional.data_sincro > {1}";
            }
            // Paging is delegated to ComandoSqlPaginacao with pagina and nroRegistros, and the
            // result carries both the page and the total count.
            var registros = _repositorio.ComandoSqlPaginacao(sql, parameters, pagina, nroRegistros, "+VNC_ID");

            return new MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO() { dados = registros.dados.AsEnumerable().AsQueryable(), total = registros.total };
        }

        public bool EditarSituacaoCondicional(long codigoLocal, dynamic dadosVendaCondicional)
        {
            var _repositorio = new VendaCondicionalRepository(new MelbeTroContext());
            // The payload is read through its string indexer, so vnc_id must be present and
            // convertible to long.
            long codigoVendaCondicional = dadosVendaCondicional["vnc_id"];

            // First() throws InvalidOperationException when no sale with this vnc_id exists in
            // codigoLocal.
            var vendacondicional = _repositorio.Consultar(c => c.loc_id == codigoLocal && c.vnc_id == codigoVendaCondicional).First();

            if (vendacondicional != null)
            {
                // Defaults to Concluida; a non-null vnc_situacao in the payload overrides it
                // through a cast.
                SituacaoVendaCondicional situacao = SituacaoVendaCondicional.Concluida;

                if (dadosVendaCondicional["vnc_situacao"] != null)
                {
                    situacao = (SituacaoVendaCondicional)dadosVendaCondicional["vnc_situacao"];
                }
                vendacondicional.SetVnc_Situacao(situacao);
                _repositorio.Editar(vendacondicional);
                _repositorio.Commit();
            }
            // Returns true whenever no exception was raised.
            return true;
        }

        public VendaCondicional BuscarPorId(long IdCondicional)
        {
            var _repositorio = new VendaCondicionalRepository(new MelbeTroContext());
            // Not scoped by location, unlike Buscar and BuscarCondicional.
            return _repositorio.Buscar(vc => vc.vnc_id == IdCondicional);
        }

        public MelbeTro.Domain.DTO.ClienteCRM.CondicionalDTO RetornaDadosCondicionais(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var _repositorio = new RepositoryBase<MelbeTro.Domain.DTO.ClienteCRM.CondicionalDTO>(new MelbeTroContext());
            var parameters = new List<object>();

            // Parameter order sets the placeholders: {0} empresa, {1} local, {2} pessoa, {3} start
            // and {4} end.
            parameters.Add(codigoEmpresa);
            parameters.Add(codigoLocal);
            parameters.Add(codigoPessoa);
            if (!dataInicial.HasValue)
            {
                // Missing bounds default to the year-1 DateTime and to DateTime.MaxValue, as in
                // the listings.
                dataInicial = new DateTime().ToLocalTime();
            }
            parameters.Add(dataInicial);

            if (!dataFinal.HasValue)
            {
                dataFinal = DateTime.MaxValue;
            }
            parameters.Add(dataFinal);

            // The CTE yields one row per client and location, and only when the person has at
            // least one sale with items in the range. The percentage is
            // Qtde_Venda_Realizada*100/Qtde_Condicionais on whole counts, so it truncates before
            // the cast: 3 of 4 gives 75.00 and 1 of 3 gives 33.00. Vlr_Total_Condicionais prices
            // only outstanding quantities of the joined items.
            string sql = @"with CRMVendaCondicional as (
                              select Pessoa.pes_id as CodigoPessoa,
                                 (select COUNT(vnc.vnc_id) as Total from VendaCondicional as vnc where VendaCondicional.cli_id = vnc.cli_id
                                      and VendaCondicional.loc_id = vnc.loc_id and vnc.vnc_situacao <> 4 and cast(vnc.vnc_datalancamento as date)  between {3} and {4}) as Qtde_Condicionais,

                                  (select COUNT(vnc.vnc_id) as Total from VendaCondicional as vnc where VendaCondicional.cli_id = vnc.cli_id
                                      and VendaCondicional.loc_id = vnc.loc_id and vnc.vnc_situacao = 2 and cast(vnc.vnc_datalancamento as date)  between {3} and {4}) as Qtde_Venda_Realizada,

                                  coalesce(sum((VendaCondicionalItem.vci_quantidade - VendaCondicionalItem.vci_devolvido) * VendaCondicionalItem.vci_valorun),0) as Vlr_Total_Condicionais,

                                  (select COUNT(vnc.vnc_id) as Total from VendaCondicional as vnc where VendaCondicional.cli_id = vnc.cli_id
                                      and VendaCondicional.loc_id = vnc.loc_id and vnc.vnc_situacao in (0,1) and cast(vnc.vnc_datalancamento as date)  between {3} and {4}) as Qtde_Condicionais_Abertos

                              from VendaCondicional
                              inner join VendaCondicionalItem on (VendaCondicional.vnc_id = VendaCondicionalItem.vnc_id)
                              inner join Local on (VendaCondicional.loc_id = Local.loc_id)
                              inner join Cliente on (VendaCondicional.cli_id = Cliente.cli_id)
                              inner join Pessoa on (Cliente.pes_id = Pessoa.pes_id)
                              where Local.emp_id = {0} and VendaCondicional.loc_id = {1}
                              and Pessoa.pes_id = {2} and cast(VendaCondicional.vnc_datalancamento as date)  between {3} and {4}
                              group by VendaCondicional.cli_id, VendaCondicional.loc_id, Pessoa.pes_id
                              )
                               select cast(((Qtde_Venda_Realizada*100) / Qtde_Condicionais) as numeric(15,2)) as Percentual_Vendas_Condicionais, Qtde_Condicionais, Vlr_Total_Condicionais, Qtde_Condicionais_Abertos
                           from CRMVendaCondicional";

            // FirstOrDefault gives null when the person has no matching sale.
            return _repositorio.ComandoSql(sql, parameters).FirstOrDefault();
        }

        /// <summary>
        /// Builds the receipt PDF for one sale and returns its bytes, or null when the sale does
        /// not exist.
        /// </summary>
        public byte[] Imprimir(string hash)
        {
            try
            {
                // The decoded text must be 'loja|condicional|operador': '3|15|caixa1' prints sale
                // 15 of location 3 with caixa1 as the operator.
                hash = MelbeTro.Helpers.Base64Helper.DecodeFrom64(hash);

                // Fewer than three parts or a non-numeric id throws, and the exception reaches the
                // caller.
                long codigoLoja = Int64.Parse(hash.Split('|')[0]);
                long codigoCondicional = Int64.Parse(hash.Split('|')[1]);
                string nomeUsuario = hash.Split('|')[2];

                // The PDF is written into this stream and returned as bytes after the document is
                // closed.
                MemoryStream memoryStream = new MemoryStream();

                var repositorioLocal = new LocalRepository(new MelbeTroContext());
                // The store address is resolved step by step: Local to LogradouroCidade, then its
                // logradouro, bairro and cidade, and the cidade's estado. Each lookup opens its
                // own context.
                Local loja = repositorioLocal.BuscarPorId(codigoLoja);

                var repositorioEmpresa = new EmpresaRepository(new MelbeTroContext());
                Empresa empresa = repositorioEmpresa.BuscarPorId(loja.emp_id);

                var repositorioLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
                LogradouroCidade logradouroCidade = repositorioLogradouroCidade.BuscarPorId(loja.lcd_id);

                var repositorioLogradouro = new LogradouroRepository(new MelbeTroContext());
                Logradouro logradouro = repositorioLogradouro.BuscarPorId(logradouroCidade.log_id);

                var repositorioCep = new CepRepository(new MelbeTroContext());
                var cep = repositorioCep.BuscarPorId((int)logradouroCidade.cep_id);

                var repositorioBairro = new BairroRepository(new MelbeTroContext());
                Bairro bairro = repositorioBairro.BuscarPorId((int)logradouroCidade.bai_id);

                var repositorioCidade = new CidadeRepository(new MelbeTroContext());
                Cidade cidade = repositorioCidade.BuscarPorId((int)logradouroCidade.cid_id);

                var repositorioEstado = new EstadoRepository(new MelbeTroContext());
                Estado estado = repositorioEstado.BuscarPorId(cidade.est_id);

                var _repositorioCondicional = new VendaCondicionalRepository(new MelbeTroContext());
                var condicional = _repositorioCondicional.BuscarPorId(codigoCondicional);

                // The company parameters decide further down whether the promissory-note text is
                // printed.
                ParametrosEmpresa parametrosEmpresa = new ParametrosEmpresaRepository(new MelbeTroContext()).Buscar(par => par.emp_id == empresa.emp_id);

                // A missing sale returns null, but only after all the location and company lookups
                // above.
                if (condicional != null)
                {
                    DocumentoPdf = new Document(PageSize.A4);
                    // A4 page with 4-point margins; the outer table takes 35% of the page width,
                    // which gives a narrow receipt column on the left.
                    DocumentoPdf.SetMargins(4, 4, 4, 4);
                    DocumentoPdf.AddCreationDate();
                    // The writer must be attached before Open so that everything added goes into
                    // memoryStream.
                    PdfWriter.GetInstance(DocumentoPdf, memoryStream);

                    DocumentoPdf.Open();

                    // totalTable is the single-column outer table. Every block below becomes one
                    // of its cells in order, and the table is added to the document once at the
                    // end.
                    PdfPTable totalTable = new PdfPTable(1);
                    totalTable.DefaultCell.Border = 0;
                    totalTable.HorizontalAlignment = Element.ALIGN_LEFT;
                    totalTable.SpacingBefore = 0f;
                    float[] totalWidths = new float[] { 80f };
                    totalTable.SetWidths(totalWidths);
                    totalTable.WidthPercentage = 35;

                    PdfPCell cellTotal = new PdfPCell();
                    cellTotal.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellTotal.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTotal.Border = 0;
                    cellTotal.Padding = 0f;

                    //Recupera o logo pela classe da empresa
                    var image = this.empresaAppService.retornaLogoMarca(loja.loc_cnpj.Numero);

                    // cellTotal collects the header: logo, company name, CNPJ, street, district
                    // and city, phone, sale number and client block.
                    cellTotal.AddElement(image);

                    // The company's legal name comes from Empresa, while CNPJ, street number and
                    // phone come from the Local record.
                    Paragraph paragraph2 = new Paragraph(empresa.emp_razaosocial, new Font(arial.BaseFont, 8, TextoNegrito));
                    paragraph2.SetLeading(6f, 0);

                    Paragraph cnpj = new Paragraph("CNPJ:" + loja.loc_cnpj.Numero, new Font(arial.BaseFont, 7, TextoNegrito));
                    Paragraph end2 = new Paragraph("Rua: " + logradouro.log_logradouro + ", Número: " + loja.loc_numeroestabelecimento,
                        new Font(arial.BaseFont, 7, TextoNegrito));
                    Paragraph bair = new Paragraph("Bairro: " + bairro.bai_nome + ", Cidade: " + cidade.cid_descricao + "," + estado.est_sigla,
                        new Font(arial.BaseFont, 7, TextoNegrito));
                    // The phone number goes through a custom numeric mask: 1133334444 prints as
                    // (11) 3333-4444. Text that is not a number makes Convert.ToUInt64 throw.
                    string fone = Convert.ToUInt64(loja.loc_telefone).ToString(@"\(00) 0000\-0000");
                    // Size 7 in TextoRegular, the only line of the receipt that is not bold.
                    Paragraph telefone = new Paragraph("Fone: " + fone, new Font(arial.BaseFont, 7, TextoRegular));

                    paragraph2.Alignment = Element.ALIGN_CENTER;
                    cnpj.Alignment = Element.ALIGN_CENTER;
                    end2.Alignment = Element.ALIGN_CENTER;
                    bair.Alignment = Element.ALIGN_CENTER;
                    telefone.Alignment = Element.ALIGN_CENTER;

                    Paragraph linhaPonitilhada = new Paragraph("-------------------------------------------------");

                    // The receipt shows vnc_id, not vnc_numero.
                    Paragraph notaLigada = new Paragraph("Condicional Nº: " + condicional.vnc_id.ToString(), new Font(arial.BaseFont, 7, TextoNegrito));

                    notaLigada.Alignment = Element.ALIGN_CENTER;

                    notaLigada.SetLeading(6f, 0f);

                    Paragraph cupomLigado = new Paragraph("NEGOCIAÇÃO: CONDICIONAL", new Font(arial.BaseFont, 6, TextoNegrito));

                    cupomLigado.Alignment = Element.ALIGN_CENTER;

                    cellTotal.AddElement(paragraph2);
                    cellTotal.AddElement(cnpj);
                    cellTotal.AddElement(end2);
                    cellTotal.AddElement(bair);
                    cellTotal.AddElement(telefone);
                    cellTotal.AddElement(linhaPonitilhada);
                    cellTotal.AddElement(notaLigada);
                    cellTotal.AddElement(cupomLigado);

                    var _repositorioCliente = new ClienteRepository(new MelbeTroContext());
                    // The client's Pessoa supplies the name, document, phone and address printed
                    // below, and the signature line.
                    var cliente = _repositorioCliente.BuscarPorId(condicional.cli_id);

                    var _repositorioPessoa = new PessoaRepository(new MelbeTroContext());
                    var pessoa = _repositorioPessoa.BuscarPorId(cliente.pes_id);

                    string cpfCnpj = "";
                    // pes_fisicajuridica 1 prints the CPF from PessoaFisica, 3 prints 'DOC:' with
                    // pes_idestrangeiro, and any other value leaves the document line empty.
                    if (pessoa.pes_fisicajuridica == 1)
                    {
                        var pessoaFisica = new PessoaFisicaRepository(new MelbeTroContext()).Buscar(pf => pf.pes_id == pessoa.pes_id);

                        if (pessoaFisica != null)
                        {
                            cpfCnpj = "CPF: " + pessoaFisica.pef_cpf.Numero;
                        }
                    }
                    else if (pessoa.pes_fisicajuridica == 3)
                    {
                        cpfCnpj = "DOC: " + pessoa.pes_idestrangeiro;
                    }

                    // Only the client's principal phone and principal address are printed.
                    var pessoaTelefone = new PessoaTelefoneRepository(new MelbeTroContext()).Buscar(ptel => ptel.pes_id == pessoa.pes_id && ptel.psc_principal == true);

                    string telefonePrincipal = "";
                    if (pessoaTelefone != null)
                    {
                        telefonePrincipal = Convert.ToUInt64(pessoaTelefone.psc_numero).ToString(@"\(00) 0000\-0000");
                    }

                    var pessoaEndereco = new PessoaEnderecoRepository(new MelbeTroContext()).Buscar(pe => pe.pes_id == pessoa.pes_id && pe.pee_enderecoprincipal == true);

                    Paragraph enderecoPessoa = null;
                    if (pessoaEndereco != null)
                    {
                        // The client address reuses the store-address repositories. A missing
                        // bairro prints an empty district name instead of failing.
                        var enderecoCliente = repositorioLogradouroCidade.BuscarPorId(pessoaEndereco.lcd_id);
                        var logradouroCliente = repositorioLogradouro.BuscarPorId(enderecoCliente.log_id);

                        var bairroCliente = repositorioBairro.BuscarPorId((int)enderecoCliente.bai_id);

                        string nome = "";
                        if (bairroCliente != null)
                        {
                            nome = bairroCliente.bai_nome;
                        }
                        // Prints street, number and district, without city or state.
                        enderecoPessoa = new Paragraph("Endereço: " + logradouroCliente.log_logradouro + ", " + pessoaEndereco.pee_numero + "-" + nome, new Font(arial.BaseFont, 8, TextoNegrito));
                        enderecoPessoa.Alignment = Element.ALIGN_LEFT;
                    }

                    Paragraph nomeCliente = new Paragraph("Cliente: " + pessoa.pes_nome, new Font(arial.BaseFont, 8, TextoNegrito));
                    Paragraph cpfCliente = new Paragraph(cpfCnpj, new Font(arial.BaseFont, 8, TextoNegrito));

                    nomeCliente.Alignment = Element.ALIGN_LEFT;
                    cpfCliente.Alignment = Element.ALIGN_LEFT;

                    // Name and document lines are always added, even when the document text is
                    // empty.
                    cellTotal.AddElement(nomeCliente);
                    cellTotal.AddElement(cpfCliente);
                    if (telefonePrincipal != null)
                    {
                        Paragraph telefoneCliente = new Paragraph("Fone: " + telefonePrincipal, new Font(arial.BaseFont, 8, TextoNegrito));
                        telefoneCliente.Alignment = Element.ALIGN_LEFT;
                        cellTotal.AddElement(telefoneCliente);
                    }
                    if (enderecoPessoa != null)
                    {
                        cellTotal.AddElement(enderecoPessoa);
                    }
                    cellTotal.AddElement(linhaPonitilhada);

                    var _repositorioItem = new VendaCondicionalItemRepository(new MelbeTroContext());
                    // The items are read with a separate context and listed in the order Consultar
                    // returns them.
                    var itens = _repositorioItem.Consultar(vi => vi.vnc_id == condicional.vnc_id).ToList();

                    //Table de detalhes dos itens
                    Paragraph itensVenda = new Paragraph("ITENS", new Font(arial.BaseFont, 8, TextoNegrito));
                    itensVenda.Alignment = Element.ALIGN_CENTER;
                    cellTotal.AddElement(itensVenda);

                    // Each item row is two tables side by side: code and description split 10:20,
                    // and quantity, unit price and total split 20:20:10. The column headings use
                    // the same split.
                    PdfPTable detailTable = new PdfPTable(2);
                    detailTable.DefaultCell.Border = 0;
                    detailTable.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] detailWidths = new float[] { 10f, 20f };
                    detailTable.SetWidths(detailWidths);
                    detailTable.WidthPercentage = 100;
                    PdfPTable detailTableValores = new PdfPTable(3);
                    detailTableValores.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] detailWidthsValores = new float[] { 20f, 20f, 10f };
                    detailTableValores.SetWidths(detailWidthsValores);
                    detailTableValores.WidthPercentage = 100;

                    PdfPCell cellCodigoItem = new PdfPCell();
                    cellCodigoItem.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellCodigoItem.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellCodigoItem.Border = 0;
                    cellCodigoItem.Padding = 0f;
                    Paragraph paraCodigoItem = new Paragraph("CÓDIGO", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraCodigoItem.Alignment = Element.ALIGN_LEFT;
                    cellCodigoItem.AddElement(paraCodigoItem);

                    PdfPCell cellDescricaoItem = new PdfPCell();
                    cellDescricaoItem.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellDescricaoItem.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellDescricaoItem.Border = 0;
                    cellDescricaoItem.Padding = 0f;
                    Paragraph paraDescricaoItem = new Paragraph("DESCRIÇÃO", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraDescricaoItem.Alignment = Element.ALIGN_LEFT;
                    cellDescricaoItem.AddElement(paraDescricaoItem);

                    PdfPCell cellQtdeItem = new PdfPCell();
                    cellQtdeItem.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellQtdeItem.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellQtdeItem.Border = 0;
                    cellQtdeItem.Padding = 0f;
                    Paragraph paraQtdeItem = new Paragraph("QTDE", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraQtdeItem.Alignment = Element.ALIGN_RIGHT;
                    cellQtdeItem.AddElement(paraQtdeItem);

                    PdfPCell cellVlrUnitItem = new PdfPCell();
                    cellVlrUnitItem.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellVlrUnitItem.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellVlrUnitItem.Border = 0;
                    cellVlrUnitItem.Padding = 0f;
                    Paragraph paraVlrUnitItem = new Paragraph("VALOR UN.", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraVlrUnitItem.Alignment = Element.ALIGN_RIGHT;
                    cellVlrUnitItem.AddElement(paraVlrUnitItem);

                    PdfPCell cellVlrTotalItem = new PdfPCell();
                    cellVlrTotalItem.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellVlrTotalItem.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellVlrTotalItem.Border = 0;
                    cellVlrTotalItem.Padding = 0f;
                    Paragraph paraVlrTotalItem = new Paragraph("VALOR TOTAL", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraVlrTotalItem.Alignment = Element.ALIGN_RIGHT;
                    cellVlrTotalItem.AddElement(paraVlrTotalItem);

                    detailTable.AddCell(cellCodigoItem);
                    detailTable.AddCell(cellDescricaoItem);

                    detailTableValores.AddCell(cellQtdeItem);
                    detailTableValores.AddCell(cellVlrUnitItem);
                    detailTableValores.AddCell(cellVlrTotalItem);

                    int qtdeItensTotal = 0;
                    decimal impostoTotal = 0;

                    // The header cell and the column headings go in before any item row.
                    totalTable.AddCell(cellTotal);
                    totalTable.AddCell(detailTable);
                    totalTable.AddCell(detailTableValores);

                    // Each item opens a new context to fetch its Produto for the description. The
                    // code printed is pro_id, not the product code.
                    foreach (var item in itens)
                    {
                        PdfPTable detailTableItem = new PdfPTable(2);
                        detailTableItem.DefaultCell.Border = 0;
                        detailTableItem.HorizontalAlignment = Element.ALIGN_LEFT;
                        detailTableItem.SpacingBefore = 0f;
                        detailTableItem.SpacingAfter = 0f;
                        float[] detailWidthsItem = new float[] { 10f, 20f };
                        detailTableItem.SetWidths(detailWidthsItem);
                        detailTableItem.WidthPercentage = 100;

                        PdfPTable detailTableValoresItem = new PdfPTable(3);
                        detailTableValoresItem.DefaultCell.Border = 0;
                        detailTableValoresItem.HorizontalAlignment = Element.ALIGN_RIGHT;
                        detailTableValoresItem.SpacingBefore = 0f;

                        detailTableValoresItem.SpacingAfter = 0f;

                        float[] detailWidthsValoresItem = new float[] { 20f, 20f, 10f };
                        detailTableValoresItem.SetWidths(detailWidthsValoresItem);
                        detailTableValoresItem.WidthPercentage = 100;

                        var repositorioProduto = new ProdutoRepository(new MelbeTroContext());
                        var produto = repositorioProduto.BuscarPorId(item.pro_id);

                        PdfPCell cellCodigoProd = new PdfPCell();
                        cellCodigoProd.Border = 0;
                        cellCodigoProd.Padding = 0f;
                        Paragraph productCode = new Paragraph(item.pro_id.ToString(), new Font(arial.BaseFont, 6, TextoNegrito));
                        productCode.Alignment = Element.ALIGN_LEFT;
                        cellCodigoProd.AddElement(productCode);
                        detailTableItem.AddCell(cellCodigoProd);

                        PdfPCell cellNomeProd = new PdfPCell();
                        cellNomeProd.Border = 0;
                        cellNomeProd.Padding = 0f;
                        Paragraph productDescription = new Paragraph(produto.pro_descricao, new Font(arial.BaseFont, 6, TextoNegrito));
                        productDescription.Alignment = Element.ALIGN_LEFT;
                        cellNomeProd.AddElement(productDescription);
                        detailTableItem.AddCell(cellNomeProd);

                        PdfPCell cellQtd = new PdfPCell();
                        cellQtd.Border = 0;
                        cellQtd.Padding = 0f;
                        // Quantity is rounded to two decimals for display only.
                        decimal qtdeItem = Math.Round(item.vci_quantidade, 2);
                        Paragraph productQtd = new Paragraph(qtdeItem.ToString(), new Font(arial.BaseFont, 6, TextoNegrito));
                        productQtd.Alignment = Element.ALIGN_RIGHT;
                        cellQtd.AddElement(productQtd);
                        detailTableValoresItem.AddCell(cellQtd);

                        PdfPCell cellUnit = new PdfPCell();
                        cellUnit.Border = 0;
                        cellUnit.Padding = 0f;
                        // Money uses pt-BR N formatting with two decimals: 1234.5 prints 1.234,50.
                        Paragraph productUnit = new Paragraph(String.Format(new CultureInfo("pt-BR"), "{0:N}", item.vci_valorun), new Font(arial.BaseFont, 6, TextoNegrito));
                        productUnit.Alignment = Element.ALIGN_RIGHT;
                        cellUnit.AddElement(productUnit);
                        detailTableValoresItem.AddCell(cellUnit);

                        PdfPCell cellTotProd = new PdfPCell();
                        cellTotProd.Border = 0;
                        cellTotProd.Padding = 0f;
                        // The line total is the full quantity times unit price; vci_devolvido is
                        // not subtracted.
                        decimal productTotal = item.vci_quantidade * item.vci_valorun;
                        Paragraph productTotalIt = new Paragraph(String.Format(new CultureInfo("pt-BR"), "{0:N}", productTotal), new Font(arial.BaseFont, 6, TextoNegrito));
                        productTotalIt.Alignment = Element.ALIGN_RIGHT;
                        cellTotProd.AddElement(productTotalIt);
                        detailTableValoresItem.AddCell(cellTotProd);

                        // Quantities are converted to whole numbers with Convert.ToInt32, which
                        // rounds halves to even: 1.5 and 2.5 each count 2, a total of 4.
                        // impostoTotal sums the line totals and is printed as the sale's total.
                        qtdeItensTotal = qtdeItensTotal + Convert.ToInt32(item.vci_quantidade);
                        impostoTotal = impostoTotal + productTotal;

                        totalTable.AddCell(detailTableItem);
                        totalTable.AddCell(detailTableValoresItem);
                    }

                    // The footer tables below are built first and appended to totalTable only at
                    // the end.
                    PdfPTable pedidoTotalTable = new PdfPTable(2);
                    pedidoTotalTable.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] pedidoTotalWidths = new float[] { 50f, 50f };
                    pedidoTotalTable.SetWidths(pedidoTotalWidths);
                    pedidoTotalTable.WidthPercentage = 100;

                    PdfPCell cellQtdTotal = new PdfPCell();
                    cellQtdTotal.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellQtdTotal.Border = 0;
                    cellQtdTotal.Padding = 0f;
                    Paragraph paraQtdTotal = new Paragraph("QUANTIDADE DE PRODUTOS: ", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraQtdTotal.Alignment = Element.ALIGN_LEFT;

                    cellQtdTotal.AddElement(paraQtdTotal);
                    pedidoTotalTable.AddCell(cellQtdTotal);

                    PdfPCell cellQtdNF = new PdfPCell();
                    cellQtdNF.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellQtdNF.Border = 0;
                    cellQtdNF.Padding = 0f;
                    Paragraph paraQtdNF = new Paragraph(qtdeItensTotal.ToString(), new Font(arial.BaseFont, 6, TextoNegrito));
                    paraQtdNF.Alignment = Element.ALIGN_RIGHT;

                    cellQtdNF.AddElement(paraQtdNF);
                    pedidoTotalTable.AddCell(cellQtdNF);

                    PdfPTable notaTotalTable = new PdfPTable(2);
                    notaTotalTable.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] notaTotalWidths = new float[] { 50f, 50f };
                    notaTotalTable.SetWidths(notaTotalWidths);
                    notaTotalTable.WidthPercentage = 100;

                    PdfPCell cellTotalCond = new PdfPCell();
                    cellTotalCond.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    cellTotalCond.Border = 0;
                    cellTotalCond.Padding = 0f;
                    Paragraph paratotalCond = new Paragraph("TOTAL DA CONDICIONAL: ", new Font(arial.BaseFont, 6, TextoNegrito));
                    paratotalCond.Alignment = Element.ALIGN_LEFT;

                    cellTotalCond.AddElement(paratotalCond);
                    notaTotalTable.AddCell(cellTotalCond);

                    PdfPCell cellTotal2 = new PdfPCell();
                    cellTotal2.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    cellTotal2.Border = 0;
                    cellTotal2.Padding = 0f;
                    // Printed with the same pt-BR formatting as the item lines.
                    Paragraph paraTotal = new Paragraph(String.Format(new CultureInfo("pt-BR"), "{0:N}", impostoTotal), new Font(arial.BaseFont, 6, TextoNegrito));
                    paraTotal.Alignment = Element.ALIGN_RIGHT;

                    cellTotal2.AddElement(paraTotal);
                    notaTotalTable.AddCell(cellTotal2);

                    PdfPTable notaUsoExcTable = new PdfPTable(2);
                    notaUsoExcTable.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] notaUsoExcWidths = new float[] { 50f, 50f };
                    notaUsoExcTable.SetWidths(notaUsoExcWidths);
                    notaUsoExcTable.WidthPercentage = 100;

                    PdfPCell cellExcl = new PdfPCell();
                    cellExcl.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellExcl.Border = 0;
                    cellExcl.Padding = 0f;
                    Paragraph paraExcl = new Paragraph("PRAZO PARA DEVOLUÇÃO: ", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraExcl.Alignment = Element.ALIGN_LEFT;

                    cellExcl.AddElement(paraExcl);
                    notaUsoExcTable.AddCell(cellExcl);

                    PdfPCell cellExcl2 = new PdfPCell();
                    cellExcl2.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    cellExcl2.Border = 0;
                    cellExcl2.Padding = 0f;
                    // Printed with ToShortDateString, so the date format follows the server's
                    // current culture.
                    Paragraph paraExcl2 = new Paragraph(condicional.vnc_prazoretorno.ToShortDateString(), new Font(arial.BaseFont, 6, TextoNegrito));
                    paraExcl2.Alignment = Element.ALIGN_RIGHT;

                    cellExcl2.AddElement(paraExcl2);
                    notaUsoExcTable.AddCell(cellExcl2);

                    //obs
                    PdfPTable notaObs = new PdfPTable(1);
                    notaObs.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] notaObsWidths = new float[] { 100f };
                    notaObs.SetWidths(notaObsWidths);
                    notaObs.WidthPercentage = 100;

                    // Only an exactly empty string skips the observation, and notaObs is added to
                    // the receipt either way.
                    if (condicional.vnc_observacao != "")
                    {
                        PdfPCell cellObs = new PdfPCell();
                        cellObs.HorizontalAlignment = Element.ALIGN_JUSTIFIED;
                        cellObs.Border = 0;
                        cellObs.Padding = 0f;
                        Paragraph paraObs = new Paragraph("OBS.: " + condicional.vnc_observacao, new Font(arial.BaseFont, 6, TextoNegrito));
                        paraObs.Alignment = Element.ALIGN_JUSTIFIED;

                        cellObs.AddElement(paraObs);
                        notaObs.AddCell(cellObs);
                    }

                    //Nota Promissoria
                    PdfPTable promissoria = new PdfPTable(1);
                    promissoria.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] promissoriaWidths = new float[] { 100f };
                    promissoria.SetWidths(promissoriaWidths);
                    promissoria.WidthPercentage = 100;

                    // The promissory-note text from the company parameters is printed only when
                    // par_usanotapromissoria is set.
                    if (parametrosEmpresa.par_usanotapromissoria)
                    {
                        PdfPCell cellProm = new PdfPCell();
                        cellProm.HorizontalAlignment = Element.ALIGN_JUSTIFIED;
                        cellProm.Border = 0;
                        cellProm.Padding = 0f;
                        Paragraph paraProm = new Paragraph(parametrosEmpresa.par_descritivopromissoria, new Font(arial.BaseFont, 6, TextoNegrito));
                        paraProm.Alignment = Element.ALIGN_JUSTIFIED;

                        cellProm.AddElement(paraProm);
                        promissoria.AddCell(cellProm);
                    }

                    Paragraph linhaAssinat = new Paragraph("------------------------------------------------");

                    //vendedor
                    var _repositorioVendedor = new VendedorRepository(new MelbeTroContext());
                    // The seller's name is reached from Vendedor to Pessoa through pes_id.
                    var vendedor = _repositorioVendedor.BuscarPorId(condicional.ven_id);
                    var pessoaVendedor = new PessoaRepository(new MelbeTroContext()).Buscar(ven => ven.pes_id == vendedor.pes_id);

                    PdfPTable vendedorTable = new PdfPTable(1);
                    vendedorTable.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] vendedorWidths = new float[] { 100f };
                    vendedorTable.SetWidths(vendedorWidths);
                    vendedorTable.WidthPercentage = 100;

                    PdfPCell cellvendedor = new PdfPCell();
                    cellvendedor.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellvendedor.Border = 0;
                    cellvendedor.Padding = 0f;
                    Paragraph paravendedor = new Paragraph("VENDEDOR: " + pessoaVendedor.pes_nome, new Font(arial.BaseFont, 6, TextoNegrito));

                    cellvendedor.AddElement(paravendedor);
                    vendedorTable.AddCell(cellvendedor);

                    Paragraph linhaAssinat2 = new Paragraph("------------------------------------------------");
                    linhaAssinat2.SpacingAfter = 0f;
                    linhaAssinat2.SpacingBefore = 0f;

                    PdfPTable assinatTable = new PdfPTable(1);
                    assinatTable.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] assinatWidths = new float[] { 100f };
                    assinatTable.SetWidths(assinatWidths);
                    assinatTable.WidthPercentage = 100;

                    // Signature block, centred: a dashed line, the client's name, then another
                    // dashed line.
                    PdfPCell cellAssin = new PdfPCell();
                    cellAssin.HorizontalAlignment = Element.ALIGN_CENTER;
                    cellAssin.Border = 0;
                    Paragraph paraAssin = new Paragraph(pessoa.pes_nome, new Font(arial.BaseFont, 7, TextoNegrito));
                    paraAssin.Alignment = Element.ALIGN_CENTER;

                    cellAssin.AddElement(linhaAssinat);
                    cellAssin.AddElement(paraAssin);
                    cellAssin.AddElement(linhaAssinat2);
                    assinatTable.AddCell(cellAssin);

                    PdfPTable dataHora = new PdfPTable(2);
                    dataHora.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] dataHoraWidths = new float[] { 50f, 50f };
                    dataHora.SetWidths(dataHoraWidths);
                    dataHora.WidthPercentage = 100f;

                    var cellText = new PdfPCell();
                    cellText.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellText.Border = 0;
                    cellText.Padding = 0f;
                    var para = new Paragraph("Data/Hora: ", new Font(arial.BaseFont, 6, TextoNegrito));
                    para.Alignment = Element.ALIGN_LEFT;

                    cellText.AddElement(para);
                    dataHora.AddCell(cellText);

                    var cellDataHora = new PdfPCell();
                    cellDataHora.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    cellDataHora.Border = 0;
                    cellDataHora.Padding = 0f;
                    // Launch date and time in dd/MM/yyyy HH:mm.
                    var paraDataHora = new Paragraph(string.Format("{0:dd/MM/yyyy HH:mm}", condicional.vnc_datalancamento), new Font(arial.BaseFont, 6, TextoNegrito));
                    paraDataHora.Alignment = Element.ALIGN_RIGHT;

                    cellDataHora.AddElement(paraDataHora);
                    dataHora.AddCell(cellDataHora);

                    PdfPTable operador = new PdfPTable(2);
                    operador.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] operadorWidths = new float[] { 50f, 50f };
                    operador.SetWidths(operadorWidths);
                    operador.WidthPercentage = 100f;

                    var cellOperador = new PdfPCell();
                    cellOperador.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellOperador.Border = 0;
                    cellOperador.Padding = 0f;
                    var paraOperador = new Paragraph("Operador do Caixa: ", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraOperador.Alignment = Element.ALIGN_LEFT;

                    cellOperador.AddElement(paraOperador);
                    operador.AddCell(cellOperador);

                    var cellNomeOperador = new PdfPCell();
                    cellNomeOperador.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    cellNomeOperador.Border = 0;
                    cellNomeOperador.Padding = 0f;
                    // The operator name is printed exactly as it came in the decoded hash; it is
                    // not looked up.
                    var paraOperador2 = new Paragraph(nomeUsuario, new Font(arial.BaseFont, 6, TextoNegrito));
                    paraOperador2.Alignment = Element.ALIGN_RIGHT;

                    cellNomeOperador.AddElement(paraOperador2);
                    operador.AddCell(cellNomeOperador);

                    PdfPTable observacao = new PdfPTable(1);
                    observacao.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] observacaoWidths = new float[] { 100f };
                    observacao.SetWidths(observacaoWidths);
                    observacao.WidthPercentage = 100f;

                    var cellObsPdv = new PdfPCell();
                    cellObsPdv.HorizontalAlignment = Element.ALIGN_CENTER;
                    cellObsPdv.Border = 0;
                    cellObsPdv.Padding = 0f;
                    var paraObsPdv = new Paragraph("*Lançamento Realizado pelo Gestor web", new Font(arial.BaseFont, 6, TextoNegrito));
                    paraObsPdv.Alignment = Element.ALIGN_CENTER;

                    cellObsPdv.AddElement(paraObsPdv);
                    observacao.AddCell(cellObsPdv);

                    // The footer blocks go in print order: quantity, total, return deadline,
                    // observation, promissory note, seller, signature, date, operator and the
                    // closing note.
                    totalTable.AddCell(pedidoTotalTable);
                    totalTable.AddCell(notaTotalTable);
                    totalTable.AddCell(notaUsoExcTable);
                    totalTable.AddCell(notaObs);
                    totalTable.AddCell(promissoria);
                    totalTable.AddCell(vendedorTable);
                    totalTable.AddCell(assinatTable);
                    totalTable.AddCell(dataHora);
                    totalTable.AddCell(operador);
                    totalTable.AddCell(observacao);
                    DocumentoPdf.Add(totalTable);

                    // Close completes the PDF in the stream; ToArray must come after it so the
                    // bytes hold the whole file.
                    DocumentoPdf.Close();

                    return memoryStream.ToArray();
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any failure, from parsing to rendering, reaches the caller as an exception.
                throw ex;
            }
        }

        public List<MelbeTro.Domain.DTO.ProdutoCRM.CondicionalDTO> RetornaDadosCondicionaisCRMProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var _repositorio = new RepositoryBase<MelbeTro.Domain.DTO.ProdutoCRM.CondicionalDTO>(new MelbeTroContext());
            // Placeholders: {0} product, {1} start date and {2} end date.
            var parameters = new List<object>()
            {
                codigoProduto
            };

            if (!dataInicial.HasValue)
            {
                dataInicial = new DateTime().ToLocalTime();
            }
            parameters.Add(dataInicial);

            if (!dataFinal.HasValue)
            {
                dataFinal = DateTime.MaxValue;
            }
            parameters.Add(dataFinal);

            // DISTINCT over the item join returns each sale once, since all its rows share the
            // same values. valorTotal sums quantity times price of only this product's lines in
            // that sale, ignoring returns: lines of 2 at 5 and 1 at 5 give 15. The date range sits
            // inside the EXISTS.
            string sql = @" SELECT DISTINCT
                            condicionalPai.vnc_id as codigoCondicional,
                            condicionalPai.vnc_numero as numeroCondicional,
                            condicionalPai.vnc_datalancamento as dataCondicional,
                            Pessoa.pes_nome as nomeCliente,
                            
                            (
                                select sum(VendaCondicionalItem.vci_quantidade * VendaCondicionalItem.vci_valorun) from VendaCondicional condicionalFilha
                                join VendaCondicionalItem on (VendaCondicionalItem.vnc_id = condicionalFilha.vnc_id)
                                where EXISTS (SELECT 1 FROM produto WHERE VendaCondicionalItem.pro_id = produto.pro_id) and 
                                condicionalPai.vnc_id = condicionalFilha.vnc_id and VendaCondicionalItem.pro_id = {0}
                            ) as valorTotal

                            FROM VendaCondicional condicionalPai
                            JOIN VendaCondicionalItem ON (condicionalPai.vnc_id = VendaCondicionalItem.vnc_id)
                            JOIN Cliente ON (condicionalPai.cli_id = Cliente.cli_id)
                            JOIN Pessoa ON (Pessoa.pes_id = Cliente.pes_id)
                            WHERE EXISTS (
                            SELECT 1
                            FROM produto
                            WHERE VendaCondicionalItem.pro_id = produto.pro_id 
                            AND VendaCondicionalItem.pro_id = {0} 
                            and cast(condicionalPai.vnc_datalancamento as date)  between {1} and {2})";

            return _repositorio.ComandoSql(sql, parameters).ToList();
        }

        public List<ListaVendaCondicionalCrmDTO> RetornaDadosCondicionaisAberto(long local, long idCliente, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var parameters = new List<object>();

            // Placeholders: {0} location, {1} cli_id, and {2} and {3} for the launch-date range,
            // compared as dates.
            parameters.Add(local);
            parameters.Add(idCliente);

            if (!dataInicial.HasValue)
            {
                dataInicial = new DateTime().ToLocalTime();
            }
            parameters.Add(dataInicial);

            if (!dataFinal.HasValue)
            {
                dataFinal = DateTime.MaxValue;
            }
            parameters.Add(dataFinal);

            var variasCondicionais = new List<ListaVendaCondicionalCrmDTO>();

            RepositoryBase<ListaVendaCondicionalCrmDTO> _repositorio = new RepositoryBase<ListaVendaCondicionalCrmDTO>(new MelbeTroContext());

            // The situation is limited to codes 0 and 1 in the SQL. Value and item totals count
            // only outstanding quantities (quantidade minus devolvido), and the seller's name
            // comes from a subquery.
            string sql = @"select vendacondicional.vnc_id, Pessoa.pes_nome as cli_nome, (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = VendaCondicional.loc_id 
                            and Vendedor.ven_id = VendaCondicional.ven_id and Pessoa.pes_id = Vendedor.pes_id) as ven_nome ,  vendacondicional.vnc_numero, vendacondicional.vnc_datalancamento, vendacondicional.vnc_prazoretorno, vendacondicional.vnc_situacao,
                            (select sum((vendacondicionalitem.vci_quantidade - vendacondicionalitem.vci_devolvido) * vendacondicionalitem.vci_valorun)
                            from vendacondicionalitem where vendacondicionalitem.vnc_id = vendacondicional.vnc_id) as vnc_valortotal,
                            (select sum(vendacondicionalitem.vci_quantidade - vendacondicionalitem.vci_devolvido) from vendacondicionalitem where vendacondicionalitem.vnc_id = vendacondicional.vnc_id)as vnc_totalitens, vendacondicional.vnc_telefonecliente
                            from vendacondicional
                            inner join cliente on (cliente.cli_id = vendacondicional.cli_id)
                            inner join pessoa on (pessoa.pes_id = cliente.pes_id)
                            where vendacondicional.loc_id = {0} and vendacondicional.cli_id = {1} and vendacondicional.vnc_situacao in(0, 1) 
                            and cast(vendacondicional.vnc_datalancamento as date)  between {2} and {3}";

            return _repositorio.ComandoSql(sql, parameters).ToList();
        }

        public void EditarStatusCondicional(long codigoLocal, long idCondicional, MelbeTro.Domain.Enuns.SituacaoVendaCondicional situacaoCondicional)
        {
            // Uses the constructor's context, so a caller that passed its own MelbeTroContext sees
            // the change in that context.
            var _repositorio = new VendaCondicionalRepository(_contexto);

            // First() throws when the sale does not exist in codigoLocal.
            var vendacondicional = _repositorio.Consultar(c => c.loc_id == codigoLocal && c.vnc_id == idCondicional).First();

            if (vendacondicional != null)
            {
                vendacondicional.SetVnc_Situacao(situacaoCondicional);
                _repositorio.Editar(vendacondicional);
                // Salvar saves the shared context directly; no unit of work wraps this change.
                _repositorio.Salvar();
            }
        }
    }
}
