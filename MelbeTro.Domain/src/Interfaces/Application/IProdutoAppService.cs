using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.ProdutoCRM;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// Product catalogue contract covering search, prices, tax calculation data, variants (grades),
    /// images and EAN codes.
    /// </summary>
    public interface IProdutoAppService
    {
        /// <summary>
        /// Método que retorna a lista de produtosGrade filtrada
        /// </summary>
        /// <param name="codigoEmpresa">Código da empresa usuaria do sistema</param>
        /// <param name="filtro">Filtro que vai nos campos PRD_ID, PRD_DESCRICAO, PRD_GTIN E PRD_QUICKSEARCH</param>
        /// <param name="pagina">Número da página</param>
        /// <param name="nroRegistros">Número de registros que vai retornar</param>
        /// <returns name="ListaProdutoPrecoDTO">Lista de produto preco DTO dos produto grades</returns>
        RetornoHttp<ListaProdutoPrecoDTO> ListaProdutoFiltroSemGrade(int codigoEmpresa, long codigoLocal, string filtro, int pagina = 0, int nroRegistros = 0, string ordem = null);

        /// <summary>
        /// Grade and sequence are optional; with both null the lookup is by product alone.
        /// </summary>
        ProdutoImagem RetornaImagem(long idProduto, long? idGrade = null, int? sequencia = null);

        /// <summary>
        /// All filters are optional and combine; pagina and nroRegistros null means no paging.
        /// TotalRegistros takes the same filters so page counts match.
        /// </summary>
        IQueryable<ProdutoDTO> ListarTodas(int codigoEmpresa, string filtro = null, string filtroAdicional = null, long? marca = null, long? grupo = null, long? subgrupo = null, decimal? precoMinimo = null, decimal? precoMaximo = null, int? produtoAtivo = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool gestorWeb = false);

        /// <summary>
        /// Função que retorna o total de produtos da empresa
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, long? marca = null, long? grupo = null, long? subgrupo = null, decimal? precoMinimo = null, decimal? precoMaximo = null, bool gestorWeb = false);

        /// <summary>
        /// Retorna os dados para grid apenas
        /// (Sem cálculo de imposto)
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="codigoProduto"></param>
        /// <returns></returns>
        ProdutoDTO RetornaDadosProduto(int codigoEmpresa, long codigoProduto);

        /// <summary>
        /// Retorna produtos com atributos em branco se sem atributos foi encontrado e os dados do cálculo de imposto são retornados.
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="codigoProduto"></param>
        /// <param name="ufDestino"></param>
        /// <param name="operacaoCodigo"></param>
        /// <param name="ufOrigem"></param>
        /// <param name="tipoContribuinte"></param>
        /// <param name="empresaEnquadramento"></param>
        /// <param name="destinoOperacao"></param>
        /// <param name="codigoLocal"></param>
        /// <param name="inscEstadual"></param>
        /// <param name="custoTransferencia"></param>
        /// <returns></returns>
        IEnumerable<CalculoICMSDTO> BuscarDadosProduto(int codigoEmpresa, long codigoProduto, string ufDestino, long operacaoCodigo, string ufOrigem, int tipoContribuinte,
                                                      int empresaEnquadramento, int destinoOperacao, long codigoLocal, string inscEstadual = null, int? custoTransferencia = 0);

        /// <summary>
        /// Product data for an order; codigoProdutoGrade narrows the result to a single variant
        /// when given.
        /// </summary>
        IEnumerable<ProdutoDTO> BuscaProdutoPedido(int codigoEmpresa, long codigoProduto, long codigoLocal, string ufOrigem, string ufDestino, int? custoTransferencia = 0, long? codigoProdutoGrade = null);

        /// <summary>
        /// Returns a query over entities, so callers may compose further filters before it runs.
        /// </summary>
        IQueryable<Produto> ListarAtivos(int codigoEmpresa);

        /// <summary>
        /// API DTO overloads return the DTO; the overloads taking DTO.API.Produto return the
        /// entity.
        /// </summary>
        DTO.API.ProdutoDTO Incluir(int codigoEmpresa, long codigoLocal, DTO.API.ProdutoDTO prd);
        DTO.API.ProdutoDTO Editar(int codigoEmpresa, long codigoLocal, DTO.API.ProdutoDTO prd);
        Produto Incluir(int codigoEmpresa, long codigoLocal, DTO.API.Produto prd);
        Produto Editar(int codigoEmpresa, long codigoLocal, DTO.API.Produto prd);

        /// <summary>
        /// Removes by product id alone, with no company check in the signature.
        /// </summary>
        void Excluir(long codigoProduto);

        /// <summary>
        /// Método que faz a busca da tabela de produtos dado uma string de descrição
        /// </summary>
        /// <param name="descricaoProduto"></param>
        /// <returns></returns>
        IEnumerable<Produto> BuscarProduto(string descricaoProduto);

        /// <summary>
        /// Metodo que busca o produto referente ao ean informado
        /// </summary>
        /// <param name="eanCodigo"></param>
        /// <returns></returns>
        ProdutoDTO BuscarEan(string eanCodigo, int? codigoEmpresa = 0);

        /// <summary>
        /// Busca dados do produto
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="codigoProduto"></param>
        /// <returns></returns>
        Produto Buscar(int codigoEmpresa, long codigoProduto);

        /// <summary>
        /// Retorna scripts para preencher listview de produtos solicitados na rota
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="prod"></param>
        /// <returns></returns>
        IEnumerable<Produto> PesquisaProdutoEmpresa(int codigoEmpresa, string prod);

        /// <summary>
        /// Retorna o preço do produto
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="codigoLocal"></param>
        /// <param name="codigoProduto"></param>
        /// <returns></returns>
        decimal BuscarPrecoProduto(int codigoEmpresa, long codigoLocal, long codigoProduto);

        /// <summary>
        /// Metodo que retorna a lista de produtos com a lista de produtos filhos
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="filtro"></param>
        /// <param name="filtroAdicional"></param>
        /// <param name="ordem"></param>
        /// <param name="pagina"></param>
        /// <param name="nroRegistros"></param>
        /// <returns></returns>
        IQueryable<ProdutoComGradeDTO> ListaProdutoComGradeFiltro(int codigoEmpresa, int pagina, int nroRegistros, string ordem, string filtro = null);

        /// <summary>
        /// Metodo que faz a busca dos produtos de acordo com o id digitado na nota
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="codigoNota"></param>
        /// <returns></returns>
        IEnumerable<ProdutoNotaDTO> ListaProdutoCodigo(int codigoEmpresa, string codigoBusca);

        /// <summary>
        /// Metodo que faz a atualização dos dados de impostos SOMENTE dos produtos selecionados
        /// </summary>
        /// <param name="tributacaoProduto"></param>
        void AtualizarTributacaoProduto(dynamic tributacaoProduto);

        /// <summary>
        /// Incluir imagens de um produto
        /// 
        /// Formato necessário para chamar esse método:
        /// {
        ///     dynamic imagensProduto = new ExpandoObject();
        ///     imagensProduto._iprd_id = 9999;
        ///     imagensProduto._iprd_array = Encode_64("Bytes Da Imagem");
        /// }
        /// </summary>
        /// <param name="imagens"></param>
        bool IncluirImagens(dynamic imagensProduto, bool imagemComprimida = false);

        /// <summary>
        /// Typed overload that attaches images to a product, or to one of its variants when
        /// codigoGrade is given; nothing is returned.
        /// </summary>
        void IncluirImagens(int codigoEmpresa, long codigoProduto, long? codigoGrade, List<DTO.API.ImagensDTO> imagensProduto);

        /// <summary>
        /// The image id is a string, unlike the numeric product ids.
        /// </summary>
        bool RemoverImagem(string idImagem);

        /// <summary>
        /// Método que retorna os dados de um produto quando estiver na tela de nota de transferencia
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="codigoProduto"></param>
        /// <param name="ufDestino"></param>
        /// <param name="ufOrigem"></param>
        /// <param name="tipoContribuinte"></param>
        /// <param name="regimeTributarioEmpresa"></param>
        /// <param name="destinoOperacao"></param>
        /// <param name="codigoLocal"></param>
        /// <param name="tipoCusto"></param>
        /// <returns></returns>
        CalculoICMSDTO BuscarDadosProdutoTransferencia(int codigoEmpresa, long codigoProduto, string ufDestino, string ufOrigem, int tipoContribuinte, int regimeTributarioEmpresa,
                                                       int destinoOperacao, long codigoLocal, int tipoCusto, long? codigoProdutoGrade = null);

        /// <summary>
        /// Método que retorna os produtos que podem ser transferidos no programa Transferência
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        IEnumerable<ListaProdutoPrecoDTO> ListaProdutosTransferencia(int codigoEmpresa, string filtro);

        /// <summary>
        /// Variants of a product for a given location.
        /// </summary>
        List<GradeProdutoDTO> ListarGrades(long codigoLocal, long codigoProduto);

        /// <summary>
        /// Images of a product, scoped by company.
        /// </summary>
        List<ImagemProdutoDTO> ListarImagens(int codigoEmpresa, long codigoProduto);

        /// <summary>
        /// CEST codes linked to an NCM code; a single NCM can map to several entries.
        /// </summary>
        IEnumerable<CestNcmDTO> BuscarCest(string ncmCodigo);

        /// <summary>
        /// Método que faz a busca dos produtos no orçamento
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="codigoProduto"></param>
        /// <param name="codigoLocal"></param>
        /// <returns></returns>
        IEnumerable<ProdutoDTO> BuscaProdutoOrcamento(int codigoEmpresa, long codigoProduto, long codigoLocal);

        /// <summary>
        /// Método que inativa o produto de acordo com o ID passado
        /// </summary>
        /// <param name="idProduto"></param>
        Produto InativarProduto(long idProduto);

        /// <summary>
        /// Last EAN issued that matches numeroFiltro, within the company.
        /// </summary>
        string RetornaUltimoEANProduto(string numeroFiltro, int codigoEmpresa);

        /// <summary>
        /// Single-image counterpart of IncluirImagens; imagemComprimida tells the implementation
        /// the bytes are already compressed.
        /// </summary>
        bool IncluirImagem(dynamic imagemProduto, bool imagemComprimida = false);

        /// <summary>
        /// Metodo que busca o produto grade referente ao ean informado
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="ean"></param>
        /// <returns></returns>
        ProdutoGradeEanDTO BuscarProdutoGradePorEan(int codigoEmpresa, string ean);

        /// <summary>
        /// Metodo busca a unidade de medida do produto
        /// </summary>
        /// <param name="idProduto"></param>
        /// <returns></returns>
        UnidadeMedida BuscaUnidadeMedidaProduto(long idProduto);

        /// <summary>
        /// Pass codigoProduto when editing so the product's own EAN is excluded from the duplicate
        /// check; pass null when creating.
        /// </summary>
        bool verificaEanExistente(string codigoEan, int codigoEmpresa, long? codigoProduto);

        /// <summary>
        /// Product lookup scoped by company and id, separate from Buscar.
        /// </summary>
        Produto BuscarDados(int codigoEmpresa, long idProduto);

        /// <summary>
        /// Busca o produto dado um codigo
        /// </summary>
        /// <param name="codigoLocal"></param>
        /// <param name="codigoProduto"></param>
        /// <param name="tipoCusto"></param>
        /// <returns></returns>
        decimal BuscarCustoProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, int tipoCusto, long? codigoProdutoGrade = null);

        /// <summary>
        /// Busca o ultimo custo de um produto
        /// </summary>
        /// <param name="codigoLocal"></param>
        /// <param name="idProduto"></param>
        /// <returns></returns>
        CustosProdutoCRMDTO BuscarUltimoCustoProduto(long codigoLocal, long idProduto);

        /// <summary>
        /// Retorna uma lista de produtos que mais e menos vendem, informar ordem <<DESC/ASC>> <<MAIOR/MENOR>>
        /// </summary>
        /// <param name="codLocal"></param>
        /// <param name="numeroRetorno"></param>
        /// <param name="ordemMaiorMenor"></param>
        /// <returns></returns>
        string RetornaProdutosMaisMenosVendidos(long codigoLocal, string ordem, DateTime? dataInicial = null, DateTime? dataFinal = null, int numeroRegistros = 10);


        /// <summary>
        /// Product search for the incoming invoice entry screen.
        /// </summary>
        IQueryable<Produto> ListaProdutoFiltroNfEntrada(int codigoEmpresa, string filtro);

        /// <summary>
        /// Paged search; pagina and nroRegistros both default to 0 and the result arrives wrapped
        /// in RetornoHttp.
        /// </summary>
        RetornoHttp<ListaProdutoPrecoDTO> ListaProdutoFiltro(int codigoEmpresa, long codigoLocal, string filtro, int pagina = 0, int nroRegistros = 0, string ordem = null);

        /// <summary>
        /// Price list rows for the variants given in listaGrades.
        /// </summary>
        IEnumerable<ListaProdutoPrecoDTO> ListaProdutoPelaGrade(List<GradeProdutoDTO> listaGrades);

        /// <summary>
        /// Maintenance listing filtered by NCM, CEST and ICMS; SomenteNcmInativos narrows to
        /// products whose NCM is inactive.
        /// </summary>
        IQueryable<ProdutoManutencaoDTO> ListaProdutoManutencao(int codigoEmpresa, long codigoLocal, string filtro, string filtroNcm, string filtroCest, long? IdIcms, long? IdNcm, long? IdCest, bool? SomenteNcmInativos = false, string ordem = null);

        /// <summary>
        /// Count for ListaProdutoManutencao; it has no filtroCest, so a CEST text filter can make
        /// the total differ from the listed rows.
        /// </summary>
        int TotalRegistrosProdutoManutencao(int codigoEmpresa, long codigoLocal, string filtro, string filtroNcm, long? IdIcms, long? IdNcm, long? IdCest);

        /// <summary>
        /// Applies bulk tax data maintenance to the products in dados for the location.
        /// </summary>
        bool ManutencaoProduto(long codigoLocal, DTO.API.ProdutoManutencaoDTO dados);
    }
}
