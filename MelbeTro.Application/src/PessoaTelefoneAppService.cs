/*
 * Handles the phone records attached to a person: single-record lookup, insert, edit and delete, a
 * listing that adds phone-type details to each phone, a batch sync of one person's phones against
 * a received list, and a download of client phones for sync. Each writing method stages its
 * inserts, edits and deletes on one repository and calls Commit once at the end, so those changes
 * are saved together. Methods taking dynamic read members by name at runtime, so a payload missing
 * a member fails only when that line runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO.PdvSincro;
using System.Data.Entity;
using MelbeTro.Domain.DTO.API;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service for phone numbers of people. Every method builds its own
    /// MelbeTroContext, so entities from one call are not tracked by another call's context.
    /// </summary>
    public class PessoaTelefoneAppService : EntidadeDownloadAppService, IPessoaTelefoneAppService
    {
        /// <summary>
        /// Read-only lookup by key, so no Commit is called.
        /// </summary>
        public MelbeTro.Domain.Entities.PessoaTelefone Buscar(long idPessoaTelefone)
        {
            PessoaTelefoneRepository pessoaRepository = new PessoaTelefoneRepository(new MelbeTroContext());

            return pessoaRepository.BuscarPorId(idPessoaTelefone);
        }

        /// <summary>
        /// Builds the entity from the given fields, inserts and commits it, and returns that same
        /// instance.
        /// </summary>
        public MelbeTro.Domain.Entities.PessoaTelefone Incluir(long codigoPessoa, int idTipoTelefone, string numeroTelefone, string ramalTelefone, bool telefonePrincipal, string observacaoTelefone, bool telefoneAtivo)
        {
            PessoaTelefoneRepository repositoryPessoaTelefone = new PessoaTelefoneRepository(new MelbeTroContext());
            MelbeTro.Domain.Entities.PessoaTelefone telefone = new MelbeTro.Domain.Entities.PessoaTelefone(codigoPessoa, idTipoTelefone, numeroTelefone, ramalTelefone, telefonePrincipal, observacaoTelefone,
                telefoneAtivo);

            repositoryPessoaTelefone.Inserir(telefone);
            repositoryPessoaTelefone.Commit();

            return telefone;
        }

        /// <summary>
        /// Loads the phone and overwrites all seven fields, including the owner pes_id, so an edit
        /// can move a phone to another person.
        /// </summary>
        public MelbeTro.Domain.Entities.PessoaTelefone Editar(long idPessoaTelefone, long codigoPessoa, int idTipoTelefone, string numeroTelefone, string ramalTelefone, bool telefonePrincipal, string observacaoTelefone, bool telefoneAtivo)
        {

            PessoaTelefoneRepository repositoryPessoaTelefone = new PessoaTelefoneRepository(new MelbeTroContext());
            MelbeTro.Domain.Entities.PessoaTelefone telefone = repositoryPessoaTelefone.BuscarPorId(idPessoaTelefone);

            telefone.SetPes_id(codigoPessoa);
            telefone.SetTpt_id(idTipoTelefone);
            telefone.SetPsc_numero(numeroTelefone);
            telefone.SetPsc_ramal(ramalTelefone);
            telefone.SetPsc_principal(telefonePrincipal);
            telefone.SetPsc_observacao(observacaoTelefone);
            telefone.SetPsc_ativo(telefoneAtivo);

            repositoryPessoaTelefone.Editar(telefone);
            repositoryPessoaTelefone.Commit();

            return telefone;
        }

        /// <summary>
        /// The entity is loaded through the same repository that deletes it, so Deletar receives an
        /// object from that context.
        /// </summary>
        public void Excluir(long idPessoaTelefone)
        {
            PessoaTelefoneRepository repositoryPessoaTelefone = new PessoaTelefoneRepository(new MelbeTroContext());
            MelbeTro.Domain.Entities.PessoaTelefone telefone = repositoryPessoaTelefone.BuscarPorId(idPessoaTelefone);

            repositoryPessoaTelefone.Deletar(telefone);
            repositoryPessoaTelefone.Commit();
        }

        /// <summary>
        /// With apenasAtivos true, only phones whose psc_ativo is true are listed. The results are
        /// copied into a List, so the returned IQueryable runs in memory and not against the
        /// database.
        /// </summary>
        public IQueryable<PessoaTelefoneDTO> ListaTelefone(long idPessoa, bool apenasAtivos = false)
        {
            var listaTelefones = new PessoaTelefoneRepository(new MelbeTroContext());

            IQueryable<MelbeTro.Domain.Entities.PessoaTelefone> _listaTelefones = null;

            if (apenasAtivos)
                _listaTelefones = listaTelefones.Consultar(t => (t.pes_id == idPessoa && t.psc_ativo == true));
            else
                _listaTelefones = listaTelefones.Consultar(t => (t.pes_id == idPessoa));

            // Phone types come from a second context. Each phone triggers its own BuscarPorId
            // call, so three phones mean one phone query plus three type lookups.
            var listaTipoTelefone = new TipoTelefoneRepository(new MelbeTroContext());

            List<PessoaTelefoneDTO> _listaTelefoneDTO = new List<PessoaTelefoneDTO>();
            // Enumerating the query here is what runs it against the database.
            foreach (var item in _listaTelefones)
            {
                PessoaTelefoneDTO _telefone = new PessoaTelefoneDTO();

                // The parameter is used instead of item.pes_id; both are equal because the query
                // filters on pes_id.
                _telefone.pes_id = idPessoa;
                _telefone.psc_ativo = item.psc_ativo;
                _telefone.psc_id = item.psc_id;
                _telefone.psc_numero = item.psc_numero;
                _telefone.psc_observacao = item.psc_observacao;
                _telefone.psc_principal = item.psc_principal;
                _telefone.psc_ramal = item.psc_ramal;
                _telefone.tpt_id = item.tpt_id;
                var _tipoTelefone = listaTipoTelefone.BuscarPorId(item.tpt_id);
                _telefone.tpt_descricao = _tipoTelefone.tpt_descricao;
                _telefone.tpt_icone = _tipoTelefone.tpt_icone;
                _telefone.tpt_iconecor = _tipoTelefone.tpt_iconecor;
                _listaTelefoneDTO.Add(_telefone);
            }

            return _listaTelefoneDTO.AsQueryable();
        }

        /// <summary>
        /// Clears the principal flag on every existing phone of the person, then inserts the new
        /// one as principal and active. After the single Commit, the new phone is the person's only
        /// principal phone. The type id is read from the nested tipotel member.
        /// </summary>
        public MelbeTro.Domain.Entities.PessoaTelefone Incluir(dynamic telefone)
        {
            PessoaTelefoneRepository repositoryPessoaTelefone = new PessoaTelefoneRepository(new MelbeTroContext());
            long codigoPessoa = (long)telefone.pes_id;

            //Seleciona todos telefones da pessoa e remove flag de principal
            var telefones = repositoryPessoaTelefone.Consultar(n => n.pes_id == codigoPessoa);
            // The flag changes are only staged here and are saved by the Commit below, together
            // with the insert.
            foreach (var fone in telefones)
            {
                fone.SetPsc_principal(false);
                repositoryPessoaTelefone.Editar(fone);
            }

            // The two true arguments fill the principal and active parameters, the same positions
            // Incluir fills from telefonePrincipal and telefoneAtivo.
            MelbeTro.Domain.Entities.PessoaTelefone _telefone = new MelbeTro.Domain.Entities.PessoaTelefone(codigoPessoa, (int)telefone.tipotel.tpt_id, (string)telefone.psc_numero,
                (string)telefone.psc_ramal, true, (string)telefone.psc_observacao, true);

            repositoryPessoaTelefone.Inserir(_telefone);
            repositoryPessoaTelefone.Commit();

            return _telefone;
        }

        /// <summary>
        /// Replaces a person's phones with the received list. Entries with psc_id update the
        /// matching stored phone, entries without psc_id are inserted, and stored phones whose id
        /// is not received are deleted. Example: stored 10, 11 and 12, received id 10, id 99 and
        /// one without an id. Phone 10 is updated, 99 is ignored because it is not among this
        /// person's phones, one phone is inserted, and 11 and 12 are deleted.
        /// </summary>
        public void IncluirTelefone(long codPessoa, List<MelbeTro.Domain.DTO.API.PessoaTelefone> listaTelefones)
        {
            PessoaTelefoneRepository _pessoaTelefoneRep = new PessoaTelefoneRepository(new MelbeTroContext());
            // Snapshot taken before any change. Only these rows can be updated or deleted below.
            List<MelbeTro.Domain.Entities.PessoaTelefone> telefonesAntes = _pessoaTelefoneRep.Consultar(x => x.pes_id == codPessoa).ToList();
            List<long> idsRecebidos = listaTelefones.Where(x => x.psc_id != null).Select(x => (long)x.psc_id).ToList();

            // The type id falls back to 2 when tpt is null or its tpt_id is not above zero.
            foreach (var telefone in listaTelefones)
            {
                //Valida se o tipo de telefone é válido
                int _tipoTelefone = telefone.tpt?.tpt_id > 0 ? telefone.tpt.tpt_id : 2;
                if (telefone.psc_id != null)
                {
                    long idTelefone = (long)telefone.psc_id;
                    MelbeTro.Domain.Entities.PessoaTelefone _telefone = telefonesAntes.FirstOrDefault(t => t.psc_id == idTelefone);
                    // A received id that is not one of this person's phones is skipped, not
                    // inserted.
                    if (_telefone != null)
                    {
                        _telefone.SetTpt_id(_tipoTelefone);
                        _telefone.SetPsc_numero(telefone.psc_numero);
                        _telefone.SetPsc_ramal(telefone.psc_ramal);
                        _telefone.SetPsc_principal(telefone.psc_principal);
                        _telefone.SetPsc_observacao(telefone.psc_observacao);
                        _telefone.SetPsc_ativo(telefone.psc_ativo);
                        _pessoaTelefoneRep.Editar(_telefone);
                    }
                }
                else
                {
                    // Unlike the other inserts, this one also passes psc_whatsapp to the
                    // constructor.
                    MelbeTro.Domain.Entities.PessoaTelefone _telefone = new MelbeTro.Domain.Entities.PessoaTelefone(codPessoa, _tipoTelefone, telefone.psc_numero,
                        telefone.psc_ramal, telefone.psc_principal, telefone.psc_observacao, telefone.psc_ativo, telefone.psc_whatsapp);

                    _pessoaTelefoneRep.Inserir(_telefone);
                    // New entities are not in telefonesAntes, so they are never chosen for
                    // deletion whatever id this adds.
                    idsRecebidos.Add(_telefone.psc_id);
                }
            }
            //Remove nao recebidos
            var telefonesAExcluir = telefonesAntes.Where(t => !idsRecebidos.Contains(t.psc_id)).ToList();
            // Deletions are staged after all updates and inserts, and everything is saved by the
            // one Commit below.
            foreach (var telefoneAExcluir in telefonesAExcluir)
            {
                _pessoaTelefoneRep.Deletar(telefoneAExcluir);
            }

            _pessoaTelefoneRep.Commit();
        }
        
        /// <summary>
        /// Returns phones whose person belongs to codigoEmpresa and has pes_cliente set. When
        /// dataSincro is given, only phones with a later data_sincro are returned. dados receives
        /// the query itself, and it runs when the caller enumerates it.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            PessoaTelefoneRepository repository = new PessoaTelefoneRepository(new MelbeTroContext());

            RetornoSincroDTO retornoDTO = new RetornoSincroDTO();

            if (dataSincro != null)
                retornoDTO.dados = repository.Consultar(p => p.Pessoa.emp_id == codigoEmpresa && p.Pessoa.pes_cliente == true && p.data_sincro > dataSincro);
            else
                retornoDTO.dados = repository.Consultar(p => p.Pessoa.emp_id == codigoEmpresa && p.Pessoa.pes_cliente == true);

            retornoDTO.total = 1; //Não está retornando valor

            return retornoDTO;
        }
        
        /// <summary>
        /// Inserts a phone as principal and active, reading tpt_id directly from the payload.
        /// Unlike Incluir(dynamic), it does not clear the principal flag on the person's other
        /// phones, so the person can end up with more than one principal phone.
        /// </summary>
        public MelbeTro.Domain.Entities.PessoaTelefone IncluirTelefonePDV(dynamic telefone)
        {
            PessoaTelefoneRepository repositoryPessoaTelefone = new PessoaTelefoneRepository(new MelbeTroContext());
            long codigoPessoa = (long)telefone.pes_id;
            
            MelbeTro.Domain.Entities.PessoaTelefone _telefone = new MelbeTro.Domain.Entities.PessoaTelefone(codigoPessoa, (int)telefone.tpt_id, (string)telefone.psc_numero,
                (string)telefone.psc_ramal, true, (string)telefone.psc_observacao, true);

            repositoryPessoaTelefone.Inserir(_telefone);
            repositoryPessoaTelefone.Commit();

            return _telefone;
        }

    }
}
