/*
 * Wraps one nullable ven_id, so null is distinct from 0.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    public class VendedorNotaFiscalEntrada
    {
        public Int64? ven_id { get; set; }
    }
}
