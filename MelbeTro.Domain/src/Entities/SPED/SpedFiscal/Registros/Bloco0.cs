using MelbeTro.Domain.Enuns;
using System;

namespace MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0
{
    // EFD ICMS/IPI, bloco 0: abertura, identificação e referências.
    // Fields are named after the layout's; a register that no builder fills has none.

    /// <summary>
    /// Registro 0000: Abertura do arquivo digital e identificação da entidade.
    /// </summary>
    public class Registro0000
    {
        public int CodVer { get; set; }

        public IndCodFinalidadeArquivo CodFin { get; set; }

        public DateTime DtIni { get; set; }

        public DateTime DtFin { get; set; }

        public string Nome { get; set; }

        public string Cnpj { get; set; }

        public string Uf { get; set; }

        public string Ie { get; set; }

        public string CodMun { get; set; }

        public string Im { get; set; }

        public string Suframa { get; set; }

        public string IndPerfil { get; set; }

        public IndTipoAtividade IndAtiv { get; set; }
    }

    /// <summary>
    /// Registro 0005: Dados complementares da entidade.
    /// </summary>
    public class Registro0005
    {
        public string Fantasia { get; set; }

        public string Cep { get; set; }

        public string End { get; set; }

        public string Num { get; set; }

        public string Compl { get; set; }

        public string Bairro { get; set; }

        public string Fone { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }
    }

    /// <summary>
    /// Registro 0100: Dados do contabilista.
    /// </summary>
    public class Registro0100
    {
        public string Nome { get; set; }

        public string Cpf { get; set; }

        public string Crc { get; set; }

        public string Cnpj { get; set; }

        public string Cep { get; set; }

        public string End { get; set; }

        public string Num { get; set; }

        public string Compl { get; set; }

        public string Bairro { get; set; }

        public string Fone { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string CodMun { get; set; }
    }

    /// <summary>
    /// Registro 0150: Tabela de cadastro do participante.
    /// </summary>
    public class Registro0150
    {
        public string CodPart { get; set; }

        public string Nome { get; set; }

        public string CodPais { get; set; }

        public string Cnpj { get; set; }

        public string Cpf { get; set; }

        public string Ie { get; set; }

        public string CodMun { get; set; }

        public string Suframa { get; set; }

        public string End { get; set; }

        public string Num { get; set; }

        public string Compl { get; set; }

        public string Bairro { get; set; }
    }

    /// <summary>
    /// Registro 0190: Identificação das unidades de medida.
    /// </summary>
    public class Registro0190
    {
        public string Unid { get; set; }

        public string Descr { get; set; }
    }

    /// <summary>
    /// Registro 0200: Tabela de identificação do item (produtos e serviços).
    /// </summary>
    public class Registro0200
    {
        public string CodItem { get; set; }

        public string DescrItem { get; set; }

        public string CodBarra { get; set; }

        public string CodAntItem { get; set; }

        public string UnidInv { get; set; }

        public string TipoItem { get; set; }

        public string CodNcm { get; set; }

        public string ExIpi { get; set; }

        public string CodGen { get; set; }

        public string CodLst { get; set; }

        public decimal AliqIcms { get; set; }

        public string Cest { get; set; }
    }

    /// <summary>
    /// Registro 0400: Tabela de natureza da operação/prestação.
    /// </summary>
    public class Registro0400
    {
        public string CodNat { get; set; }

        public string DescrNat { get; set; }
    }

    /// <summary>
    /// Registro 0450: Tabela de informação complementar do documento fiscal.
    /// </summary>
    public class Registro0450
    {
        public string CodInf { get; set; }

        public string Txt { get; set; }
    }

    /// <summary>
    /// Registro 0460: Tabela de observações do lançamento fiscal.
    /// </summary>
    public class Registro0460
    {
        public string CodObs { get; set; }

        public string Txt { get; set; }
    }
}
