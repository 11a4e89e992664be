/*
 * Models one line of a conditional sale: a product, optionally a grade variant, with a sequence
 * number, quantity, unit price and returned quantity. The constructor runs one setter per field.
 * The ids are checked with Guard.ParaIdValido, the sequence with Guard.ParaValorPositivo, and the
 * quantity and unit price with Guard.ParaValorValido.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class VendaCondicionalItem : EntidadeSincro
    {
        [DataMember]
        public long vci_id { get; set; }
        [DataMember]
        public long vnc_id { get; private set; }
        [DataMember]
        public long pro_id { get; private set; }
        /// <summary>
        /// Nullable. Null means the item has no grade id, and SetPrg_Id stores it with no check.
        /// </summary>
        [DataMember]
        public Int64? prg_id { get; private set; }
        [DataMember]
        public int vci_sequencia { get; private set; }
        [DataMember]
        public decimal vci_quantidade { get; private set; }
        [DataMember]
        public decimal vci_valorun { get; private set; }
        [DataMember]
        public decimal vci_devolvido { get; private set; }

        /// <summary>
        /// These navigations are not DataMembers, so contract serialization carries only the ids.
        /// </summary>
        public virtual VendaCondicional VendaCondicional { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual ProdutoGrade ProdutoGrade { get; set; }

        /// <summary>
        /// Protected, leaving the checking constructor as the public way to create an item.
        /// </summary>
        protected VendaCondicionalItem()
        { }

        /// <summary>
        /// devolvido is clamped rather than checked, unlike the other numeric arguments.
        /// </summary>
        public VendaCondicionalItem(Int64 condicionalId, Int64 produtoId, Int64? produtoGradeId, int sequencia,
                                    decimal quantidade, decimal valorUnitario, decimal devolvido)
        {
            SetVnc_Id(condicionalId);
            SetPro_Id(produtoId);
            SetPrg_Id(produtoGradeId);
            SetVci_Sequencia(sequencia);
            SetVci_Quantidade(quantidade);
            SetVci_ValorUn(valorUnitario);
            SetVci_Devolvido(devolvido);
        }
        public void SetVci_ValorUn(decimal valorUnitario)
        {
            Guard.ParaValorValido(valorUnitario, "O valor unitario do produto deve ser informado!");
            vci_valorun = valorUnitario;
        }
        public void SetPrg_Id(Int64? produtoGradeId)
        {
            prg_id = produtoGradeId;
        }
        public void SetVnc_Id(Int64 condicionalId)
        {
            Guard.ParaIdValido(condicionalId, "O ID da venda condicional é inválido!");
            vnc_id = condicionalId;
        }
        public void SetPro_Id(Int64 produtoId)
        {
            Guard.ParaIdValido(produtoId, "O ID do produto é inválido!");
            pro_id = produtoId;
        }
        public void SetVci_Sequencia(int sequencia)
        {
            Guard.ParaValorPositivo(sequencia, "A sequencia do item deve ser maior que zero!");
            vci_sequencia = sequencia;
        }
        public void SetVci_Quantidade(decimal quantidade)
        {
            Guard.ParaValorValido(quantidade, "A quantidade do item deve ser maior que zero!");
            vci_quantidade = quantidade;
        }
        /// <summary>
        /// A negative amount is replaced by zero rather than rejected: -2 becomes 0, while 1.5 is
        /// kept. There is no upper bound, and devolvido is not compared with vci_quantidade here.
        /// </summary>
        public void SetVci_Devolvido(decimal devolvido)
        {
            if (devolvido < decimal.Zero)
                devolvido = default(decimal);
            vci_devolvido = devolvido;
        }
    }
}
