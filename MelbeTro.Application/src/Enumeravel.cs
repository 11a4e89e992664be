/*
 * Holds a name, a Type and a tipo string together; the constructor sets all three, and each stays
 * publicly settable.
 */
using System;
using System.Web;

namespace MelbeTro.Application
{
    public class Enumeravel
    {
        public string nome { get; set; }
        public Type enumeravel { get; set; }
        public string tipo { get; set; }

        public Enumeravel(string _nome, Type _enumeravel, string _tipo)
        {
            nome = _nome;
            enumeravel = _enumeravel;
            tipo = _tipo;
        }
    }
}
