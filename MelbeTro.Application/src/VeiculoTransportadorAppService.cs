/*
 * Reads and writes one transporter's vehicles. The listing builds raw SQL over
 * TransportadorVeiculo and adds conditions and positional parameters together. Saving walks the
 * incoming DTO list. For each DTO it either updates a stored vehicle of that same transporter or
 * inserts a new one, and it commits after each vehicle.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class VeiculoTransportadorAppService : IVeiculoTransportadorAppService
    {
        public IQueryable<VeiculoTransportadorDTO> ListarVeiculoTransportador(long codigoTransportador, string filtro = null, bool apenasAtivos = true)
        {
            RepositoryBase<VeiculoTransportadorDTO> BD = new RepositoryBase<VeiculoTransportadorDTO>(new MelbeTroContext());
            // The list order must match the placeholder indexes: {0} is the transporter code and
            // {1} is the filter pattern, so the code is added first.
            List<object> variaveis = new List<object>();
            variaveis.Add(codigoTransportador);
            string complementoSql = " select *"
                + " from TransportadorVeiculo"
                + " where TransportadorVeiculo.trn_id = {0}";

            if (apenasAtivos)
            {
                // This is skipped when apenasAtivos is false, so inactive vehicles are listed as
                // well.
                complementoSql += " and TransportadorVeiculo.trv_ativo = true";
            }
            if (!string.IsNullOrEmpty(filtro))
            {
                // A filter of "ab" becomes "%ab%", which matches it anywhere in the text. ilike
                // makes the match case-insensitive, and all four columns share the one {1}
                // parameter.
                variaveis.Add("%" + filtro + "%");
                complementoSql += " and (TransportadorVeiculo.trv_placa ilike {1} OR TransportadorVeiculo.trv_observacao ilike {1} OR TransportadorVeiculo.trv_marca ilike {1} OR TransportadorVeiculo.trv_modelo ilike {1})";
            }

            // With a null or empty filter, only {0} is used and the list holds one value.
            return BD.ComandoSql(complementoSql, variaveis);
        }
        public void Salvar(long codTransportador, List<MelbeTro.Domain.DTO.API.TransportadorVeiculo> listaVeiculos)
        {
            TransportadorVeiculoRepository transportadorVeiculoRepository = new TransportadorVeiculoRepository(new MelbeTroContext());

            foreach (MelbeTro.Domain.DTO.API.TransportadorVeiculo transportadorVeiculo in listaVeiculos)
            {
                MelbeTro.Domain.Entities.TransportadorVeiculo transportadorVeiculoDb = null;
                // A DTO without trv_id is always inserted as a new vehicle.
                if (transportadorVeiculo.trv_id.HasValue)
                {
                    transportadorVeiculoDb = transportadorVeiculoRepository.BuscarPorId(transportadorVeiculo.trv_id.Value);
                    if (transportadorVeiculoDb != null && transportadorVeiculoDb.trn_id != codTransportador)
                    {
                        // An id that exists but belongs to another transporter is treated as not
                        // found. The DTO then falls through to insertion under codTransportador,
                        // and the other transporter's record is left unchanged.
                        transportadorVeiculoDb = null;
                    }
                }

                if (transportadorVeiculoDb != null)
                {
                    transportadorVeiculoDb.SetTrn_Id(codTransportador);
                    transportadorVeiculoDb.SetTrv_Ativo(transportadorVeiculo.trv_ativo);
                    transportadorVeiculoDb.SetTrv_Marca(transportadorVeiculo.trv_marca);
                    transportadorVeiculoDb.SetTrv_Modelo(transportadorVeiculo.trv_modelo);
                    transportadorVeiculoDb.SetTrv_Observacao(transportadorVeiculo.trv_observacao);
                    transportadorVeiculoDb.SetTrv_Placa(transportadorVeiculo.trv_placa);
                    transportadorVeiculoDb.SetTrv_Rntc(transportadorVeiculo.trv_rntc);
                    transportadorVeiculoDb.SetTrv_Uf(transportadorVeiculo.trv_uf);
                    transportadorVeiculoRepository.Editar(transportadorVeiculoDb);

                }
                else
                {
                    MelbeTro.Domain.Entities.TransportadorVeiculo transportadorVeiculoInserir = new MelbeTro.Domain.Entities.TransportadorVeiculo(codTransportador, transportadorVeiculo.trv_placa, transportadorVeiculo.trv_uf,
                        transportadorVeiculo.trv_observacao, transportadorVeiculo.trv_ativo, transportadorVeiculo.trv_marca, transportadorVeiculo.trv_modelo, transportadorVeiculo.trv_rntc);
                    transportadorVeiculoRepository.Inserir(transportadorVeiculoInserir);
                }

                // Commit runs once per vehicle, so if a later item fails, the earlier ones stay
                // saved. An empty list commits nothing.
                transportadorVeiculoRepository.Commit();
            }
        }
    }
}
