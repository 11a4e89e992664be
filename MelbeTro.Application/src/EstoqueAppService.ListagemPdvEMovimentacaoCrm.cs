/*
 * Reads stock data for point-of-sale listings and for a product's stock history, using raw SQL run
 * through repositories that each open their own context. ListarEstoquesPDV builds one SQL string,
 * narrows its base select by tipoLista and an optional text filter, and runs it. It then walks
 * each product/local/grade row, loading grade attributes and principal images row by row, and
 * returns the finished in-memory list as a queryable. TotalRegistros applies the same tipoLista
 * and text filters, plus brand, group and subgroup filters, to a count that has no grade join.
 * RetornaDadosMovimentacaoEstoqueCRMProduto lists one product's movements at one local within a
 * date range.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.ProdutoCRM;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MelbeTro.Application
{
    public partial class EstoqueAppService : IEstoqueAppService
    {
        /// <summary>
        /// Returns one DTO per product, local and grade row. Rows with a grade carry their figures
        /// in a single-entry grades list, and rows without one carry them on the DTO itself.
        /// </summary>
        public IQueryable<ListaProdutoEstoqueDTO> ListarEstoquesPDV(int codigoEmpresa, long codigoLocal, int tipoLista, long? produtoId = null, string produtoCodigoEan = null, string filtro = null)
        {
            // Placeholder positions are fixed by this list: {0} company, {1} local, {2} tipoLista
            // (not referenced in the SQL), {3} product id, {4} EAN and {5} the filter wrapped in
            // wildcards. For example, filtro "abc" becomes "%abc%", and a null filtro becomes
            // "%%".
            var listaSqlParams = new List<object> { codigoEmpresa, codigoLocal, tipoLista, produtoId, produtoCodigoEan, "%" + filtro + "%" };

            // Runs before the query is built, so its effects come before the stock rows are read.
            VerificaGradeProdutoApi(codigoEmpresa, produtoId, produtoCodigoEan);

            var repositorio = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
            var repPDV = new RepositoryBase<ListaProdutoEstoqueDTO>(new MelbeTroContext());

            // f_qtdeestoque gives the stock per product, local and grade. pre_dataposicao is the
            // date of the latest inventory (2) or initial-stock (3) record, with a null grade
            // matched as 0. Pending orders are summed per product and local, counting only active
            // orders whose status is active, not concluded and not cancelled. Conditional quantity
            // counts unreturned items in conditional sales with situation 0 or 1, matched per
            // grade.
            var query = @"select empresa.emp_id, local.loc_id,local.loc_codigo, local.loc_descricao, produto.pro_id,produto.pro_codigo, produto.pro_descricao, produto.pro_ean,produtoGrade.prg_id, produtograde.prg_ean as ean,
                         marca.mar_id, marca.mar_nome,  grupo.gru_id, grupo.gru_nome, subgrupo.sgp_id, subgrupo.sgp_nome,
                         f_qtdeestoque(produto.pro_id, local.loc_id, produtoGrade.prg_id)  as pre_qtde,
                         (select pos.pre_dataposicao from produtoestoque as pos
                         where pos.pre_tiporegistro in (2,3) and pos.pro_id = produto.pro_id and pos.loc_id = local.loc_id and coalesce(pos.prg_id,0) = coalesce(produtoGrade.prg_id,0)
                         order by pos.pre_dataposicao desc limit 1) as pre_dataposicao,
                         (select coalesce(sum(pedidoitem.pdi_quantidade), 0) from pedido
                         inner join pedidoitem on (pedido.loc_id = local.loc_id and pedido.ped_id = pedidoitem.ped_id  and pedidoitem.pro_id = produto.pro_id)
                         inner join statuspedido on(statuspedido.emp_id = empresa.emp_id and pedido.stp_id = statuspedido.stp_id and statuspedido.stp_ativo = true and statuspedido.stp_pedidoconcluido = false and statuspedido.stp_pedidocancelado = false)
                         where pedido.ped_ativo = true and pedido.loc_id = local.loc_id) as pre_qtdepedido,
                         (select coalesce(sum(vendacondicionalitem.vci_quantidade), 0) from vendacondicional
                         inner join vendacondicionalitem on (vendacondicional.vnc_id = vendacondicionalitem.vnc_id and vendacondicionalitem.pro_id = produto.pro_id and coalesce(vendacondicionalitem.prg_id,0) = coalesce(produtograde.prg_id,0) and vendacondicionalitem.vci_devolvido = 0)
                         where vendacondicional.loc_id = local.loc_id and vendacondicional.vnc_situacao in(0,1)) as pre_qtdeCondicional,
                         coalesce(produto.pro_usagrade,false)  as possuiGrade,
                         (case when produto.pro_usagrade = true then
                         (select lpi_valorvenda from listaprecoitem inner join produto as proMin on (listaprecoitem.pro_id = proMin.pro_id)
                         inner join listapreco ON(listapreco.emp_id = proMin.emp_id and (listapreco.loc_id  = {1} or listapreco.loc_id is null) and listapreco.ltp_id = listaprecoitem.ltp_id AND listapreco.ltp_principal = true and listapreco.ltp_ativa = true)
                         WHERE proMin.pro_id = produto.pro_id and listaprecoitem.prg_id = produtograde.prg_id)
                         else
                         (select min(lpi_valorvenda) from listaprecoitem inner join produto as proMin on (listaprecoitem.pro_id = proMin.pro_id)
                         inner join listapreco ON(listapreco.emp_id = proMin.emp_id and (listapreco.loc_id  = {1} or listapreco.loc_id is null) and listapreco.ltp_id = listaprecoitem.ltp_id AND listapreco.ltp_principal = true and listapreco.ltp_ativa = true)
                         WHERE proMin.pro_id = produto.pro_id)
                         end) as PrecoVendaMinimo,
                         (case when produto.pro_usagrade = true then
                         (select lpi_valorvenda from listaprecoitem inner join produto as proMax on (listaprecoitem.pro_id = proMax.pro_id)
                         inner join listapreco ON(listapreco.emp_id = proMax.emp_id and (listapreco.loc_id  = {1} or listapreco.loc_id is null) and listapreco.ltp_id = listaprecoitem.ltp_id AND listapreco.ltp_principal = true and listapreco.ltp_ativa = true)
                         WHERE proMax.pro_id = produto.pro_id and listaprecoitem.prg_id = produtograde.prg_id)
                         else
                         (select max(lpi_valorvenda) from listaprecoitem inner join produto as proMax on (listaprecoitem.pro_id = proMax.pro_id)
                         inner join listapreco ON(listapreco.emp_id = proMax.emp_id and (listapreco.loc_id  = {1} or listapreco.loc_id is null) and listapreco.ltp_id = listaprecoitem.ltp_id AND listapreco.ltp_principal = true and listapreco.ltp_ativa = true)
                         WHERE proMax.pro_id = produto.pro_id)
                         end) as PrecoVendaMaximo
                         from produto
                         left join produtograde on (produto.pro_id = produtograde.pro_id)
                         left join marca on (produto.mar_id = marca.mar_id)
                         left join grupo on (produto.gru_id = grupo.gru_id)
                         left join subgrupo on (produto.sgp_id = subgrupo.sgp_id)
                         inner join empresa on (empresa.emp_id = produto.emp_id)
                         inner join local on (local.emp_id = empresa.emp_id)
                         where produto.emp_id =  {0}";



            // tipoLista 1 keeps only the given local. Type 2 keeps every other local, and types 3
            // and 4 keep the given local. Type 5 spans all locals. Type 6 matches the EAN on the
            // product or on any of its grades. Any other value adds no filter, so every local of
            // the company is listed.
            if (tipoLista == 1)
            {
                query += " and local.loc_id = {1}";
            }
            else if (tipoLista == 2)
            {
                if (produtoId.HasValue)
                {
                    query += " and local.loc_id <> {1} and Produto.pro_id = {3}";
                }
                else
                {
                    query += " and local.loc_id <> {1}";
                }
            }
            else if (tipoLista == 3)
            {
                if (produtoId.HasValue)
                {
                    query += " and local.loc_id = {1} and Produto.pro_id = {3} ";
                }
                else
                {
                    query += " and local.loc_id = {1}";
                }

            }
            else if (tipoLista == 4)
            {
                query += " and local.loc_id = {1} and Produto.pro_ean = {4}";
            }
            else if (tipoLista == 5)
            {
                if (produtoId.HasValue)
                {
                    query += " and Produto.pro_id = {3} ";
                }
            }
            else if (tipoLista == 6)
            {
                // The EAN goes through {4}, which holds produtoCodigoEan. A product with several
                // grades yields one row per grade, and the matching only narrows which rows
                // survive.
                query += " and {4} in (Produto.pro_ean, ProdutoGrade.prg_ean)";
            }

            // Filtro
            if (!String.IsNullOrEmpty(filtro))
            {
                // The doubled braces survive interpolation as the literal {5}, which the
                // repository binds to the wildcard filter. The product code comparison uses only
                // the digits taken from filtro. For example, "ab12" compares the code against 12.
                query += $" and (Produto.pro_descricao ilike {{5}} or Produto.pro_ean ilike {{5}} or Produto.pro_codigo = {Convert.ToInt64(TextoHelper.RetornaNumeros(filtro))} )";
            }

            // The group by lists every non-aggregate column, which collapses duplicate joins into
            // one row per product, local and grade. Ordering by loc_id keeps each local's rows
            // together.
            query += @" group by empresa.emp_id, local.loc_id, local.loc_codigo, Local.loc_descricao, Produto.pro_id, Produto.pro_codigo, Produto.pro_descricao, Produto.pro_ean, ProdutoGrade.prg_id, ProdutoGrade.prg_ean, marca.mar_id, marca.mar_nome, Grupo.gru_id, Grupo.gru_nome, Subgrupo.sgp_id, Subgrupo.sgp_nome, Produto.pro_usagrade order by Local.loc_id asc";


            // The SQL runs here, and every row is read into memory before images and attributes
            // are attached.
            var lp = repPDV.ComandoSql(query, listaSqlParams).ToList();
            var lista = new List<ListaProdutoEstoqueDTO>();

            var repositorioImg = new MongoDbRepository<ProdutoImagem>();

            foreach (var item in lp)
            {
                var dto = new ListaProdutoEstoqueDTO();

                dto.pro_codigo = item.pro_codigo;
                dto.pro_descricao = item.pro_descricao;

                // Location fields are copied for every row.
                dto.possuiGrade = item.possuiGrade;
                dto.loc_descricao = item.loc_descricao;
                dto.loc_codigo = item.loc_codigo;
                dto.loc_id = item.loc_id;
                dto.pro_ean = item.pro_ean;

                dto.grades = new List<GradeProdutoEstoqueDTO>();

                var subDto = new GradeProdutoEstoqueDTO();

                // The branch depends on whether the left join found a grade row, not on
                // possuiGrade.
                if (item.prg_id != null)
                {
                    subDto.prg_id = (item.prg_id ?? 0);
                    subDto.ean = item.ean;
                    subDto.qtdEstoque = item.pre_qtde;
                    subDto.qtdPedido = item.pre_qtdePedido;
                    subDto.qtdCondicional = item.pre_qtdeCondicional;
                    // The forecast is stock minus conditional minus pending orders. For example,
                    // with a stock of 10, a conditional quantity of 2 and pending orders of 3, the
                    // forecast is 5.
                    subDto.qtdPrevisao = (item.pre_qtde - item.pre_qtdeCondicional) - item.pre_qtdePedido;
                    // For a product with grades, the query gives both the minimum and the maximum
                    // as this grade's own price from the principal active list, so the two values
                    // are equal.
                    subDto.precoVendaMaximo = item.precoVendaMaximo;
                    subDto.precoVendaMinimo = item.precoVendaMinimo;
                    subDto.atributos = new List<AtributosGradeProdutoDTO>();
                    subDto.imagens = new List<ImagemProdutoDTO>();

                    // Loads the modality descriptions linked to this grade, one extra query per
                    // grade row.
                    var atributosEstoque = repositorio.ComandoSql(@" select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) where produto_modalidadegrade.prg_id = " + item.prg_id).ToList();
                    foreach (var atributosEstoqueItem in atributosEstoque)
                    {
                        var atributo = new AtributosGradeProdutoDTO();
                        atributo.mgp_id = atributosEstoqueItem.mgp_id;
                        atributo.mgp_descricao = atributosEstoqueItem.mgp_descricao;
                        subDto.atributos.Add(atributo);
                    }

                    // Fetches only the principal images of this product and grade within the
                    // company.
                    var imagemProdutoEstoque = repositorioImg.BuscarPor(i => i.pro_id == item.pro_id && i.prg_id == item.prg_id && i.principal == true && i.emp_id == codigoEmpresa);
                    foreach (var imagemProdutoItem in imagemProdutoEstoque)
                    {
                        var imagem = new ImagemProdutoDTO();
                        // Every image is given a PNG data URI prefix whatever the stored content
                        // is.
                        imagem.arquivo = "data:image/png;base64," + imagemProdutoItem.conteudoImagem;
                        subDto.imagens.Add(imagem);
                    }

                    dto.grades.Add(subDto);
                }
                else
                {

                    dto.imagens = new List<ImagemProdutoDTO>();
                    // This lookup has no grade condition, so it returns the product's principal
                    // images.
                    var imagemProduto = repositorioImg.BuscarPor(i => i.pro_id == item.pro_id && i.principal == true && i.emp_id == codigoEmpresa);
                    foreach (var imagemProdutoItem in imagemProduto)
                    {
                        var imagem = new ImagemProdutoDTO();
                        imagem.arquivo = "data:image/png;base64," + imagemProdutoItem.conteudoImagem;
                        dto.imagens.Add(imagem);
                    }
                    dto.pre_qtdeCondicional = item.pre_qtdeCondicional;
                    dto.pre_qtdeInventario = item.pre_qtdeInventario;
                    dto.pre_qtdePedido = item.pre_qtdePedido;
                    dto.pre_qtde = item.pre_qtde;
                    dto.precoVendaMaximo = item.precoVendaMaximo;
                    dto.precoVendaMinimo = item.precoVendaMinimo;
                    // Setting grades to null here replaces the empty list created above, so
                    // callers must handle null for products without grades.
                    dto.grades = null;

                }



                lista.Add(dto);

            }

            // The result is an in-memory list, so further LINQ on it runs in memory and not in the
            // database.
            return lista.AsQueryable();

        }

        /// <summary>
        /// Counts product and local combinations with no grade join, so a product with grades
        /// counts once per local, while ListarEstoquesPDV returns one row per grade.
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, long codigoLocal, int tipoLista, long? produtoId = null, long? marcaCodigo = null, long? grupoCodigo = null, long? subGrupoCodigo = null, string produtoCodigoEan = null, string filtro = null)
        {
            var repositorio = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            // Positions 6, 7 and 8 hold the brand, group and subgroup values, and the {6}, {7} and
            // {8} placeholders below resolve against these positions.
            var listaSqlParams = new List<object> { codigoEmpresa, codigoLocal, tipoLista, produtoId, produtoCodigoEan, "%" + filtro + "%", marcaCodigo, grupoCodigo, subGrupoCodigo };

            var query = @"select Count(produto.emp_id) as TotalRegistros

                       from Produto
                       left join Marca on (produto.mar_id = marca.mar_id)
                       left join Grupo on (produto.gru_id = Grupo.gru_id)
                       left join Subgrupo on (produto.sgp_id = Subgrupo.sgp_id)
                       inner join Empresa on (empresa.emp_id = Produto.emp_id)
                       inner join local on (local.emp_id = empresa.emp_id)
                       where Produto.emp_id = {0}";

            if (tipoLista == 1)
            {
                query += " and local.loc_id = {1}";
            }
            else if (tipoLista == 2)
            {
                if (produtoId.HasValue)
                {
                    query += " and local.loc_id <> {1} and Produto.pro_id = {3}";
                }
                else
                {
                    query += " and local.loc_id <> {1}";
                }
            }
            else if (tipoLista == 3)
            {
                if (produtoId.HasValue)
                {
                    query += " and local.loc_id = {1} and Produto.pro_id = {3} ";
                }
                else
                {
                    query += " and local.loc_id = {1}";
                }

            }
            else if (tipoLista == 4)
            {
                query += " and local.loc_id = {1} and Produto.pro_ean = {4}";
            }
            else if (tipoLista == 5)
            {
                if (produtoId.HasValue)
                {
                    query += " and Produto.pro_id = {3} ";
                }
            }
            else if (tipoLista == 6)
            {
                // An EXISTS subquery stands in for the grade join, so a product matching on
                // several grades is still counted once per local.
                query += " and (Produto.pro_ean = {4} or exists (select 1 from produtograde prg where Produto.pro_id = prg.pro_id and prg.prg_ean = {4})) ";
            }

            // Filtro
            if (!String.IsNullOrEmpty(filtro))
            {
                query += $@" and (Produto.pro_descricao ilike {{5}} or Produto.pro_ean ilike {{5}} or Produto.pro_codigo = {Convert.ToInt64(TextoHelper.RetornaNumeros(filtro))} )";
            }

            // Filtro de Marca
            if (marcaCodigo != null)
            {
                // The appended value goes after the nine initial entries, and the placeholder
                // continues to point at position 6.
                listaSqlParams.Add(marcaCodigo);
                query += " and marca.mar_id = {6}";
            }

            // Filtro de Grupo
            if (grupoCodigo != null)
            {
                listaSqlParams.Add(grupoCodigo);
                query += " and Grupo.gru_id = {7}";
            }

            // Filtro de SubGrupo
            if (subGrupoCodigo != null)
            {
                listaSqlParams.Add(subGrupoCodigo);
                query += " and Subgrupo.sgp_id = {8}";
            }

            // The count query always returns a single row, and First reads its total.
            return repositorio.ComandoSql(query, listaSqlParams).First().TotalRegistros;
        }

        /// <summary>
        /// Returns every stock movement of one product at one local within the date range, newest
        /// first.
        /// </summary>
        public List<MovimentoEstoqueDTO> RetornaDadosMovimentacaoEstoqueCRMProduto(long codigoLocal, long codigoProduto, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var repositorio = new RepositoryBase<MovimentoEstoqueDTO>(new MelbeTroContext());
            var listaSqlParams = new List<object> { codigoLocal, codigoProduto};

            // A missing start date falls back to DateTime.MinValue converted to local time. A
            // missing end date falls back to DateTime.MaxValue, leaving the range open.
            dataInicial = (dataInicial ?? default(DateTime).ToLocalTime());
            dataFinal = (dataFinal ?? DateTime.MaxValue);

            // These become {2} and {3}, so they must be added after local and product to keep the
            // placeholder positions right.
            listaSqlParams.Add(dataInicial);
            listaSqlParams.Add(dataFinal);

            // The case statement turns record types 0 to 3 into labels, and any other type gives a
            // null label. The total value is quantity times the invoice unit price. It falls back
            // to 0 when the movement has no invoice item.
            var query = @"select 
	                        ProdutoEstoque.pre_id as codigoMovimento, 
	                        Local.loc_codigo codigoLocal,
	                        coalesce(NotaFiscal.ntf_numero, 0) as numeroNota,
	                        SerieFiscal.ser_serie,	
	                        ProdutoEstoque.pre_dataposicao as dataPosicao,
	                        OperacaoFiscal.ope_descricao,
                            Pessoa.pes_nome,
	                        ProdutoEstoque.pre_tiporegistro,
	                        Produto.pro_id as codigoProduto, 
	                        Produto.pro_descricao as descricaoProduto, 
	                        ProdutoEstoque.pre_qtde as quantidade, 
	                        coalesce(NotaFiscalItem.nfi_valorunitario, 0) as vlrUnitario,
	                        coalesce(ProdutoEstoque.pre_qtde * NotaFiscalItem.nfi_valorunitario, 0) as vlrTotalItem,
	                        coalesce(ProdutoEstoque.pre_custoultimacompra,0) as vlrCustoUltimaCompra,
	                        case
	                            when ProdutoEstoque.pre_tiporegistro = 0 then 'Entrada'
	                            when ProdutoEstoque.pre_tiporegistro = 1 then 'Saída'
	                            when ProdutoEstoque.pre_tiporegistro = 2 then 'Inventário'
	                            when ProdutoEstoque.pre_tiporegistro = 3 then 'Estoque Inicial'
	                        end as tipoRegistro
	                        from ProdutoEstoque
                            join Produto on (Produto.pro_id = ProdutoEstoque.pro_id)
                            left join NotaFiscalItem on (ProdutoEstoque.pre_id = NotaFiscalItem.pre_id)
                            left join NotaFiscal on (NotaFiscalItem.ntf_id = NotaFiscal.ntf_id)
                            left join SerieFiscal on (NotaFiscal.ser_id = SerieFiscal.ser_id)
                            inner join local on (ProdutoEstoque.loc_id = Local.loc_id)
                            left join OperacaoFiscal on (NotaFiscal.ope_id = OperacaoFiscal.ope_id)
                            left join Pessoa on(Pessoa.pes_id = NotaFiscal.pes_id)
                            where ProdutoEstoque.loc_id = {0} and Produto.pro_id = {1} and cast(ProdutoEstoque.pre_dataposicao as date)  between {2} and {3}
                            order by pre_dataposicao desc";

            // The cast to date makes both ends whole days, so dataFinal includes its full day. The
            // left join on Pessoa through NotaFiscal keeps movements without an invoice, such as
            // inventory rows.
            return repositorio.ComandoSql(query, listaSqlParams).ToList();

        }
    }
}
