/*
 * Groups a name, a System.Type and a type label; the constructor sets all three, and each property
 * can still be set afterwards.
 */
using Newtonsoft.Json.Linq;
using System;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class Enumeravel
    {
        public string nome { get; set; }
        public Type enumeravel { get; set; }
        public string tipo { get; set; }

        public Enumeravel(string _nome, Type _enumeravel, string _tipo)
        {
            this.nome = _nome;
            this.enumeravel = _enumeravel;
            this.tipo = _tipo;
        }
    }
}
