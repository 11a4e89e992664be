using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Tabela de relatorios que estão cadastro nas bases de dados e que será pesquisado por
    /// front-end.
    /// </summary>
    [DataContract]
    public class RelatorioJasper
    {
        #region Propriedades

        /// <summary>
        /// ID Gerado Automaticamente.
        /// </summary>
        
        [DataMember]
        public int rel_id { get; set; }

        /// <summary>
        /// Armazena o id do grupo Relatorio do Jasper.
        /// </summary>
        
        [DataMember]
        public int grj_id { get; private set; }

        /// <summary>
        /// Nome do Relatório que vai aparecer no front-end, exemplo: "Relatorio de Gado em Estoque".
        /// </summary>
        
        [DataMember]
        public string rel_nome { get; private set; }

        /// <summary>
        /// Descrição do Relatorio Jasper.
        /// </summary>
        
        [DataMember]
        public string rel_descricao { get; private set; }

        /// <summary>
        /// Nome do arquivo que o relatorio será gerado em Jasper.
        /// </summary>
        
        [DataMember]
        public string rel_nomearquivo { get; private set; }

        /// <summary>
        /// Data de cadastro do relatório.
        /// </summary>
        
        [DataMember]
        public DateTime rel_datacadastro { get; private set; }

        /// <summary>
        /// o codigo do produto que será formatado para anexar no final do formulario para indentifica-lo.
        /// </summary>
        
        [DataMember]
        public string rel_codigo { get; private set; }

        /// <summary>
        /// Nome do sistema que aquele relatório faz parte.
        /// </summary>
        public int rel_sistema { get; private set; }

        /// <summary>
        /// Armazena o a informação se o relatorio vai aparecer no list de relatorios.
        /// </summary>
        
        [DataMember]
        public bool rel_mostrarnolist { get; private set; }

        /// <summary>
        /// Armazena a ordem do relatório.
        /// </summary>
        
        [DataMember]
        public int rel_ordem { get; private set; }

        #endregion

        #region Referências

        /// <summary>
        /// Informações do grupo.
        /// </summary>

        public virtual GrupoRelatorioJasper GrupoRelatorioJasper { get; set; }

        /// <summary>
        /// Parametros envolvidos no relatório.
        /// </summary>

        public virtual ICollection<RelatorioParametroJasper> RelatorioParametroJasper { get; set; }

        #endregion

        #region Construtores

        protected RelatorioJasper()
        {
            /* Construtor padrão usado pelo Entity Framework */
        }

        /// <summary>
        /// Name, file name, group id and order are checked. Description and code are not checked.
        /// The Sistema enum is stored as its int value in rel_sistema.
        /// </summary>
        public RelatorioJasper(string nomeRelatorio, string descricaoRelatorio, string nomeArquivo, DateTime dataCadastro,
            int grupoRelatorioId, string codigoRelatorio, bool mostrarNoList, int ordem, Sistema sistemaPertence)
        {
            SetRel_nomeRelatorio(nomeRelatorio);
            SetRel_descricaoRelatorio(descricaoRelatorio);
            SetRel_nomeArquivo(nomeArquivo);
            SetRel_dataCadastro(dataCadastro);
            SetGrj_grupoRelatorioId(grupoRelatorioId);
            SetRel_codigo(codigoRelatorio);
            SetRel_mostrarnolist(mostrarNoList);
            SetRel_ordem(ordem);
            // The cast keeps only the numeric value of the enum, so renumbering Sistema changes
            // what stored rows mean.
            SetRel_sistema((int)sistemaPertence);
        }

        #endregion

        #region Metodos

        public void SetRel_nomeRelatorio(string nomeRelatorio)
        {
            Guard.ParaNullOuEmBranco(nomeRelatorio, "O nome do relatorio do relatorio deve ser informado!");
            rel_nome = nomeRelatorio;
        }

        public void SetRel_descricaoRelatorio(string descricaoRelatorio)
        {
            rel_descricao = descricaoRelatorio;
        }

        public void SetRel_nomeArquivo(string nomeArquivo)
        {
            Guard.ParaNullOuEmBranco(nomeArquivo, "O nome do arquivo do relatorio deve ser informado!");
            rel_nomearquivo = nomeArquivo;
        }

        /// <summary>
        /// The registration date is stored as given, with no check and no time zone conversion.
        /// </summary>
        public void SetRel_dataCadastro(DateTime dataCadastro)
        {
            rel_datacadastro = dataCadastro;
        }

        /// <summary>
        /// The group id is checked with Guard.ParaIdValido before it is stored.
        /// </summary>
        public void SetGrj_grupoRelatorioId(int grupoRelatorioId)
        {
            Guard.ParaIdValido(grupoRelatorioId, "Id do Grupo Relatório é inválido!");
            grj_id = grupoRelatorioId;
        }

        public void SetRel_codigo(string codigoRelatorio)
        {
            rel_codigo = codigoRelatorio;
        }

        public void SetRel_mostrarnolist(bool mostrarNoList)
        {
            rel_mostrarnolist = mostrarNoList;
        }

        /// <summary>
        /// The order is validated with the id check, so it is held to whatever Guard.ParaIdValido
        /// accepts for ids.
        /// </summary>
        public void SetRel_ordem(int ordem)
        {
            Guard.ParaIdValido(ordem, "Ordem do Relatório não informado!");
            rel_ordem = ordem;
        }

        public void SetRel_sistema(int sistemaPertence)
        {
            rel_sistema = sistemaPertence;
        }

        #endregion
    }
}
