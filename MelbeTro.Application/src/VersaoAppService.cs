/*
 * Reads and writes Versao records through a MongoDbRepository that each method creates anew, so no
 * state is kept between calls.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class VersaoAppService : IVersaoAppService
    {
        public Versao BuscarPorId(Guid idVersao)
        {
            return new Data.Repositories.MongoDbRepository<Versao>().RetornarPorId(idVersao);
        }

        /// <summary>
        /// Returns the highest-numbered version newer than numeroVersao, or null when none is
        /// newer. With stored numbers 3, 5 and 8 and numeroVersao 5, only 8 passes the filter and
        /// is returned.
        /// </summary>
        public Versao BuscarUltimaVersao(long numeroVersao)
        {
            return new Data.Repositories.MongoDbRepository<Versao>().BuscarPor(v => v.versaoNumero > numeroVersao).OrderByDescending(v => v.versaoNumero).FirstOrDefault();
        }

        /// <summary>
        /// Stores a fixed Versao with number 2 and one Correcao item, then returns the same
        /// instance it passed to repository.Incluir.
        /// </summary>
        public Versao Incluir()
        {
            var repository = new Data.Repositories.MongoDbRepository<Versao>();

            var versao = new Versao()
            {
                versao = "Versão de teste 02",
                versaoNumero = 2,
                dataAtualizacao = DateTime.Now,
                observacoes = String.Empty,
                itens = new List<VersaoItem>()
                {
                    new VersaoItem(TipoItemVersao.Correcao, "Bug")
                }
            };

            repository.Incluir(versao);

            return versao;
        }
    }
}
