/*
 * Contract to insert a credit-limit answer and to reorder answers, both from dynamic payloads.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRespostaLimiteCreditoAppService
    {
       RespostaLimiteCredito Inserir(dynamic dados);
       
        bool AlterarOrdemRegistros(dynamic dadosRespostas);
    }
}
