/*
 * Records one run of a report: run id, company, location, report name, issue time, parameters, and
 * optionally the render time and an exception text. The constructor calls each setter in order.
 * Location, report name, issue time and parameters are checked by Guard calls, while run id,
 * company, render time and exception are stored as given.
 */
namespace MelbeTro.Domain.Entities
{
    using System;
    using System.Runtime.Serialization;

    using MelbeTro.Helpers;

    [DataContract]
    public class RelatorioLogExecucao
    {
        /// <summary>
        /// Public setter, unlike the other values, so the run id can be changed after construction.
        /// </summary>
        [DataMember]
        public Guid rel_execucaoid { get; set; }

        [DataMember]
        public int rel_empresa { get; private set; }

        [DataMember]
        public long rel_local { get; private set; }

        [DataMember]
        public string rel_relatorio { get; private set; }

        /// <summary>
        /// Issue date and time kept as a string, not as a DateTime.
        /// </summary>
        [DataMember]
        public string rel_datahoraemissao { get; private set; }

        [DataMember]
        public string rel_parametros { get; private set; }

        [DataMember]
        public int? rel_temporenderizacao { get; private set; }

        [DataMember]
        public string rel_exception { get; private set; }

        protected RelatorioLogExecucao() { }

        /// <summary>
        /// The last two parameters default to null, so a caller can log a run without a render time
        /// or an exception, for example a run that has not finished rendering.
        /// </summary>
        public RelatorioLogExecucao(
                                    Guid execucaoid,
                                    int empresa, 
                                    long local, 
                                    string relatorio, 
                                    string datahoraemissao, 
                                    string parametros, 
                                    int? temporenderizacao = null,
                                    string exception = null)
        {
            // The run id is set first, with no check; a Guid.Empty id is stored as given.
            this.SetRel_execucaoid(execucaoid);
            this.SetRel_empresa(empresa);
            this.SetRel_local(local);
            this.SetRel_relatorio(relatorio);
            this.SetRel_datahoraemissao(datahoraemissao);
            this.SetRel_parametros(parametros);
            this.SetRel_temporenderizacao(temporenderizacao);
            this.SetRel_exception(exception);
        }

        public void SetRel_execucaoid(Guid execucaoid)
        {
            this.rel_execucaoid = execucaoid;
        }

        public void SetRel_empresa(int empresa)
        {
            // No Guard runs for the company id, so 0 is stored as given.
            this.rel_empresa = empresa;
        }

        public void SetRel_local(long local)
        {
            // Local goes to the positive-and-greater-than-zero Guard, for example 0 or -1 is
            // passed to that check before anything is stored.
            Guard.ParaValorPositivoMaiorZero(local, "O campo linha do relatorio deve ser informado e maior que ZERO!");
            this.rel_local = local;
        }

        public void SetRel_relatorio(string relatorio)
        {
            // Null, empty or whitespace names all go to the same Guard call; the issue-time and
            // parameter setters below use the same call and message.
            Guard.ParaNullOuEmBranco(relatorio, "O campo label do relatorio deve ser informado!");
            this.rel_relatorio = relatorio;
        }

        public void SetRel_datahoraemissao(string datahoraemissao)
        {
            Guard.ParaNullOuEmBranco(datahoraemissao, "O campo label do relatorio deve ser informado!");
            this.rel_datahoraemissao = datahoraemissao;
        }

        public void SetRel_parametros(string parametros)
        {
            Guard.ParaNullOuEmBranco(parametros, "O campo label do relatorio deve ser informado!");
            this.rel_parametros = parametros;
        }

        public void SetRel_temporenderizacao(int? temporenderizacao)
        {
            // Null means no render time was recorded.
            this.rel_temporenderizacao = temporenderizacao;
        }

        public void SetRel_exception(string exception)
        {
            // Null means no exception text was recorded.
            this.rel_exception = exception;
        }
    }
}
