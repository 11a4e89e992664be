/*
 * Stores the IBS, CBS and related amounts for one NotaFiscalItem, keyed by nfi_id. The long
 * constructor assigns every field by calling the matching public Set method in declaration order,
 * and those setters are the only way outside code can change the private-set fields. Values come
 * in three groups of seven (UF, mun and CBS), each with aliq, percdif, valordif, valordevol,
 * percreduc, aliqefet and valor fields, plus one shared base, nic_valorbcibscbs. Only the item id
 * goes through a check; everything else is stored as given, nulls included.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class NfItemIbsCbs
    {
        /// <summary>
        /// nfi_id has a public setter, so assigning it directly skips the Guard call that SetNfi_Id
        /// makes.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public long nfi_id { get; set; }

        /// <summary>
        /// cst_codigo and cct_codigo are filled by SetNic_cst and SetNic_cclasstrib; the setter
        /// names do not match the field names.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string cst_codigo { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string cct_codigo { get; private set; }

        /// <summary>
        /// The one amount not split into the UF, mun and CBS groups.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valorbcibscbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_aliqibsuf { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_percdifibsuf { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valordifibsuf { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valordevolibsuf { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_percreducibsuf { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_aliqefetibsuf { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valoribsuf { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_aliqibsmun { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_percdifibsmun { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valordifibsmun { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valordevolibsmun { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_percreducibsmun { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_aliqefetibsmun { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valoribsmun { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_aliqcbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_percdifcbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valordifcbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valordevolcbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_percreduccbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_aliqefetcbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? nic_valorcbs { get; private set; }



        /// <summary>
        /// NotaFiscalItem has no DataMember, so the serialized form carries only nfi_id.
        /// </summary>
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        /// <summary>
        /// Leaves nfi_id at 0 and every other field null, with no validation.
        /// </summary>
        public NfItemIbsCbs() { }
        /// <summary>
        /// Takes 25 arguments: the item id, the two codes, the base, then seven decimal? values
        /// each for UF, mun and CBS in the order aliq, percdif, valordif, valordevol, percreduc,
        /// aliqefet, valor. Because 22 consecutive parameters share the type decimal?, passing two
        /// in the wrong position still compiles, so named arguments are the reliable way to call
        /// it.
        /// </summary>
        public NfItemIbsCbs(long idNotaFiscalItem, string cst, string cClassTrib, decimal? valorbcibscbs, decimal? aliqibsuf, decimal? percdifibsuf, decimal? valordifibsuf, decimal? valordevolibsuf, decimal? percreducibsuf, decimal? aliqefetibsuf, decimal? valoribsuf, decimal? aliqibsmun, decimal? percdifibsmun, decimal? valordifibsmun, decimal? valordevolibsmun, decimal? percreducibsmun, decimal? aliqefetibsmun, decimal? valoribsmun, decimal? aliqcbs, decimal? percdifcbs, decimal? valordifcbs, decimal? valordevolcbs, decimal? percreduccbs, decimal? aliqefetcbs, decimal? valorcbs)
        {
            // The id is set first, so Guard.ParaIdValido sees it before any tax field is assigned.
            SetNfi_Id(idNotaFiscalItem);
            SetNic_cst(cst);
            SetNic_cclasstrib(cClassTrib);
            SetNic_valorbcibscbs(valorbcibscbs);
            SetNic_aliqibsuf(aliqibsuf);
            SetNic_percdifibsuf(percdifibsuf);
            SetNic_valordifibsuf(valordifibsuf);
            SetNic_valordevolibsuf(valordevolibsuf);
            SetNic_percreducibsuf(percreducibsuf);
            SetNic_aliqefetibsuf(aliqefetibsuf);
            SetNic_valoribsuf(valoribsuf);
            SetNic_aliqibsmun(aliqibsmun);
            SetNic_percdifibsmun(percdifibsmun);
            SetNic_valordifibsmun(valordifibsmun);
            SetNic_valordevolibsmun(valordevolibsmun);
            SetNic_percreducibsmun(percreducibsmun);
            SetNic_aliqefetibsmun(aliqefetibsmun);
            SetNic_valoribsmun(valoribsmun);
            SetNic_aliqcbs(aliqcbs);
            SetNic_percdifcbs(percdifcbs);
            SetNic_valordifcbs(valordifcbs);
            SetNic_valordevolcbs(valordevolcbs);
            SetNic_percreduccbs(percreduccbs);
            SetNic_aliqefetcbs(aliqefetcbs);
            SetNic_valorcbs(valorcbs);
        }

        public void SetNfi_Id(long idNotaFiscalItem)
        {
            // Delegates the id check to Guard.ParaIdValido with the message to report when the
            // item id was not informed; the field is assigned only after that call returns.
            Guard.ParaIdValido(idNotaFiscalItem, "O código do item da nota fiscal não foi informado!");
            this.nfi_id = idNotaFiscalItem;
        }

        /// <summary>
        /// No check here: null or empty codes are stored as they are.
        /// </summary>
        public void SetNic_cst(string cst)
        {
            this.cst_codigo = cst;
        }
        public void SetNic_cclasstrib(string cClassTrib)
        {
            this.cct_codigo = cClassTrib;
        }
        public void SetNic_valorbcibscbs(decimal? valorbcibscbs)
        {
            this.nic_valorbcibscbs = valorbcibscbs;
        }
        /// <summary>
        /// The UF group starts here; like the mun and CBS setters below, each copies the value
        /// unchanged, so null clears the field and nothing checks range, sign or consistency with
        /// the other values in the group.
        /// </summary>
        public void SetNic_aliqibsuf(decimal? aliqibsuf)
        {
            this.nic_aliqibsuf = aliqibsuf;
        }
        public void SetNic_percdifibsuf(decimal? percdifibsuf)
        {
            this.nic_percdifibsuf = percdifibsuf;
        }
        public void SetNic_valordifibsuf(decimal? valordifibsuf)
        {
            this.nic_valordifibsuf = valordifibsuf;
        }
        public void SetNic_valordevolibsuf(decimal? valordevolibsuf)
        {
            this.nic_valordevolibsuf = valordevolibsuf;
        }
        public void SetNic_percreducibsuf(decimal? percreducibsuf)
        {
            this.nic_percreducibsuf = percreducibsuf;
        }
        public void SetNic_aliqefetibsuf(decimal? aliqefetibsuf)
        {
            this.nic_aliqefetibsuf = aliqefetibsuf;
        }
        public void SetNic_valoribsuf(decimal? valoribsuf)
        {
            this.nic_valoribsuf = valoribsuf;
        }
        /// <summary>
        /// Municipal counterpart of the UF setters, the same seven fields in the same order.
        /// </summary>
        public void SetNic_aliqibsmun(decimal? aliqibsmun)
        {
            this.nic_aliqibsmun = aliqibsmun;
        }
        public void SetNic_percdifibsmun(decimal? percdifibsmun)
        {
            this.nic_percdifibsmun = percdifibsmun;
        }
        public void SetNic_valordifibsmun(decimal? valordifibsmun)
        {
            this.nic_valordifibsmun = valordifibsmun;
        }
        public void SetNic_valordevolibsmun(decimal? valordevolibsmun)
        {
            this.nic_valordevolibsmun = valordevolibsmun;
        }
        public void SetNic_percreducibsmun(decimal? percreducibsmun)
        {
            this.nic_percreducibsmun = percreducibsmun;
        }
        public void SetNic_aliqefetibsmun(decimal? aliqefetibsmun)
        {
            this.nic_aliqefetibsmun = aliqefetibsmun;
        }
        public void SetNic_valoribsmun(decimal? valoribsmun)
        {
            this.nic_valoribsmun = valoribsmun;
        }
        /// <summary>
        /// CBS counterpart, again seven setters mirroring the UF and mun groups; a new field in one
        /// group needs its setter, its constructor parameter and its call added in the same
        /// position.
        /// </summary>
        public void SetNic_aliqcbs(decimal? aliqcbs)
        {
            this.nic_aliqcbs = aliqcbs;
        }
        public void SetNic_percdifcbs(decimal? percdifcbs)
        {
            this.nic_percdifcbs = percdifcbs;
        }
        public void SetNic_valordifcbs(decimal? valordifcbs)
        {
            this.nic_valordifcbs = valordifcbs;
        }
        public void SetNic_valordevolcbs(decimal? valordevolcbs)
        {
            this.nic_valordevolcbs = valordevolcbs;
        }
        public void SetNic_percreduccbs(decimal? percreduccbs)
        {
            this.nic_percreduccbs = percreduccbs;
        }
        public void SetNic_aliqefetcbs(decimal? aliqefetcbs)
        {
            this.nic_aliqefetcbs = aliqefetcbs;
        }
        public void SetNic_valorcbs(decimal? valorcbs)
        {
            this.nic_valorcbs = valorcbs;
        }
    }

}
