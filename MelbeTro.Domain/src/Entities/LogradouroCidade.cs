/*
 * Ties a postal code to a street, city and neighborhood through validated setters that the
 * constructor calls in order. CEP and city are nullable ids but are still required: their setters
 * pass the guard the value or 0, so null is judged the same as id 0. The neighborhood id is
 * optional and is stored without a check.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Liga um CEP a um logradouro, uma cidade e um bairro.
    /// </summary>
    [DataContract]
    public class LogradouroCidade : EntidadeSincro
    {
        [DataMember]
        public int lcd_id { get; set; }
        [DataMember]
        public int? cep_id { get; private set; }
        [DataMember]
        public int log_id { get; private set; }
        [DataMember]
        public int? cid_id { get; private set; }
        [DataMember]
        public long? bai_id { get; private set; }

        public virtual Cep Cep { get; set; }
        public virtual Logradouro Logradouro { get; set; }
        public virtual Cidade Cidade { get; set; }
        public virtual Bairro Bairro { get; set; }

        // construtor do EF
        protected LogradouroCidade()
        {
        }

        public LogradouroCidade(int? cepId, int logradouroId, int? cidadeId, long? bairroId)
        {
            SetCep_Id(cepId);
            SetLog_Id(logradouroId);
            SetCid_Id(cidadeId);
            SetLcd_BairroId(bairroId);
        }

        /// <summary>
        /// This method only forwards to SetCid_Id, so both names apply the same check.
        /// </summary>
        public void SetLcd_CidadeId(int? cidadeId)
        {
            SetCid_Id(cidadeId);
        }

        public void SetLcd_BairroId(long? bairroId)
        {
            bai_id = bairroId;
        }

        public void SetCep_Id(int? cepId)
        {
            // Example: SetCep_Id(null) calls the guard with 0, and the field is assigned only
            // after that call.
            Guard.ParaIdValido(cepId ?? 0, "O CEP não foi informado!");
            cep_id = cepId;
        }

        public void SetLog_Id(int logradouroId)
        {
            Guard.ParaIdValido(logradouroId, "O logradouro não foi informado!");
            log_id = logradouroId;
        }

        public void SetCid_Id(int? cidadeId)
        {
            Guard.ParaIdValido(cidadeId ?? 0, "A cidade não foi informada!");
            cid_id = cidadeId;
        }
    }
}
