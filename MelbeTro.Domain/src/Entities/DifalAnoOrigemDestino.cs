/*
 * Holds a year string with an origin percentage and a destination percentage. The constructor
 * forwards each value to its setter, and no setter validates, so any string, null included, and
 * any decimal are stored as given.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class DifalAnoOrigemDestino
    {
        [DataMemberAttribute]
        public int dod_id { get; set; }

        [DataMemberAttribute]
        public string dod_ano { get; private set; }

        [DataMemberAttribute]
        public decimal dod_percorigem { get; private set; }

        [DataMemberAttribute]
        public decimal dod_percdestino { get; private set; }

        /// <summary>
        /// Runs no setter, so dod_ano is null and both percentages are 0.
        /// </summary>
        protected DifalAnoOrigemDestino() { }

        public DifalAnoOrigemDestino(string difalAno, decimal difalPercentualOrigem, decimal difalPercentualDestino)
        {
            SetDod_Ano(difalAno);
            SetDod_Origem(difalPercentualOrigem);
            SetDod_Destino(difalPercentualDestino);
        }

        public void SetDod_Ano(string difalAno)
        {
            dod_ano = difalAno;
        }

        public void SetDod_Origem(decimal difalPercentualOrigem)
        {
            dod_percorigem = difalPercentualOrigem;
        }

        public void SetDod_Destino(decimal difalPercentualDestino)
        {
            dod_percdestino = difalPercentualDestino;
        }
    }
}
