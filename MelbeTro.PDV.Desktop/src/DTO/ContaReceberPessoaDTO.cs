/*
 * Extends the ContaPagarReceber entity with a parcelas list, which the constructor starts empty.
 */
using MelbeTro.Data.Local.Entidades;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ContaReceberPessoaDTO : ContaPagarReceber
    {
        public ContaReceberPessoaDTO()
        {
            parcelas = new List<Parcela>();
        }

        public List<Parcela> parcelas { get; set; }
    }
}
