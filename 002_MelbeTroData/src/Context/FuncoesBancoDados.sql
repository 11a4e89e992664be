-- Funções do banco que o SQL da aplicação chama (estoque, custos, parcelas, limite de crédito, notas e antecipações).
-- FuncoesBancoDados.Criar executa este script logo depois de criar o banco a partir do modelo do MelbeTroContext.

-- Quantidade em estoque do produto no local: por grade, a quantidade do último inventário ou estoque inicial
-- (pre_tiporegistro 2 ou 3), mais as entradas (0) e menos as saídas (1) com data de posição a partir dele
-- (sem ele, a partir de 1900-01-01). Sem grade informada, soma todas as grades do produto.
CREATE OR REPLACE FUNCTION f_qtdeestoque(codigo_produto bigint, codigo_local bigint, codigo_grade bigint)
RETURNS numeric LANGUAGE sql STABLE AS $$
    with posicao as (
        select distinct on (coalesce(pos.prg_id, 0)) pos.prg_id, pos.pre_qtde, pos.pre_dataposicao
        from produtoestoque as pos
        where pos.pro_id = codigo_produto and pos.loc_id = codigo_local and (codigo_grade is null or pos.prg_id = codigo_grade)
          and pos.pre_tiporegistro in (2, 3)
        order by coalesce(pos.prg_id, 0), pos.pre_dataposicao desc, pos.pre_id desc
    )
    select coalesce((select sum(posicao.pre_qtde) from posicao), 0)
         + coalesce((select sum(case mov.pre_tiporegistro when 0 then mov.pre_qtde else -mov.pre_qtde end)
                     from produtoestoque as mov
                     left join posicao on (coalesce(posicao.prg_id, 0) = coalesce(mov.prg_id, 0))
                     where mov.pro_id = codigo_produto and mov.loc_id = codigo_local and (codigo_grade is null or mov.prg_id = codigo_grade)
                       and mov.pre_tiporegistro in (0, 1)
                       and mov.pre_dataposicao >= coalesce(posicao.pre_dataposicao, '1900-01-01 00:00:00')), 0)
$$;

-- Último custo do produto no local (na grade, quando informada) do tipo pedido: 1 custo médio, 2 custo da última
-- compra, 3 custo com ICMS, 4 custo sem ICMS, 5 custo informado; 0 quando não há.
CREATE OR REPLACE FUNCTION f_ultimocustoprodutoestoque(codigo_produto bigint, codigo_local bigint, codigo_grade bigint, tipo_custo integer)
RETURNS numeric LANGUAGE sql STABLE AS $$
    select coalesce((select custo.valor
                     from (select pre.pre_dataposicao, pre.pre_id,
                                  case tipo_custo when 1 then pre.pre_valorcustomedio when 2 then pre.pre_custoultimacompra
                                                  when 3 then pre.pre_custocomicms when 4 then pre.pre_custosemicms
                                                  when 5 then pre.pre_valorcustoinformado end as valor
                           from produtoestoque as pre
                           where pre.pro_id = codigo_produto and pre.loc_id = codigo_local
                             and (codigo_grade is null or pre.prg_id = codigo_grade)) as custo
                     where custo.valor is not null
                     order by custo.pre_dataposicao desc, custo.pre_id desc limit 1), 0)
$$;

-- Valor da parcela.
CREATE OR REPLACE FUNCTION f_valorparcela(codigo_parcela bigint)
RETURNS numeric LANGUAGE sql STABLE AS $$
    select parcela.prc_valor from parcela where parcela.prc_id = codigo_parcela
$$;

-- Valor pago (ou recebido) da parcela: os movimentos de conta corrente que não foram estornados nem são estorno,
-- mais os recebimentos em cartão não estornados.
CREATE OR REPLACE FUNCTION f_valorpagoparcela(codigo_parcela bigint)
RETURNS numeric LANGUAGE sql STABLE AS $$
    select coalesce((select sum(mcc.mcc_valor) from movimentocontacorrente as mcc
                     where mcc.prc_id = codigo_parcela and mcc.mcc_estornado = false and mcc.mcc_movimentoestornado is null), 0)
         + coalesce((select sum(rcp.rcp_valor) from recebimentocartaoparcela as rcp
                     inner join recebimentocartao as rcc on (rcc.rcc_id = rcp.rcc_id)
                     where rcp.prc_id = codigo_parcela and coalesce(rcc.rcc_estornado, false) = false), 0)
$$;

-- Saldo das parcelas a receber em aberto ou pagas em parte da pessoa (contas e parcelas não estornadas).
CREATE OR REPLACE FUNCTION f_valortotalparcelasabertasreceber(codigo_pessoa bigint)
RETURNS numeric LANGUAGE sql STABLE AS $$
    select coalesce(sum(parcela.prc_valor - f_valorpagoparcela(parcela.prc_id)), 0)
    from parcela
    inner join contapagarreceber on (contapagarreceber.cpr_id = parcela.cpr_id)
    where contapagarreceber.pes_id = codigo_pessoa and contapagarreceber.cpr_pagarreceber = 1
      and contapagarreceber.cpr_estornado = false and parcela.prc_estornado = false and parcela.prc_status in (0, 1)
$$;

-- Limite de crédito disponível do cliente: o limite cadastrado menos o saldo das parcelas a receber em aberto.
CREATE OR REPLACE FUNCTION f_valorlimitecredito(codigo_pessoa bigint)
RETURNS numeric LANGUAGE sql STABLE AS $$
    select coalesce((select cliente.cli_valorlimitecredito from cliente where cliente.pes_id = codigo_pessoa limit 1), 0)
         - f_valortotalparcelasabertasreceber(codigo_pessoa)
$$;

-- Valor total da nota: por item que compõe o valor da nota, valor dos produtos mais frete, seguro, outras
-- despesas, ICMS ST e IPI, menos o desconto.
CREATE OR REPLACE FUNCTION f_valortotalnota(codigo_nota bigint)
RETURNS numeric LANGUAGE sql STABLE AS $$
    select coalesce(sum(coalesce(item.nfi_valorunitario, 0) * item.nfi_qtde + coalesce(item.nfi_valorfrete, 0)
                        + coalesce(item.nfi_valorseguro, 0) + coalesce(item.nfi_valoroutros, 0)
                        + coalesce(icms.nig_valoricmsst, 0) + coalesce(simples.nis_valoricmsst, 0) + coalesce(ipi.npi_valoripi, 0)
                        - coalesce(item.nfi_valordesconto, 0)), 0)
    from notafiscalitem as item
    left join nfitemicms as icms on (icms.nfi_id = item.nfi_id)
    left join nfitemicmssimples as simples on (simples.nfi_id = item.nfi_id)
    left join nfitemipi as ipi on (ipi.nfi_id = item.nfi_id)
    where item.ntf_id = codigo_nota and item.nfi_compoevalornota = true
$$;

-- Valor já utilizado da antecipação (vale): seus movimentos não estornados.
CREATE OR REPLACE FUNCTION f_valorpagoantecipacao(codigo_antecipacao bigint)
RETURNS numeric LANGUAGE sql STABLE AS $$
    select coalesce(sum(anm.anm_valor), 0) from antecipacaomovimento as anm
    where anm.acf_id = codigo_antecipacao and anm.anm_estornado = false
$$;
