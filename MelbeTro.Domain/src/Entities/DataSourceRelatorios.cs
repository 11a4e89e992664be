using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Report data source kept in the document database. Relacionamento, Parametros,
    /// ParametrosInternos, Atributos, AtributoPrincipal and DataSourceRelacionados are plain
    /// strings, so their content is not checked when it is assigned here.
    /// </summary>
    public class DataSourceRelatorios : MongoEntityBase
    {
        public string Nome { get; set; }

        public string Descricao { get; set; }

        /// <summary>
        /// Entidade, Relacionamento and the other text members below have public setters with no
        /// guards. Null and empty values are stored as given.
        /// </summary>
        public string Entidade { get; set; }

        public string Relacionamento { get; set; }

        public string Parametros { get; set; }

        public string ParametrosInternos { get; set; }

        public string Atributos { get; set; }

        public string AtributoPrincipal { get; set; }

        /// <summary>
        /// Defaults to false when not set, as for any bool.
        /// </summary>
        public bool Exibir { get; set; }

        /// <summary>
        /// Held as a single string rather than a typed list, so any parsing of it happens outside
        /// this class.
        /// </summary>
        public string DataSourceRelacionados { get; set; }
    }

    // - Classe que armazena os nomes dos atributos presentes no DataSource
    public class AtributoPrincipal
    {
        /// <summary>
        /// possui and listarApenasPrincipal default to false when absent.
        /// </summary>
        public bool possui { get; set; }
        public bool listarApenasPrincipal { get; set; }
        public string nomeAtributo { get; set; }
    }

    // - Classe que armazena os nomes dos atributos presentes no DataSource
    public class AtributosDataSource
    {
        /// <summary>
        /// The list can be null, so callers should not assume an empty list.
        /// </summary>
        public List<AtributoDataSource> atributos { get; set; }
    }

    // - Classe onde estão relacionadas as propriedades de cada atributo
    public class AtributoDataSource
    {
        // - Nome do atributo
        public string nome { get; set; }
        // - Nome de exibição que vai ser usado na interface
        public string nomeExibir { get; set; }
        // - Para combos e listboxes
        public string tipo { get; set; }
        // - Caso sejá um atributo do tipo enumerável ou enum
        public string enumeravel { get; set; }
        // - Atributo de entidade
        public string entidadeAtributo { get; set; }
        // - Caso tenha sido renomeada
        public string entidadeRenomeadaAtributo { get; set; }
        // - Caso seja definido um comando SQL para o campo
        public string comandoSql { get; set; }
        // - Armazena a instrução SQL a ser utilizada junto com o comando acima
        public int? instrucaoSql { get; set; }
        // - Armazena a cláusula WHERE junto com os 2 campos acima
        public string whereSql { get; set; }
    }

    // - Responsável pelos relacionamentos do DataSource
    public class RelacionamentosDataSource
    {
        /// <summary>
        /// Null when not assigned. Callers should test it before iterating.
        /// </summary>
        public List<RelacionamentoDataSource> relacionamentos { get; set; }
    }

    /// <summary>
    /// One join between two entities. The renamed names let the same table appear more than once
    /// under different names.
    /// </summary>
    public class RelacionamentoDataSource
    {
        //-Tabela em que a Entidade Join está mapeada
        public string entidadeJoin { get; set; }

        //-Tabela em que a Entidade está mapeada
        public string entidade { get; set; }

        //- Coluna que deve ser utilizada no relacionamento da entidade Join
        public string atributoJoin { get; set; }

        //- Coluna que deve ser utilizada no relacionamento da entidade
        public string atributo { get; set; }

        //- Define o tipo de join entre as 2 tabelas
        public string tipo { get; set; }

        // - Nome renomeado da entidade Join
        public string entidadeJoinRenomeada { get; set; }

        // - Nome renomeado da entidade
        public string entidadeRenomeada { get; set; }
    }

    // - Responsável pelos parâmetros internos do DataSource
    public class ParametrosInternoDataSource
    {
        /// <summary>
        /// Null when not assigned, like the other list holders in this file.
        /// </summary>
        public List<ParametroInternoDataSource> parametrosInternos { get; set; }
    }

    // - Classe que armazena os nomes dos parâmetros internos presentes no DataSource
    // - Essa classe armazena também o parâmetro base que existe no sistema
    public class ParametroInternoDataSource
    {
        // - Nome do parâmetro, que existe no sistema
        public string nome { get; set; }
        // - Caso esteja marcado, deve ser utilizado na SQL, caso não, não deve!
        public bool utilizar { get; set; }
        // - Caso seja true, o parâmetro vai ser interno, que não será exibido pra usuário
        public bool interno { get; set; }
    }

    // - Responsável pelos parâmetros de pesquisa do DataSource
    public class ParametrosDataSource
    {
        /// <summary>
        /// Null when not assigned. Each entry's utilizar and interno default to false.
        /// </summary>
        public List<ParametroDataSource> parametros { get; set; }

    }

    // - Classe que armazena os nomes dos parâmetros presentes no DataSource
    // - Essa classe armazena também o parâmetro base que existe no sistema
    public class ParametroDataSource
    {
        // - Nome do parâmetro, que existe no sistema
        public string nome { get; set; }
        // - Model Data Parametro, que informa qual é o modelo do parâmetro, caso ele não seja interno
        public object modelDataParametro { get; set; }
        // - Caso seja informado, vai utilizar qual valor?
        public string valorFixo { get; set; }
        // - Caso esteja marcado, deve ser utilizado na SQL, caso não, não deve!
        public bool utilizar { get; set; }
        // - Caso seja true, o parâmetro vai ser interno, que não será exibido pra usuário
        public bool interno { get; set; }
        // - Caso esteja marcado como true, não serão exibidos filtros com o nome usado na SQL, ele vai usar o valor que ele recebeu.
        //   Caso seja Interno, o parâmetro sempre vai ser usado na clausula WHERE. 
        public bool ocultarNaSQL { get; set; }
        //- Caso não seja interno, armazena qual entidade vai ser usada como parâmetro
        public string entidadeParametro { get; set; }
        // - Armazena o tipo de dado a ser exibido
        public string tipo { get; set; }
    }

    // - Responsável pelos filtros de pesquisa que podem ser feitos pelo usuário
    public class FiltrosPesquisaDataSource
    {
        /// <summary>
        /// Null when not assigned, so an empty filter set and a missing one can look different to
        /// callers.
        /// </summary>
        public List<FiltroPesquisaDataSource> filtros { get; set; }

    }

    /// <summary>
    /// The model and modelDataParametro members are typed as object, so their shape is decided by
    /// whoever fills them.
    /// </summary>
    public class FiltroPesquisaDataSource
    {
        // - Nome do parâmetro que vai ser utilizado na query
        public string nome { get; set; }
        // - Model que informa a maneira que ele vai ser exibido
        public object model { get; set; }
        // - Model Data Parametro, que informa qual é o modelo do parâmetro, caso ele não seja interno
        public object modelDataParametro { get; set; }
        // - Caso seja informado, vai utilizar qual valor?
        public string valorFixo { get; set; }
        // - Tipo de filtro
        public string tipo { get; set; }
    }

    // - Responsável pelos dataSourceAdicionais
    // - Cada DataSource relacionado, pode conter dataSources relacionados a ele também
    //   para conseguir exibí-los na interface, precisa-se armazenar o ID dos mesmos.
    public class DatasourceAdicional
    {
        /// <summary>
        /// Only the identifier of the related data source is kept, not the data source itself.
        /// </summary>
        public string id { get; set; }
    }
}
