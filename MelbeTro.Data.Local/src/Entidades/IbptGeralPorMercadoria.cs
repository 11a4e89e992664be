/*
 * Nine members numbered 0 to 8 with no gaps, so any int in that range casts to a named member and
 * a default value equals Nacional.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum IbptGeralPorMercadoria
    {
        Nacional = 0,
        Estrangeira_ImporDireta = 1,
        Estrangeira_AdquiridaMercadoInterno = 2,
        Nacional_ConteudoImportacaoSuperior40 = 3,
        Nacional_ProcessosBasicos = 4,
        Nacional_ConteudoImportacaoInferiorIgual40 = 5,
        Estrangeira_ImporAddicao = 6,
        Estrangeira_AdquiridaBrasileiro = 7,
        Nacional_ConteudoImportacaoSuperior70 = 8
    }
}
