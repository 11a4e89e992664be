using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Classe para armazenar os modelos de etiquetas aceitos pelas impressoras zebra.
    /// Estes modelos ficam armazenados em um txt no aplicativo ERP
    /// Este comando é que vai dizer onde os dados do produto irão para sair na etiqueta impressa.
    /// Na etiqueta padrão ZM200T250 sai a descrição do produto, referência, código, codigo de barras e preço de venda.
    /// Podendo imprimir duas etiquetas por linha
    /// </summary>
    [DataContract(IsReference = true)]
    public class ModeloEtiqueta : EntidadeSincro
    {
        /// <summary>
        /// Public setter so the persistence layer can assign the generated key.
        /// </summary>
        [DataMember]
        public long met_id { get; set; }

        [DataMember]
        public int emp_id { get; set; }

        [DataMember]
        public string met_descricao { get; set; }

        [DataMember]
        public string met_comando { get; set; }

        [DataMember]
        public int met_colunas { get; set; }

        [DataMember]
        public int met_quantidadecaracteresdescricaoproduto { get; set; }

        [DataMember]
        public byte[] met_imagem { get; set; }


        public virtual Empresa Empresa { get; set; }

        /// <summary>
        /// Kept for the ORM and serializer only.
        /// </summary>
        protected ModeloEtiqueta() { }

        /// <summary>
        /// Defaults to 15 description characters and no image. Columns and character count must be
        /// positive, and the print command and description must not be blank.
        /// </summary>
        public ModeloEtiqueta(int idEmpresa, string descricao, string comando, int nroColunas, int qtdeCaracteresDescricaoProduto = 15,
                                 byte[] imagem = null)
        {
            SetEmp_Id(idEmpresa);
            SetMet_Descricao(descricao);
            SetMet_Comando(comando);
            SetMet_Colunas(nroColunas);
            SetMet_QuantidadeCaracteresDescricaoProduto(qtdeCaracteresDescricaoProduto);
            SetMet_Imagem(imagem);
        }

        /// <summary>
        /// Image is optional; null is stored as is.
        /// </summary>
        public void SetMet_Imagem(byte[] imagem) => met_imagem = imagem;

        /// <summary>
        /// Caps how many characters of the product description go on the label, e.g. 15 keeps only
        /// the first 15.
        /// </summary>
        public void SetMet_QuantidadeCaracteresDescricaoProduto(int qtdeCaracteresDescricaoProduto)
        {
            Guard.ParaValorPositivo(qtdeCaracteresDescricaoProduto, "A quantidade de caracteres para a descricao do produto na" +
                                    " etiqueta é invalida!");
            met_quantidadecaracteresdescricaoproduto = qtdeCaracteresDescricaoProduto;
        }

        /// <summary>
        /// Number of labels printed side by side on one row; must be positive.
        /// </summary>
        public void SetMet_Colunas(int nroColunas)
        {
            Guard.ParaValorPositivo(nroColunas, "O número de colunas da etiqueta é inválido!");
            met_colunas = nroColunas;
        }

        public void SetMet_Comando(string comando)
        {
            Guard.ParaNullOuEmBranco(comando, "Você precisa informar a rotina para a impressão da etiqueta.");
            met_comando = comando;
        }

        public void SetMet_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "Você precisa informar a descrição da etiqueta.");
            met_descricao = descricao;
        }

        /// <summary>
        /// The company id is stored without an id check, unlike other foreign keys in these
        /// entities.
        /// </summary>
        public void SetEmp_Id(int idEmpresa) => emp_id = idEmpresa;
    }
}
