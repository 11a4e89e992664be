/*
 * Subclasses DocumentoFiscal without adding members, so it has exactly the base class's behaviour.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public class DocumentoFiscalECF : DocumentoFiscal
    {
    }
}
