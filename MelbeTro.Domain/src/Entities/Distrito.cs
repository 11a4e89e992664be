/*
 * Represents a district tied to a city by cid_id, with a description, a status flag and a CNO
 * code. The public constructor applies the four setters in order, guarding only the city id and
 * the description, while status and code are stored unchecked.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class Distrito
    {
        [DataMemberAttribute]
        public int dis_id { get; set; }

        [DataMemberAttribute]
        public int cid_id { get; private set; }

        [DataMemberAttribute]
        public string dis_descricao { get; private set; }

        [DataMemberAttribute]
        public bool dis_status { get; private set; }

        [DataMemberAttribute]
        public string dis_codigocno { get; private set; }


        // - Propriedades de navegação

        public virtual Cidade Cidade { get; set; }

        /// <summary>
        /// Like Cidade above, this navigation property has no DataMember, so data-contract
        /// serialization leaves it out.
        /// </summary>
        public virtual ICollection<LogradouroCidade> LogradouroCidades { get; set; }

        /// <summary>
        /// Runs no setter, so cid_id is 0 and dis_descricao is null until set.
        /// </summary>
        protected Distrito() { }

        public Distrito(int idCidade, string descricaoDistrito, bool statusDistrito, string codigoCnoDistrito)
        {
            SetCid_id(idCidade);
            SetDis_descricao(descricaoDistrito);
            SetDis_status(statusDistrito);
            SetDis_codigoCno(codigoCnoDistrito);
        }

        public void SetCid_id(int idCidade)
        {
            Guard.ParaIdValido(idCidade, "O código da cidade não foi informado!");

            cid_id = idCidade;
        }

        public void SetDis_descricao(string descricaoDistrito)
        {
            Guard.ParaNullOuEmBranco(descricaoDistrito, "A descrição do distrito não foi informada!");

            dis_descricao = descricaoDistrito;
        }

        public void SetDis_status(bool statusDistrito)
        {
            dis_status = statusDistrito;
        }

        public void SetDis_codigoCno(string codigoCnoDistrito)
        {
            // Any string, null or blank included, is accepted here.
            dis_codigocno = codigoCnoDistrito;
        }

    }
}
