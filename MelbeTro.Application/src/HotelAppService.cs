/*
 * Lists, creates, updates and deletes hotels, each tied to a person record of a company. Listar
 * builds a raw SQL query joining the hotel with its person, company data, contacts and address,
 * then adds optional text, active-state, ordering and paging clauses. Incluir and Editar first
 * create or update the person and its company record. They then add phones, emails, other contacts
 * and addresses under that person's id, and only then insert or update the hotel row. Each
 * repository and application service used here is given its own new context and saved separately;
 * they do not share one transaction.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Enuns;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Helpers;
using System.Collections.Generic;
using MelbeTro.Domain.Interfaces.Application;
using Hotel = MelbeTro.Domain.Entities.Hotel;

namespace MelbeTro.Application
{
    public class HotelAppService: IHotelAppService
    {
        /// <summary>
        /// Set by the constructor; the methods below build their own contexts instead of using it.
        /// </summary>
        private MelbeTroContext _contexto;

        public HotelAppService(MelbeTroContext contexto)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        /// <summary>
        /// Returns the query built by ComandoSql over HotelDTO rows. Paging is only applied when an
        /// order is also given.
        /// </summary>
        public IQueryable<HotelDTO> Listar(long codigoEmpresa, string filtro = null, int? hotelAtivo = null, string ordem = null, int? pagina = null,
                                                                                                                         int? nroRegistros = null)
        {
            var hotelRepository = new RepositoryBase<HotelDTO>(new MelbeTroContext());
            

            // The query's placeholders {0}, {1} and {2} refer to positions in this list: company
            // id, then the numeric search pattern, then the text search pattern.
            List <object> parameters = new List<object>();
            parameters.Add(codigoEmpresa);

           string sql = @"select hotel.*,pessoaoutrocontato.out_descricao, pessoa.pes_id, pessoa.emp_id, pessoa.pes_nome, pessoatelefone.psc_numero, pessoa.pes_fisicajuridica,pessoatelefone.tpt_id, pessoa.pes_datainclusao, pessoa.pes_ativo,
                           pessoa.pes_dataalteracao, pessoajuridica.pej_id, pessoajuridica.pej_cnpj, pessoajuridica.pej_inscricaoestadual_ufestado as pej_uf, estado.est_id, pessoaemail.pem_email, pessoaendereco.pee_numero,
                           logradouro.log_logradouro, bairro.bai_nome, cep.cep_cep, cidade.cid_descricao, estado.est_sigla, pessoaendereco.tpe_id, pessoaendereco.pee_complemento, estado.pse_id, pessoatelefone.psc_ramal, pessoaendereco.pee_latitude, pessoaendereco.pee_longitude 
                           from hotel
                           inner join pessoa on (pessoa.pes_id = hotel.pes_id)
                           left join pessoajuridica on (pessoajuridica.pes_id = pessoa.pes_id)
                           left join pessoatelefone on (pessoatelefone.pes_id = pessoa.pes_id)
                           left join pessoaemail on (pessoaemail.pes_id = pessoa.pes_id)
                           left join pessoaendereco on (pessoaendereco.pes_id = pessoa.pes_id )
                           left join pessoaoutrocontato on (pessoaoutrocontato.pes_id = pessoa.pes_id)
                           left join logradourocidade on (logradourocidade.lcd_id = pessoaendereco.lcd_id)
                           left join bairro on (bairro.bai_id = logradourocidade.bai_id)
                           left join cep on (cep.cep_id = logradourocidade.cep_id)
                           left join cidade on (cidade.cid_id = logradourocidade.cid_id)
                           left join logradouro on (logradouro.log_id = logradourocidade.log_id)
                           left join estado on (estado.est_id = cidade.est_id)
                           where pessoa.emp_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {
                // Both search values are always added so that {2} sits at index 2 even when {1} is
                // not used. When RetornaNumeros yields "", index 1 is just "".
                parameters.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                parameters.Add("%" + filtro + "%");

                // The hotel id match uses RetornaNumeros(filtro) with "0" prefixed, so an empty
                // result becomes 0. Example: "Praia" compares hot_id = 0, while a result of "123"
                // compares hot_id = 123.
                sql += " and (pessoa.pes_nome ilike {2} or hotel.hot_id = " + Convert.ToInt64("0" + TextoHelper.RetornaNumeros(filtro)).ToString()
                                                                          + " or pessoajuridica.pej_nomefantasia ilike {2}";
                // The CNPJ and state-registration matches are only added when RetornaNumeros gives
                // more than 6 characters. For example, "12345678" adds them with pattern
                // "12345678%".
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) && TextoHelper.RetornaNumeros(filtro).Length > 6)
                {
                    sql += " or  pessoajuridica.pej_cnpj ilike {1} or pessoajuridica.pej_inscricaoestadual ilike {1} ";
                }
                sql += ")";
            }

            // hotelAtivo null or 2 means no filter; 1 means active; any other value means
            // inactive. The C# bool is appended as "True" or "False", e.g. " and hotel.hot_ativo =
            // False" for 0.
            if (hotelAtivo != null && hotelAtivo != 2)
            {
                bool ativo = hotelAtivo == 1 ? true : false;
                sql += " and hotel.hot_ativo = " + ativo;
            }
            // The first character of ordem is the direction ('-' gives DESC, anything else ASC),
            // and the rest is the column, which must pass the whitelist. "-pes_nome" becomes "
            // ORDER BY pes_nome DESC". A one-character or empty ordem adds no ordering and no
            // paging.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z0-9_.]+$"))
            {
                sql += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '-' ? "DESC" : "ASC");
                if (pagina != null && nroRegistros != null)
                {
                    // Example: pagina 3 and nroRegistros 10 give " OFFSET 20 ROWS FETCH NEXT 10
                    // ROWS ONLY".
                    sql += " OFFSET " + ((pagina - 1) * nroRegistros).ToString() + " ROWS FETCH NEXT " + nroRegistros.ToString() + " ROWS ONLY";
                }
            }

            return hotelRepository.ComandoSql(sql, parameters);
        }

        /// <summary>
        /// Order matters. The person must be found or created first, because its pes_id keys the
        /// company record, the contacts, the addresses and the new hotel.
        /// </summary>
        public Hotel Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Hotel hotel)
        {
            var HotelRepositorio = new HotelRepository(new MelbeTroContext());
            // Value passed as FisicaJuridica to both the person update and insert paths.
            int fisicaJuridica = 2;

            // A missing pes_id becomes 0 for the lookup below; if no person of this company has
            // that id, a new person is created.
            long codigoPessoa = hotel.pes_id == null ? 0 : (int)hotel.pes_id;
            long codigoUser = 0;
            var Pessoa = new PessoaRepository(new MelbeTroContext()).Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            var PessoaService = new PessoaAppService();
            // An existing person keeps its own role flags (cliente, fornecedor, etc.); only the
            // name, type, foreign id and the flags passed as true are updated.
            if (Pessoa != null)
            {
                PessoaService.Editar(Pessoa.pes_id, codigoEmpresa, hotel.pes_nome, ((FisicaJuridica)fisicaJuridica),
                                     true, DateTime.Today, Pessoa.pes_cliente, Pessoa.pes_fornecedor,
                                     Pessoa.pes_vendedor, true, Pessoa.pes_funcionario, Pessoa.pes_motorista, hotel.pes_idestrangeiro, Pessoa.pes_orgaopublico);
                codigoPessoa = Pessoa.pes_id;
            }
            else
            {
                Pessoa = PessoaService.Incluir(codigoEmpresa, hotel.pes_nome, ((FisicaJuridica)fisicaJuridica), DateTime.Today,
                                               true, DateTime.Today, false, false, false, true, false, false, hotel.pes_idestrangeiro, false);
                codigoPessoa = Pessoa.pes_id;
            }
            // The company record is always written with the hotel's CNPJ, a blank state
            // registration, blank text fields and a blank email, whether it is updated or created.
            var cpfCnpj = new MelbeTro.Domain.ValueObjects.CNPJ(hotel.pej_cnpj);
            var InscricaoEstadual = new MelbeTro.Domain.ValueObjects.InscricaoEstadual("", "");
            var email = new Email("");
            var PessoaJuridica = new MelbeTro.Data.Repositories.PessoaJuridicaRepository(new MelbeTroContext()).Buscar(pj => pj.pes_id == codigoPessoa);
            var PessoaJuridicaService = new MelbeTro.Application.PessoaJuridicaAppService();
            if (PessoaJuridica != null)
            {
                PessoaJuridica = PessoaJuridicaService.Editar(PessoaJuridica.pej_id, codigoPessoa, hotel.pej_datafundacao, cpfCnpj,
                                                              InscricaoEstadual, "", "", "", email,
                                                              hotel.pej_baixadoreceita, hotel.pej_databaixasefaz,
                                                              false);
            }
            else
            {
                PessoaJuridica = PessoaJuridicaService.Incluir(codigoPessoa, hotel.pej_datafundacao, cpfCnpj,
                                                               InscricaoEstadual, "", "", "", email,
                                                               hotel.pej_baixadoreceita, hotel.pej_databaixasefaz,
                                                               false);
            }
            var PessoaTelefoneService = new PessoaTelefoneAppService();
            PessoaTelefoneService.IncluirTelefone(codigoPessoa, hotel.Telefones);

            var PessoaEmailService = new PessoaEmailAppService();
            PessoaEmailService.IncluirEmail(codigoPessoa, hotel.Emails);

            var PessoaOutroContatoService = new PessoaOutroContatoAppService();
            PessoaOutroContatoService.IncluirOutroContato(codigoPessoa, hotel.OutrosContatos);

            var PessoaEnderecoService = new PessoaEnderecoAppService();
            // codigoUser is still 0 here, unlike Editar, which passes the company record id.
            PessoaEnderecoService.Incluir(codigoPessoa, hotel.Enderecos, false, codigoUser);

            // The hotel is always inserted as a new row here, even when the person already
            // existed.
            var oHotel = new Hotel(hotel.hot_id, codigoPessoa, hotel.hot_preco_standard, hotel.hot_preco_duplo, hotel.hot_preco_triplo, hotel.hot_nota_avaliacao,
                                        (TipoHotel)hotel.hot_tipo_categoria, hotel.hot_ativo);

            HotelRepositorio.Inserir(oHotel);
            HotelRepositorio.Commit();

            return oHotel;
        }

        /// <summary>
        /// Returns the updated hotel, or a newly inserted one if the person has none. The hotel is
        /// found by pes_id, not by hot_id.
        /// </summary>
        public Hotel Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.Hotel hotel)
        {
            var HotelRepositorio = new HotelRepository(new MelbeTroContext());
            int fisicaJuridica = 2;

            // hotel.pes_id must have a value here, because casting a null nullable throws
            // InvalidOperationException. If no person of this company has this id, one is created
            // and its new id is used from then on.
            long codigoPessoa = (int)hotel.pes_id;
            long codigoUser = 0;
            var Pessoa = new PessoaRepository(new MelbeTroContext()).Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            var PessoaService = new PessoaAppService();
            bool status = true;
            // A company marked as closed with a closing date switches both the person status and
            // the hotel's hot_ativo to false, overriding the incoming value.
            if (hotel.pej_baixadoreceita && hotel.pej_databaixasefaz != null)
            {
                status = false;
                hotel.hot_ativo = false;
            }
            if (Pessoa != null)
            {
                PessoaService.Editar(Pessoa.pes_id, codigoEmpresa, hotel.pes_nome, ((FisicaJuridica)fisicaJuridica),
                                     status, DateTime.Today, Pessoa.pes_cliente, Pessoa.pes_fornecedor,
                                     Pessoa.pes_vendedor, true, Pessoa.pes_funcionario, Pessoa.pes_motorista, hotel.pes_idestrangeiro, Pessoa.pes_orgaopublico);
                codigoPessoa = Pessoa.pes_id;
            }
            else
            {
                Pessoa = PessoaService.Incluir(codigoEmpresa, hotel.pes_nome, ((FisicaJuridica)fisicaJuridica), DateTime.Today,
                                               status, DateTime.Today, false, false, false, true, false, false, hotel.pes_idestrangeiro, false);
                codigoPessoa = Pessoa.pes_id;
            }
            var cpfCnpj = new MelbeTro.Domain.ValueObjects.CNPJ(hotel.pej_cnpj);
            var InscricaoEstadual = new MelbeTro.Domain.ValueObjects.InscricaoEstadual("", "");
            var email = new Email("");
            var PessoaJuridica = new MelbeTro.Data.Repositories.PessoaJuridicaRepository(new MelbeTroContext()).Buscar(pj => pj.pes_id == codigoPessoa);
            var PessoaJuridicaService = new MelbeTro.Application.PessoaJuridicaAppService();
            if (PessoaJuridica != null)
            {
                PessoaJuridica = PessoaJuridicaService.Editar(PessoaJuridica.pej_id, codigoPessoa, hotel.pej_datafundacao, cpfCnpj,
                                                              InscricaoEstadual, "", "", "", email,
                                                              hotel.pej_baixadoreceita, hotel.pej_databaixasefaz,
                                                              false);
                // The company record id is passed on to the address service in place of the 0 used
                // by Incluir.
                codigoUser = PessoaJuridica.pej_id;
            }
            else
            {
                PessoaJuridica = PessoaJuridicaService.Incluir(codigoPessoa, hotel.pej_datafundacao, cpfCnpj,
                                                               InscricaoEstadual, "", "", "", email,
                                                               hotel.pej_baixadoreceita, hotel.pej_databaixasefaz,
                                                               false);
                codigoUser = PessoaJuridica.pej_id;
            }
            var PessoaTelefoneService = new PessoaTelefoneAppService();
            PessoaTelefoneService.IncluirTelefone(codigoPessoa, hotel.Telefones);

            var PessoaEmailService = new PessoaEmailAppService();
            PessoaEmailService.IncluirEmail(codigoPessoa, hotel.Emails);

            var PessoaOutroContatoService = new PessoaOutroContatoAppService();
            PessoaOutroContatoService.IncluirOutroContato(codigoPessoa, hotel.OutrosContatos);

            var PessoaEnderecoService = new PessoaEnderecoAppService();
            PessoaEnderecoService.Incluir(codigoPessoa, hotel.Enderecos, false, codigoUser);

            // The first hotel of this person is updated in place through its setters; hot_id from
            // the request is ignored on this path.
            var oHotel = HotelRepositorio.Buscar(hot => hot.pes_id == codigoPessoa);

            if (oHotel != null)
            {
                oHotel.SetHot_Preco_Standard(hotel.hot_preco_standard);
                oHotel.SetHot_Preco_Duplo(hotel.hot_preco_duplo);
                oHotel.SetHot_Preco_Triplo(hotel.hot_preco_triplo);
                oHotel.SetHot_Ativo(hotel.hot_ativo);
                oHotel.SetHot_Nota_Avaliacao(hotel.hot_nota_avaliacao);
                // hot_tipo_categoria must have a value when updating, since .Value throws on null.
                oHotel.SetHot_Tipo_Categoria(hotel.hot_tipo_categoria.Value);

                HotelRepositorio.Editar(oHotel);
                HotelRepositorio.Commit();
            }
            else
            {
                // No hotel exists yet for this person, so one is created from the request, the
                // same way Incluir does it.
                var newHotel = new Hotel(hotel.hot_id, codigoPessoa, hotel.hot_preco_standard, hotel.hot_preco_duplo, hotel.hot_preco_triplo, hotel.hot_nota_avaliacao,
                                        (TipoHotel)hotel.hot_tipo_categoria, hotel.hot_ativo);
                HotelRepositorio.Inserir(newHotel);
                HotelRepositorio.Commit();
                oHotel = newHotel;
            }


            return oHotel;
        }

        /// <summary>
        /// Loads the hotel by id on its own context, deletes it and commits; it returns true once
        /// those calls finish without throwing.
        /// </summary>
        public bool Excluir(long codigoHotel)
        {
            var HotelRepositorio = new HotelRepository(new MelbeTroContext());
            var oHotel = HotelRepositorio.BuscarPorId(codigoHotel);

            HotelRepositorio.Deletar(oHotel);
            HotelRepositorio.Commit();

            return true;
        }
    }
}
