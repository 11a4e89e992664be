/*
 * Task record built on MongoEntityBase, holding the responsible and creating users, the creation,
 * start, deadline and completion dates, a priority and a description; every property has a public
 * setter and none is checked.
 */
using System;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    public class Tarefa:MongoEntityBase
    {
        public long usu_respexecucao { get; set; }
        public long usu_respinclusao { get; set; }
        public DateTime trf_datainclusao { get; set; }
        public DateTime trf_datainicio { get; set; }
        public DateTime? trf_datamaximaconclusao { get; set; }
        public DateTime? trf_dataconclusao { get; set; }
        public int trf_prioridade { get; set; }
        public string trf_descricao { get; set; }
    }
}
