/*
 * Declares four separate data classes: ven_ settings with a pes_ name, a ctc_ record with agency
 * and tcc_ fields, a grade entry with attribute and image lists, and one image reference. None of
 * them has logic or a constructor, so both lists in GradeProdutoDTO start null.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ComissaoDTO
    {
        public long ven_id { get; set; }
        public long loc_id { get; set; }
        public bool ven_ativo { get; set; }
        public bool ven_externo { get; set; }
        /// <summary>
        /// ven_perccomissaoavista, ven_perccomissaoaprazo and ven_maximodesconto are nullable and
        /// not validated. ven_formulacomissao is free text, and nothing here evaluates it or uses
        /// ven_formacalculocomissao.
        /// </summary>
        public decimal? ven_perccomissaoavista { get; set; }
        public decimal? ven_perccomissaoaprazo { get; set; }
        public decimal? ven_maximodesconto { get; set; }
        public bool ven_consideradesconto { get; set; }
        public string ven_formulacomissao { get; set; }
        public int? ven_formacalculocomissao { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
    }

    public class ContaCorrenteDTO
    {
        public long? loc_id { get; set; }
        public int? emp_id { get; set; }
        public long ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public string ctc_numeroconta { get; set; }
        public string ctc_numeroagencia { get; set; }
        public bool? ctc_ativo { get; set; }
        public string ban_id { get; set; }
        public string ban_descricao { get; set; }
        /// <summary>
        /// saldo is nullable and is not computed here from any movement data.
        /// </summary>
        public decimal? saldo { get; set; }
        public string ctc_gerenteconta { get; set; }
        public string ctc_fonegerente { get; set; }
        public int? tcc_id { get; set; }
        public string tcc_descricao { get; set; }
        /// <summary>
        /// tcc_tipoconta is a non-nullable int while tcc_id is nullable, so a row with no tcc_id
        /// still reads tcc_tipoconta as 0.
        /// </summary>
        public int tcc_tipoconta { get; set; }
        public string ctc_digitoverificadoragencia { get; set; }
        public string ctc_digitoverificadorconta { get; set; }
        public string ctc_observacoes { get; set; }
        public string ctc_emailgerente { get; set; }
        public string ctc_cepagencia { get; set; }
        public decimal? ctc_limitecredito { get; set; }
        public string ctc_enderecoagencia { get; set; }
        public string ctc_nroagencia { get; set; }
        public string ctc_bairroagencia { get; set; }
        public string ctc_complementoagencia { get; set; }
        public string ctc_cidadeagencia { get; set; }
        public string ctc_ufagencia { get; set; }
        public int? ctc_unidadeatendimento { get; set; }
        /// <summary>
        /// System.DateTime is written in full because this file imports only
        /// System.Collections.Generic.
        /// </summary>
        public System.DateTime? ctc_datasaldoinicial { get; set; }
    }

    public class GradeProdutoDTO
    {
        public long prg_id { get; set; }
        public string ean { get; set; }
        public string etiqueta { get; set; }
        public decimal? valorVenda { get; set; }
        /// <summary>
        /// ativa defaults to false, so a new GradeProdutoDTO reads as inactive until it is set.
        /// </summary>
        public bool ativa { get; set; }
        public decimal? pre_custoultimacompra { get; set; }
        public decimal? prg_markup { get; set; }
        public List<AtributosGradeProdutoDTO> atributos { get; set; }
        public List<ImagemProdutoDTO> imagens { get; set; } //Imagens gravadas no mongo
    }

    public class ImagemProdutoDTO
    {
        /// <summary>
        /// principal is a flag on each image, and nothing here limits a list to one true entry.
        /// </summary>
        public bool principal { get; set; }
        public string arquivo { get; set; }
    }
}
