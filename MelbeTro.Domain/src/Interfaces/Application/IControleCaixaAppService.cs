/*
 * Declares ControleCaixa opening and closing from a ControleCaixaDTO per local. It also declares
 * looking up the open caixa for a PDV, listing every caixa of that PDV, and printing by id to
 * bytes.
 */
using System.Collections.Generic;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IControleCaixaAppService
    {
        ControleCaixa RealizarAbertura(long codigoLocal, ControleCaixaDTO controleCaixa);
        ControleCaixa RealizarFechamento(long codigoLocal, ControleCaixaDTO controleCaixa);
        
        ControleCaixa ListaControleCaixaAberto(long codigoLocal, long idPdv);
        byte[] Imprimir(long controleCaixaId);
        List<ControleCaixa> ListaControleCaixa(long codigoLocal, long idPdv);
    }
}
