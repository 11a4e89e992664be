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
-- compra, 3 custo com ICMS, 4 custo sem ICMS, 5 custo informado; 0 quando não há. O registro que não traz o custo
-- com ou sem ICMS (o do cadastro do produto, o do recebimento da ordem de compra, o da importação da planilha) vale
-- pelo custo da última compra que traz; o custo médio e o informado são os do último registro que os traz, e o custo
-- médio do produto que só o registro de estoque inicial zerado traz é o custo da última compra.
CREATE OR REPLACE FUNCTION f_ultimocustoprodutoestoque(codigo_produto bigint, codigo_local bigint, codigo_grade bigint, tipo_custo integer)
RETURNS numeric LANGUAGE sql STABLE AS $$
    select coalesce((select custo.valor
                     from (select pre.pre_dataposicao, pre.pre_id,
                                  coalesce(case tipo_custo when 1 then nullif(pre.pre_valorcustomedio, case pre.pre_tiporegistro when 3 then 0 end) when 2 then pre.pre_custoultimacompra
                                                           when 3 then pre.pre_custocomicms when 4 then pre.pre_custosemicms
                                                           when 5 then pre.pre_valorcustoinformado end, case when tipo_custo in (3, 4) then pre.pre_custoultimacompra end) as valor
                           from produtoestoque as pre
                           where pre.pro_id = codigo_produto and pre.loc_id = codigo_local
                             and (codigo_grade is null or pre.prg_id = codigo_grade)) as custo
                     where custo.valor is not null
                     order by custo.pre_dataposicao desc, custo.pre_id desc limit 1),
                    case when tipo_custo = 1 then f_ultimocustoprodutoestoque(codigo_produto, codigo_local, codigo_grade, 2) end, 0)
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

-- ICMS da última compra do produto no local até a data (o item da nota de entrada não cancelada mais recente):
-- bases, alíquotas e valores do ST retido e do ICMS ST, a quantidade comprada e o ICMS do substituto e o próprio,
-- do grupo de ICMS do regime normal ou do Simples Nacional do item. Sem compra, nenhuma linha.
CREATE OR REPLACE FUNCTION p_icmssubstituto(codigo_empresa integer, codigo_local bigint, codigo_produto bigint, data_pesquisa timestamp)
RETURNS TABLE (vlrbcstretido numeric, percstretido numeric, vlrstretido numeric, vlrbcicmsst numeric, percicmsst numeric, vlricmsst numeric,
               qtdeultimacompra numeric, vlricmssubstituto numeric, vlricms numeric) LANGUAGE sql STABLE AS $$
    select coalesce(icms.nig_valorbcicmsstretido, simples.nis_valorbcstretido), coalesce(icms.nig_aliquotaicmsstretido, simples.nis_aliquotaicmsstretido),
           coalesce(icms.nig_valoricmsstretido, simples.nis_valoricmsstretido), coalesce(icms.nig_valorbcst, simples.nis_valorbcst),
           coalesce(icms.nig_percicmsst, simples.nis_percicmsst), coalesce(icms.nig_valoricmsst, simples.nis_valoricmsst), item.nfi_qtde,
           coalesce(icms.nig_valoricmssubstituto, simples.nis_valoricmssubstituto), coalesce(icms.nig_valoricms, simples.nis_valoricms)
    from notafiscalitem as item
    inner join notafiscal as nota on (nota.ntf_id = item.ntf_id)
    inner join local on (local.loc_id = nota.loc_id)
    left join nfitemicms as icms on (icms.nfi_id = item.nfi_id)
    left join nfitemicmssimples as simples on (simples.nfi_id = item.nfi_id)
    where local.emp_id = codigo_empresa and nota.loc_id = codigo_local and item.pro_id = codigo_produto
      and nota.ntf_tipooperacao = 0 and nota.ntf_status <> 2 and nota.ntf_dataemissao <= data_pesquisa
    order by nota.ntf_dataemissao desc, nota.ntf_id desc, item.nfi_id desc
    limit 1
$$;

-- Análise de inadimplência dos clientes (AnaliseInadimplenciaClientesAppService), uma linha por local da empresa entre os
-- dados em filiais ('1, 2'): o saldo em aberto na data base (texto 'aaaa-mm-dd') por dias de atraso do vencimento (a vencer,
-- até 30, 60, 90, 120, 150 e 180 dias, acima de 180), o vencido, o total e, por faixa, o percentual do total vencido há mais
-- dias que ela. Cheques: os não quitados, repassados nem renegociados, vencendo no bom para; crediário: o saldo das parcelas a
-- receber em aberto ou pagas em parte; cartões: os recebimentos não conciliados nem estornados, vencendo na previsão.
DO $$ BEGIN
    CREATE TYPE inadimplencia AS ("CodigoLocal" text, "NomeLocal" text, "CnpjLocal" text, "Vlr_AVencer" numeric, "Vlr_Ate30dias" numeric,
        "Vlr_Ate60dias" numeric, "Vlr_Ate90dias" numeric, "Vlr_Ate120dias" numeric, "Vlr_Ate150dias" numeric, "Vlr_Ate180dias" numeric,
        "Vlr_Acima180dias" numeric, "Vlr_Vencidos" numeric, "Vlr_Total" numeric, "Vlr_Indicador_Acima30dias" numeric,
        "Vlr_Indicador_Acima60dias" numeric, "Vlr_Indicador_Acima90dias" numeric, "Vlr_Indicador_Acima120dias" numeric,
        "Vlr_Indicador_Acima150dias" numeric, "Vlr_Indicador_Acima180dias" numeric);
EXCEPTION WHEN duplicate_object THEN NULL;
END $$;

CREATE OR REPLACE FUNCTION f_inadimplencia(codigo_empresa integer, filiais text, data_base text, cheques boolean, crediario boolean, cartoes boolean)
RETURNS SETOF inadimplencia LANGUAGE sql STABLE AS $$
    with titulo as (
        select chq.loc_id, chq.chq_valor as valor, coalesce(chq.chq_bompara, chq.chq_dataemissao) as vencimento
        from cheque as chq where cheques and chq.chq_status not in (3, 4, 6)
        union all
        select cpr.loc_id, parcela.prc_valor - f_valorpagoparcela(parcela.prc_id), parcela.prc_datavencimento
        from parcela inner join contapagarreceber as cpr on (cpr.cpr_id = parcela.cpr_id)
        where crediario and cpr.cpr_pagarreceber = 1 and cpr.cpr_estornado = false and parcela.prc_estornado = false and parcela.prc_status in (0, 1)
        union all
        select rcc.loc_id, rcc.rcc_valor, rcc.rcc_previsaorecebimento from recebimentocartao as rcc
        where cartoes and rcc.rcc_conciliado = false and coalesce(rcc.rcc_estornado, false) = false
    ), saldo as (
        select local.loc_id, local.loc_descricao, local.loc_cnpj, coalesce(sum(titulo.valor), 0) as total,
               coalesce(sum(titulo.valor) filter (where dias.dias <= 0), 0) as avencer,
               coalesce(sum(titulo.valor) filter (where dias.dias between 1 and 30), 0) as ate30,
               coalesce(sum(titulo.valor) filter (where dias.dias between 31 and 60), 0) as ate60,
               coalesce(sum(titulo.valor) filter (where dias.dias between 61 and 90), 0) as ate90,
               coalesce(sum(titulo.valor) filter (where dias.dias between 91 and 120), 0) as ate120,
               coalesce(sum(titulo.valor) filter (where dias.dias between 121 and 150), 0) as ate150,
               coalesce(sum(titulo.valor) filter (where dias.dias between 151 and 180), 0) as ate180,
               coalesce(sum(titulo.valor) filter (where dias.dias > 180), 0) as acima180
        from local
        left join titulo on (titulo.loc_id = local.loc_id)
        left join lateral (select cast(data_base as date) - cast(titulo.vencimento as date) as dias) as dias on true
        where local.emp_id = codigo_empresa and local.loc_id = any (string_to_array(replace(filiais, ' ', ''), ',')::bigint[])
        group by local.loc_id, local.loc_descricao, local.loc_cnpj
    )
    select loc_id::text, loc_descricao, loc_cnpj, avencer, ate30, ate60, ate90, ate120, ate150, ate180, acima180, total - avencer, total,
           round(coalesce((ate60 + ate90 + ate120 + ate150 + ate180 + acima180) * 100 / nullif(total, 0), 0), 2),
           round(coalesce((ate90 + ate120 + ate150 + ate180 + acima180) * 100 / nullif(total, 0), 0), 2),
           round(coalesce((ate120 + ate150 + ate180 + acima180) * 100 / nullif(total, 0), 0), 2),
           round(coalesce((ate150 + ate180 + acima180) * 100 / nullif(total, 0), 0), 2),
           round(coalesce((ate180 + acima180) * 100 / nullif(total, 0), 0), 2),
           round(coalesce(acima180 * 100 / nullif(total, 0), 0), 2)
    from saldo order by loc_id
$$;

CREATE OR REPLACE FUNCTION p_inadimplenciacheque(codigo_empresa integer, filiais text, data_base text)
RETURNS SETOF inadimplencia LANGUAGE sql STABLE AS $$ select * from f_inadimplencia(codigo_empresa, filiais, data_base, true, false, false) $$;

CREATE OR REPLACE FUNCTION p_inadimplenciacrediario(codigo_empresa integer, filiais text, data_base text)
RETURNS SETOF inadimplencia LANGUAGE sql STABLE AS $$ select * from f_inadimplencia(codigo_empresa, filiais, data_base, false, true, false) $$;

CREATE OR REPLACE FUNCTION p_inadimplenciacartao(codigo_empresa integer, filiais text, data_base text)
RETURNS SETOF inadimplencia LANGUAGE sql STABLE AS $$ select * from f_inadimplencia(codigo_empresa, filiais, data_base, false, false, true) $$;

CREATE OR REPLACE FUNCTION p_inadimplenciatodos(codigo_empresa integer, filiais text, data_base text)
RETURNS SETOF inadimplencia LANGUAGE sql STABLE AS $$ select * from f_inadimplencia(codigo_empresa, filiais, data_base, true, true, true) $$;

-- Cadastro de uma empresa nova (EmpresaAppService.Incluir): o usuário (inativo e sem senha até ativar pela chave
-- do e-mail), a empresa (inativa até a ativação), o local matriz com seu endereço (CEP, logradouro, bairro e
-- logradouro da cidade, reaproveitados quando já existem; a cidade pelo nome, dado em p_loc_descricao, e a UF, ou pela
-- faixa de CEP), o usuário no local e o plano do local (pelo nome, com validade de p_lcp_validadeplanodias dias a
-- partir de hoje). Os parâmetros do gestor (p_clienteDoGestor, p_codigoEmpresaDoGestor, p_codigoLocalDoGestor) não
-- são gravados. Retorna 'emp_id|loc_id'.
CREATE OR REPLACE FUNCTION p_grava_novaempresa(p_clienteDoGestor bigint, p_codigoEmpresaDoGestor integer, p_codigoLocalDoGestor bigint,
    p_usu_email text, p_usu_senha text, p_usu_nome text, p_emp_nomefantasia text, p_emp_razaosocial text, p_emp_regimetributario text,
    p_loc_descricao text, p_loc_cnpj text, p_cepLocal text, p_enderecoLocal text, p_bairroLocal text, p_planoLocal text,
    p_loc_inscricaoestadual text, p_loc_inscricaoestadual_UfEstado text, p_loc_inscricaomunicipal text, p_loc_complemento text,
    p_loc_pontoreferencia text, p_loc_numeroestabelecimento text, p_loc_telefone text, p_loc_celular text, p_loc_email text,
    p_loc_substitutotributario boolean, p_loc_ativo boolean, p_loc_numeroidentregistroempresa text, p_loc_numeroinscrjuntacomercial text,
    p_loc_datainscricaojuntacomercial timestamp, p_loc_responsavelestabelecimento text, p_loc_cpfresponsavel text,
    p_loc_codigoatividadeeconomica text, p_loc_numeroinscrsubsttributario text, p_loc_matriz boolean, p_loc_percaliquotaissqn numeric,
    p_loc_exigibilidadeissqn integer, p_loc_incentivofiscalissqn boolean, p_loc_tipocontribuinte text,
    p_lcp_periodoteste boolean, p_lcp_validadeplanodias integer, p_lcp_numeropdvs integer)
RETURNS text LANGUAGE plpgsql AS $$
DECLARE
    v_cep text := regexp_replace(coalesce(p_cepLocal, ''), '[^0-9]', '', 'g');
    v_usu_id bigint;
    v_emp_id integer;
    v_loc_id bigint;
    v_cid_id integer;
    v_cep_id integer;
    v_log_id integer;
    v_bai_id bigint;
    v_lcd_id integer;
    v_pla_id integer;
BEGIN
    select pla_id into v_pla_id from plano where upper(pla_nome) = upper(p_planoLocal) order by pla_ativo desc, pla_id limit 1;
    if v_pla_id is null then
        raise exception 'Plano % não encontrado!', p_planoLocal;
    end if;

    select cep_id, cid_id into v_cep_id, v_cid_id from cep where cep_cep = v_cep limit 1;
    if v_cep_id is null then
        select cidade.cid_id into v_cid_id from cidade inner join estado on (estado.est_id = cidade.est_id)
        where estado.est_sigla = upper(p_loc_inscricaoestadual_UfEstado) and upper(cidade.cid_descricao) = upper(p_loc_descricao) limit 1;
        if v_cid_id is null then
            select cid_id into v_cid_id from cidade where v_cep between cid_numcepinicial and cid_numcepfinal order by cid_id limit 1;
        end if;
        if v_cid_id is null then
            raise exception 'Cidade do CEP % não encontrada!', p_cepLocal;
        end if;
        insert into cep (cep_cep, cid_id) values (v_cep, v_cid_id) returning cep_id into v_cep_id;
    end if;

    select log_id into v_log_id from logradouro where upper(log_logradouro) = upper(p_enderecoLocal) limit 1;
    if v_log_id is null then
        insert into logradouro (log_logradouro) values (upper(p_enderecoLocal)) returning log_id into v_log_id;
    end if;

    if coalesce(p_bairroLocal, '') <> '' then
        select bai_id into v_bai_id from bairro where upper(bai_nome) = upper(p_bairroLocal) limit 1;
        if v_bai_id is null then
            insert into bairro (bai_nome, bai_ativo) values (upper(p_bairroLocal), true) returning bai_id into v_bai_id;
        end if;
    end if;

    select lcd_id into v_lcd_id from logradourocidade
    where cep_id = v_cep_id and log_id = v_log_id and bai_id is not distinct from v_bai_id limit 1;
    if v_lcd_id is null then
        insert into logradourocidade (cep_id, log_id, cid_id, bai_id) values (v_cep_id, v_log_id, v_cid_id, v_bai_id) returning lcd_id into v_lcd_id;
    end if;

    insert into usuario (usu_email, usu_senha, usu_nome, usu_datainclusao, usu_ultimologin, usu_ativo, usu_admin, usu_usuariopdv, usu_suporte, usu_sac)
    values (p_usu_email, p_usu_senha, p_usu_nome, now(), now(), false, false, false, false, false)
    returning usu_id into v_usu_id;

    insert into empresa (usu_id, emp_nomefantasia, emp_razaosocial, emp_ativa, emp_datainclusao, emp_regimetributario, emp_enquadramentofiscal, emp_usasac)
    values (v_usu_id, p_emp_nomefantasia, p_emp_razaosocial, false, now(),
            case p_emp_regimetributario when 'Simples Nacional' then 1 when 'Simples Nacional Excesso Sublimite' then 2 when 'Regime Normal' then 3 else 0 end,
            0, false)
    returning emp_id into v_emp_id;

    insert into local (emp_id, loc_codigo, loc_descricao, loc_cnpj, loc_cpf, loc_inscricaoestadual, loc_inscricaoestadual_ufestado, loc_inscricaomunicipal,
                       lcd_id, loc_complemento, loc_pontoreferencia, loc_numeroestabelecimento, loc_telefone, loc_celular, loc_email,
                       loc_substitutotributario, loc_ativo, loc_numeroidentregistroempresa, loc_numeroinscrjuntacomercial, loc_datainscricaojuntacomercial,
                       loc_responsavelestabelecimento, loc_cpfresponsavel, loc_datainclusao, loc_numeroinscrsubsttributario, loc_matriz,
                       loc_percaliquotaissqn, loc_exigibilidadeissqn, loc_incentivofiscalissqn, loc_tipocontribuinte, loc_centrodistribuicao,
                       loc_tipoemissao, "loc_ModoCoexistencia")
    values (v_emp_id, substring(p_loc_cnpj from 9 for 4), p_loc_descricao, p_loc_cnpj, '', p_loc_inscricaoestadual, upper(p_loc_inscricaoestadual_UfEstado),
            p_loc_inscricaomunicipal, v_lcd_id, p_loc_complemento, p_loc_pontoreferencia, p_loc_numeroestabelecimento, p_loc_telefone, p_loc_celular,
            p_loc_email, coalesce(p_loc_substitutotributario, false), coalesce(p_loc_ativo, false), p_loc_numeroidentregistroempresa,
            p_loc_numeroinscrjuntacomercial, p_loc_datainscricaojuntacomercial, p_loc_responsavelestabelecimento, coalesce(p_loc_cpfresponsavel, ''),
            current_date, p_loc_numeroinscrsubsttributario, coalesce(p_loc_matriz, true), p_loc_percaliquotaissqn, p_loc_exigibilidadeissqn,
            coalesce(p_loc_incentivofiscalissqn, false),
            case p_loc_tipocontribuinte when 'Comércio' then 1 when 'Indústria' then 2 when 'Equiparado Indústria' then 3 when 'Serviço' then 4 end,
            false, 1, false)
    returning loc_id into v_loc_id;

    insert into usuario_local (usu_id, loc_id) values (v_usu_id, v_loc_id);

    insert into localplano (pla_id, loc_id, lcp_ativo, lcp_periodoteste, lcp_datainclusao, lcp_validadeplano, lcp_numeropdvs, lcp_periodoassinatura)
    values (v_pla_id, v_loc_id, true, coalesce(p_lcp_periodoteste, false), now(), current_date + coalesce(p_lcp_validadeplanodias, 0),
            coalesce(p_lcp_numeropdvs, 0), 1);

    return v_emp_id::text || '|' || v_loc_id::text;
END
$$;
