/*
 * Attaches carrier data to an invoice. Incluir may update or create the carrier's vehicle, then
 * writes an NfTransporte row for the invoice. When a volume count comes with the data, it also
 * writes one NfTransporteVolume row hanging off that carrier row. Each write is saved at once on
 * the shared context, so the vehicle id is read before the carrier row is built and the carrier id
 * before the volume row is built.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using TransportadorVeiculo = MelbeTro.Domain.Entities.TransportadorVeiculo;

namespace MelbeTro.Application
{
    public class NotaFiscalTransportadoraAppService : INotaFiscalTransportadoraAppService
    {
        /// <summary>
        /// Context shared by every repository that Incluir creates.
        /// </summary>
        private MelbeTroContext _contexto;


        /// <summary>
        /// Null makes the service create its own context; otherwise the caller's context is used.
        /// </summary>
        public NotaFiscalTransportadoraAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }


        /// <summary>
        /// inclui a transportador
        /// </summary>
        public NfTransporte Incluir(long NotaFiscalId, NotaFiscalTransportadora dadosTransportadora)
        {
            // Returns the saved NfTransporte, or null when ntf_modalidadefrete is 9 or no trn_id
            // is sent; in those cases no carrier or volume row is written.
            NfTransporteRepository NfTransporteRepository = new NfTransporteRepository(_contexto);
            NotaFiscalRepository notaFiscalRepository = new NotaFiscalRepository(_contexto);
            TransportadorVeiculoRepository TransportadorVeiculoRepository = new TransportadorVeiculoRepository(_contexto);
            NfTransporte NfTransporte = null;
            var dadosNotaFiscal = notaFiscalRepository.BuscarPorId(NotaFiscalId);
            // For modality 9 the whole block is skipped, including any vehicle edits.
            if (dadosTransportadora.ntf_modalidadefrete != 9)
            {
                long? trv_id = null;
                // The vehicle is touched and linked only when a plate is sent. A trv_id sent
                // without a plate is not stored on the carrier row.
                if (!String.IsNullOrEmpty(dadosTransportadora.trv_placa))
                {
                    TransportadorVeiculo TransportadorVeiculo;
                    if (dadosTransportadora.trv_id != null)
                    {
                        // The sent trv_id is linked even when the lookup finds nothing; the edits
                        // below run only for a vehicle that was found.
                        TransportadorVeiculo = TransportadorVeiculoRepository.BuscarPorId((long)dadosTransportadora.trv_id);
                        trv_id = dadosTransportadora.trv_id;
                        if (TransportadorVeiculo != null)
                        {
                            // Plate and state are overwritten only with non-empty values, while
                            // observacao, marca, modelo and rntc are overwritten as sent, even
                            // when null or empty.
                            if (!String.IsNullOrEmpty(dadosTransportadora.trv_placa))
                            {
                                TransportadorVeiculo.SetTrv_Placa(dadosTransportadora.trv_placa);
                            }
                            if (!String.IsNullOrEmpty(dadosTransportadora.trv_uf))
                            {
                                TransportadorVeiculo.SetTrv_Uf(dadosTransportadora.trv_uf);
                            }
                            TransportadorVeiculo.SetTrv_Observacao(dadosTransportadora.trv_observacao);
                            TransportadorVeiculo.SetTrv_Marca(dadosTransportadora.trv_marca);
                            TransportadorVeiculo.SetTrv_Modelo(dadosTransportadora.trv_modelo);
                            TransportadorVeiculo.SetTrv_Rntc(dadosTransportadora.trv_rntc);
                            TransportadorVeiculoRepository.Editar(TransportadorVeiculo);
                            TransportadorVeiculoRepository.Salvar();
                        }
                    }
                    else
                    {
                        // A new vehicle needs plate, state and a carrier id; without them none is
                        // created.
                        if (!String.IsNullOrEmpty(dadosTransportadora.trv_placa) &&
                            !String.IsNullOrEmpty(dadosTransportadora.trv_uf) &&
                            dadosTransportadora.trn_id != null)
                        {
                            TransportadorVeiculo = new TransportadorVeiculo((long)dadosTransportadora.trn_id, dadosTransportadora.trv_placa, dadosTransportadora.trv_uf, dadosTransportadora.trv_observacao, true, dadosTransportadora.trv_marca, dadosTransportadora.trv_modelo, dadosTransportadora.trv_rntc);
                            TransportadorVeiculoRepository.Inserir(TransportadorVeiculo);
                            TransportadorVeiculoRepository.Salvar();
                            trv_id = TransportadorVeiculo.trv_id;
                        }
                    }
                }

                if (dadosTransportadora.trn_id != null)
                {
                    // Destination street, city and state are copied from the stored invoice, not
                    // taken from the DTO.
                    NfTransporte = new NfTransporte(NotaFiscalId, (long)dadosTransportadora.trn_id,
                                                  trv_id,
                                                  dadosNotaFiscal.ntf_logradourodest,
                                                  dadosNotaFiscal.ntf_municipiodest,
                                                  dadosNotaFiscal.ntf_ufdest);
                    NfTransporteRepository.Inserir(NfTransporte);
                    NfTransporteRepository.Salvar();
                }
                // Volumes hang off the carrier row just written, so a volume count sent without a
                // carrier id is not stored. Missing weights are stored as 0.
                if (dadosTransportadora.nvl_qtdevolumes != null && NfTransporte != null)
                {
                    // Example: nvl_pesoliquido null and nvl_pesobruto 12.5 are stored as 0 and
                    // 12.5.
                    decimal nvl_pesoliquido = dadosTransportadora.nvl_pesoliquido == null ? 0 : (decimal)dadosTransportadora.nvl_pesoliquido;
                    decimal nvl_pesobruto = dadosTransportadora.nvl_pesobruto == null ? 0 : (decimal)dadosTransportadora.nvl_pesobruto;
                    int nvl_qtdevolumes = dadosTransportadora.nvl_qtdevolumes == null ? 0 : (int)dadosTransportadora.nvl_qtdevolumes;

                    NfTransporteVolumeRepository volumesRepository = new NfTransporteVolumeRepository(_contexto);
                    var ntv = new NfTransporteVolume(NfTransporte.nft_id, 
                                                     nvl_qtdevolumes,
                                                     dadosTransportadora.nvl_especievolume, 
                                                     dadosTransportadora.nvl_marcavolume, 
                                                     dadosTransportadora.nvl_numeracaovolume,
                                                     nvl_pesoliquido, nvl_pesobruto);
                    
                    volumesRepository.Inserir(ntv);
                    volumesRepository.Salvar();
                }
            }

            return NfTransporte;

        }



    }
}
