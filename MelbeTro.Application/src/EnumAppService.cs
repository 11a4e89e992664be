/*
 * Turns enum members into key/description pairs for selection lists, and builds filter field
 * descriptors from DTO properties. Each enum lookup first calls AdicionaEnum to rebuild a registry
 * that maps a string name to an enum type and a key kind ("int" or "char"). It then finds the
 * entry by exact name and reads Enum.GetValues of that type. ListaEnum and ListaEnumNewSelect emit
 * KeyValuePair items, RetornaTipoEnum returns only the key kind, and RetornaKeyEnum searches
 * ListaEnum's output by description. ListaDataAnnotations does not touch the registry: it reflects
 * over DtoAttribute-marked properties of DTOs chosen by a TypeFilters value.
 */
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class EnumAppService : IEnumAppService
    {
        /// <summary>
        /// Registry of enums that can be looked up by name. It is null until the first lookup and
        /// is replaced with a new list by every call to AdicionaEnum, so each lookup works on a
        /// freshly built list.
        /// </summary>
        private List<Enumeravel> listaEnuns;

        /// <summary>
        /// Rebuilds the whole registry on every call, allocating a new list and every entry each
        /// time. To expose another enum, add a line here whose name string is exactly what callers
        /// pass, because lookups compare with == (case-sensitive). The third argument must be "int"
        /// or "char": ListaEnum and ListaEnumNewSelect test only those two strings, so any other
        /// value would make them return an empty list for that enum. If a name appeared twice,
        /// List.Find would return the first entry.
        /// </summary>
        private void AdicionaEnum()
        {
            this.listaEnuns = new List<Enumeravel>();
            listaEnuns.Add(new Enumeravel("TipoAmbiente", typeof(TipoAmbiente), "int"));
            listaEnuns.Add(new Enumeravel("AnaliticoSintetico", typeof(AnaliticoSintetico), "int")); 
            listaEnuns.Add(new Enumeravel("AgruparPor", typeof(AgruparPor), "int"));
            listaEnuns.Add(new Enumeravel("BandeiraCartao", typeof(BandeiraCartao), "int"));
            listaEnuns.Add(new Enumeravel("Categoria", typeof(Categoria), "int"));
            listaEnuns.Add(new Enumeravel("CodigoCorDenatram", typeof(CodigoCorDenatram), "int"));
            listaEnuns.Add(new Enumeravel("CodigoMoeda", typeof(CodigoMoeda), "int"));
            listaEnuns.Add(new Enumeravel("CondicaoVeiculo", typeof(CondicaoVeiculo), "int"));
            listaEnuns.Add(new Enumeravel("CondicaoVin", typeof(CondicaoVin), "int"));
            listaEnuns.Add(new Enumeravel("ConsumidorFinal", typeof(ConsumidorFinal), "int"));
            listaEnuns.Add(new Enumeravel("CreditoDebito", typeof(CreditoDebito), "int"));
            listaEnuns.Add(new Enumeravel("CRT", typeof(CRT), "int"));
            listaEnuns.Add(new Enumeravel("Csosnicms", typeof(Csosnicms), "int"));
            listaEnuns.Add(new Enumeravel("CSTCOFINS", typeof(CSTCOFINS), "int"));
            listaEnuns.Add(new Enumeravel("Csticms", typeof(Csticms), "int"));
            listaEnuns.Add(new Enumeravel("CSTIPI", typeof(CSTIPI), "int"));
            listaEnuns.Add(new Enumeravel("CSTPIS", typeof(CSTPIS), "int"));
            listaEnuns.Add(new Enumeravel("DestinoOperacao", typeof(DestinoOperacao), "int"));
            listaEnuns.Add(new Enumeravel("DiasDaSemana", typeof(DiasDaSemana), "int"));
            listaEnuns.Add(new Enumeravel("EmitenteDocumento", typeof(EmitenteDocumento), "int"));
            listaEnuns.Add(new Enumeravel("EnquadramentoFiscal", typeof(EnquadramentoFiscal), "int"));
            listaEnuns.Add(new Enumeravel("EspecieVeiculo", typeof(EspecieVeiculo), "int"));
            listaEnuns.Add(new Enumeravel("EstadoIBGE", typeof(EstadoIBGE), "int"));
            listaEnuns.Add(new Enumeravel("ExigibilidadeIssqn", typeof(ExigibilidadeIssqn), "int"));
            listaEnuns.Add(new Enumeravel("FinalidadeNfe", typeof(FinalidadeNfe), "int"));
            listaEnuns.Add(new Enumeravel("FisicaJuridica", typeof(FisicaJuridica), "int"));
            listaEnuns.Add(new Enumeravel("FormaPagamento", typeof(FormaPagamento), "int"));
            listaEnuns.Add(new Enumeravel("FretePorConta", typeof(FretePorConta), "int"));
            listaEnuns.Add(new Enumeravel("IdentificadorDestino", typeof(IdentificadorDestino), "int"));
            listaEnuns.Add(new Enumeravel("IdentificadorOperacaoCsc", typeof(IdentificadorOperacaoCsc), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorArmaFogo", typeof(IndicadorArmaFogo), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorCredenciamentoCte", typeof(IndicadorCredenciamentoCte), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorCredenciamentoNfe", typeof(IndicadorCredenciamentoNfe), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorISS", typeof(IndicadorISS), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorPagamento", typeof(IndicadorPagamento), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorPresenca", typeof(IndicadorPresenca), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorProcesso", typeof(IndicadorProcesso), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorSincronizacao", typeof(IndicadorSincronizacao), "int"));
            listaEnuns.Add(new Enumeravel("IndicadorTotal", typeof(IndicadorTotal), "int"));
            listaEnuns.Add(new Enumeravel("indIEDest", typeof(indIEDest), "int"));
            listaEnuns.Add(new Enumeravel("indIncentivo", typeof(indIncentivo), "int"));
            listaEnuns.Add(new Enumeravel("ModalidadeBaseCalculo", typeof(ModalidadeBaseCalculo), "int"));
            listaEnuns.Add(new Enumeravel("ModalidadeBaseCalculoST", typeof(ModalidadeBaseCalculoST), "int"));
            listaEnuns.Add(new Enumeravel("ModalidadeFrete", typeof(ModalidadeFrete), "int"));
            listaEnuns.Add(new Enumeravel("ModeloDocumentoNFe", typeof(ModeloDocumentoNFe), "int"));
            listaEnuns.Add(new Enumeravel("MotivoDesoneracao", typeof(MotivoDesoneracao), "int"));
            listaEnuns.Add(new Enumeravel("Operacao", typeof(Operacao), "int"));
            listaEnuns.Add(new Enumeravel("OrigemMercadoria", typeof(OrigemMercadoria), "int"));
            listaEnuns.Add(new Enumeravel("PresencaComprador", typeof(PresencaComprador), "int"));
            listaEnuns.Add(new Enumeravel("ProcessoEmissao", typeof(ProcessoEmissao), "int"));
            listaEnuns.Add(new Enumeravel("ReceitaDespesa", typeof(ReceitaDespesa), "int"));
            listaEnuns.Add(new Enumeravel("RegimeTributarioContabil", typeof(RegimeTributarioContabil), "int"));
            listaEnuns.Add(new Enumeravel("RegimeTributarioFiscal", typeof(RegimeTributarioFiscal), "int"));
            listaEnuns.Add(new Enumeravel("RegTribISSQN", typeof(RegTribISSQN), "int"));
            listaEnuns.Add(new Enumeravel("RestricaoVeiculo", typeof(RestricaoVeiculo), "int"));
            listaEnuns.Add(new Enumeravel("ServicoNFe", typeof(ServicoNFe), "int"));
            listaEnuns.Add(new Enumeravel("StatusParcela", typeof(StatusParcela), "int"));
            listaEnuns.Add(new Enumeravel("SituacaoContribuinte", typeof(SituacaoContribuinte), "int"));
            listaEnuns.Add(new Enumeravel("StatusNFe", typeof(StatusNFe), "int"));
            listaEnuns.Add(new Enumeravel("TipoAutor", typeof(TipoAutor), "int"));
            listaEnuns.Add(new Enumeravel("TipoCombustivel", typeof(TipoCombustivel), "int"));
            listaEnuns.Add(new Enumeravel("TipoContribuinte", typeof(TipoContribuinte), "int"));
            listaEnuns.Add(new Enumeravel("TipoEmissao", typeof(TipoEmissao), "int"));
            listaEnuns.Add(new Enumeravel("TipoFormaPagamento", typeof(TipoFormaPagamento), "int"));
            listaEnuns.Add(new Enumeravel("TipoImpressao", typeof(TipoImpressao), "int"));
            listaEnuns.Add(new Enumeravel("TipoIntegracaoPagamento", typeof(TipoIntegracaoPagamento), "int"));
            listaEnuns.Add(new Enumeravel("TipoIntermedio", typeof(TipoIntermedio), "int"));
            listaEnuns.Add(new Enumeravel("TipoNFe", typeof(TipoNFe), "int"));
            listaEnuns.Add(new Enumeravel("TipoNota", typeof(TipoNota), "int"));
            listaEnuns.Add(new Enumeravel("TipoOperacaoNotaFiscal", typeof(TipoOperacaoNotaFiscal), "int"));
            listaEnuns.Add(new Enumeravel("TipoPrecoUtilizar", typeof(TipoPrecoUtilizar), "int"));
            listaEnuns.Add(new Enumeravel("TipoCustoUtilizar", typeof(TipoCustoUtilizar), "int"));
            listaEnuns.Add(new Enumeravel("TipoRecepcaoEvento", typeof(TipoRecepcaoEvento), "int"));
            listaEnuns.Add(new Enumeravel("TipoTransporteInternacional", typeof(TipoTransporteInternacional), "int"));
            listaEnuns.Add(new Enumeravel("TipoVeiculo", typeof(TipoVeiculo), "int"));
            listaEnuns.Add(new Enumeravel("VerificarAcesso", typeof(VerificarAcesso), "int"));
            listaEnuns.Add(new Enumeravel("VersaoServico", typeof(VersaoServico), "int"));
            listaEnuns.Add(new Enumeravel("ViaTransporte", typeof(ViaTransporte), "int"));
            listaEnuns.Add(new Enumeravel("SituacaoNfe", typeof(SituacaoNfe), "int"));
            listaEnuns.Add(new Enumeravel("FinalidadeEnvioEmail", typeof(FinalidadeEnvioEmail), "int"));
            listaEnuns.Add(new Enumeravel("TipoCfop", typeof(TipoCfop), "int"));
            listaEnuns.Add(new Enumeravel("SituacaoVendaCondicional", typeof(SituacaoVendaCondicional), "int"));
            listaEnuns.Add(new Enumeravel("FormaComissao", typeof(FormaComissao), "int"));
            listaEnuns.Add(new Enumeravel("TipoPeriodicidade", typeof(TipoPeriodicidade), "int"));
            listaEnuns.Add(new Enumeravel("TipoCPR", typeof(TipoCPR), "int"));
            listaEnuns.Add(new Enumeravel("PessoaPerfilCPR", typeof(PessoaPerfilCPR), "int"));
            // Registered as "char", so its keys come out as KeyValuePair<char, string>.
            // RetornaKeyEnum cannot be used with this name.
            listaEnuns.Add(new Enumeravel("Sexo", typeof(Sexo), "char"));
            listaEnuns.Add(new Enumeravel("VerdadeiroFalso", typeof(VerdadeiroFalso), "int"));
            listaEnuns.Add(new Enumeravel("BoletoTipoJuroMora", typeof(BoletoTipoJuroMora), "int"));
            // Also a "char" entry; the same key type and RetornaKeyEnum restriction apply as for
            // Sexo.
            listaEnuns.Add(new Enumeravel("BoletoTipoAceite", typeof(BoletoTipoAceite), "char"));
            listaEnuns.Add(new Enumeravel("BoletoRegistro", typeof(BoletoRegistro), "int"));
            listaEnuns.Add(new Enumeravel("BoletoFormaEmissao", typeof(BoletoFormaEmissao), "int"));
            listaEnuns.Add(new Enumeravel("BoletoDistribuicao", typeof(BoletoDistribuicao), "int"));
            listaEnuns.Add(new Enumeravel("BoletoCodigoProtesto", typeof(BoletoCodigoProtesto), "int"));
            listaEnuns.Add(new Enumeravel("BoletoCodigoMulta", typeof(BoletoCodigoMulta), "int"));
            listaEnuns.Add(new Enumeravel("BoletoCodigoBaixa", typeof(BoletoCodigoBaixa), "int"));
            listaEnuns.Add(new Enumeravel("PagarReceber", typeof(PagarReceber), "int"));
            listaEnuns.Add(new Enumeravel("TipoRegistroEstoque", typeof(TipoRegistroEstoque), "int"));
            listaEnuns.Add(new Enumeravel("IndCodFinalidadeArquivo", typeof(IndCodFinalidadeArquivo), "int"));
            listaEnuns.Add(new Enumeravel("IndPerfilArquivo", typeof(IndPerfilArquivo), "int"));
            listaEnuns.Add(new Enumeravel("MotivoInventario", typeof(MotivoInventario), "int"));
            listaEnuns.Add(new Enumeravel("PadraoArquivoRemessa", typeof(PadraoArquivoRemessa), "int"));
            listaEnuns.Add(new Enumeravel("TipoResposta", typeof(TipoResposta), "int"));
            listaEnuns.Add(new Enumeravel("SomaSubtrai", typeof(SomaSubtrai), "int"));
            listaEnuns.Add(new Enumeravel("TipoApuracaoIcms", typeof(TipoApuracaoIcms), "int"));
            listaEnuns.Add(new Enumeravel("TipoNotaDebitoCredito", typeof(TipoNotaDebitoCredito), "int"));
            listaEnuns.Add(new Enumeravel("GrupoRetornoRemessa", typeof(GrupoRetornoRemessa), "int"));
            listaEnuns.Add(new Enumeravel("IndCustoInventario", typeof(IndCustoInventario), "int"));
            listaEnuns.Add(new Enumeravel("TipoConta", typeof(TipoConta), "int"));
            listaEnuns.Add(new Enumeravel("PrioridadeTarefa", typeof(PrioridadeTarefa), "int"));
            listaEnuns.Add(new Enumeravel("TipoLancamentoHistorico", typeof(TipoLancamentoHistorico), "int"));
            listaEnuns.Add(new Enumeravel("NotificacaoTipo", typeof(NotificacaoTipo), "int"));
            listaEnuns.Add(new Enumeravel("TipoJuroDesconto", typeof(TipoJuroDesconto), "int"));
            listaEnuns.Add(new Enumeravel("TipoMovimentacaoFinanceira", typeof(TipoMovimentacaoFinanceira), "int"));
            listaEnuns.Add(new Enumeravel("MesesDoAno", typeof(MesesDoAno), "int"));
            listaEnuns.Add(new Enumeravel("FluxoCaixaPeriodo", typeof(FluxoCaixaPeriodo), "int"));
            listaEnuns.Add(new Enumeravel("FluxoCaixaFormaApresentacao", typeof(FluxoCaixaFormaApresentacao), "int"));
            listaEnuns.Add(new Enumeravel("FluxoCaixaOrganizacao", typeof(FluxoCaixaOrganizacao), "int"));
            listaEnuns.Add(new Enumeravel("TipoCampoAdicional", typeof(TipoCampoAdicional), "int"));
            listaEnuns.Add(new Enumeravel("StatusCheque", typeof(StatusCheque), "int"));
            listaEnuns.Add(new Enumeravel("TipoPagamentoOrcamento", typeof(TipoPagamentoOrcamento), "int"));
            listaEnuns.Add(new Enumeravel("ClassificacaoHelpDesk", typeof(ClassificacaoHelpDesk), "int"));
            listaEnuns.Add(new Enumeravel("StatusHelpDesk", typeof(StatusHelpDesk), "int"));
            listaEnuns.Add(new Enumeravel("PrioridadeHelpDesk", typeof(PrioridadeHelpDesk), "int"));
            listaEnuns.Add(new Enumeravel("CondicaoFiltroCampoAdicional", typeof(CondicaoFiltroCampoAdicional), "int"));
            listaEnuns.Add(new Enumeravel("StatusOrdemCompra", typeof(StatusOrdemCompra), "int"));
            listaEnuns.Add(new Enumeravel("SaldoEstoque", typeof(SaldoEstoque), "int"));
            listaEnuns.Add(new Enumeravel("TipoCurvaABC", typeof(TipoCurvaABC), "int"));
            // This enum is both listable here and used as the selector argument of
            // ListaDataAnnotations.
            listaEnuns.Add(new Enumeravel("TypeFilters", typeof(TypeFilters), "int"));
            listaEnuns.Add(new Enumeravel("TipoRestaurante", typeof(TipoRestaurante), "int"));
            listaEnuns.Add(new Enumeravel("TipoHotel", typeof(TipoHotel), "int"));
            listaEnuns.Add(new Enumeravel("TipoRetencao", typeof(TipoRetencao), "int"));
            listaEnuns.Add(new Enumeravel("DefinicaoMercadoria", typeof(DefinicaoMercadoria), "int"));
            listaEnuns.Add(new Enumeravel("ImpressaoComprovantes", typeof(ImpressaoComprovantes), "int"));
            listaEnuns.Add(new Enumeravel("TipoCodigoProdutoUtilizar", typeof(TipoCodigoProdutoUtilizar), "int"));
            listaEnuns.Add(new Enumeravel("BoletoModeloImpressao", typeof(BoletoModeloImpressao), "int")); 
        }

        /// <summary>
        /// Returns every member of the named enum as a boxed KeyValuePair, in the order
        /// Enum.GetValues gives, which sorts by underlying value. The key type depends on the
        /// registered kind. Items come back as object in a non-generic ArrayList, so callers must
        /// know which pair type to unbox to.
        /// </summary>
        public IList ListaEnum(string nome)
        {
            //Buscando as enumerações
            AdicionaEnum();
            ArrayList collection = new ArrayList();
            // Find returns null when no entry has this exact name, and reading .enumeravel then
            // throws NullReferenceException. An unknown or wrongly cased name fails here rather
            // than returning an empty list.
            Array values = Enum.GetValues(listaEnuns.Find(e => e.nome == nome).enumeravel);
            // Runs the same search a second time to read the key kind.
            string tipo = listaEnuns.Find(e => e.nome == nome).tipo;
            // Each boxed value from the Array is cast to Enum so that retornaDescricao and
            // GetHashCode can be called on it.
            foreach (Enum enumerator in values)
            {
                // The two ifs are independent, but a registered kind can match only one of them,
                // so each member adds exactly one pair.
                if (tipo == "int")
                    collection.Add(new KeyValuePair<int, string>(enumerator.GetHashCode(), enumerator.retornaDescricao()));

                if (tipo == "char")
                    collection.Add(new KeyValuePair<char, string>((char)enumerator.GetHashCode(), enumerator.retornaDescricao()));
            }
            return collection;
        }

        /// <summary>
        /// Same output as ListaEnum, but returned as a generic IList&lt;object&gt;, with optional
        /// filtering by description. A null or empty filtro returns every member. Otherwise, only
        /// members whose description contains filtro anywhere are kept, compared after upper-casing
        /// both sides, so the match ignores case. For example, filtro "ab" keeps a description
        /// "TABELA".
        /// </summary>
        public IList<object> ListaEnumNewSelect(string nome, string filtro = null)
        {
            AdicionaEnum();
            IList<object> lista = new List<object>();
            // An unregistered name throws NullReferenceException here, as in ListaEnum.
            Array values = Enum.GetValues(listaEnuns.Find(e => e.nome == nome).enumeravel);
            string tipo = listaEnuns.Find(e => e.nome == nome).tipo;
            foreach (Enum enumerator in values)
            {
                // The filter check happens per member, so the registry lookup and GetValues run
                // once whatever the filter is.
                if (string.IsNullOrEmpty(filtro))
                {
                    if (tipo == "int")
                        lista.Add(new KeyValuePair<int, string>(enumerator.GetHashCode(), enumerator.retornaDescricao()));

                    if (tipo == "char")
                        lista.Add(new KeyValuePair<char, string>((char)enumerator.GetHashCode(), enumerator.retornaDescricao()));
                }
                //Se tiver Filtro, só adiciona se encontrar o termo na descrição da enumeração
                else
                {
                    // The description is computed once and reused as the pair's value, so the
                    // stored text is the same one that was matched.
                    string descricao = enumerator.retornaDescricao();
                    // Both sides are upper-cased with the current culture before Contains, which
                    // makes the substring test case-insensitive.
                    if (descricao.ToUpper().Contains(filtro.ToUpper()))
                    {
                        if (tipo == "int")
                            lista.Add(new KeyValuePair<int, string>(enumerator.GetHashCode(), descricao));

                        if (tipo == "char")
                            lista.Add(new KeyValuePair<char, string>((char)enumerator.GetHashCode(), descricao));
                    }
                }


            }
            return lista;
        }

        /// <summary>
        /// Returns the registered key kind ("int" or "char") so callers can pick the matching pair
        /// type before reading ListaEnum. It throws NullReferenceException for an unregistered
        /// name.
        /// </summary>
        public string RetornaTipoEnum(String nome)
        {
            //Buscando as enumerações
            AdicionaEnum();

            return listaEnuns.Find(e => e.nome == nome).tipo;
        }

        /// <summary>
        /// Reverse lookup from a description to its int key. The loop does not stop at a match, so
        /// if two members share a description the last one in value order wins; for example, keys 1
        /// and 4 with the same text return 4. The comparison is exact and case-sensitive. When
        /// nothing matches it returns 0, which a caller cannot tell apart from a real member whose
        /// value is 0.
        /// </summary>
        public int RetornaKeyEnum(string nomeEnumeravel, string descricaoEnumeravel)
        {
            //Buscando as enumerações
            var key = 0;
            // The foreach unboxes every item as KeyValuePair<int, string>. A "char" enum yields
            // KeyValuePair<char, string> items, which throw InvalidCastException here, so only
            // names registered as "int" work. An unknown name throws inside ListaEnum.
            foreach (KeyValuePair<int, string> enu in ListaEnum(nomeEnumeravel))
            {
                if (enu.Value == descricaoEnumeravel)
                    key = enu.Key;
            }
            return key;
        }

        /// <summary>
        /// Collects filter field descriptors for a listing screen by concatenating the DtoAttribute
        /// properties of one or more DTOs. Order follows the AddRange calls, and within a DTO it
        /// follows reflection order. Nothing is deduplicated, so a field present in two of the
        /// DTOs, such as one shared by ClienteDTO and PessoaEnderecoDTO, appears twice. A
        /// TypeFilters value with no case below returns an empty list rather than throwing.
        /// </summary>
        public IList ListaDataAnnotations(TypeFilters type)
        {

            List<FiltersDTO> listaDTO = new List<FiltersDTO>();
            switch (type)
            {
                case TypeFilters.listagemClientes:
                    listaDTO.AddRange(getPropertiesDto<ClienteDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaEmailDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaEnderecoDTO>());
                    break;
                case TypeFilters.listagemProdutos:
                    listaDTO.AddRange(getPropertiesDto<ProdutoDTO>());
                    break;
                case TypeFilters.listagemFornecedores:
                    listaDTO.AddRange(getPropertiesDto<FornecedorDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaTelefoneDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaEnderecoDTO>());
                    break;
                case TypeFilters.listagemTransportadores:
                    listaDTO.AddRange(getPropertiesDto<TransportadorDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaTelefoneDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaEnderecoDTO>());
                    break;
                // Fully qualified, but it refers to the same TypeFilters enum as the other cases.
                case MelbeTro.Domain.Enuns.TypeFilters.listagemOrcamentos:
                    listaDTO.AddRange(getPropertiesDto<PedidoDTO>());
                    listaDTO.AddRange(getPropertiesDto<ClienteDTO>());
                    break;
                case TypeFilters.listagemFuncionarios:
                    listaDTO.AddRange(getPropertiesDto<FuncionarioDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaTelefoneDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaEnderecoDTO>());
                    break;
                case TypeFilters.listagemNotas:
                    listaDTO.AddRange(getPropertiesDto<NotaFiscalDTO>());
                    break;
                case TypeFilters.listagemCondicionais:
                    listaDTO.AddRange(getPropertiesDto<VendaCondicionalDTO>());
                    listaDTO.AddRange(getPropertiesDto<ClienteDTO>());
                    break;
                case TypeFilters.listagemVendedores:
                    listaDTO.AddRange(getPropertiesDto<VendedorDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaTelefoneDTO>());
                    listaDTO.AddRange(getPropertiesDto<PessoaEnderecoDTO>());
                    break;
            }
            // The List<FiltersDTO> is returned through the non-generic IList interface.
            return listaDTO;
        }

        /// <summary>
        /// Builds one FiltersDTO for every DtoAttribute found on every public property of T.
        /// Properties without the attribute are skipped, and a property with several DtoAttribute
        /// instances yields several entries. The type constraint is not used by the body, which
        /// relies only on typeof(T).
        /// </summary>
        private List<FiltersDTO> getPropertiesDto<T>() where T : class
        {
            List<FiltersDTO> lista = new List<FiltersDTO>();
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
            {
                // Reads only attributes of type DtoAttribute or types derived from it.
                var attributeDto = property.GetCustomAttributes(typeof(DtoAttribute), true);
                foreach (var attribute in attributeDto)
                {
                    var formAttribute = attribute as DtoAttribute;
                    if (formAttribute != null)
                    {
                        //O nome é o nome do campo no banco caso tenha algum campo umbiguo
                        var name = string.IsNullOrEmpty(formAttribute.fieldName) ? property.Name : formAttribute.fieldName;
                        var nomeCampo = "";
                        // Unwraps Nullable<T> so the reported type is the inner type: int? gives
                        // "Int32" and DateTime? gives "DateTime". The test relies on the generic
                        // type's name containing "Nullable".
                        if (property.PropertyType.IsGenericType && property.PropertyType.Name.Contains("Nullable"))
                        {
                            nomeCampo = property.PropertyType.GetGenericArguments()[0].Name;
                        }
                        else
                        {
                            // Non-nullable and other generic types use their own Type.Name: string
                            // gives "String", and List<int> gives "List`1".
                            nomeCampo = property.PropertyType.Name;
                        }
                        // label comes straight from displayName, so a null displayName is passed
                        // through as a null label.
                        lista.Add(new FiltersDTO() { name = name, label = formAttribute.displayName, type = nomeCampo });
                    }

                }
            }
            return lista;
        }
    }
}
