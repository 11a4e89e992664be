/*
 * Applies corrections to a stored invoice and issues it again. Correcao walks each entity's list
 * of errors and turns every error into a one-column SQL update on either the note row or a single
 * item row, then runs it through a dynamic repository. IdentificadorValido checks the table,
 * column and key names that go into that SQL text. After all updates have run, the note, its items
 * and its payments are read again through new contexts and passed with the referenced documents to
 * NfeAppService.EmitirNota. The note is then read once more and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using System.Linq.Expressions;
using MelbeTro.Helpers;
using System.Security.Cryptography;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
        #region CARTA DE CORREÇÃO
        /// <summary>
        /// notaFiscalCorrecao must carry ntf_id, loc_id and a correcao list whose entries each hold
        /// a listaErroNfe; every error names the table, attribute, field type and value. Each
        /// update is executed as soon as it is built, so an exception part way comes after the
        /// earlier updates have already been sent.
        /// </summary>
        public NotaFiscal Correcao(dynamic notaFiscalCorrecao)
        {
            #region "Dados Necessarios"
            long ntfId = (long) notaFiscalCorrecao.ntf_id;
            long locId = (long) notaFiscalCorrecao.loc_id;
            NotaFiscal notaFiscal = new NotaFiscalRepository(new MelbeTroContext()).Buscar(n => n.ntf_id == ntfId && n.loc_id == locId);
            NotaFiscalItemRepository nfiRepo = new NotaFiscalItemRepository(new MelbeTroContext());
            // Items are needed to map the item number given in an error to its nfi_id; this
            // queryable is enumerated again for every item error.
            IQueryable<NotaFiscalItem> listaItens = nfiRepo.Consultar(n => n.ntf_id == ntfId);
            NotaFiscalFormaPgtoRepository nffRepo = new NotaFiscalFormaPgtoRepository(new MelbeTroContext());
            IQueryable<NotaFiscalFormaPgto> listaFormaPagamento = nffRepo.Consultar(f => f.ntf_id == ntfId);
            RepositoryBase<dynamic> rep = new RepositoryBase<dynamic>(new MelbeTroContext());
            NfeCteReferenciadaRepository nfeRefRepo = new NfeCteReferenciadaRepository(new MelbeTroContext());
            IQueryable<NfeCteReferenciada> nfeRef = nfeRefRepo.Consultar(f => f.ntf_id == ntfId);
            #endregion
            #region "Execução Correção"
            foreach (dynamic entidadeAlterar in notaFiscalCorrecao.correcao)
            {
                foreach(dynamic camposAlterarLista in entidadeAlterar.listaErroNfe)
                {
                    string updateSql = "";
                    List<object> param = new List<object>();
                    //Gera Update do Erro em Específico
                    string nomeEntidade = retornaNomeIdEntidade((string)camposAlterarLista.nomeEntidadeAlterar);
                    // A null from retornaNomeIdEntidade skips the error without running any
                    // update.
                    if (nomeEntidade != null) {
                        long idEntidadeAlterar = 0;
                        if(nomeEntidade == "nfi_id")
                        {
                            //Função necessaria porque o campo do NFeItem precisa buscar o atributo da chave estrangeira
                            //para gerar update no registro correto
                            foreach (NotaFiscalItem item in listaItens)
                            {
                                long nfi_numeroitem = item.nfi_numeroitem;
                                // valorCampoComplementar carries the item number: 3 selects the
                                // item whose nfi_numeroitem is 3 and takes its nfi_id. If no item
                                // matches, idEntidadeAlterar stays 0 and that value goes into the
                                // where clause.
                                if(nfi_numeroitem == (long?)camposAlterarLista.valorCampoComplementar)
                                {
                                    idEntidadeAlterar = item.nfi_id;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Every entity other than the item is keyed by the note's own id.
                            idEntidadeAlterar = ntfId;
                        }
                        param = new List<object>();
                        string nomeTabela = (string)camposAlterarLista.nomeEntidadeAlterar;
                        string nomeAtributo = TextoHelper.RemoverCaracteres((string)camposAlterarLista.nomeAtributoAlterar, '_');
                        // Table, column and key names are concatenated into the SQL text and
                        // cannot be parameters, so each must pass IdentificadorValido. Only the
                        // new value travels as @parametro.
                        if (!IdentificadorValido(nomeTabela) || !IdentificadorValido(nomeAtributo) || !IdentificadorValido(nomeEntidade))
                        {
                            throw new ArgumentException("Entidade ou atributo inválido para correção.");
                        }
                        updateSql = "update " + nomeTabela + " set " + nomeAtributo + " = @parametro where " + nomeEntidade + " = " + idEntidadeAlterar;
                        if ((string)camposAlterarLista.tipoCampo != "select")
                        {
                            param.Add(new SqlParameter("@parametro", (string)camposAlterarLista.valorCampo));
                        }
                        if ((string)camposAlterarLista.tipoCampo == "select")
                        {
                            updateSql = "update " + nomeTabela + " set " + nomeAtributo + " = @parametro where " + nomeEntidade + " = " + idEntidadeAlterar;
                            int id = 0;
                            // For a select field, valorCampo is an object whose members are
                            // enumerated as Name/Value pairs, and the member named by campoCodigo
                            // gives the code. For example, campoCodigo "cid_id" with {cid_id: 42,
                            // cid_nome: ...} writes 42.
                            foreach (dynamic lista in camposAlterarLista.valorCampo)
                            {
                                if (lista.Name == (string)camposAlterarLista.campoCodigo)
                                {
                                    id = (int)lista.Value;
                                    break;
                                }

                            }
                            // When no member matches, or the code is 0, the whole correction stops
                            // before this update runs.
                            if (id == 0)
                            {
                                throw new Exception("");
                            }
                            param.Add(new SqlParameter("@parametro", id));
                        }
                        rep.ExecutarSql(updateSql, param);
                    }
                }
            }
            #endregion
            #region "Buscar Nota Fiscal Corrigida e reemitir NFe"
            // The note and its children are read again with new contexts so emission sees the
            // values written by the SQL updates, not the rows loaded before them. nfeRef is reused
            // from the first read.
            ntfId = (long) notaFiscalCorrecao.ntf_id;
            locId = (long) notaFiscalCorrecao.loc_id;
            notaFiscal = new NotaFiscalRepository(new MelbeTroContext()).Buscar(n => n.ntf_id == ntfId && n.loc_id == locId);
            NotaFiscalItemRepository nfiRepo2 = new NotaFiscalItemRepository(new MelbeTroContext());
            listaItens = nfiRepo2.Consultar(n => n.ntf_id == ntfId);
            NotaFiscalFormaPgtoRepository nffRepo2 = new NotaFiscalFormaPgtoRepository(new MelbeTroContext());
            listaFormaPagamento = nffRepo2.Consultar(f => f.ntf_id == ntfId);
            new NfeAppService(null).EmitirNota(notaFiscal, listaItens.ToList(), listaFormaPagamento.ToList(), nfeRef.ToList(), null, null);
            // Read once more after emission so the caller gets the note as it is stored after
            // EmitirNota.
            notaFiscal = new NotaFiscalRepository(new MelbeTroContext()).Buscar(n => n.ntf_id == ntfId && n.loc_id == locId);
            return notaFiscal;
            #endregion
        }

        private static bool IdentificadorValido(string nome)
        {
            // Accepts a plain name or one dotted name: a letter or underscore, then letters,
            // digits or underscores. "ntf_nota" and "dbo.nota" pass; "a.b.c", "1x" and "x y" fail,
            // as do null and empty.
            return !string.IsNullOrEmpty(nome) && Regex.IsMatch(nome, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$");
        }
        #endregion
    }
}
