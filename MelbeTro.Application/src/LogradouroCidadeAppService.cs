/*
 * Resolves, creates and updates the rows that tie a street to a CEP, city and neighbourhood.
 * BuscarLogradouroCidade and RetornaEstado use raw SQL through RepositoryBase and call First, so
 * they throw when the id has no row. BuscarLogradouroCidade uses the constructor's context, while
 * Incluir, RetornaEstado and Editar each open a new one.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Application
{
    public class LogradouroCidadeAppService:ILogradouroCidadeAppService
    {
        private MelbeTroContext _contexto;
        public LogradouroCidadeAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        public LogradouroCidadeDTO BuscarLogradouroCidade(int codigoLogradouroCidade, int estrangeiro = 0)
        {
            // The raw query maps its columns straight onto LogradouroCidadeDTO, so the column
            // names in the select must match that type's properties.
            RepositoryBase<LogradouroCidadeDTO> repositoryLogradouroCidadeDTO = new RepositoryBase<LogradouroCidadeDTO>(_contexto);
            var argumentos = new List<object>();
            // Order matters: estrangeiro fills {0} and the id fills {1} in the SQL below.
            argumentos.Add(estrangeiro);
            argumentos.Add(codigoLogradouroCidade);
            // All joins are left joins, so a row with no CEP, neighbourhood or country still comes
            // back with those fields empty. In the Cidade join, estrangeiro = 1 makes the case
            // return Cidade.cid_id itself, so only LogradouroCidade.cid_id decides the city; any
            // other value, such as the default 0, also requires the city to equal the CEP's city.
            string sqlComand = "select LogradouroCidade.lcd_id," +
                                "\r\n        Cep.cep_id, Cep.cep_cep,"+
                                "\r\n        Cidade.cid_id, Cidade.cid_descricao, Cidade.cid_ibge, Estado.est_id, Estado.est_descricao, Estado.est_sigla,"+
                                "\r\n        Logradouro.log_id, Logradouro.log_logradouro,"+
                                "\r\n        Bairro.bai_id, Bairro.bai_nome,"+
                "\r\n        Pais.pse_codigobacen, Pais.pse_nome, Pais.pse_sigla, Pais.pse_id" +
                                "\r\n  from LogradouroCidade"+
                                "\r\n  left join Logradouro on(LogradouroCidade.log_id = Logradouro.log_id)"+
                                "\r\n  left join Cep on(LogradouroCidade.cep_id = Cep.cep_id)"+
                                "\r\n  left join Cidade on (LogradouroCidade.cid_id = Cidade.cid_id and Cidade.cid_id = case when 1 = {0} then Cidade.cid_id else Cep.cid_id end)"+
                                "\r\n  left join Estado on(Cidade.est_id = Estado.est_id)"+
                                "\r\n  left join Bairro on(LogradouroCidade.bai_id = Bairro.bai_id)"+
                    "\r\n  left join Pais on(Pais.pse_id = Estado.pse_id)" +
                                "\r\n where LogradouroCidade.lcd_id = {1}";

            LogradouroCidadeDTO logradouroCidade = repositoryLogradouroCidadeDTO.ComandoSql(sqlComand, argumentos).First();

            // When the country code differs from "1058", including when no country was joined and
            // the code is null, the IBGE code is replaced by 9999999 and the CEP by "00000000".
            if (logradouroCidade.pse_codigobacen != "1058")
            {
                logradouroCidade.cid_ibge = 9999999;
                logradouroCidade.cep_cep = "00000000";
            }

            return logradouroCidade;
        }

        public LogradouroCidade Incluir(int? codigoCep, int codigoLogradouro, int? codigoCidade, long? codigoBairro)
        {
            LogradouroCidadeRepository logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());

            // The CEP, city and neighbourhood are nullable, so a link can be stored with only the
            // street set.
            LogradouroCidade logradouroCidade = new LogradouroCidade(codigoCep, codigoLogradouro, codigoCidade, codigoBairro);

            logradouroCidadeRepository.Inserir(logradouroCidade);
            logradouroCidadeRepository.Commit();

            return logradouroCidade;
        }

        public Estado RetornaEstado(int codigoLogradouroCidade)
        {
            RepositoryBase<Estado> estadoRepositorio = new RepositoryBase<Estado>(new MelbeTroContext());
            var argumentos = new List<object>();
            argumentos.Add(codigoLogradouroCidade);

            // The CEP join is an inner join and the state is reached through the CEP's city rather
            // than the row's own cid_id, so a row without a CEP yields no result and First throws.
            string sqlComand = "select Estado.* from LogradouroCidade inner join Cep on(LogradouroCidade.cep_id = Cep.cep_id)" +
                               "\r\n  left join Cidade on (Cep.cid_id = Cidade.cid_id)" +
                               "\r\n  left join Estado on(Cidade.est_id = Estado.est_id)" + 
                               "\r\n  where LogradouroCidade.lcd_id = {0}";

            return estadoRepositorio.ComandoSql(sqlComand, argumentos).First();
        }

        public LogradouroCidade Editar(int? codigoCep, int codigoLogradouro, int? codigoCidade, long? codigoBairro)
        {
            LogradouroCidadeRepository logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());

            // The existing row is found by the CEP and street pair; only the neighbourhood and
            // city are changed, and the pair itself is never updated.
            LogradouroCidade logradouroCidade = logradouroCidadeRepository.Buscar(lc => lc.cep_id == codigoCep && lc.log_id == codigoLogradouro);
            
            // When no row matches, nothing is saved and null is returned.
            if (logradouroCidade != null)
            {
                logradouroCidade.SetLcd_BairroId(codigoBairro);
                logradouroCidade.SetLcd_CidadeId(codigoCidade);

                logradouroCidadeRepository.Editar(logradouroCidade);
                logradouroCidadeRepository.Commit();
            }

            return logradouroCidade;
        }
    }
}
