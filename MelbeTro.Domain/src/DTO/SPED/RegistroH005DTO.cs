using System.Collections.Generic;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoH;

namespace MelbeTro.Domain.DTO.SPED
{
    /// <summary>
    /// Groups an H005 record with its H010 and H020 children. Only the lists are created; regH005
    /// stays null until it is assigned.
    /// </summary>
    public class RegistroH005DTO
    {
        /// <summary>
        /// Registro H005
        /// </summary>
        public RegistroH005 regH005 { get; set; }

        /// <summary>
        /// Registro H010
        /// </summary>
        public List<RegistroH010> regH010 { get; set; }

        /// <summary>
        /// Registro H020
        /// </summary>
        public List<RegistroH020> regH020 { get; set; }

        /// <summary>
        /// Construtor da Classe - instancia as listas
        /// </summary>
        public RegistroH005DTO()
        {
            regH010 = new List<RegistroH010>();
            regH020 = new List<RegistroH020>();
        }
    
    }

    /// <summary>
    /// Holds one inventory position row. The cost fields and the position date have private
    /// setters, so only code inside this class or something that writes through reflection, such as
    /// a mapper, can fill them. If they are never set, the costs stay null and the date stays
    /// DateTime.MinValue.
    /// </summary>
    public class RegistroInventarioDTO
    {
        /// <summary>
        /// Preenchido com o c󤩧o correspondente ao produto
        /// utilizado no registro 0200.
        /// </summary>
        /// 
        public long pro_id { get; set; }

        /// <summary>
        /// Its value is never checked here; null is allowed.
        /// </summary>
        public string ump_id { get; set; }

        /// <summary>
        /// Quantidade do item em estoque.
        /// </summary>
        public decimal pre_qtde { get; set; }

        /// <summary>
        /// Valor do item em estoque (valor obtido a partir do
        /// custo médio).
        /// </summary>
        public decimal? pre_valorcustomedio { get; private set; }

        /// <summary>
        /// Custo da última aquisiç̌o.
        /// </summary>
        public decimal? pre_custoultimacompra { get; private set; }

        /// <summary>
        /// Custo médio com ICMS.
        /// </summary>
        public decimal? pre_custocomicms { get; private set; }

        /// <summary>
        /// Custo médio sem ICMS.
        /// </summary>
        public decimal? pre_custosemicms { get; private set; }

        /// <summary>
        /// Data do estoque.
        /// </summary>
        public System.DateTime pre_dataposicao { get; private set; }
    }
}
