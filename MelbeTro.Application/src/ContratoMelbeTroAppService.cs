/*
 * Builds a fixed-text Portuguese licence contract as an A4 PDF in memory and returns the file's
 * bytes. GerarPdfContrato first loads a Local by id and, from it, the address, the owning Empresa,
 * the Usuario that Empresa points to, and the Plano, each through its own service or repository
 * object. It then binds a new Document to a MemoryStream, sets metadata, opens it, and appends a
 * title, a qualification paragraph filled from those records, twenty-one clause paragraphs and a
 * centred acceptance code. Closing the document completes the file before the stream is copied
 * out. The two font fields are shared by every paragraph of a call.
 */
using System;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;

using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    /// <summary>
    /// This class both builds the contract and acts as an iTextSharp page-event helper through
    /// PdfPageEventHelper.
    /// </summary>
    public class ContratoMelbeTroAppService : PdfPageEventHelper, IContratoMelbeTroAppService<Document, PdfWriter, Image>                              
    {

        #region DECLARAÇÃO DE OBJETOS DE TRABALHO INTERNOS

        /// <summary>
        /// The document is created again on every GerarPdfContrato call and replaces the previous
        /// one. An instance therefore holds only the document of the call in progress.
        /// </summary>
        private Document DocumentoPdf;

        #endregion

        #region EVENTOS INTERNOS

        /// <summary>
        /// This override is empty, so page starts add no content such as headers or page numbers.
        /// </summary>
        public override void OnStartPage(PdfWriter writer, Document document)
        {
        }

        #endregion

        #region IMPLEMENTAÇÂO IContratoMelbeTroAppService

        /// <summary>
        /// Builds the contract PDF for the location, plan and billing period given and returns the
        /// whole file as bytes. The client data is read from localId, the price from planoId, and
        /// codigoAceitacao is printed at the end as the reading confirmation code.
        /// </summary>
        public byte[] GerarPdfContrato(string codigoAceitacao, long localId, int planoId, int periodoAssinatura, string cnpj = null)
        {

            //Preenchimento de Objetos.
            LocalAppService localAppService = new LocalAppService(null);
            // The repository gets a context created for this call alone, so the Local lookup runs
            // against its own context instance rather than one passed in from outside.
            LocalRepository localRepo = new LocalRepository(new MelbeTroContext());
            // Like the other application services here, it is constructed with a null argument.
            // Only BuscarEmpresa is called on it, once, with the emp_id of the Local found below.
            EmpresaAppService empresaApp = new EmpresaAppService(null);
            // Local is looked up first because the address, the company and the phone/e-mail/CNPJ
            // lines all come from it. If no Local matches localId, the next line fails when it
            // dereferences local.
            Local local = localRepo.Buscar(loc => loc.loc_id == localId);
            // local.loc_id is the same value as localId, because the Buscar predicate matched on
            // it. The returned DTO supplies the street, neighbourhood and city names used in the
            // qualification paragraph.
            LogradouroCidadeDTO endereco = localAppService.RetornaEndereco(local.loc_id);
            // The company comes from local.emp_id. Its usu_id then selects the user named as the
            // representative, so this lookup must stay before RetornaUsuario.
            Empresa empresa = empresaApp.BuscarEmpresa(local.emp_id);
            // The user service is created only after the company is known, since the user id it
            // needs comes from empresa.usu_id.
            UsuarioAppService usuAppService = new UsuarioAppService(null);
            // Only usu_nome of this user is printed. It names the person who represents the client
            // in the qualification paragraph.
            Usuario responsavel = usuAppService.RetornaUsuario(empresa.usu_id);
            // The plan service takes no constructor arguments, unlike the other services above.
            PlanoAppService planoAppService = new PlanoAppService();
            // planoId is passed straight through with no check here. pla_valor feeds the price
            // computed for clause 1, and pla_nome is printed upper-cased in the same clause.
            Plano plano = planoAppService.RetornaPlano(planoId);





            //Preenchimento do arquivo PDF

            MemoryStream Msa = new MemoryStream();

            // The page is A4, 595 × 842 points.
            DocumentoPdf = new Document(PageSize.A4);
            // SetMargins takes left, right, top and bottom in points. Here that is 30 on each side
            // and 40 at the top and bottom, which leaves about 535 points of text width.
            DocumentoPdf.SetMargins(30, 30, 40, 40);
            // AddCreationDate records the server's current time as the PDF creation date.
            DocumentoPdf.AddCreationDate();

            // PdfWriter.GetInstance must run before DocumentoPdf.Open(). It binds the document to
            // Msa, so everything added afterwards is written into that stream.
            PdfWriter writer = PdfWriter.GetInstance(DocumentoPdf, Msa);

            // The metadata calls are kept between GetInstance and Open. That way they are in place
            // before the document opens and can go into the PDF's information dictionary.
            DocumentoPdf.AddAuthor("Empresa Exemplo Tecnologia");
            // The creator, keywords, subject and title are fixed strings. They are identical in
            // every generated contract and never vary with the client, plan or period.
            DocumentoPdf.AddCreator("Gestor Web - Sistema de Gestão Empresarial");
            DocumentoPdf.AddKeywords("Gestor Web Exemplo Contrato Uso Assinatura Plano");
            DocumentoPdf.AddSubject("Gestor Web - Contrato");
            // Title and subject carry the same text. Changing one does not change the other.
            DocumentoPdf.AddTitle("Gestor Web - Contrato");
            // AddHeader adds a name/value pair of metadata. It has no effect on the culture used
            // below for number formatting or upper-casing.
            DocumentoPdf.AddHeader("Language", "pt-Br");

            // From here on, Add calls place content on pages. Paragraphs added before Open would
            // not appear in the output.
            DocumentoPdf.Open();
            // The page-event handler is a separate new instance rather than this one. It gets its
            // own font fields and never touches the DocumentoPdf of the current call.
            ContratoMelbeTroAppService paginaPdf = new ContratoMelbeTroAppService();
            // The writer calls the handler for each page event. OnStartPage is empty, so no header
            // is drawn.
            writer.PageEvent = paginaPdf;

            // The title is centred and bold. The two NEWLINE chunks after it leave a gap before
            // the qualification paragraph.
            Paragraph titulo = new Paragraph("TERMOS GERAIS, CONDIÇÕES DE USO E LICENÇA DE USUÁRIO FINAL (EULA)", TextoNegrito);
            // Alignment is set before the title is added. Once a paragraph has been added to the
            // document, later changes to its alignment no longer affect what was laid out.
            titulo.Alignment = Element.ALIGN_CENTER;
            DocumentoPdf.Add(titulo);
            DocumentoPdf.Add(Chunk.Newline);
            DocumentoPdf.Add(Chunk.Newline);

            // The qualification paragraph is built empty and filled with two chunks. This lets the
            // company name be bold while the address and contact details that follow stay in
            // normal weight.
            Paragraph qualificacao = new Paragraph();
            // The company name is printed upper-cased in bold. The rest of the qualification is
            // added as a separate normal-weight chunk, so both stay in one justified paragraph.
            qualificacao.Add(new Chunk("CONTRATANTE: " + empresa.emp_razaosocial.ToUpper() + ", ", TextoNegrito));

            // String concatenation prints a null string field as empty text. Members accessed
            // through a null object, such as loc_email.Endereco or loc_cnpj, throw instead, and
            // then no PDF is returned.
            qualificacao.Add(new Chunk("situada no endereço " + endereco.log_logradouro + ", Nº " + local.loc_numeroestabelecimento + ", bairro " + endereco.bai_nome + ", na cidade de " + endereco.cid_descricao +
                ", telefone Nº " + local.loc_telefone + ", e-mail: " + local.loc_email.Endereco +
                ", com CNPJ Nº " + local.loc_cnpj.RetornaCnpjFormatado() + ", neste ato representada pelo(a) Sr.(a) " + responsavel.usu_nome + ".", TextoNormal));

            // The alignment is set on the whole paragraph. It applies to every chunk inside,
            // whatever order the alignment and chunks were set in, as long as it is set before the
            // paragraph is added to the document.
            qualificacao.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(qualificacao);
            // Every block ends with Chunk.Newline, which puts one empty line between clauses.
            // Adding or removing a clause should keep the same Add-then-NEWLINE pattern.
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 1 is the only clause whose body depends on input: the plan name and price
            // come from plano and periodoAssinatura. Clauses 2 to 21 are entirely literal strings.
            Paragraph cl01 = new Paragraph();
            cl01.Add(new Chunk("CLÁUSULA 1ª - DO PLANO CONTRATADO", TextoNegrito));
            // A string added to a Paragraph becomes a chunk. Environment.NewLine therefore breaks
            // the line inside the same paragraph, so the clause heading, subtitle and body share
            // one alignment.
            cl01.Add(new Chunk(Environment.NewLine));
            // The subtitle uses the bold font, like the heading, so the bold run spans two lines
            // before the normal-weight plan line.
            cl01.Add(new Chunk("Valor da Locação (Cessão de Uso) e Suporte Técnico Mensal", TextoNegrito));
            // This break separates the subtitle from the plan sentence. Without it, the plan text
            // would continue on the subtitle's line.
            cl01.Add(new Chunk(Environment.NewLine));

            // Both values are always set by one of the two branches below before they are used in
            // the plan text.
            string intervalo = null;
            decimal tarifa = default(decimal);

            // A periodoAssinatura of 1 means monthly billing. Every other value, including 0 or
            // negative numbers, falls into the yearly branch.
            if (periodoAssinatura == 1)
            {
                // In the monthly branch the stored value is printed unchanged. For example, a
                // pla_valor of 49.90 appears as "49,90" under pt-BR, followed by "pagos
                // mensalmente".
                tarifa = plano.pla_valor;
                // intervalo is inserted directly after "pagos", so it must stay a Portuguese
                // adverb for the sentence to read correctly.
                intervalo = "mensalmente";
            }
            else
            {
                // The yearly price is twelve times the monthly plan value, with no discount
                // applied. For example, a pla_valor of 49.90 prints as 598.80, paid "anualmente".
                tarifa = (plano.pla_valor * 12);
                // Decimal multiplication keeps every digit, so rounding happens only in
                // ToString("N2") below. For example, 33.333 × 12 = 399.996, which prints as
                // "400,00" under pt-BR.
                intervalo = "anualmente";
            }

            // ToString("N2") formats with the current thread culture, so the separators follow the
            // server locale. For example, 1234.5 prints as "1.234,50" under pt-BR and "1,234.50"
            // under en-US. pla_nome is upper-cased with the same culture.
            cl01.Add(new Chunk("Plano: " + plano.pla_nome.ToUpper() + ", com a forma de pagamento via boleto bancário na importância de R$ " + tarifa.ToString("N2") + ", pagos " + intervalo, TextoNormal));

            // ALIGN_JUSTIFIED stretches the wrapped lines of the plan sentence. It differs from
            // ALIGN_JUSTIFIED_ALL, which would also stretch the final line.
            cl01.Alignment = Element.ALIGN_JUSTIFIED;
            // Adding the paragraph lays it out on the current page at once. If it does not fit,
            // the remaining lines continue on a new page.
            DocumentoPdf.Add(cl01);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 2 has four labelled paragraphs. The first three are each followed by a
            // line-break chunk on the same source line. The last has none, because the
            // Chunk.Newline added after the paragraph supplies the gap.
            Paragraph cl02 = new Paragraph();
            cl02.Add(new Chunk("CLÁUSULA 2ª - DO OBJETO E CONTRATAÇÃO", TextoNegrito));
            cl02.Add(new Chunk(Environment.NewLine));
            // This paragraph refers to Clause 4 by number. Clause numbers are typed into the
            // strings, not generated, so renumbering clauses means editing cross-references like
            // this one by hand.
            cl02.Add(new Chunk("PARÁGRAFO PRIMEIRO: O presente instrumento tem como objeto o direito de uso por prazo determinado, oneroso, intransferível e não exclusivo de 01 (um) SOFTWARE DE GESTÃO EMPRESARIAL denominado Gestor Web de propriedade da CONTRATADA para desempenho das atividades empresariais do CONTRATANTE, bem como a prestação de serviços descritos nos moldes da Cláusula 4ª e Parágrafos.", TextoNormal)); cl02.Add(new Chunk(Environment.NewLine));
            // The contracted party's registration number, address and website are literal text
            // here. They are the same in every contract and are independent of the client data
            // printed in the qualification paragraph.
            cl02.Add(new Chunk("PARÁGRAFO SEGUNDO: A contratação se dará entre Empresa Exemplo Tecnologia, pessoa jurídica de direito privado, inscrita no CNPJ sob o Nº 00.000.000/0000-00, com sede na Rua Exemplo, 100, Cidade Exemplo – RS, Brasil, proprietária do software denominado “Gestor Web”, e a pessoa jurídica, denominada “CONTRATANTE”, qualificado de acordo com o cadastro eletrônico realizado no website www.sistema.example e supra cima citada.", TextoNormal)); cl02.Add(new Chunk(Environment.NewLine));
            cl02.Add(new Chunk("PARÁGRAFO TERCEIRO: Para fins deste instrumento constitui versão, o conjunto de características estruturais e funcionais do software em determinado estágio. A partir da versão ora contratada, poderá o software vir a ter novas versões, resultantes de modificações em suas atuais características, por razões técnicas de compatibilização com a evolução de seus recursos e plataformas de geração e operação, e principalmente, objetivando a sua própria evolução tecnológica.", TextoNormal)); cl02.Add(new Chunk(Environment.NewLine));
            // As the last paragraph of the clause, it gets no line-break chunk. A paragraph
            // appended after it would need a break chunk added before it.
            cl02.Add(new Chunk("PARÁGRAFO QUARTO: Este modelo de contrato é aplicado, de forma igualitária, a todos os clientes do software Gestor Web. Seu formato já é adaptado para ser o mais enxuto possível para os nossos clientes, provendo-lhes a devida segurança e considerando os requisitos mínimos para a viabilidade do modelo comercial do Gestor Web. Neste âmbito, não há possibilidade de serem realizadas alterações ou adendos.", TextoNormal));

            // Like every clause body, this clause is justified. The title and the acceptance block
            // are the only centred parts of the document.
            cl02.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl02);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 3 prints one introductory sentence and then fifteen quoted definitions. Each
            // definition is its own chunk on its own line.
            Paragraph cl03 = new Paragraph();
            cl03.Add(new Chunk("CLÁUSULA 3ª – DAS DEFINIÇÕES", TextoNegrito));
            cl03.Add(new Chunk(Environment.NewLine));
            // Unlike the definitions below, the break after this introduction is a separate
            // statement on the next source line. The printed result is the same.
            cl03.Add(new Chunk("PARÁGRAFO PRIMEIRO: Nesta contratação, os seguintes termos, quando citados, terão os seguintes significados:", TextoNormal));
            cl03.Add(new Chunk(Environment.NewLine));
            // Each definition line pairs the text chunk with its break chunk, so moving a line in
            // the source moves its break with it and keeps one definition per printed line.
            cl03.Add(new Chunk("“Contrato” – os presentes termos de serviço (que podem ser alterados de tempos em tempos), inclusos quaisquer termos que forem citados no formulário de inscrição ou em outros momentos da prestação dos serviços em que pode, inclusive, haver novo pedido de concordância por parte do fornecedor;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“CONTRATADA” – Empresa Exemplo Tecnologia;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“CONTRATANTE” – Empresa qualificada de acordo com o cadastro eletrônico realizado no website www.sistema.example;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Cliente” – Empresa com contrato firmado com a CONTRATADA;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Gestor Web” – software de gestão empresarial pertencente a parte CONTRATADA - Empresa Exemplo Tecnologia, supracitada;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Produto” e/ou “Sistema” – Gestor Web, software de gestão empresarial;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Conteúdo”- informações (incluindo textos, imagens, áudio, vídeo), funcionalidades, recursos técnicos ou qualquer produto da atenção dispensada pela Empresa Exemplo Tecnologia ao cliente;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Usuário ” – qualquer pessoa física que tiver acesso ao sistema para operá-lo, após a contratação;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Partes” – termo para tratar, em conjunto, CONTRATADA e CONTRATANTE;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Dados Cadastrais” – as informações fornecidas pelo CONTRATANTE para contratação do serviço;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Serviço” – o software Gestor Web, oferecido na nuvem (SaaS – Software as a Service), disponibilidade de conteúdo, suporte técnico, atendimentos;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Planos” – as diferentes versões de contratação do Gestor Web, que diferenciam funcionalidade, módulos e valores;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“Conta” – dados de acesso cadastrados pelo CONTRATANTE, composto por um login e uma senha.", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            cl03.Add(new Chunk("“SaaS” – Software as a Service, ou seja, Software como um serviço;", TextoNormal)); cl03.Add(new Chunk(Environment.NewLine));
            // The final definition has no break chunk. The gap before clause 4 comes from the
            // Chunk.Newline added after the paragraph.
            cl03.Add(new Chunk("“EULA” – End User License Agreement – Contrato de Licença de Usuário Final;", TextoNormal));

            // Justification applies to every definition line that wraps; short definitions that
            // fit on one line are not stretched by ALIGN_JUSTIFIED.
            cl03.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl03);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 4 deals with access conditions. Its body is five chunks, each on its own
            // printed line.
            Paragraph cl04 = new Paragraph();
            cl04.Add(new Chunk("CLÁUSULA 4ª – DAS CONDIÇÕES DE ACESSO", TextoNegrito));
            cl04.Add(new Chunk(Environment.NewLine));
            // The paragraph labels are literal text inside the normal-weight chunks, not
            // generated. Inserting or removing a paragraph means relabelling the following ones by
            // hand, and the labels are never printed in bold.
            cl04.Add(new Chunk("PARÁGRAFO PRIMEIRO: O acesso ao Sistema será restrito ao Cliente, mediante a entrada de credenciais de acesso do Usuário, através do endereço app.sistema.example, ou outro indicado pela Empresa Exemplo, a seu critério.", TextoNormal)); cl04.Add(new Chunk(Environment.NewLine));
            // This line carries no label of its own and prints as a separate line directly after
            // the first labelled paragraph.
            cl04.Add(new Chunk("A fim de acessar o Sistema e utilizar os Produtos e/ou Serviços, a CONTRATANTE deve manter e operar o software e hardware necessários para tal. A CONTRATANTE é a única e exclusiva responsável por adquirir, instalar e manter todo e qualquer software e hardware necessários para acessar o Website e utilizar os Serviços. A CONTRATADA não se responsabilizamos por quaisquer dificuldades técnicas que Você enfrente decorrentes do uso destes softwares e hardwares.", TextoNormal)); cl04.Add(new Chunk(Environment.NewLine));
            cl04.Add(new Chunk("PARÁGRAFO SEGUNDO: É INDISPENSÁVEL que o terminal onde o Sistema será utilizado tenha acesso à internet e navegador moderno devidamente atualizado para o preciso funcionamento, pois sem o acesso ao sistema não se autenticará ao inicializar-se, não podendo ser responsabilizada a CONTRATADA pela falta de cautela da CONTRATANTE em atenção a esta cláusula.", TextoNormal)); cl04.Add(new Chunk(Environment.NewLine));
            cl04.Add(new Chunk("PARÁGRAFO QUARTO: Ao conceder acesso ao Sistema, ou a qualquer funcionalidade nele disponível de forma gratuita ou não, a Empresa Exemplo não transfere a você (“CONTRATANTE”) quaisquer direitos de propriedade industrial e/ou intelectual sobre qualquer componente, criação, programa de computador, imagem, desenho, ou qualquer outro item disponível no Sistema, concedendo apenas e tão somente uma licença de uso temporária, não exclusiva, intransferível, e revogável a qualquer tempo, a critério da Empresa Exemplo.", TextoNormal)); cl04.Add(new Chunk(Environment.NewLine));
            // The last paragraph of clause 4 has no break chunk, following the same end-of-clause
            // pattern as the other clauses.
            cl04.Add(new Chunk("PARÁGRAFO QUINTO: À Empresa Exemplo fica reservado o direito de, a qualquer momento e a seu exclusivo critério, modificar as condições de acesso ao Sistema, alterando seu design e/ou sua forma de apresentação, incluindo ou suprimindo funcionalidades e/ou informações, ou realizando qualquer outra alteração, de qualquer ordem, sem que tal fato resulte em qualquer direito do CONTRATANTE reclamar perdas e danos, a qualquer título.", TextoNormal));

            cl04.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl04);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 5 covers client registration in five labelled paragraphs. The first four are
            // each followed by a break chunk.
            Paragraph cl05 = new Paragraph();
            cl05.Add(new Chunk("CLÁUSULA 5ª – DO CADASTRO DO CONTRATANTE", TextoNegrito));
            cl05.Add(new Chunk(Environment.NewLine));
            cl05.Add(new Chunk("PARÁGRAFO PRIMEIRO: O Gestor Web solicitará que o CONTRATANTE se cadastre para utilizar os Serviços pagos e/ou gratuitos antes de utilizar qualquer parte do Gestor Web.", TextoNormal)); cl05.Add(new Chunk(Environment.NewLine));
            cl05.Add(new Chunk("PARÁGRAFO SEGUNDO: Ao se cadastrar, o CONTRATANDE concorda em fornecer informações verdadeiras, corretas, atualizadas e completas (os “Dados de Cadastro”) conforme solicitados no formato de cadastro disponibilizado ao CONTRATANTE por meio dos Websites, sob pena de responsabilização nos termos da legislação aplicável vigente.", TextoNormal)); cl05.Add(new Chunk(Environment.NewLine));
            cl05.Add(new Chunk("PARÁGRAFO TERCEIRO: A CONTRATADA depende dos seus Dados de Cadastro para identificar e/ou entrar em contato com CONTRATANTE. Se Seus Dados de Cadastro não forem verdadeiros e corretos, ou estiverem desatualizados e incompletos, a CONTRATADA poderá encerrar o Serviço e/ou encerrar a conta da CONTRATANTE e todos os usos correntes ou futuros dos Serviços (ou qualquer parte deles).", TextoNormal)); cl05.Add(new Chunk(Environment.NewLine));
            cl05.Add(new Chunk("PARÁGRAFO QUARTO: O CONTRATANTE receberá em seu e-mail cadastrado link para ativação da conta, juntamente com a definição de uma senha pessoal no momento em que completar o processo de cadastro, sendo certo que tais dados são pessoais e intransferíveis (os “Dados de Acesso”). O CONTRATANTE é o único e exclusivo responsável por manter a confidencialidade de tais dados, bem como por todas as atividades que ocorrerem mediante o emprego de seus Dados de Acesso.", TextoNormal)); cl05.Add(new Chunk(Environment.NewLine));
            // No break chunk follows this closing paragraph. The Chunk.Newline after the paragraph
            // separates it from clause 6.
            cl05.Add(new Chunk("PARÁGRAFO QUINTO: Qualquer atividade a partir da conta do Usuário no Sistema, mediante a utilização de suas credenciais de acesso (nome de usuário e senha), ainda que indevida, será de responsabilidade do Usuário.", TextoNormal));

            cl05.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl05);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 6 has three paragraphs on free and trial licences. The structure is heading,
            // break, then body chunks with breaks between them.
            Paragraph cl06 = new Paragraph();
            cl06.Add(new Chunk("CLÁUSULA 6ª – DO LICENCIAMENTO GRATUITO", TextoNegrito));
            cl06.Add(new Chunk(Environment.NewLine));
            cl06.Add(new Chunk("PARÁGRAFO PRIMEIRO: Licenças de uso de Produtos e Serviços concedidas gratuitamente, ou por período de testes gratuitos, terão validade pelo período determinado pelo titular dos direitos autorais do programa de computador (“CONTRATADA”), que poderá ser reduzido ou estendido, a qualquer tempo e a critério da CONTRATADA, e independentemente de prévio aviso.", TextoNormal)); cl06.Add(new Chunk(Environment.NewLine));
            cl06.Add(new Chunk("PARÁGRAFO SEGUNDO: Licenças de uso de Produtos e Serviços concedidas gratuitamente, ou por período de testes gratuitos poderão ter limitações em relação à versão paga, a critério da CONTRATADA, e não contarão com qualquer tipo de suporte ou garantia, implícita ou explícita, a qualquer título, inclusive de nível de serviço.", TextoNormal)); cl06.Add(new Chunk(Environment.NewLine));
            // This is the last paragraph of clause 6, so it ends the Paragraph object without a
            // trailing break.
            cl06.Add(new Chunk("PARÁGRAFO TERCEIRO: Ao final do período de qualquer licença de uso de Produtos e Serviços concedida por período de testes gratuitos, a CONTRATANTE deverá manifestar, expressamente, seu eventual interesse na contratação dos Produtos e Serviços testado, sob pena de ter seu acesso ao Produto e Serviços interrompidos, automaticamente, ao final do período de testes, ficando cientes que todos os dados da CONTRATANTE, inseridos por ele no Produto, durante os testes, serão automaticamente apagados.", TextoNormal));

            cl06.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl06);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 7 covers paid licences in eight labelled paragraphs, from PRIMEIRO to OITAVO,
            // each but the last followed by a break chunk.
            Paragraph cl07 = new Paragraph();
            cl07.Add(new Chunk("CLÁUSULA 7ª – DO LICENCIAMENTO PAGO", TextoNegrito));
            cl07.Add(new Chunk(Environment.NewLine));
            cl07.Add(new Chunk("PARÁGRAFO PRIMEIRO: Os Produtos e Serviços deverão ser utilizados somente para as operações da CONTRATANTE, e por prepostos a serviço da CONTRATANTE.", TextoNormal)); cl07.Add(new Chunk(Environment.NewLine));
            cl07.Add(new Chunk("PARÁGRAFO SEGUNDO: Somente Usuários autorizados poderão fazer uso dos Produtos e Serviços, e somente Usuários Administradores poderão adicionar ou excluir Usuários autorizados, bem como alterar a contratação dos Planos de Produtos e Serviços, com a inclusão / exclusão de novos usuários, funcionalidade, ou qualquer outra característica disponível.", TextoNormal)); cl07.Add(new Chunk(Environment.NewLine));
            cl07.Add(new Chunk("PARÁGRAFO TERCEIRO: Todas as assinaturas de Produtos e/ou Serviços realizados por meio do Website e / ou representante comercial são de caráter temporário, válidas pelo período pago pelo CONTRATANTE, e o não pagamento de qualquer novo período resultará no cancelamento imediato do acesso ao Produto e / ou Serviço licenciado, que somente será reestabelecido mediante a quitação do débito.", TextoNormal)); cl07.Add(new Chunk(Environment.NewLine));
            cl07.Add(new Chunk("PARÁGRAFO QUARTO: Dependendo dos recursos que o CONTRATANTE tenha interesse em utilizar, pode ser necessário que o CONTRATANTE instale, em seu computador e / ou dispositivos móveis um ou mais softwares clientes para acessar e usar o Produto, especialmente se tratando do recurso de Ponto de Vendas (PDV), devido a sua característica de funcionamento offline.Nessa hipótese, o CONTRATANTE deverá observar os termos especificados no website www.sistema.example / termos.", TextoNormal)); cl07.Add(new Chunk(Environment.NewLine));
            // The recurring-charge wording here is fixed text. Nothing in this method ties it to
            // the chosen plan or billing period.
            cl07.Add(new Chunk("PARÁGRAFO QUINTO: Ao realizar a assinatura de Produtos e/ou Serviços, no Website, e fornecer seus dados de cobrança e / ou cartão de crédito aos parceiros de intermediação financeira do Gestor Web, o Usuário autoriza a cobrança recorrente pela assinatura, sempre que vencido o período temporário de validade da assinatura. A cobrança seguirá os valores publicados no Website, e aceitos pelo CONTRATANTE no ato da contratação da assinatura do Produto e/ ou Serviços, comprometendo - se o CONTRATANTE, assim, ao pagamento do valor periódico da assinatura do Produto e/ ou Serviços.", TextoNormal)); cl07.Add(new Chunk(Environment.NewLine));
            cl07.Add(new Chunk("PARÁGRAFO SEXTO: Os Produtos e Serviços assinados por meio do Website e/ou representantes comerciais serão constantemente atualizados, de forma automática, sempre que houver lançamento de nova versão, podendo, assim, ocorrer, a qualquer tempo, mudanças nos Produtos e / ou Serviços, em decorrência de atualizações de versão, com o que consente o CONTRATANTE, ao realizar a assinatura de qualquer Produto e / ou Serviço.", TextoNormal)); cl07.Add(new Chunk(Environment.NewLine));
            cl07.Add(new Chunk("PARÁGRAFO SÉTIMO: Sem prejuízo de modificações em decorrência de atualizações, a CONTRATADA poderá, a qualquer tempo, alterar a forma de fornecimento de qualquer Produto e / ou Serviço, a seu exclusivo critério, e independentemente de aviso prévio, com o que adere a CONTRATANTE.Adicionalmente, a CONTRATADA poderá, a qualquer tempo, estabelecer limites no uso do Produto e/ ou Serviços, a seu exclusivo critério, que serão comunicados previamente a CONTRATANTE.", TextoNormal)); cl07.Add(new Chunk(Environment.NewLine));
            // The eighth paragraph closes clause 7 with no break chunk after it.
            cl07.Add(new Chunk("PARÁGRAFO OITAVO: Os Produtos disponíveis no Website são licenciados ao CONTRATANTE da forma como estão, não existindo opção de qualquer customização para as necessidades do CONTRATANTE, que deverá se assegurar de que o Produto, da forma como está disponível, atende às suas necessidades, não podendo imputar qualquer responsabilidade à CONTRATADA, caso verifique, no futuro, que o Produto contratado não atende à totalidade de suas necessidades.", TextoNormal));

            cl07.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl07);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 8 is the longest clause, with twelve labelled paragraphs on values, billing
            // cycles, late payment and adjustments.
            Paragraph cl08 = new Paragraph();
            cl08.Add(new Chunk("CLÁUSULA 8ª – DOS VALORES E PAGAMENTOS", TextoNegrito));
            cl08.Add(new Chunk(Environment.NewLine));
            cl08.Add(new Chunk("PARÁGRAFO PRIMEIRO: A CONTRATANTE reconhece que, contratando um Plano de Serviço, concorda com taxas, tarifas e ciclos de faturamento que lhe estão associados, como(i) descritos neste website no momento da subscrição e(ii) alterada ao longo do tempo de contrato com os termos do mesmo.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            cl08.Add(new Chunk("PARÁGRAFO SEGUNDO: A CONTRATANTE pagará a CONTRATADA pela assinatura do sistema e serviços os valores descritos no item INFORMAÇÕES DO PLANO ESCOLHIDO do presente Contrato e Termo de Uso, por meio de boleto bancário a ser emitido pela CONTRATADA, que será enviado ao e-mail cadastrado no sistema pelo CONTRATANTE, ou então cartão de crédito VISA ou MASTER. I - Boleto: o CONTRATANTE está ciente de que o não recebimento do boleto não o desobriga do pagamento aqui previsto.Neste sentido, obriga - se o CONTRATANTE a atentar-se aos prazos de vencimento dos valores e, caso não tenha recebido o respetivo boleto, entrara em contato com o setor financeiro da CONTRATADA pelo fone +55 00 0000-0000. II - Cartão de crédito: o CONTRATANTE desde já autoriza o débito recorrente dos valores devidos em suas faturas do respectivo cartão e, na hipótese deste ser cancelado por qualquer motivo, desde já se compromete a informar os dados do novo cartão para evitar qualquer suspensão no uso do sistema ou na prestação dos serviços, poderá também a CONTRATADA realizar uma pré - autorização no cartão de crédito cadastrado pela CONTRATANTE no valor de até R$ 1,00.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            cl08.Add(new Chunk("PARÁGRAFO TERCEIRO: As notas fiscais de serviço, sejam referentes a contratação de uso do sistema ou de serviços prestados pela CONTRATADA, serão enviadas para e - mail cadastrado pela CONTRATANTE, apenas em versão eletrônica(NFS - e).", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            // This monthly-cycle paragraph and the yearly-cycle paragraph that follows are both
            // printed in every contract. periodoAssinatura changes only the price line in clause
            // 1.
            cl08.Add(new Chunk("PARÁGRAFO QUARTO: O ciclo de faturamento do CONTRATANTE no pagamento mensal é de 30 dias, com o primeiro vencimento no dia 10 . O pagamento será mensal, com vencimento até o dia 10 (dez) do mês seguinte ao do mês de competência(referência) mediante emissão de nota Fiscal de prestação de serviço.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            // The yearly cycle is stated as 365 days in this literal text. It is not computed from
            // the price, which clause 1 calculates as twelve times the monthly value.
            cl08.Add(new Chunk("PARÁGRAFO QUINTO: O ciclo de faturamento do CONTRATANTE no pagamento anual é de 1 (um) ano, ou seja, 365(trezentos e sessenta e cinco) dias, que tem como início a data do primeiro pagamento efetuado pela CONTRATANTE, e se renovará automaticamente, passando a vigorar por prazo indeterminado.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            cl08.Add(new Chunk("PARÁGRAFO SEXTO: O não pagamento de quaisquer valores nas respectivas datas de vencimento não acarretará na rescisão automática deste CONTRATO, mas causará o bloqueio / suspensão imediato ao acesso dos produtos e / ou serviços prestados pela CONTRATADA, no que concerne ao software objeto do presente instrumento, bem como os demais serviços por ele habitualmente prestados ao CONTRATANTE.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            cl08.Add(new Chunk("PARÁGRAFO SÉTIMO: Caso o sistema venha a ser bloqueado pelo atraso no pagamento, após a identificação da quitação dos valores devidos, a CONTRATADA tem um prazo de até 24 horas para efetivar a liberação do mesmo, sendo que a liberação pode ser feita a qualquer momento neste período.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            // This refund rule is fixed wording, printed whether the contract was generated for
            // monthly or yearly billing.
            cl08.Add(new Chunk("PARÁGRAFO OITAVO: Caso o cliente opte por forma de pagamento anual (ou qualquer prazo diverso de pagamento mensal), o encerramento do contrato antes do prazo já pago não dá ao mesmo direito à reembolso de quaisquer valores.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            cl08.Add(new Chunk("PARÁGRAFO NONO: Caso o cliente opte, durante a vigência do contrato, por alteração no seu plano contratado, estado o mesmo ciente que estas alterações podem ser feitas para planos superiores ao seu atual plano, os valores serão alterados de acordo com o novo plano escolhido.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            // The fine and interest percentages are part of the string. Changing them means
            // editing the text itself, since no field or parameter supplies them.
            cl08.Add(new Chunk("PARÁGRAFO DÉCIMO: Os valores devidos e não pagos tempestivamente, sejam referentes aos serviços em si ou referentes aos serviços de Consultoria, inclusive da primeira parcela antes da liberação do acesso ao Sistema, ficarão sujeitos à correção monetária de acordo com a variação do Índice Geral de Preços – Mercado da Fundação Getúlio Vargas(“IGP - M / FGV”), entre a data de vencimento e a data do efetivo pagamento, bem como multa de 2 % (dois por cento) e juros de 1 % (um por cento) ao mês, sem prejuízo de qualquer outro direito da CONTRATADA sob este Contrato.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            cl08.Add(new Chunk("PARÁGRAFO DÉCIMO PRIMEIRO: O reajsute do presente contrato será a cada período de 12 (doze) meses, sempre a contar da data deste Contrato, pelo IGP - M / FGV, ou por outro índice oficial que venha substituí - lo ou, na sua ausência de substituto, pela média simples dos principais índices econômicos que apuram a inflação anual acumulada.A CONTRATADA realizará o ajuste dos valores de seus planos e serviços no mês de janeiro de cada ano.", TextoNormal)); cl08.Add(new Chunk(Environment.NewLine));
            // The twelfth paragraph closes clause 8 with no trailing break chunk.
            cl08.Add(new Chunk("PARÁGRAFO DÉCIMO SEGUNDO: Fica autorizada a CONTRATADA desde já, a seu exclusivo critério, a descontar, caucionar, ceder, transferir, por endosso ou cessão civil de crédito, no todo ou em parte, todos os direitos de crédito e garantia decorrentes do presente contrato, independente de anuência do CONTRATANTE, ficando os cessionários credores e beneficiários do crédito sub-rogados em todos os direitos de crédito deste instrumento.", TextoNormal));

            cl08.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl08);
            DocumentoPdf.Add(Chunk.Newline);

            Paragraph cl09 = new Paragraph();
            cl09.Add(new Chunk("CLÁUSULA 9ª – DOS PRAZOS E RECISÃO", TextoNegrito));
            cl09.Add(new Chunk(Environment.NewLine));
            cl09.Add(new Chunk("PARÁGRAFO PRIMEIRO: O presente EULA entra em vigor na data de seu aceite pela CONTRATANTE e vigorará pelo prazo do Plano contratado pelo CONTRATANTE.Este EULA será automaticamente renovado por iguais períodos caso o CONTRATANTE não se manifeste expressamente em contrário, efetuando o cancelamento do contratado.", TextoNormal)); cl09.Add(new Chunk(Environment.NewLine));
            cl09.Add(new Chunk("PARÁGRAFO SEGUNDO: A simples desistência de uso pelo Usuário não gera o cancelamento ou a rescisão do seu contrato com a CONTRATADA. Não havendo interesse do usuário em continuar a utilizar quaisquer Serviços e Produtos disponibilizados no Website, deverá o Usuário formalizar, expressamente, sua intenção de cancelamento do Serviço e/ ou Produto, mediante acesso à área restrita do website, com a utilização de seu nome de usuário e senha, onde deverá realizar a solicitação de cancelamento do Serviço e/ ou Produto, por meio de opção própria para cancelamento.", TextoNormal)); cl09.Add(new Chunk(Environment.NewLine));
            // This paragraph cites clause 16, paragraph three, and a 180-day period. The same
            // period is typed again in clause 16, so the two strings must be changed together to
            // stay consistent.
            cl09.Add(new Chunk("PARÁGRAFO TERCEIRO: Ao solicitar o cancelamento de sua Conta do Gestor Web, o Cliente receberá um e-mail de confirmação de cancelamento, juntamente com um link onde estarão disponíveis os dados referentes a sua utilização do sistema, este link permanecerá disponível pelo período de 180 dias, podendo ser excluído após este prazo, conforme CLÁUSULA 16a – CONFIDENCIALIDADE E PROTEÇÃO DE DADOS – PARÁGRAFO TERCEIRO.", TextoNormal)); cl09.Add(new Chunk(Environment.NewLine));
            cl09.Add(new Chunk("PARÁGRAFO QUARTO: O presente Contrato poderá ser rescindido nas seguintes hipóteses:", TextoNormal)); cl09.Add(new Chunk(Environment.NewLine));
            cl09.Add(new Chunk("I - A qualquer tempo, em caso de infração ou inadimplência às suas cláusulas e condições, independentemente de interpelação judicial ou extrajudicial, assim como em caso de pedido de recuperação judicial, extrajudicial e / ou falência de qualquer uma das partes, nos termos da Lei no 11.101 de 09 / 02 / 2005.Na hipótese de rescisão por inadimplemento do CONTRATANTE, aplicar - se - á multa não compensatória no valor de 30 % das mensalidades devidas até o término regular do Contrato;", TextoNormal)); cl09.Add(new Chunk(Environment.NewLine));
            // Item II also starts on its own line, and its break chunk keeps the fifth paragraph
            // from joining it.
            cl09.Add(new Chunk("II - Por interesse de qualquer das partes, a qualquer tempo, mediante aviso formal à outra com 30 dias de antecedência.Na hipótese de rescisão antecipada requerida pelo CONTRATANTE, aplicar - se - á multa não compensatória a ser paga pelo CONTRATANTE à CONTRATADA no valor de 30 % das mensalidades devidas até o término regular do Contrato, ainda que a rescisão se dê antes do pagamento da primeira parcela prevista na Proposta.", TextoNormal)); cl09.Add(new Chunk(Environment.NewLine));
            // The fifth paragraph closes clause 9 with no break chunk after it.
            cl09.Add(new Chunk("PARÁGRAFO QUINTO: Caso a CONTRATADA resolva por descontinuar qualquer Produto ou Serviço, tal decisão será informada ao Usuário com antecedência de 90(noventa) dias, que valerá como aviso prévio, durante o qual o Usuário poderá utilizar livremente o Produto e / ou Serviço em processo de descontinuidade, mediante o pagamento dos valores correspondentes.Exclusivamente neste caso haverá ressarcimento proporcional ao período contratado.", TextoNormal));

            cl09.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl09);
            DocumentoPdf.Add(Chunk.Newline);

            Paragraph cl10 = new Paragraph();
            cl10.Add(new Chunk("CLÁUSULA 10ª – DOS SERVIÇOS DE TREINAMENTO", TextoNegrito));
            cl10.Add(new Chunk(Environment.NewLine));
            cl10.Add(new Chunk("PARÁGRAFO PRIMEIRO: Os serviços de treinamentos do Gestor Web serão oferecidos nas seguintes modalidades: ", TextoNormal)); cl10.Add(new Chunk(Environment.NewLine));
            // Web addresses in this and later clauses are plain text in a normal chunk, not PDF
            // link annotations.
            cl10.Add(new Chunk("I - Vídeos Treinamento: o conteúdo dos treinamentos estará disponível em vídeos, que poderão ser acessados, por meio do link http://app.sistema.example/treinamento por usuários devidamente cadastrados no Gestor Web. Esta modalidade de treinamento é oferecida de forma gratuita a CONTRATANTE e permanecerá disponível durante a vigência do presente contrato.", TextoNormal)); cl10.Add(new Chunk(Environment.NewLine));
            cl10.Add(new Chunk("II - Treinamento Online: Os treinamentos online acontecerão por meio de transmissões ao vivo com datas e hora agendadas juntamente a CONTRATANTE, que se responsabiliza em estar “presente” para receber o treinamento.Os custos desta modalidade de treinamento estarão disponíveis no website http://www.sistema.example/treinamento.", TextoNormal)); cl10.Add(new Chunk(Environment.NewLine));
            // The third mode ends the clause, so no break chunk follows it.
            cl10.Add(new Chunk("III - Treinamento Presencial: A modalidade de treinamento presencial é contratada separadamente, com proposta comercial própria, que será adicionada em forma de adendo a este contrato.", TextoNormal));

            cl10.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl10);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 11 covers support in four labelled paragraphs, each followed by a break
            // except the last.
            Paragraph cl11 = new Paragraph();
            cl11.Add(new Chunk("CLÁUSULA 11ª – DO SERVIÇO DE SUPORTE", TextoNegrito));
            cl11.Add(new Chunk(Environment.NewLine));
            cl11.Add(new Chunk("PARÁGRAFO PRIMEIRO: A CONTRATADA compromete-se a manter, por si ou terceiros, serviço de suporte por abertura de chamados, que poderão ser abertos no próprio sistema – Gestor Web.", TextoNormal)); cl11.Add(new Chunk(Environment.NewLine));
            // The support hours are literal text. No configuration value feeds them.
            cl11.Add(new Chunk("PARÁGRAFO SEGUNDO: A CONTRATADA compromete-se a manter o horário de atendimento de seu serviço de suporte de segundas - feiras a sextas - feiras das 08:00 às 12:00hs e das 13:30 às 18:00hs(horário de Brasília), não havendo quaisquer serviços de suporte técnico nas dependências do Usuário inclusos. Podendo o CONTRATANTE contratar planos adicionais de suporte conforme ofertados pela CONTRATADA.", TextoNormal)); cl11.Add(new Chunk(Environment.NewLine));
            cl11.Add(new Chunk("PARÁGRAFO TERCEIRO: Não integra o SUPORTE e serão cobrados à parte, mediante orçamento prévio, os seguintes serviços: Correções de erros provenientes de operação e uso indevido do Gestor Web; Serviços de migração e conversão de dados para outros aplicativos, além dos recursos disponíveis no Gestor Web; Serviços de consultoria e assessoria contábil, fiscal ou tributária.", TextoNormal)); cl11.Add(new Chunk(Environment.NewLine));
            // This fourth paragraph ends clause 11 without a trailing break chunk.
            cl11.Add(new Chunk("PARÁGRAFO QUARTO: O Gestor Web conta com uma base de conhecimentos de acesso gratuito a todos os Usuários do sistema, disponível no link: http://www.sistema.example/basedeconhecimento.", TextoNormal));

            cl11.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl11);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 12 has three labelled paragraphs about improvement suggestions.
            Paragraph cl12 = new Paragraph();
            cl12.Add(new Chunk("CLÁUSULA 12ª – DAS SUGESTÕES DE MELHORIAS", TextoNegrito));
            cl12.Add(new Chunk(Environment.NewLine));
            cl12.Add(new Chunk("PARÁGRAFO PRIMEIRO: A CONTRATADA compromete-se em manter uma plataforma aberta, para que os Usuários possam cadastrar suas sugestões de melhorias para o sistema.", TextoNormal)); cl12.Add(new Chunk(Environment.NewLine));
            cl12.Add(new Chunk("PARÁGRAFO SEGUNDO: Uma comissão definida pela CONTRATADA realizará a análise das melhorias solicitadas para o sistema, as melhorias que esta comissão julgar procedentes e que contribuirão para a melhora do produto, serão adicionadas à lista de funcionalidades a serem desenvolvidas futuramente.", TextoNormal)); cl12.Add(new Chunk(Environment.NewLine));
            // The third paragraph is the last of clause 12 and has no break chunk.
            cl12.Add(new Chunk("PARÁGRAFO TERCEIRO: A CONTRATADA não garante que todas as sugestões de melhorias serão desenvolvidas, também não garantindo o prazo de desenvolvimento das sugestões de melhorias selecionas.", TextoNormal));

            cl12.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl12);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 13 has only two paragraphs. A single break chunk separates them.
            Paragraph cl13 = new Paragraph();
            cl13.Add(new Chunk("CLÁUSULA 13ª – PROPRIEDADE INTELECTUAL", TextoNegrito));
            cl13.Add(new Chunk(Environment.NewLine));
            cl13.Add(new Chunk("PARÁGRAFO PRIMEIRO: Ao conceder acesso ao Website, ou a qualquer funcionalidade nele disponível de forma gratuita ou paga, a CONTRATADA não transfere a você(“CONTRATANTE”) quaisquer direitos de propriedade industrial e / ou intelectual sobre qualquer componente, criação, programa de computador, imagem, desenho, ou qualquer outro item disponível no Website, concedendo apenas e tão somente uma licença de uso temporária, não exclusiva, intransferível.", TextoNormal)); cl13.Add(new Chunk(Environment.NewLine));
            // The second paragraph ends clause 13, and the Chunk.Newline after the paragraph
            // provides the gap.
            cl13.Add(new Chunk("PARÁGRAFO SEGUNDO: O cliente reconhece que não tem direito de ter acesso ao software em forma de código - fonte, como também não está autorizado a realizar engenharia reversa, decompilar, copiar, modificar, reproduzir o software, em sua totalidade ou em partes.", TextoNormal));

            cl13.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl13);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 14 lists the contracted party's obligations and limits in six labelled
            // paragraphs.
            Paragraph cl14 = new Paragraph();
            cl14.Add(new Chunk("CLÁUSULA 14ª – DAS RESPONSABILIDADES DA CONTRATADA", TextoNegrito));
            cl14.Add(new Chunk(Environment.NewLine));
            cl14.Add(new Chunk("PARÁGRAFO PRIMEIRO: A CONTRATADA garante aos clientes que o Gestor Web deve funcionar regularmente, envidando os melhores esforços para assegurar a qualidade do mesmo.Na ocorrência de falhas de programação, compromete - se a corrigir, conforme sua disponibilidade.", TextoNormal)); cl14.Add(new Chunk(Environment.NewLine));
            cl14.Add(new Chunk("PARÁGRAFO SEGUNDO: A CONTRADA compromete-se a comunicar ao cliente, por e-mail, aviso em site e / ou no próprio sistema Gestor Web, quando da interrupção do serviço por ocasião de manutenções preventivas e / ou corretivas.", TextoNormal)); cl14.Add(new Chunk(Environment.NewLine));
            cl14.Add(new Chunk("PARÁGRAFO TERCEIRO: A CONTRATADA compromete-se a manter as informações financeiras, de conta e pessoais do cliente, em sigilo e em ambiente seguro.", TextoNormal)); cl14.Add(new Chunk(Environment.NewLine));
            cl14.Add(new Chunk("PARÁGRAFO QUARTO: Qualquer dano, a qualquer título, decorrente de mau uso, acidente, imperícia, imprudência ou negligência na operação, pelo Usuário, dos sistemas licenciados, é de exclusiva responsabilidade do CONTRATANTE, sem qualquer responsabilidade, solidária ou subsidiária, e a qualquer título, da CONTRATADA.", TextoNormal)); cl14.Add(new Chunk(Environment.NewLine));
            cl14.Add(new Chunk("PARÁGRAFO QUINTO: A CONTRATADA não assume qualquer responsabilidade pelas decisões do Usuário, baseadas no uso dos sistemas licenciados.", TextoNormal)); cl14.Add(new Chunk(Environment.NewLine));
            // The sixth paragraph closes clause 14 with no break chunk.
            cl14.Add(new Chunk("PARÁGRAFO SEXTO: O CONTRATANTE declara estar ciente que pequenos defeitos de programação (bugs) são comuns a todos os programas de computador, isentando, assim, a CONTRATADA, de qualquer responsabilidade por danos decorrentes de tais bugs usuais, limitando a responsabilidade da CANTRATADA à correção desses pequenos defeitos de programação.", TextoNormal));

            cl14.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl14);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 15 lists the client's obligations in five labelled paragraphs, following the
            // same heading-break-body layout.
            Paragraph cl15 = new Paragraph();
            cl15.Add(new Chunk("CLÁUSULA 15ª – DAS RESPONSABILIDADES DA CONTRATANTE", TextoNegrito));
            cl15.Add(new Chunk(Environment.NewLine));
            cl15.Add(new Chunk("PARÁGRAFO PRIMEIRO: Tomar todas as medidas de segurança para que seu pessoal e/ou terceiros não violem nenhum direito de propriedade intelectual da CONTRATADA, e comunicará à CONTRATADA, imediatamente, em caso de qualquer violação à propriedade intelectual de que venha a ter conhecimento; ", TextoNormal)); cl15.Add(new Chunk(Environment.NewLine));
            cl15.Add(new Chunk("PARÁGRAFO SEGUNDO: Tomar todas as medidas necessárias para que o Sistema seja utilizado com observância dos Termos Gerais e Condições de Uso e se responsabilizará por quaisquer violações à propriedade intelectual da CONTRATADA ou de qualquer terceiro.Caso contrário, poderá a CONTRATADA, independente de aviso prévio à CONTRATANTE, bloquear ou suspender o uso do Sistema pelo CONTRATANTE por prazo indeterminado, sendo o CONTRATANTE o único e exclusivo responsável pelos danos que vier a sofrer pela utilização indevida do Sistema.", TextoNormal)); cl15.Add(new Chunk(Environment.NewLine));
            cl15.Add(new Chunk("PARÁGRAFO TERCEIRO: Manter sempre atualizado seu cadastro junto à CONTRATADA pelo website http://app.sistema.example/conta comunicando, imediatamente, sempre que houver quaisquer alterações em seus dados, incluindo, mas não se limitando a endereço, telefone e e - mail para contato.", TextoNormal)); cl15.Add(new Chunk(Environment.NewLine));
            cl15.Add(new Chunk("PARÁGRAFO QUARTO: Responsabilizar-se, integral e exclusivamente, pelos atos praticados pelos usuários, terceiros autorizados pelo CONTRATANTE para acessar o Sistema através da criação de novas contas de usuários.", TextoNormal)); cl15.Add(new Chunk(Environment.NewLine));
            // The fifth paragraph is the last one in clause 15, so no break chunk follows it.
            cl15.Add(new Chunk("PARÁGRAFO QUINTO: Qualquer prejuízo que o CLIENTE, ora CONTRATANTE, vier a experimentar, pelo uso inadequado e ou cadastramento incorreto de quaisquer dados, incluindo, mas não se limitando a bancários (boletos) e notas fiscais, não será de responsabilidade da CONTRATADA, uma vez que esta não faz inserção dos referidos dados para clientes.", TextoNormal));

            cl15.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl15);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 16 covers confidentiality and data protection in three labelled paragraphs.
            Paragraph cl16 = new Paragraph();
            cl16.Add(new Chunk("CLÁUSULA 16ª – DA CONFIDENCIALIDADE, PROTEÇÃO DOS DADOS", TextoNegrito));
            cl16.Add(new Chunk(Environment.NewLine));
            cl16.Add(new Chunk("PARÁGRAFO PRIMEIRO: As informações do CONTRATANTE estarão em um ambiente seguro e criptografado. A responsabilidade pela infraestrutura necessária para manter um bom funcionamento do software é da CONTRATADA.Os dados do CONTRATANTE são tratados como informações de alta confidencialidade.", TextoNormal)); cl16.Add(new Chunk(Environment.NewLine));
            cl16.Add(new Chunk("PARÁGRAFO SEGUNDO: A CONTRATADA adota todas as medidas adequadas de segurança técnica e organizacional para proteger os seus dados, em conformidade com os melhores padrões da indústria. Entretanto, a CONTRATANTE deve ter plena ciência de que nenhum sistema de segurança oferece total garantia, de forma que a CONTRATADA não se responsabiliza por vazamento de dados, quando comprovado que o mesmo tenha se dado de forma criminosa, mediante o emprego de recursos tecnológicos superiores aos padrões usualmente aceitáveis pela indústria e que são utilizados pela CONTRATADA.", TextoNormal)); cl16.Add(new Chunk(Environment.NewLine));
            // The 180-day retention period here is the one clause 9 cites by paragraph number.
            // Moving this text out of paragraph three, or changing the period, leaves that
            // reference out of step.
            cl16.Add(new Chunk("PARÁGRAFO TERCEIRO: A CONTRATADA se responsabiliza em armazenar as informações de clientes com suas contas canceladas por inadimplência ou por solicitação voluntária de cancelamento, pelo prazo de 180 dias. Após este período a CONTRATADA poderá realizar a exclusão dos dados do respectivo Cliente do Banco de Dados, também serão armazenados pelo mesmo período os dados de Registros de Acesso nos termos do artigo 15 “caput” da Lei 12.965 / 2014, estes somente fornecidos através da competente Ordem Judicial.", TextoNormal));

            cl16.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl16);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 17 covers privacy in five labelled paragraphs, each but the last followed by
            // a break chunk.
            Paragraph cl17 = new Paragraph();
            cl17.Add(new Chunk("CLÁUSULA 17ª – DA PRIVACIDADE", TextoNegrito));
            cl17.Add(new Chunk(Environment.NewLine));
            cl17.Add(new Chunk("PARÁGRAFO PRIMEIRO: O CONTRATANTE concorda que a CONTRATADA pode coletar determinadas informações relacionadas ao Usuário e de uso durante a utilização dos Websites, Produtos e / ou dos Serviços, e usar estas informações, sem prejudicar o CONTRATANTE e frisando que não poderá divulgar essas informações de modo que possam identificá - lo.", TextoNormal)); cl17.Add(new Chunk(Environment.NewLine));
            cl17.Add(new Chunk("PARÁGRAFO SEGUNDO: A coleta e armazenamento dos dados dos usuários do sistema / website têm como finalidade apenas a prestação dos nossos Serviços, a prática dos atos necessários e decorrentes destes e a realização de análises estatísticas.", TextoNormal)); cl17.Add(new Chunk(Environment.NewLine));
            cl17.Add(new Chunk("PARÁGRAFO TERCEIRO: Poderemos utilizar ferramentas de análise de sites em nossos Websites, que poderão ser utilizados com a finalidade de realizar análises estatísticas relativas aos usos dos Websites. Estas estatísticas são utilizadas para melhor servir nossos clientes.", TextoNormal)); cl17.Add(new Chunk(Environment.NewLine));
            cl17.Add(new Chunk("PARÁGRAFO QUARTO: Os dados coletados pela CONTRATADA poderão ser utilizados por outras empresas que formam ou venham a formar um grupo econômico com esta, sempre respeitando estes Termos de Uso. Ao submeter os dados nos Websites, você expressamente concorda com essa modalidade de utilização. A CONTRATADA não irá transferir os Seus dados a terceiros fora de eventual grupo econômico sem seu prévio e expresso consentimento, a menos que obrigado a fazê - lo sob a legislação aplicável.", TextoNormal)); cl17.Add(new Chunk(Environment.NewLine));
            // The fifth paragraph ends clause 17 with no break chunk.
            cl17.Add(new Chunk("PARÁGRAFO QUINTO: O CONTRATANTE consente com o recebimento de ofertas do Gestor Web e de Parceiros, durante o uso do Website, seus Produtos e / ou Serviços, declarando que tal fato não resulta em qualquer violação de sua privacidade. O Usuário poderá receber, periodicamente, comunicações de marketing, e outros tipos de comunicações, relacionadas ao Portal, seus Serviços e Produtos.", TextoNormal));

            cl17.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl17);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 18 has a single paragraph. Its only break chunk sits between the heading and
            // the body.
            Paragraph cl18 = new Paragraph();
            cl18.Add(new Chunk("CLÁUSULA 18ª – RESULTADOS ECONÔMICOS", TextoNegrito));
            cl18.Add(new Chunk(Environment.NewLine));
            // Because this is the only body chunk, nothing follows it inside the Paragraph. The
            // gap to clause 19 comes from the Chunk.Newline added to the document.
            cl18.Add(new Chunk("PARÁGRAFO PRIMEIRO: Este Contrato não vincula nenhuma das Partes com relação à outra quanto aos resultados econômicos presentes ou futuros de seus respectivos negócios, não sendo, pois, nenhuma delas responsável com relação à outra, por tais resultados, seja durante a vigência deste Contrato ou mesmo após o seu término, a qualquer título.", TextoNormal));

            cl18.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl18);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 19 is also a one-paragraph clause with the same heading-break-body shape.
            Paragraph cl19 = new Paragraph();
            cl19.Add(new Chunk("CLÁUSULA 19ª – DA LEI APLICÁVEL", TextoNegrito));
            cl19.Add(new Chunk(Environment.NewLine));
            // This governing-law sentence is the whole body of clause 19.
            cl19.Add(new Chunk("PARÁGRAFO PRIMEIRO: O presente Contrato e o cumprimento das obrigações nele previstas serão regidos pelas leis da República Federativa do Brasil e interpretados de acordo suas disposições.", TextoNormal));

            cl19.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl19);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 20 is a one-paragraph clause naming the venue for disputes.
            Paragraph cl20 = new Paragraph();
            cl20.Add(new Chunk("CLÁUSULA 20ª – DO FORO", TextoNegrito));
            cl20.Add(new Chunk(Environment.NewLine));
            // The venue is literal text. It does not depend on the client's address printed in the
            // qualification paragraph.
            cl20.Add(new Chunk("PARÁGRAFO PRIMEIRO: Fica eleito o Foro da Comarca de Cidade Exemplo do Estado do Rio Grande do Sul para dirimir quaisquer pleitos oriundos do presente Contrato, com renúncia a qualquer outro, por mais privilegiado que seja ou venha a sê - lo.", TextoNormal));

            cl20.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl20);
            DocumentoPdf.Add(Chunk.Newline);

            // Clause 21 has eight labelled paragraphs of final provisions and is the last clause
            // before the acceptance block.
            Paragraph cl21 = new Paragraph();
            cl21.Add(new Chunk("CLÁUSULA 21ª – DAS CONSIDERAÇÕES FINAIS", TextoNegrito));
            cl21.Add(new Chunk(Environment.NewLine));
            // The first paragraph ties the contract's validity to completing the online
            // registration. It is fixed text and does not reference codigoAceitacao.
            cl21.Add(new Chunk("PARÁGRAFO PRIMEIRO: Este Contrato considerar-se-á celebrado e obrigatório entre as Partes no momento em que o CONTRATANTE concluir o seu cadastro e o procedimento previsto no website www.sistema.example, sendo certo que, assim procedendo, a CONTRATANTE declara ter lido e compreendido todos os termos e condições deste Termo de Uso, razão pela qual é recomendável que o CONTRATANTE imprima uma cópia deste documento para futura referência.", TextoNormal)); cl21.Add(new Chunk(Environment.NewLine));
            cl21.Add(new Chunk("PARÁGRAFO SEGUNDO: A CONTRATANTE não poderá ceder, sublicenciar, subcontratar, transferir ou dispor de quaisquer direitos e obrigações no âmbito deste Contrato de Termos de Uso sem o nosso consentimento prévio.A CONTRATADA poderá ceder o Contrato ou os direitos dele decorrentes a qualquer uma das sociedades do grupo econômico do qual faz parte ou que possa vir a fazer parte no futuro, ficando obrigada a comunicar ao CONTRATANTE sua intenção, sendo reservado o direito DO CONTRATANTE de rescindir o presente contrato de prestação de serviços sem quaisquer ônus adicionais.", TextoNormal)); cl21.Add(new Chunk(Environment.NewLine));
            cl21.Add(new Chunk("PARÁGRAFO TERCEIRO: Os tributos e demais encargos fiscais que forem devidos, direta ou indiretamente, em virtude dos valores pagos ou recebidos através deste Contrato ou em virtude de sua execução serão de responsabilidade do contribuinte assim definido na norma tributária, sem direito a reembolso.", TextoNormal)); cl21.Add(new Chunk(Environment.NewLine));
            cl21.Add(new Chunk("PARÁGRAFO QUARTO: Estes Termos de Uso (junto com quaisquer termos e condições específicas para serviços específicos, incluindo Proposta de Adesão e Contrato de Prestação de Serviços) contém o acordo integral entre as Partes em relação aos Serviços e Seu uso dos Websites e substituem todos os acordos anteriores firmados entre as Partes.", TextoNormal)); cl21.Add(new Chunk(Environment.NewLine));
            cl21.Add(new Chunk("PARÁGRAFO QUINTO: A CONTRATADA tem o direito, de revisar o Termo de Uso a qualquer momento, sendo que o uso continuado do serviço por parte do CONTRATANTE será considerado como aceitação de tais revisões.O CONTRATANTE poderá consultar a versão mais atual do Termo de Uso a qualquer momento pelo endereço: https://www.sistema.example/termos.", TextoNormal)); cl21.Add(new Chunk(Environment.NewLine));
            cl21.Add(new Chunk("PARÁGRAFO SEXTO: O CONTRATANTE responde, integralmente, pelas informações inseridas no Gestor Web, pelo cadastramento, permissões, senhas e utilização de seus usuários.A CONTRATADA, em nenhuma hipótese, será responsável pelo conteúdo inserido e, portanto, essas informações não são revisadas em momento algum.", TextoNormal)); cl21.Add(new Chunk(Environment.NewLine));
            cl21.Add(new Chunk("PARÁGRAFO SÉTIMO: Registrando-se, acessando e utilizando os Websites de qualquer forma, incluindo navegação, visualização, download, geração, recebimento e transmissão de quaisquer dados, informações ou mensagens de ou para os Websites, Você manifesta Sua expressa concordância, em Seu nome e em nome da Sua empresa ou em nome do Seu empregador para com estes Termos Gerais, conforme periodicamente atualizados, seja Você usuário registrado dos Serviços ou não, pelo que Você se compromete a respeitar e cumprir todas as disposições aqui contidas, bem como as disposições dos avisos legais que regulam a utilização dos Websites e dos Serviços.", TextoNormal)); cl21.Add(new Chunk(Environment.NewLine));
            // This paragraph mentions a code produced on acceptance. The method computes no code
            // itself; the value printed below is the codigoAceitacao argument, upper-cased.
            cl21.Add(new Chunk("PARÁGRAFO OITAVO: Juntamente com o aceite deste contrato por parte do CONTRATANTE será gerado um código hash, visando garantir a integridade do documento.", TextoNormal));

            cl21.Alignment = Element.ALIGN_JUSTIFIED;
            DocumentoPdf.Add(cl21);
            DocumentoPdf.Add(Chunk.Newline);

            // The acceptance block is a separate Paragraph, so it gets its own alignment, distinct
            // from the justified clauses.
            Paragraph aceitacao = new Paragraph();
            // The two line breaks put blank space between the last clause and the confirmation
            // code.
            aceitacao.Add(new Chunk(Environment.NewLine));
            // Together with the Chunk.Newline added after clause 21, these two breaks leave three
            // empty lines above the confirmation line.
            aceitacao.Add(new Chunk(Environment.NewLine));
            // The label uses the body font, while the code that follows uses its own larger bold
            // font, and both share one printed line.
            aceitacao.Add(new Chunk("Código de confirmação da leitura: ", TextoNormal));
            // The acceptance code is printed upper-cased, in a 16pt bold Times font created just
            // for this chunk, so it stands out from the 12pt body text. A null codigoAceitacao
            // throws here, after all the clauses have been built.
            aceitacao.Add(new Chunk(codigoAceitacao.ToUpper(), new Font(Font.TIMES_ROMAN, 16, Font.BOLD)));

            // Centring applies to the whole confirmation line, label and code together. The empty
            // lines before it are unaffected.
            aceitacao.Alignment = Element.ALIGN_CENTER;
            // This is the last content added. Any new closing text, such as signature lines, must
            // be added before the Close call below, or it will not be in the file.
            DocumentoPdf.Add(aceitacao);

            // Close() ends the last page and writes the PDF trailer, so the bytes in Msa form a
            // complete file only after this call. By default it also closes the underlying stream.
            // MemoryStream.ToArray still works on a closed stream, which is why the return below
            // can come after Close.
            DocumentoPdf.Close();

            // ToArray copies the stream's contents into a new array, from the first byte to the
            // stream's length, regardless of the current position.
            return Msa.ToArray();

        }

        #endregion

        #region FORMATAÇÃO PDF

        //Variavel para o estilo da fonte
        private Font TextoNormal = new Font(Font.TIMES_ROMAN, 12);
        /// <summary>
        /// Both fonts are instance fields initialised when the object is constructed. They are
        /// ready before GerarPdfContrato runs, even though they are declared below it.
        /// </summary>
        private Font TextoNegrito = new Font(Font.TIMES_ROMAN, 12, Font.BOLD);

        #endregion

    }
}
