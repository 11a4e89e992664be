/*
 * One flat holder of par_ settings plus a few emp_ fields; almost every par_ member is nullable,
 * so null marks a setting that was not supplied, distinct from 0 or false.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class Pais
    {
        public Int32? pse_id { get; set; }
    }

    public class ParametrosEmpresa
    {

        /// <summary>
        /// par_id and emp_id are plain Int32, so they read 0 when unset, unlike the nullable
        /// settings below.
        /// </summary>
        public Int32 par_id { get; set; }
        public Int32 emp_id { get; set; }
        public Int64? par_contagerencialvalepresente { get; set; }
        public Int64? ope_id { get; set; }
        public Int64? par_contagervalepresenteprazo { get; set; }
        public Int64? par_contagerencialsuprimentopdv { get; set; }
        public Int64? par_contagerencialsangriapdv { get; set; }
        /// <summary>
        /// par_69 is kept under that name; it is a nullable Boolean like the other flags in this
        /// class.
        /// </summary>
        public Boolean? par_69 { get; set; }
        public Decimal? par_percentuallimitecredito { get; set; }
        public Int32? par_diastoleranciaparcela { get; set; }
        public Decimal? par_percjuromesparcelavencida { get; set; }
        public Int32? par_diastoleranciacobrancajuro { get; set; }
        public String par_descritivopromissoria { get; set; }
        public Boolean? par_usalimitecredito { get; set; }
        public Int64? par_ctgrecebimentoparcela { get; set; }
        public String emp_logo { get; set; }
        public Decimal? par_markupproduto { get; set; }
        public Int32? par_diasretornocondicional { get; set; }
        public Boolean? par_usanotapromissoria { get; set; }

        /// <summary>
        /// These Int32? values mostly come in pairs, par_impressaoX and par_viasimpressaoX for the
        /// same suffix; the class does not tie a pair together, so each member must be set on its
        /// own.
        /// </summary>
        public Int32? par_viasimpressaonfce { get; set; }
        public Int32? par_impressaodavls { get; set; }
        public Int32? par_viasimpressaodavls { get; set; }
        public Int32? par_impressaocondicional { get; set; }
        public Int32? par_viasimpressaocondicional { get; set; }
        public Int32? par_impressaorecbtoparcela { get; set; }
        public Int32? par_viasimpressaorecbtoparcela { get; set; }
        public Int32? par_custopadraonftransferencia { get; set; }

        public Boolean? par_imprimirdescontocadaitem { get; set; }
        public Int32? par_impressaonfce { get; set; }

        public Int32? par_impressaocarne { get; set; }
        public Int32? par_viasimpressaocarne { get; set; }
        public Boolean? par_preferenfetipo2cnpj { get; set; }

        public String emp_nomefantasia { get; set; }
        public String emp_razaosocial { get; set; }
        /// <summary>
        /// emp_regimetributario and emp_enquadramentofiscal are non-nullable, so an unset value
        /// reads 0.
        /// </summary>
        public Int32 emp_regimetributario { get; set; }
        public Int32 emp_enquadramentofiscal { get; set; }
    }
}
