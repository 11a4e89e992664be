/*
 * Maintains TEF configuration per location and feeds it to sync downloads. Every method builds its
 * TefConfigRepository over the same context held by the instance, so changes from one call are
 * visible in the next until the instance is dropped. Store and terminal identifiers are always
 * left-padded with zeros to eight characters, on both insert and edit.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class TefConfigAppService : EntidadeDownloadAppService, ITefConfigAppService
    {
        MelbeTroContext _contexto;


        public TefConfigAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }


        public TefConfig Incluir(TefConfigDTO tef)
        {
            var repTefConfig = new TefConfigRepository(_contexto);
            // PadLeft only lengthens a value. For example, "123" becomes "00000123", while a
            // ten-character id stays as it is.
            var tefConfig = new TefConfig(tef.pdv_id,
                tef.loc_id,
                tef.tef_enderecoservidor,
                tef.tef_idloja.PadLeft(8,'0'),
                tef.tef_idterminal.PadLeft(8,'0'),
                tef.tef_mensagempinpad,
                tef.tef_devolvestringqrcode
            );
            repTefConfig.Inserir(tefConfig);
            repTefConfig.Commit();
            return tefConfig;
        }

        public TefConfig Editar(TefConfigDTO tef)
        {
            var repTefConfig = new TefConfigRepository(_contexto);
            // tef_id must have a value; reading Value on an empty nullable throws
            // InvalidOperationException before anything is fetched.
            var tefconfig = repTefConfig.BuscarPorId(tef.tef_id.Value);
            // pdv_id and loc_id are not reapplied here, so only these five fields change on edit.
            tefconfig.SetTef_IdLoja(tef.tef_idloja.PadLeft(8,'0'));
            tefconfig.SetTef_IdTerminal(tef.tef_idterminal.PadLeft(8,'0'));
            tefconfig.SetTef_MensagemPinPad(tef.tef_mensagempinpad);
            tefconfig.SetTef_EnderecoServidor(tef.tef_enderecoservidor);
            tefconfig.SetTef_DevolveQrCode(tef.tef_devolvestringqrcode);
            repTefConfig.Editar(tefconfig);
            repTefConfig.Commit();
            return tefconfig;
        }

        public bool Excluir(long codigoTef)
        {
            var repTefConfig = new TefConfigRepository(_contexto);
            var tefConfig = repTefConfig.BuscarPorId(codigoTef);
            repTefConfig.Deletar(tefConfig);
            repTefConfig.Commit();
            return true;
        }

        public IQueryable<TefConfig> Listar(long codigoLocal, string filtro = null)
        {
            var repTefConfig = new TefConfigRepository(_contexto);

            if (string.IsNullOrEmpty(filtro))
            {
                return repTefConfig.Consultar(t => t.loc_id == codigoLocal);
            }
            // The server-address match is a plain Contains, with neither side lowered.
            return repTefConfig.Consultar(t => t.loc_id == codigoLocal && t.tef_enderecoservidor.Contains(filtro));
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retornoSincro = new RetornoSincroDTO();
            var repTefConfig = new TefConfigRepository(_contexto);
            if (!dataSincro.HasValue)
            {
                retornoSincro.dados = repTefConfig.Consultar(f => f.loc_id == codigoLocal);
            }
            else
            {
                // Works as an incremental download: only this location's rows after dataSincro are
                // sent, and total is fixed at 1.
                retornoSincro.dados = repTefConfig.Consultar(f => f.loc_id == codigoLocal && f.data_sincro > dataSincro);
            }
            retornoSincro.total = 1;

            return retornoSincro;
        }
    }


}
