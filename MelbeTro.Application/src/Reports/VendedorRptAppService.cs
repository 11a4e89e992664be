/*
 * Builds a seller report for one location. Filter entries narrow a SQL query that joins Vendedor
 * with Pessoa, and the repository runs that query. Each row is then mapped to a
 * RetornoVendedorDTO, with boolean flags turned into display text. When no rows come back, a list
 * holding one blank DTO is returned instead of an empty one.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;

namespace MelbeTro.Application.Reports
{
    public class VendedorRptAppService : IVendedorRptAppService
    {
        public IQueryable<RetornoVendedorDTO> Listar(long codigoLocal, dynamic filtros)
        {
            var repositories = new RepositoryBase<VendedorDTO>(new MelbeTroContext());

            var parametros = new List<object>();
            var clausulas = "";

            // Each filter entry is read dynamically through its nome and model.Value. Entries
            // whose nome is null or empty, or is neither of the two cases below, add nothing.
            foreach (var item in filtros)
            {
                if (!string.IsNullOrEmpty((string)item.nome))
                {
                    switch ((string)item.nome)
                    {
                        case "nome":
                            // The placeholder index is computed after the Add, so {n} points at
                            // the value just appended. For example, a lone nome filter with value
                            // abc yields {0} bound to "%abc%", and ilike matches it
                            // case-insensitively.
                            parametros.Add("%" + item.model.Value + "%");
                            clausulas += " and (Pessoa.pes_nome ilike {" + (parametros.Count - 1) + "}) ";
                            break;
                        case "codigoVendedor":
                            parametros.Add(item.model.Value);
                            clausulas += " and (Vendedor.ven_id = {" + (parametros.Count - 1) + "}) ";
                            break;
                    }
                }
            }

            // Every clause starts with " and ", so an empty clausulas leaves only the location
            // condition after where.
            var sqlCommand = @" select * from Vendedor inner join Pessoa on (Vendedor.pes_id = Pessoa.pes_id) " +
                             " where " +
                             "Vendedor.loc_id = " + codigoLocal + clausulas;

            var relatorio = new VendedorRptAppService();

            var voutput = new List<RetornoVendedorDTO>();
            foreach (var item in repositories.ComandoSql(sqlCommand, parametros))
            {
                var linha = new RetornoVendedorDTO();
                linha.codigo_Vendedor = item.ven_id;
                linha.codigo_Local = item.loc_id;
                linha.codigo_Pessoa = item.pes_id;
                linha.nome_Vendedor = item.pes_nome;
                linha.considerar_Desconto = item.ven_consideradesconto;
                linha.maximo_Desconto = item.ven_maximodesconto;
                linha.percentual_Comissao_A_Vista = item.ven_perccomissaoavista;
                linha.percentual_Comissao_A_Prazo = item.ven_perccomissaoaprazo;
                // Boolean columns become the text labels the report shows.
                linha.vendedor_Ativo = item.ven_ativo ? "Ativo" : "Inativo";
                linha.vendedor_Externo = item.ven_externo ? "Externo" : "Interno";
                linha.forma_Calculo_Comissao = item.ven_formacalculocomissao;
                linha.formula_Comissao = item.ven_formulacomissao;
                voutput.Add(linha);
            }

            // An empty result is replaced by RetornarSquema, so the caller gets at least one
            // element.
            if (voutput.Count() == 0)
            {
                return relatorio.RetornarSquema();
            }

            return voutput.AsQueryable();
        }

        /// <summary>
        /// Returns a one-element query whose single DTO keeps every property at its default value.
        /// </summary>
        public IQueryable<RetornoVendedorDTO> RetornarSquema()
        {
            var list = new List<RetornoVendedorDTO>();
            list.Add(new RetornoVendedorDTO());
            return list.AsQueryable();
        }
    }
}
