using System;
using System.Collections.Generic;
using System.IO;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Domain.DTO;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;

namespace MelbeTro.PDV.Desktop.Util
{
    /// <summary>
    /// Grava os erros do PDV no arquivo de log (log\erros.log, ao lado do executável) e abre chamados de suporte
    /// pelo HelpDesk quando um envio ou uma gravação falha.
    /// </summary>
    public static class RegistrarLogErro
    {
        private static readonly object _lock = new object();

        public static void RegistrarErro(Exception ex)
        {
            var pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            lock (_lock)
            {
                Directory.CreateDirectory(pasta);
                File.AppendAllText(Path.Combine(pasta, "erros.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
            }
        }

        public static void RegistrarChamadoErroEnvioDados(SincronizacaoDadosPendentes item, Exception ex)
        {
            AbrirChamado("Erro ao enviar dados do PDV (" + item.metodo + " " + item.url + ", entidade " + item.entidade + " " + item.valorentidadepk + "): "
                + ex.Message + Environment.NewLine + item.conteudo);
        }

        public static void RegistrarChamadoErroEnvioCupom(int status, string motivo, string xml)
        {
            AbrirChamado("Erro ao enviar cupom fiscal do PDV. Status: " + status + " - " + motivo + Environment.NewLine + xml);
        }

        public static void RegistrarChamadoErroGravacaoDadosBancoPDV(ErroGravacaoDados erro)
        {
            AbrirChamado("Erro ao gravar dados no banco do PDV em " + erro.egd_datahoraexception + ": " + erro.egd_exception + Environment.NewLine + erro.egd_json);
        }

        // O ERP guarda até 255 caracteres da descrição do chamado (HelpDesk.hlp_descricaoticket). Um chamado que não
        // abre (o ERP parado) fica no log, sem interromper o envio ou a gravação que o pediu.
        private static void AbrirChamado(string descricao)
        {
            try
            {
                new HelpDeskAppService().AbrirChamadoAPI(new AberturaChamadoPdvDTO
                {
                    descricao = descricao.Length > 255 ? descricao.Substring(0, 255) : descricao,
                    versaoPdv = typeof(RegistrarLogErro).Assembly.GetName().Version.ToString(),
                    anexos = new List<AnexoChamadoDTO>()
                });
            }
            catch (Exception ex)
            {
                RegistrarErro(ex);
            }
        }
    }
}
