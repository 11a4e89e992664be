/*
 * Handles quotes (Orcamento) and their item and payment rows. Reads run hand-written SQL through
 * RepositoryBase<T>.ComandoSql, where {n} placeholders are filled from a parameter list in the
 * order the values were added. Writes go through entity repositories, each on its own
 * MelbeTroContext. Creating a quote stores the header first and then the rows that carry its
 * orc_id. Editing rewrites the header and replaces all of its items and payment rows, and deleting
 * removes those rows before the header.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using OrcamentoItemDTO = MelbeTro.Domain.DTO.OrcamentoItemDTO;
using OrcamentoCrmDTO = MelbeTro.Domain.DTO.ClienteCRM.OrcamentoDTO;

namespace MelbeTro.Application
{
    /// <summary>
    /// Inherits from EntidadeDownloadAppService and overrides its DownloadDados. It keeps no
    /// fields, so each call builds its own repositories and contexts.
    /// </summary>
    public class OrcamentoAppService : EntidadeDownloadAppService, IOrcamentoAppService
    {
        /// <summary>
        /// Only codigoLocal, the two dates and filtro reach the query. A quote is listed when its
        /// inclusion date is between the two dates, or when its validity date is after dataInicial.
        /// Each row also carries the client's person data, main phone, item total and item count.
        /// </summary>
        public IQueryable<OrcamentoDTO> ListarOrcamento(int codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, int pagina, int nroRegistros, string ordem, string status = null, string ativoOrcamento = null, string filtro = null)
        {            
            // The order of these Add calls fixes the placeholder numbers: {0} local, {1} start,
            // {2} end. When a filter is given, {3} and {4} follow.
            var parameters = new List<object>();
            parameters.Add(codigoLocal);
            parameters.Add(dataInicial);
            parameters.Add(dataFinal);

            RepositoryBase<OrcamentoDTO> rep = new RepositoryBase<OrcamentoDTO>(new MelbeTroContext());
            // Because of the psc_principal condition on the left join, a client with no main phone
            // still appears, with a null pes_telefone. Items 2 x 10 and 1 x 5 give orc_valortotal
            // 25 and oit_qtditem 2. A quote with no items gets a null sum and a count of 0.
            string sql = @"select Orcamento.*,
                                  pessoa.pes_id,
                                  pessoa.pes_nome,
                                  pessoa.pes_fisicajuridica,
                                  pessoafisica.pef_cpf,
                                  pessoajuridica.pej_cnpj,
                                  pessoa.pes_cliente,
                                  pessoa.pes_fornecedor,
                                  pessoa.pes_vendedor,
                                  pessoa.pes_transportador,
                                  pessoa.pes_funcionario,
                                  pessoa.pes_motorista,
                                  pessoa.pes_ativo, 
                                  PessoaTelefone.psc_numero as pes_telefone,
                                  (select sum(OrcamentoItem.oit_valorunitario * OrcamentoItem.oit_qtde) from OrcamentoItem where Orcamento.orc_id = OrcamentoItem.orc_id ) as orc_valortotal, 
                                  (select count(OrcamentoItem.oit_id) from OrcamentoItem where Orcamento.orc_id = OrcamentoItem.orc_id) as oit_qtditem
                                  from Orcamento
                                  inner join cliente on(cliente.cli_id = Orcamento.cli_id)
                                  inner join pessoa on(pessoa.pes_id = cliente.pes_id)
                                  left join PessoaTelefone on(PessoaTelefone.pes_id = cliente.pes_id and PessoaTelefone.psc_principal = true)
                                  left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)
                                  left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id)
                                  where Orcamento.loc_id = {0} and (cast(Orcamento.orc_datainclusao as date) between {1} and {2} or cast(Orcamento.orc_datavalidade as date) > {1})";
            if (!String.IsNullOrEmpty(filtro))
            {
                // {3} is the TextoHelper.RetornaNumeros result followed by %, a prefix pattern
                // used for CPF and CNPJ. When that result is empty, {3} is an empty string.
                parameters.Add((!String.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                // {4} wraps the whole filter in %, so ilike does a case-insensitive substring
                // match: "ana" becomes "%ana%" and matches "Mariana".
                parameters.Add("%"+filtro+"%");
                // This opens a parenthesised OR group that is closed at the end of the next
                // append. The cli_codigo test is written into the SQL text as the Int64 of the
                // RetornaNumeros result, not as a placeholder.
                sql += @" and (Orcamento.orc_numero ilike {4} or pessoa.pes_nome ilike {4} or pessoafisica.pef_cpf ilike {3} 
                        or pessoajuridica.pej_cnpj ilike {3} or pessoajuridica.pej_nomefantasia ilike {4} or pessoafisica.pef_apelido ilike {4} 
                        or Cliente.cli_codigo = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString();
                // This adds a match on the name of the quote's seller at the same local and closes
                // the group. The whole filter is then ANDed with the local and date condition.
                sql += @" or (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = Orcamento.loc_id and Vendedor.ven_id = Orcamento.ven_id and Pessoa.pes_id = Vendedor.pes_id) ilike {4})";               
            }                                   

            return rep.ComandoSql(sql, parameters);
        }

        /// <summary>
        /// Builds each quote with its seller name, totals, items (with grade attributes) and
        /// payment rows, all selected by orc_id.
        /// </summary>
        public IEnumerable<OrcamentoDTO> OrcamentoDTO(long loc_id, long orc_id)
        {

            RepositoryBase<OrcamentoDTO> repOrcamento = new RepositoryBase<OrcamentoDTO>(new MelbeTroContext());

            // orc_id is written into the SQL text, so this query and the two below run without a
            // parameter list. pes_nomevendedor is null when no seller matches ven_id.
            string sqlOrcamento = @"select Orcamento.*,
                                  Pessoa.pes_id,
                                  Pessoa.pes_nome,
                                  Pessoa.pes_fisicajuridica,
                                  PessoaFisica.pef_cpf,
                                  PessoaJuridica.pej_cnpj,
                                  PessoaJuridica.pej_inscricaoestadual,
                                  Pessoa.pes_cliente,
                                  Pessoa.pes_fornecedor,
                                  Pessoa.pes_vendedor,
                                  Pessoa.pes_transportador,
                                  Pessoa.pes_funcionario,
                                  Pessoa.pes_motorista,
                                  Pessoa.pes_ativo, 
                                  PessoaTelefone.psc_numero, 
                                  (select Pessoa.pes_nome from Pessoa inner join Vendedor on (Vendedor.pes_id = Pessoa.pes_id) where Vendedor.ven_id = Orcamento.ven_id) as pes_nomevendedor,
                                  (select sum((OrcamentoItem.oit_valorunitario * OrcamentoItem.oit_qtde)) from OrcamentoItem where Orcamento.orc_id = OrcamentoItem.orc_id ) as orc_valortotal, 
                                  (select count(OrcamentoItem.oit_id) from OrcamentoItem where Orcamento.orc_id = OrcamentoItem.orc_id) as oit_qtditem
                                  from Orcamento
                                  inner join Cliente on (Cliente.cli_id = Orcamento.cli_id)
                                  inner join Pessoa on (Pessoa.pes_id = Cliente.pes_id)
                                  left join PessoaTelefone on (PessoaTelefone.pes_id = Cliente.pes_id and PessoaTelefone.psc_principal = true)								
                                  left join PessoaFisica on(PessoaFisica.pes_id = Cliente.pes_id)
                                  left join PessoaJuridica on(PessoaJuridica.pes_id = Cliente.pes_id)
                                  where Orcamento.orc_id = " + orc_id.ToString();

            List<OrcamentoDTO> listRetorno = new List<OrcamentoDTO>();

            RepositoryBase<OrcamentoItemDTO> repOrcamentoItem = new RepositoryBase<OrcamentoItemDTO>(new MelbeTroContext());           

            // oit_valortotal is computed per item: 3 x 2.5 gives 7.5. The left join keeps items
            // without a grade, with a null prg_ean. The inner joins drop items whose Produto or
            // UnidadeMedida row is missing.
            string sqlOrcamentoItem = @"select OrcamentoItem.*, Produto.pro_ean,ProdutoGrade.prg_ean,
                                      (OrcamentoItem.oit_valorunitario * OrcamentoItem.oit_qtde) as oit_valortotal,
                                      Produto.pro_descricao, Produto.pro_codigo, 
                                      Produto.ump_id, 
                                      UnidadeMedida.ump_casasdecimais
                               from OrcamentoItem
                               inner join Produto on (Produto.pro_id = OrcamentoItem.pro_id)
                                left join ProdutoGrade on (OrcamentoItem.prg_id = ProdutoGrade.prg_id)
                               inner join UnidadeMedida on (Produto.ump_id = UnidadeMedida.ump_id)
                               where OrcamentoItem.orc_id = " + orc_id.ToString();



            RepositoryBase<OrcamentoFormaPagamentoDTO> repOrcamentoFpg = new RepositoryBase<OrcamentoFormaPagamentoDTO>(new MelbeTroContext());

            // The aliases rename orf_percentualdesconto and orf_observacao, so result rows come
            // back under orf_percdesconto and orf_observacoes.
            string sqlOrcamentoFpg = @"select OrcamentoFormaPagamento.orf_id,           
                                      OrcamentoFormaPagamento.orc_id,        
                                      OrcamentoFormaPagamento.orf_pagamento,        
                                      OrcamentoFormaPagamento.orf_percentualdesconto as orf_percdesconto,        
                                      OrcamentoFormaPagamento.orf_valortotal,     
                                      OrcamentoFormaPagamento.orf_valorfrete,
                                      OrcamentoFormaPagamento.orf_observacao as orf_observacoes,
                                      OrcamentoFormaPagamento.orf_numeroparcelas
                               from OrcamentoFormaPagamento
                               where OrcamentoFormaPagamento.orc_id = " + orc_id.ToString();

            // For each header row, the item and payment queries run again and their rows are added
            // to that header's collections.
            foreach (var orcamento in repOrcamento.ComandoSql(sqlOrcamento))
            {

                OrcamentoDTO modelRetorno = new OrcamentoDTO();

                modelRetorno = orcamento;

                foreach (var item in repOrcamentoItem.ComandoSql(sqlOrcamentoItem))
                {
                    // Only items with a grade get a fresh atributos list, filled from
                    // ModalidadeGrade through produto_modalidadegrade for that prg_id. Other items
                    // are added with atributos left as they came.
                    if (item.prg_id != null)
                    {
                        item.atributos = new List<AtributosGradeProdutoDTO>();

                        RepositoryBase<AtributosGradeProdutoDTO> repository = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
                        string sqlAtributos = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) where produto_modalidadegrade.prg_id =" + item.prg_id.ToString();
                        // Each result is copied into a new DTO holding only mgp_id and
                        // mgp_descricao.
                        foreach (var atributo in repository.ComandoSql(sqlAtributos).ToList())
                        {
                            AtributosGradeProdutoDTO atributos = new AtributosGradeProdutoDTO();
                            atributos.mgp_id = atributo.mgp_id;
                            atributos.mgp_descricao = atributo.mgp_descricao;
                            item.atributos.Add(atributos);
                        }

                        modelRetorno.OrcamentoItem.Add(item);
                    }
                    else
                    {
                        modelRetorno.OrcamentoItem.Add(item);
                    }

                }

                foreach (var itemf in repOrcamentoFpg.ComandoSql(sqlOrcamentoFpg))
                {
                    modelRetorno.OrcamentoFormaPagamento.Add(itemf);
                }

                listRetorno.Add(modelRetorno);
            }

            return listRetorno;
        }
        /// <summary>
        /// Creates the quote header, its items and its payment rows, and returns the header entity.
        /// </summary>
        public Orcamento IncluirOrcamento(int codigoEmpresa, long codigoLocal, MelbeTro.Domain.DTO.API.Orcamento orcamento)
        {
            OrcamentoRepository rep = new OrcamentoRepository(new MelbeTroContext());
            long cliId;
            DateTime datainclusao = orcamento.orc_datainclusao;
            DateTime dataValidade = orcamento.orc_datavalidade;
            string numero = orcamento.orc_numero;

            // An explicit cli_id wins. Otherwise the client is looked up by pes_id, and
            // ClienteAppService.Incluir creates one when none exists.
            if (orcamento.cli_id != null)
                cliId = orcamento.cli_id.Value;
            else
            {
                var codigoPessoa = orcamento.pes_id;
                ClienteAppService ClienteAppService = new ClienteAppService();
                var cliente = new ClienteRepository(new MelbeTroContext()).Buscar(c => c.pes_id == codigoPessoa);
                if (cliente == null)
                {
                    cliId = ClienteAppService.Incluir(codigoEmpresa, codigoPessoa).cli_id;
                }
                else
                {
                    cliId = cliente.cli_id;
                }
            }

            if (String.IsNullOrEmpty(numero))
            {
                // With no number supplied, the number is the count of quotes at the local plus
                // one, with a "P" suffix: 41 existing quotes give "42P".
                int nroOrcamento = rep.Consultar(o => o.loc_id == codigoLocal).Count() + 1;
                numero = nroOrcamento.ToString() + "P";
            }

            // Both dates are cut to .Date, so any time of day sent by the caller is dropped.
            var orc = new Orcamento(codigoLocal, cliId, orcamento.ven_id, datainclusao.Date, dataValidade.Date, orcamento.orc_observacao, orcamento.orc_responsavelorcamento, numero, null, null, null);
            // The header is inserted and committed before the items and payment rows, which are
            // built with orc.orc_id.
            rep.Inserir(orc);
            rep.Commit();

            List<OrcamentoItem> itensRetorno = new List<OrcamentoItem>();
            //Inserindo Itens na Tabela
            if (orcamento.itensOrcamento.Count > 0)
            {



                foreach (var item in orcamento.itensOrcamento)
                {

                    // When the discount is null, ??= writes 0 back into the incoming item and then
                    // uses it.
                    var valorDesconto = item.oit_desconto ??= 0;

                    // Each item gets its own repository and context and is committed on its own. A
                    // failure on a later item leaves the header and the earlier items stored.
                    OrcamentoItemRepository repItem = new OrcamentoItemRepository(new MelbeTroContext());

                    var itemInserir = new OrcamentoItem(orc.orc_id, item.pro_id,item.prg_id, item.oit_qtde, item.oit_valorunitario, "", valorDesconto);

                    repItem.Inserir(itemInserir);
                    repItem.Commit();

                    itensRetorno.Add(itemInserir);
                }
            }
            // There is no count check here. An empty fatura list simply adds no payment rows.
            foreach (var itemFatura in orcamento.fatura)
            {
                OrcamentoFormaPagamentoRepository repf = new OrcamentoFormaPagamentoRepository(new MelbeTroContext());
                // The constructor takes fpg_id, cpg_id and the discount and increase percentages.
                // SetOrf_Pagamento then supplies orf_pagamento, pfp_valor, the freight and the
                // installment count.
                var facturaItem = new OrcamentoFormaPagamento(orc.orc_id, itemFatura.fpg_id, itemFatura.cpg_id, itemFatura.orf_percentualdesconto, itemFatura.orf_percentualacrescimo);
                facturaItem.SetOrf_Pagamento(itemFatura.orf_pagamento, itemFatura.pfp_valor, itemFatura.orf_valorfrete, itemFatura.orf_numeroparcelas);
                repf.Inserir(facturaItem);
                repf.Commit();
            }

            return orc;
        }
        /// <summary>
        /// Unlike IncluirOrcamento, the client is always resolved from pes_id, creating one when
        /// needed; the input's cli_id is not read. The quote's local and number are left as stored.
        /// </summary>
        public Orcamento EditarOrcamento(int codigoEmpresa, MelbeTro.Domain.DTO.API.Orcamento orcamento)
        {
            OrcamentoRepository rep = new OrcamentoRepository(new MelbeTroContext());
            var codigoPessoa = orcamento.pes_id;
            long cliId;
            ClienteAppService ClienteAppService = new ClienteAppService();
            var cliente = new ClienteRepository(new MelbeTroContext()).Buscar(c => c.pes_id == codigoPessoa);

            if (cliente == null)
            {
                cliId = ClienteAppService.Incluir(codigoEmpresa, codigoPessoa).cli_id;
            }
            else
            {
                cliId = cliente.cli_id;
            }

            DateTime datainclusao = orcamento.orc_datainclusao;
            DateTime dataValidade = orcamento.orc_datavalidade;

            // The stored quote is loaded by orc_id, and only the client, seller, dates (cut to
            // .Date), notes and responsible person are overwritten.
            Orcamento orc = rep.BuscarPorId(orcamento.orc_id);
            orc.SetCli_Id(cliId);
            orc.SetVen_Id(orcamento.ven_id);
            orc.SetOrc_DataInclusao(datainclusao.Date);
            orc.SetOrc_DataValidade(dataValidade.Date);
            orc.SetOrc_Observacao(orcamento.orc_observacao);
            orc.SetOrc_ResponsavelOrcamento(orcamento.orc_responsavelorcamento);
            rep.Editar(orc);
            rep.Commit();

            OrcamentoItemRepository repItens = new OrcamentoItemRepository(new MelbeTroContext());
            List<OrcamentoItem> itensRetorno = new List<OrcamentoItem>();

            // Items are replaced rather than merged: every stored item is deleted, and then each
            // incoming item is inserted. An empty itensOrcamento list leaves the quote with no
            // items.
            IQueryable<OrcamentoItem> itensOrcamentos = repItens.Consultar(i => i.orc_id == orc.orc_id);

            // The deletions are committed in one step before any insert, so old and new items
            // never exist together.
            if (itensOrcamentos.Count() > 0)
            {
                foreach (var item in itensOrcamentos)
                {
                    repItens.Deletar(item);
                }

                repItens.Commit();
            }

            //Inserindo Itens na Tabela
            if (orcamento.itensOrcamento.Count > 0)
            {
                foreach (var item in orcamento.itensOrcamento)
                {
                    var valorDesconto = item.oit_desconto ??= 0;

                    OrcamentoItem itemInserir = new OrcamentoItem(orc.orc_id, item.pro_id, item.prg_id, item.oit_qtde, item.oit_valorunitario, "", valorDesconto);
                    repItens.Inserir(itemInserir);
                    repItens.Commit();
                    itensRetorno.Add(itemInserir);
                }
            }

            // Payment rows follow the same pattern: all stored rows are deleted and committed,
            // then each entry of fatura is inserted.
            OrcamentoFormaPagamentoRepository repf = new OrcamentoFormaPagamentoRepository(new MelbeTroContext());

            IQueryable<OrcamentoFormaPagamento> fat = repf.Consultar(i => i.orc_id == orc.orc_id);

            if (fat.Count() > 0)
            {
                foreach (var item in fat)
                {
                    repf.Deletar(item);
                }

                repf.Commit();
            }

            foreach (var itemFatura in orcamento.fatura)
            {   
                var facturaItem = new OrcamentoFormaPagamento(orc.orc_id, itemFatura.fpg_id, itemFatura.cpg_id, itemFatura.orf_percentualdesconto, itemFatura.orf_percentualacrescimo);
                facturaItem.SetOrf_Pagamento(itemFatura.orf_pagamento, itemFatura.pfp_valor, itemFatura.orf_valorfrete, itemFatura.orf_numeroparcelas);
                repf.Inserir(facturaItem);
                repf.Commit();
            }

            return orc;
        }
        /// <summary>
        /// Deletes the quote's items, then its payment rows, then the header. The three
        /// repositories share one context, and the header goes last, after every row that points to
        /// it by orc_id.
        /// </summary>
        public void CancelarOrcamento(long codigoOrcamento)
        {
            MelbeTroContext contextNew = new MelbeTroContext();
            OrcamentoRepository rep = new OrcamentoRepository(contextNew);
            OrcamentoItemRepository repi = new OrcamentoItemRepository(contextNew);

            foreach (var itensOrcamento in repi.Consultar(i => i.orc_id == codigoOrcamento))
            {
                repi.Deletar(itensOrcamento);
            }

            repi.Commit();

            OrcamentoFormaPagamentoRepository repf = new OrcamentoFormaPagamentoRepository(contextNew);

            foreach (var fatura in repf.Consultar(p => p.orc_id == codigoOrcamento))
            {
                repf.Deletar(fatura);
            }

            repf.Commit();


            Orcamento orcamento = rep.BuscarPorId(codigoOrcamento);
            rep.Deletar(orcamento);
            rep.Commit();
        }
        /// <summary>
        /// With no dataSincro, every quote of the local is returned. Otherwise only quotes whose
        /// data_sincro is later than dataSincro are returned. pagina and nroRegistros do not change
        /// the result.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();

            OrcamentoRepository repository = new OrcamentoRepository(new MelbeTroContext());
            if (!dataSincro.HasValue)
            {
                retorno.dados = repository.Consultar(o => o.loc_id == codigoLocal);
            }
            else
            {
                retorno.dados = repository.Consultar(o => o.loc_id == codigoLocal && o.data_sincro > dataSincro);
            }


            // total is set to 1 whatever number of rows dados holds.
            retorno.total = 1;
            return retorno;
        }

        /// <summary>
        /// Returns summary figures for one person's quotes at one local of the company, counting
        /// only quotes included between the two dates.
        /// </summary>
        public OrcamentoCrmDTO RetornaDadosOrcamentoCRM(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            RepositoryBase<OrcamentoCrmDTO> rep = new RepositoryBase<OrcamentoCrmDTO>(new MelbeTroContext());
            List<object> parameters = new List<object>();

            // The placeholders are {0} company, {1} local, {2} person, {3} start and {4} end.
            parameters.Add(codigoEmpresa);
            parameters.Add(codigoLocal);
            parameters.Add(codigoPessoa);
            // A missing start date becomes the minimum DateTime and a missing end date the
            // maximum, so an omitted bound leaves that side of the range open.
            parameters.Add(dataInicial ??= default(DateTime).ToLocalTime());
            parameters.Add(dataFinal ??= DateTime.MaxValue);

            // Because of the inner join with OrcamentoItem, quotes without items add nothing.
            // Vlr_Total_Orcamentos is the sum of quantity x price minus the discount, with a null
            // discount counted as 0: (2 x 10 - 1) + (3 x 4 - 0) gives 31. Qtde_Orcamentos is cast
            // to numeric(15,2), so the outer percentage is a decimal division rather than an
            // integer one. The grouping gives one row per client record of the person.
            string sql = @" with CRMOrcamentos as (
                                select Pessoa.pes_id as CodigoPessoa,
                                    cast((select COUNT(orc.orc_id) as Total from Orcamento as orc where Orcamento.cli_id = orc.cli_id
                                        and Orcamento.loc_id = orc.loc_id and cast(orc.orc_datainclusao as date) between {3} and {4}) as numeric(15,2)) as Qtde_Orcamentos,
                                
                                	(select COUNT(orc.orc_id) as Total from Orcamento as orc where Orcamento.cli_id = orc.cli_id
                                        and Orcamento.loc_id = orc.loc_id and cast(orc.orc_datainclusao as date) between {3} and {4}) as Qtde_Venda_Realizada,
                                
                                    coalesce(sum((OrcamentoItem.oit_qtde * OrcamentoItem.oit_valorunitario) - coalesce(OrcamentoItem.oit_desconto,0)),0) as Vlr_Total_Orcamentos,
                                    
                                    (select COUNT(orc.orc_id) as Total from Orcamento as orc where Orcamento.cli_id = orc.cli_id
                                        and Orcamento.loc_id = orc.loc_id and cast(orc.orc_datainclusao as date) between {3} and {4}) as Qtde_Orcamentos_Abertos
                                
                                from Orcamento
                                inner join OrcamentoItem on (Orcamento.orc_id = OrcamentoItem.orc_id)
                                inner join Local on (Orcamento.loc_id = Local.loc_id)
                                inner join Cliente on (Orcamento.cli_id = Cliente.cli_id)
                                inner join Pessoa on (Cliente.pes_id = Pessoa.pes_id) 
                                where Local.emp_id = {0} and Orcamento.loc_id = {1}
                                and Pessoa.pes_id = {2} and cast(Orcamento.orc_datainclusao as date) between {3} and {4}
                                group by Orcamento.cli_id, Orcamento.loc_id, Pessoa.pes_id 
                                ) select cast(((Qtde_Venda_Realizada*100) / Qtde_Orcamentos) as numeric(15,2)) as Percentual_Vendas_Orcamentos, Qtde_Orcamentos, Vlr_Total_Orcamentos, Qtde_Orcamentos_Abertos
                             from CRMOrcamentos";

            // FirstOrDefault takes the first client group. It yields the type's default when the
            // person has no quote with items in the range.
            return rep.ComandoSql(sql, parameters).FirstOrDefault();
        }
        /// <summary>
        /// codigoPessoa is compared with orcamento.cli_id, not with a pes_id.
        /// </summary>
        public List<ListaOrcamentoCrmDTO> ListaOrcamentoCrmDTO(long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            List<object> parameters = new List<object>();
            // The placeholders are {0} local, {1} the codigoPessoa value, {2} start and {3} end.
            parameters.Add(codigoLocal);
            parameters.Add(codigoPessoa);
            // Missing dates default as in RetornaDadosOrcamentoCRM.
            parameters.Add(dataInicial ??= default(DateTime).ToLocalTime());
            parameters.Add(dataFinal ??= DateTime.MaxValue);

            // oit_vlrtotalitens is quantity times unit price minus discount, summed per quote:
            // items (2 x 10 - 1) and (1 x 5 - 0) give 24. The join with orcamentoitem keeps
            // only quotes that have items, returned once each.
            string sql = @"select distinct orcamento.orc_id, orcamento.cli_id, orcamento.orc_datainclusao, orcamento.orc_datavalidade, orcamento.orc_numero,
                            (select sum((orcamentoitem.oit_qtde * orcamentoitem.oit_valorunitario)- orcamentoitem.oit_desconto) from orcamentoitem
                            inner join produto on(produto.pro_id = orcamentoitem.pro_id)
                            where orcamentoitem.orc_id = orcamento.orc_id)as oit_vlrtotalitens,
                            (select sum(orcamentoitem.oit_qtde)from orcamentoitem
                            inner join produto on(produto.pro_id = orcamentoitem.pro_id)
                            where orcamentoitem.orc_id = orcamento.orc_id) as oit_qtdtotalitens
                            from orcamento
                            inner join orcamentoitem on(orcamentoitem.orc_id = orcamento.orc_id)
                            inner join cliente on(cliente.cli_id = orcamento.cli_id)
                            where orcamento.loc_id = {0} and orcamento.cli_id = {1} and cast(Orcamento.orc_datainclusao as date) between {2} and {3}";

            RepositoryBase<ListaOrcamentoCrmDTO> rep = new RepositoryBase<ListaOrcamentoCrmDTO>(new MelbeTroContext());

            // ToList runs the query here, so the caller receives rows already read.
            return rep.ComandoSql(sql, parameters).ToList();
        }
    }
}
