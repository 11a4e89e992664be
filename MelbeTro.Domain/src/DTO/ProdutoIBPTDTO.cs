/*
 * Plain holder for one product tax-burden answer: rates and tax values are decimals, and the
 * validity period, key, version and source are kept as text.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    /// <summary>
    /// Resposta da consulta de produto da API do IBPT (carga tributária aproximada por NCM e UF).
    /// </summary>
    public class ProdutoIBPTDTO
    {
        public string Codigo { get; set; }
        public string UF { get; set; }
        public int EX { get; set; }
        public string Descricao { get; set; }
        public decimal Nacional { get; set; }
        public decimal Estadual { get; set; }
        public decimal Importado { get; set; }
        public decimal Municipal { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// The validity dates are strings and are not parsed here, so comparing or formatting them
        /// is left to whoever reads this object.
        /// </summary>
        public string VigenciaInicio { get; set; }
        public string VigenciaFim { get; set; }
        public string Chave { get; set; }
        public string Versao { get; set; }
        public string Fonte { get; set; }
        /// <summary>
        /// Every decimal is non-nullable, so a value the response leaves out stays 0.
        /// </summary>
        public decimal Valor { get; set; }
        public decimal ValorTributoNacional { get; set; }
        public decimal ValorTributoEstadual { get; set; }
        public decimal ValorTributoImportado { get; set; }
        public decimal ValorTributoMunicipal { get; set; }
    }
}
