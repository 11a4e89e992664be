/*
 * Creates, updates, looks up and pages Simples Nacional rate records (month, year, percentage) per
 * company. Every method builds its own repository over a new MelbeTroContext, so calls share no
 * state. Writes go through Inserir or Editar, then Commit on that same repository. Listar returns
 * a DTO and falls back to a rate from FaixaSimplesNacionalAppService when the company has no
 * record for the month and year asked for.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Application
{
    public class AliquotaSimplesNacionalAppService : IAliquotaSimplesNacionalAppService
    {
        /// <summary>
        /// Builds the entity from the company code and the DTO's month, year and percentage. The
        /// DTO's asn_id is not read, and the returned entity is the same instance passed to
        /// Inserir.
        /// </summary>
        public AliquotaSimplesNacional Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.AliquotaSimplesNacional aliquota)
        {
            AliquotaSimplesNacionalRepository repository = new AliquotaSimplesNacionalRepository(new MelbeTroContext());
            AliquotaSimplesNacional aliq = new AliquotaSimplesNacional(codigoEmpresa, aliquota.asn_mes, aliquota.asn_ano, aliquota.asn_percaliquota);
            repository.Inserir(aliq);
            repository.Commit();
            return aliq;
        }

        public AliquotaSimplesNacional Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.AliquotaSimplesNacional aliquota)
        {
            AliquotaSimplesNacionalRepository repository = new AliquotaSimplesNacionalRepository(new MelbeTroContext());
            // asn_id is read with .Value, so a DTO without an id throws InvalidOperationException
            // before any lookup. If no row matches the id, aliq stays null, nothing is saved and
            // null is returned.
            AliquotaSimplesNacional aliq = repository.BuscarPorId(aliquota.asn_id.Value);
            if (aliq != null) {
                aliq.SetAsn_Ano(aliquota.asn_ano);
                aliq.SetAsn_Mes(aliquota.asn_mes);
                aliq.SetAsn_PercAliquota(aliquota.asn_percaliquota);
                repository.Editar(aliq);
                repository.Commit();
            }
                
            return aliq;
        }

        public AliquotaSimplesNacionalDTO Listar(int codigoEmpresa, int mes, int ano)
        {
            AliquotaSimplesNacionalRepository repository = new AliquotaSimplesNacionalRepository(new MelbeTroContext());
            AliquotaSimplesNacionalDTO retorno = new AliquotaSimplesNacionalDTO();
            AliquotaSimplesNacional aliq = repository.Buscar(a => a.asn_mes == mes && a.asn_ano == ano && a.emp_id == codigoEmpresa);
            // With no stored rate, only asn_percaliquota is filled, from the band lookup on the
            // fixed accumulated amount 150000. asn_id, asn_mes and asn_ano keep their default
            // values.
            if (aliq == null)
            {
                decimal vlrAcumulado = 150000;
                FaixaSimplesNacionalAppService faixaApp = new FaixaSimplesNacionalAppService();
                decimal perc = faixaApp.RetornaPercentualAliquota(vlrAcumulado);
                retorno.asn_percaliquota = perc;
            }
            else {
                retorno.asn_ano = aliq.asn_ano;
                retorno.asn_id = aliq.asn_id;
                retorno.asn_mes = aliq.asn_mes;
                retorno.asn_percaliquota = aliq.asn_percaliquota;
            }
            

            return retorno;
        }

        public AliquotaSimplesNacional Buscar(int mes, int ano, int codigoEmpresa)
        {
            AliquotaSimplesNacionalRepository repository = new AliquotaSimplesNacionalRepository(new MelbeTroContext());
            return repository.Buscar(a => a.asn_ano == ano && a.asn_mes == mes && a.emp_id == codigoEmpresa);
        }

        /// <summary>
        /// ConsultarPaginacao handles page, page size and ordering; the filter here is by company
        /// alone.
        /// </summary>
        public RetornoHttp<AliquotaSimplesNacional> BuscarTodos(int codigoEmpresa, int pagina, int nroReg, string ordem)
        {
            AliquotaSimplesNacionalRepository repository = new AliquotaSimplesNacionalRepository(new MelbeTroContext());
            return repository.ConsultarPaginacao(a => a.emp_id == codigoEmpresa, pagina, nroReg, ordem);
        }
    }
}
