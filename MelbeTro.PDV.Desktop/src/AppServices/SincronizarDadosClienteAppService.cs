/*
 * Fetches one customer from the remote API by CPF/CNPJ, copies the loosely typed JSON onto a
 * ClientePdvDTO and saves it locally through ClienteAppService, editing the local row with the
 * same cli_id or inserting a new one. After the save, the customer's additional fields are fetched
 * and upserted, and when the response carried a person id, that person's receivable accounts and
 * installments are synced too. Both follow-up steps are keyed by the local Id that the save
 * returns. Each remote step runs only while Internet.Conectado() and Program.connectionApi are
 * both true. Exceptions raised inside each step's try block are swallowed, so a failed step writes
 * nothing for that part.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Holds no state of its own: each call builds its own Http client, BancoDados and
    /// repositories, so calls do not share connections or transactions.
    /// </summary>
    public class SincronizarDadosClienteAppService
    {
        /// <summary>
        /// Entry point: when offline or with the API connection disabled it returns without
        /// touching local data.
        /// </summary>
        public void AtualizarDados(string cpfCnpj)
        {
            if (Internet.Conectado() && Program.connectionApi)
            {
                // The fresh DTO is also what both failure paths fall back to, and the save step
                // further down runs only when cli_id ends up non-null.
                ClientePdvDTO jsonDto = new ClientePdvDTO();
                try
                {
                    Http http = new Http();
                    string url = $"{Program.ApiMelbeTro}Cliente/ListaCliente?cpfCnpj={cpfCnpj}";
                    Tuple<HttpStatusCode, string> obj = http.Get(url, true);
                    if (obj.Item1 == HttpStatusCode.OK)
                    {
                        // The body is parsed as a dynamic JSON object, and each indexed value is
                        // converted to the DTO property's type on assignment; a conversion or
                        // missing list that throws lands in the catch below, which discards
                        // everything mapped so far.
                        dynamic json = JsonConvert.DeserializeObject<object>(obj.Item2);
                        // Additional fields are not taken from this response; they are synced
                        // separately by AtualizarCampoAdicional once the customer is saved.
                        jsonDto.camposAdicionais = null;

                        jsonDto.cli_id = json["cli_id"];
                        jsonDto.cli_dataalteracao = json["cli_dataalteracao"];
                        jsonDto.cli_naoprotestar = json["cli_naoprotestar"];
                        jsonDto.cli_observacao = json["cli_observacao"];
                        jsonDto.cli_regimetributariofiscal = json["cli_regimetributariofiscal"];
                        jsonDto.cli_validadelimitecred = json["cli_validadelimitecred"];
                        jsonDto.cli_valorlimitecredito = json["cli_valorlimitecredito"];
                        jsonDto.cli_vendasomenteavista = json["cli_vendasomenteavista"];

                        jsonDto.ecv_id = json["ecv_id"];

                        // Address keys from the API (bai_nome, cep_cep, cid_nome, log_logradouro,
                        // est_sigla and so on) are renamed to the pee_ fields the local DTO uses.
                        List<ClienteEnderecoDTO> listaEndereco = new List<ClienteEnderecoDTO>();
                        foreach (dynamic endereco in json["enderecos"])
                        {
                            ClienteEnderecoDTO enderecoDTO = new ClienteEnderecoDTO();
                            enderecoDTO.pee_bairro = endereco["bai_nome"];
                            enderecoDTO.pee_cep = endereco["cep_cep"];
                            enderecoDTO.pee_cidade = endereco["cid_nome"];
                            enderecoDTO.pee_complemento = endereco["pee_complemento"];
                            enderecoDTO.pee_endereco = endereco["log_logradouro"];
                            enderecoDTO.pee_enderecoprincipal = endereco["pee_enderecoprincipal"];
                            enderecoDTO.pee_numero = endereco["pee_numero"];
                            enderecoDTO.pee_referencia = endereco["pee_localreferencia"];
                            enderecoDTO.pee_uf = endereco["est_sigla"];
                            enderecoDTO.pse_id = endereco["pse_id"];
                            enderecoDTO.tpe_id = endereco["tpe_id"];
                            listaEndereco.Add(enderecoDTO);
                        }
                        jsonDto.endereco = listaEndereco;

                        // A separate database handle is opened only to look up already stored
                        // authorised people by their remote pea_id, so that the DTO can carry
                        // their local Id.
                        RepositorioBase<PessoaAutorizada> repPessoaAutorizada = new RepositorioBase<PessoaAutorizada>(new BancoDados());
                        List<ClientePessoaAutorizadaDTO> listaPessoaAutorizada = new List<ClientePessoaAutorizadaDTO>();
                        foreach (dynamic pessoaautorizada in json["pessoaAutorizada"])
                        {
                            ClientePessoaAutorizadaDTO pessoaautorizadaDTO = new ClientePessoaAutorizadaDTO();

                            long pea_id = pessoaautorizada["pea_id"];
                            PessoaAutorizada pa = repPessoaAutorizada.Buscar(p => p.pea_id == pea_id);
                            // With no local match, Id keeps its default value in the new DTO.
                            if (pa != null)
                            {
                                pessoaautorizadaDTO.Id = pa.Id.Value;
                            }

                            pessoaautorizadaDTO.pea_id = pea_id;
                            pessoaautorizadaDTO.pef_cpf = pessoaautorizada["pef_cpf"];
                            pessoaautorizadaDTO.pes_nome = pessoaautorizada["pes_nome"];
                            pessoaautorizadaDTO.pea_ativo = pessoaautorizada["pea_ativo"];

                            // The kinship object is filled with the id only; no other kinship data
                            // is read from the response.
                            DTO.GrauParentesco pessoaAutorizadaGrauParentesco = new DTO.GrauParentesco();
                            pessoaAutorizadaGrauParentesco.grp_id = pessoaautorizada["grp_id"];
                            pessoaautorizadaDTO.grauParentesco = pessoaAutorizadaGrauParentesco;

                            pessoaautorizadaDTO.pea_codigodigital = pessoaautorizada["pea_codigodigital"];

                            listaPessoaAutorizada.Add(pessoaautorizadaDTO);
                        }
                        jsonDto.pessoaAutorizada = listaPessoaAutorizada;

                        jsonDto.pef_apelido = json["pef_apelido"];
                        jsonDto.pef_cpf = json["pef_cpf"];
                        jsonDto.pef_datanascimento = json["pef_datanascimento"];
                        jsonDto.pef_nomemae = json["pef_nomemae"];
                        jsonDto.pef_nomepai = json["pef_nomepai"];
                        jsonDto.pef_produtorrural = json["pef_produtorrural"];
                        jsonDto.pef_renda = json["pef_renda"];
                        jsonDto.pef_rg = json["pef_rg"];
                        jsonDto.pef_rgdataexpedicao = json["pef_rgdataexpedicao"];
                        jsonDto.pef_rgorgaoexpedidor = json["pef_rgorgaoexpedidor"];
                        jsonDto.pef_rguf = json["pef_rguf"];
                        jsonDto.pef_sexo = json["pef_sexo"];

                        jsonDto.pej_cnpj = json["pej_cnpj"];
                        jsonDto.pej_datafundacao = json["pej_datafundacao"];
                        jsonDto.pej_emailpessoacontato = json["pej_emailpessoacontato"];
                        jsonDto.pej_inscricaoestadual = json["pej_inscricaoestadual"];
                        jsonDto.pej_inscricaomunicipal = json["pej_inscricaomunicipal"];
                        jsonDto.pej_nomefantasia = json["pej_nomefantasia"];
                        jsonDto.pej_pessoacontato = json["pej_pessoacontato"];

                        jsonDto.pes_fisicajuridica = json["pes_fisicajuridica"];
                        // A remote pes_id of 0 is turned into null, and that null later sets
                        // isFisica to false and skips the installment sync; for example, 0 becomes
                        // null, Incluir gets false and AtualizarParcelas is not called.
                        jsonDto.pes_id = json["pes_id"] == 0 ? null : json["pes_id"];
                        jsonDto.pes_idestrangeiro = json["pes_idestrangeiro"];
                        jsonDto.pes_nome = json["pes_nome"];

                        jsonDto.psc_numero = json["psc_numero"];
                        jsonDto.psc_principal = json["psc_principal"];

                        // These are the customer's phone entries as a list, separate from the
                        // single psc_numero and psc_principal copied just above.
                        List<ClienteTelefoneDTO> listaSecundario = new List<ClienteTelefoneDTO>();
                        foreach (dynamic telefone in json["telefones"])
                        {
                            ClienteTelefoneDTO telefoneDTO = new ClienteTelefoneDTO();
                            telefoneDTO.psc_numero = telefone["psc_numero"];
                            telefoneDTO.psc_observacao = telefone["psc_observacao"];
                            telefoneDTO.psc_principal = telefone["psc_principal"];
                            telefoneDTO.psc_ramal = telefone["psc_ramal"];
                            telefoneDTO.tpt_id = telefone["tpt_id"];
                            listaSecundario.Add(telefoneDTO);
                        }
                        jsonDto.telefone = listaSecundario;
                    }
                    else
                    {
                        // A non-OK status resets the DTO, so the null cli_id makes the method stop
                        // without saving.
                        jsonDto = new ClientePdvDTO();
                    }
                }
                catch (Exception)
                {
                    jsonDto = new ClientePdvDTO();
                }

                // Reached both after a successful mapping and after a failure; only the former
                // leaves a non-null cli_id.
                if (jsonDto.cli_id != null)
                {
                    ClienteAppService appService = new ClienteAppService();
                    RepositorioBase<Cliente> repCliente = new RepositorioBase<Cliente>(new BancoDados());
                    // The local match uses the remote cli_id, not the CPF/CNPJ that was requested.
                    Cliente cliente = repCliente.Buscar(cl => cl.cli_id == jsonDto.cli_id);
                    if (cliente != null)
                    {
                        // The local Id is copied in so that Editar, which takes the DTO serialized
                        // back to JSON, updates that existing row.
                        jsonDto.Id = cliente.Id.Value;
                        cliente = appService.Editar(JsonConvert.SerializeObject(jsonDto), false);
                    }
                    else
                    {
                        // Whether the person is treated as physical is decided by the presence of
                        // pes_id, not by pes_fisicajuridica; for example, pes_id 42 gives true,
                        // and a null pes_id gives false.
                        bool isFisica = jsonDto.pes_id == null ? false : true;
                        cliente = appService.Incluir(JsonConvert.SerializeObject(jsonDto), isFisica);
                    }

                    // The saved entity returned by Editar or Incluir supplies both the remote code
                    // and the local Id for the follow-up request.
                    if (cliente.cli_id != null)
                    {
                        AtualizarCampoAdicional(cliente.cli_id.Value, cliente.Id.Value);
                    }
                    // pes_id is read from the DTO rather than from the saved entity; it is null
                    // when the API sent 0.
                    if (jsonDto.pes_id != null)
                    {
                        AtualizarParcelas(jsonDto.pes_id.Value, cliente.Id.Value, jsonDto.pes_nome);
                    }
                }
            }
        }

        /// <summary>
        /// codigoCliente is the remote cli_id used in the request; idCliente is the local key that
        /// the stored rows are tied to.
        /// </summary>
        private void AtualizarCampoAdicional(long codigoCliente, int idCliente)
        {
            if (Internet.Conectado() && Program.connectionApi)
            {
                Http httpCampoAdicional = new Http();
                string urlCampoAdicional = $"{Program.ApiMelbeTro}ClienteCampoAdicional/Listar?codigoCliente={codigoCliente.ToString()}";
                Tuple<HttpStatusCode, string> obj = httpCampoAdicional.Get(urlCampoAdicional, true);
                try
                {
                    if (obj.Item1 == HttpStatusCode.OK)
                    {
                        // The body is expected to be a JSON array that maps directly onto the
                        // local entity type.
                        List<ClienteCampoAdicional> listaCampoAdicional = JsonConvert.DeserializeObject<List<ClienteCampoAdicional>>(obj.Item2);

                        RepositorioBase<ClienteCampoAdicional> repCampoAdicional = new RepositorioBase<ClienteCampoAdicional>(new BancoDados());
                        foreach (ClienteCampoAdicional campoAdicional in listaCampoAdicional)
                        {
                            // Rows are matched on local customer Id plus cac_id, so each
                            // additional field exists at most once per customer through this path;
                            // local rows absent from the response are left untouched.
                            ClienteCampoAdicional cca = repCampoAdicional.Buscar(cc => cc.ClienteId == idCliente && cc.cac_id == campoAdicional.cac_id);
                            if (cca != null)
                            {
                                // On a match, the local row takes the remote cca_id and value and
                                // keeps its own key.
                                cca.cca_id = campoAdicional.cca_id;
                                cca.cca_valor = campoAdicional.cca_valor;
                                repCampoAdicional.Editar(cca);
                            }
                            else
                            {
                                cca = new ClienteCampoAdicional(campoAdicional.cca_id, idCliente, codigoCliente, campoAdicional.cac_id, campoAdicional.cca_valor);
                                repCampoAdicional.Incluir(cca);
                            }
                        }
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Syncs the person's receivable accounts and their installments; codigoPessoa is the
        /// remote pes_id, and idCliente and nomePessoa are stamped onto every account it writes.
        /// </summary>
        private void AtualizarParcelas(long codigoPessoa, int idCliente, string nomePessoa)
        {
            if (Internet.Conectado() && Program.connectionApi)
            {
                Http httpParcelas = new Http();
                string urlParcelas = $"{Program.ApiMelbeTro}contasPagarReceber/ListarContasReceberPessoa?codigoPessoa={codigoPessoa.ToString()}";
                Tuple<HttpStatusCode, string> obj = httpParcelas.Get(urlParcelas, true);
                try
                {
                    if (obj.Item1 == HttpStatusCode.OK)
                    {
                        List<ContaReceberPessoaDTO> listaContasPessoa = JsonConvert.DeserializeObject<List<ContaReceberPessoaDTO>>(obj.Item2);

                        // Both repositories share one BancoDados inside a single transaction, so
                        // accounts and installments are written together; the commit is reached
                        // only when every account has been processed without an exception.
                        BancoDados bd = new BancoDados();
                        bd.BeginTransaction();
                        RepositorioBase<ContaPagarReceber> repContaPagarReceber = new RepositorioBase<ContaPagarReceber>(bd);
                        RepositorioBase<Parcela> repParcela = new RepositorioBase<Parcela>(bd);
                        foreach (ContaReceberPessoaDTO contaReceberPessoa in listaContasPessoa)
                        {
                            // Lookup is by remote cpr_id first, then falls back to person plus
                            // document number for local accounts that do not yet carry the remote
                            // id.
                            ContaPagarReceber cpr = repContaPagarReceber.Buscar(cr => cr.cpr_id == contaReceberPessoa.cpr_id);
                            if (cpr == null)
                            {
                                cpr = repContaPagarReceber.Buscar(cr => cr.pes_id == contaReceberPessoa.pes_id && cr.cpr_numerodocumento == contaReceberPessoa.cpr_numerodocumento);
                            }

                            if (cpr != null)
                            {
                                // A match found by the fallback receives the remote cpr_id here,
                                // so the next sync finds it on the first lookup.
                                cpr.cpr_id = contaReceberPessoa.cpr_id;
                                cpr.cpr_estornado = contaReceberPessoa.cpr_estornado;
                                cpr.cpr_contaestornadarelacionada = contaReceberPessoa.cpr_contaestornadarelacionada;
                                cpr.ClienteId = idCliente;
                                cpr.pes_nome = nomePessoa;
                                repContaPagarReceber.Editar(cpr);
                                // On an existing account, only installments with a barcode are
                                // processed, and they are matched by barcode alone; the others are
                                // skipped.
                                foreach (Parcela parcela in contaReceberPessoa.parcelas)
                                {
                                    if (!string.IsNullOrEmpty(parcela.prc_codigobarras))
                                    {
                                        Parcela p = repParcela.Buscar(pc => pc.prc_codigobarras == parcela.prc_codigobarras);
                                        if (p != null)
                                        {
                                            p.prc_id = parcela.prc_id;
                                            p.cpr_id = parcela.cpr_id;
                                            p.prc_estornado = parcela.prc_estornado;
                                            p.prc_status = parcela.prc_status;
                                            repParcela.Editar(p);
                                        }
                                        else
                                        {
                                            // The new installment is linked to the local account
                                            // through cpr.Id, and the numeric remote status is
                                            // cast to the local StatusParcela enum.
                                            p = new Parcela(parcela.prc_id, parcela.cpr_id, parcela.bol_id, parcela.prc_numeroparcela, parcela.prc_valor, parcela.prc_datavencimento, parcela.prc_dataprevisao, parcela.prc_dataprorrogacao, parcela.prc_codigobarras, cpr.Id.Value, (MelbeTro.Data.Local.Enum.StatusParcela)parcela.prc_status, parcela.prc_estornado, parcela.fpg_id, parcela.cpg_id);
                                            repParcela.Incluir(p);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An account unknown locally is created with the local customer Id
                                // and name, and the remote cpr_id is set after construction.
                                ContaPagarReceber c = new ContaPagarReceber(contaReceberPessoa.loc_id, contaReceberPessoa.ctg_id, contaReceberPessoa.ctc_id, contaReceberPessoa.ntf_id, contaReceberPessoa.cpr_numerodocumento, contaReceberPessoa.cpr_numeroparcelas, contaReceberPessoa.cpr_pagarreceber, contaReceberPessoa.cpr_observacao, contaReceberPessoa.pes_id, contaReceberPessoa.cpr_periodicidade, contaReceberPessoa.cpr_intervalodias, contaReceberPessoa.cpr_dataprimeiropagamento, contaReceberPessoa.cpr_descricao, contaReceberPessoa.cpr_datainclusao, contaReceberPessoa.cpr_contaestornadarelacionada, contaReceberPessoa.nfp_id, contaReceberPessoa.cpr_valorpagarreceber, idCliente, nomePessoa);
                                c.cpr_id = contaReceberPessoa.cpr_id;
                                repContaPagarReceber.Incluir(c);
                                foreach (Parcela parcela in contaReceberPessoa.parcelas)
                                {
                                    // Here every installment is inserted, with or without a
                                    // barcode, and each one depends on Incluir above having filled
                                    // c.Id.
                                    Parcela p = new Parcela(parcela.prc_id, parcela.cpr_id, parcela.bol_id, parcela.prc_numeroparcela, parcela.prc_valor, parcela.prc_datavencimento, parcela.prc_dataprevisao, parcela.prc_dataprorrogacao, parcela.prc_codigobarras, c.Id.Value, (MelbeTro.Data.Local.Enum.StatusParcela)parcela.prc_status, parcela.prc_estornado, parcela.fpg_id, parcela.cpg_id);
                                    repParcela.Incluir(p);
                                }
                            }
                        }
                        // Reached only after the whole list has been written; an exception before
                        // this point skips the commit and falls into the empty catch.
                        bd.Commit();
                    }
                }
                catch
                { }
            }
        }
    }
}
