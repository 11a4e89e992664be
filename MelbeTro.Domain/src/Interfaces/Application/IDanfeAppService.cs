/*
 * Declares the DANFE rendering contract over generic document, writer and image types. Gerar takes
 * a chaveNFe and returns bytes. The void section methods take the shared document, and some also
 * the writer, together with the parsed nfeProc. AdicionarNumeroPagina takes finished bytes and
 * returns a MemoryStream, so it works on output rather than on the open document.
 */
using System.IO;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IDanfeAppService<TDocument, TWriter, TImage> where TDocument : class where TWriter : class where TImage : class
    {
        byte[] Gerar(string chaveNFe);
        void AdicionarMarcaDAgua(TWriter writer, nfeProc DadosXml);
        void GerarTabelaDadosTransportadora(TDocument doc, nfeProc DadosXml);
        void GerarCabecalhoNota(TDocument doc, TWriter writer, nfeProc DadosXml);
        void GerarTabelaNaturezaOperacao(TDocument doc, nfeProc DadosXml);
        void GerarTabelaDestinatario(TDocument doc, nfeProc DadosXml);
        void GerarTabelaFatura(TDocument doc, nfeProc DadosXml);
        void GerarTabelaCalculoImposto(TDocument doc, nfeProc DadosXml);
        void GerarTabelaTransportador(TDocument doc, nfeProc DadosXml);
        void GerarCabecalhoProdutos(TDocument doc, TWriter writer);
        void GerarTabelaDadosProdutos(TDocument doc, TWriter writer, nfeProc DadosXml);
        void GerarTabelaCalculoISSQN(TDocument doc, TWriter writer, nfeProc DadosXml);
        void GerarTabelaDadosAdicionais(TDocument doc, TWriter writer, nfeProc DadosXml);
        string TratarChaveAcesso(string ChaveAcesso);
        /// <summary>
        /// icms and ipi are dynamic, so the same signature accepts any object for them alongside
        /// the det item.
        /// </summary>
        void GerarItens(TDocument doc, dynamic icms, dynamic ipi, det produto, nfeProc DadosXml);
        TImage GerarCodigoDeBarras(TWriter writer, nfeProc DadosXml);
        MemoryStream AdicionarNumeroPagina(byte[] bytesDanfe);
    }
}
