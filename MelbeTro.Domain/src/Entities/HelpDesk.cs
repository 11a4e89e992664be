/*
 * Holds one help desk ticket as a data-contract entity, keyed to a local record through loc_id and
 * the Local navigation property. The public constructor checks the local id and the external
 * ticket code, copies the rest of the data, and stores the three enum arguments as plain ints.
 * After construction, every property except hlp_id can change only through its matching Set_
 * method, because their setters are private. Only the external ticket code and the attachment
 * links get a Guard check when set.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Chamado de suporte aberto no help desk externo (Octadesk), guardado com os dados do ticket.
    /// </summary>
    [DataContract]
    public class HelpDesk
    {
        /// <summary>
        /// This is the only property with a public setter, so it can be assigned from outside
        /// without going through a Set_ method.
        /// </summary>
        [DataMember]
        public long hlp_id { get; set; }
        [DataMember]
        public string hlp_idticketoctadesk { get; private set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long usu_id { get; private set; }
        [DataMember]
        public long hlp_numeroticket { get; private set; }
        [DataMember]
        public string hlp_assunto { get; private set; }
        [DataMember]
        public string hlp_canalOrigem { get; private set; }
        [DataMember]
        public string hlp_origemticket { get; private set; }
        [DataMember]
        public string hlp_categoriaassunto { get; private set; }
        [DataMember]
        public string hlp_grupoassunto { get; private set; }
        [DataMember]
        public string hlp_organizacao { get; private set; }
        [DataMember]
        public string hlp_empresaselecionada { get; private set; }
        [DataMember]
        public string hlp_nomeusuario { get; private set; }
        [DataMember]
        public string hlp_emailusuario { get; private set; }
        [DataMember]
        public string hlp_urlpagina { get; private set; }
        [DataMember]
        public string hlp_ambiente { get; private set; }
        /// <summary>
        /// Stored as the int value of a ClassificacaoHelpDesk member; callers must cast it back to
        /// read it as the enum.
        /// </summary>
        [DataMember]
        public int hlp_classificacao { get; private set; }
        /// <summary>
        /// Holds the int value of a StatusHelpDesk member, written by the constructor and by
        /// Set_hlpStatus.
        /// </summary>
        [DataMember]
        public int hlp_status { get; private set; }
        /// <summary>
        /// Holds the int value of a PrioridadeHelpDesk member, written by the constructor and by
        /// Set_hlpPrioridade.
        /// </summary>
        [DataMember]
        public int hlp_prioridade { get; private set; }
        [DataMember]
        public string hlp_descricaoticket { get; private set; }
        [DataMember]
        public string hlp_tituloticket { get; private set; }
        [DataMember]
        public string hlp_telefone { get; private set; }
        [DataMember]
        public DateTime hlp_dataabertura { get; private set; }
        /// <summary>
        /// Nullable, and both the constructor and Set_hlpDataConclusao accept null here.
        /// </summary>
        [DataMember]
        public DateTime? hlp_dataconclusao { get; private set; }
        /// <summary>
        /// Null or empty is stored as given; any other text is length-checked against 8000
        /// characters in Set_hlpLinksanexos.
        /// </summary>
        [DataMember]
        public string hlp_linksanexos { get; private set; }

        /// <summary>
        /// Navigation to the local row that loc_id points at.
        /// </summary>
        public virtual Local Local { get; set; }

        // construtor do EF
        protected HelpDesk()
        {
        }

        /// <summary>
        /// Arguments map one to one onto the properties, but two of them go through setters so they
        /// get the same checks as later updates.
        /// </summary>
        public HelpDesk(string idTicketOctadesk, long idLocal, long numeroTicket, string assunto, string canalOrigem, string origemTicket,
            string categoriaAssunto, string grupoAssunto, string organizacao, string empresaSelecionada, string nomeUsuario, string emailUsuario,
            string urlPagina, string ambiente, ClassificacaoHelpDesk classificacao, StatusHelpDesk status, PrioridadeHelpDesk prioridade,
            string descricaoTicket, string tituloTicket, string telefone, long idUsuario, DateTime dataAbertura, DateTime? dataConclusao,
            string linksAnexos)
        {
            // The local id is checked before any assignment, so the external ticket code is never
            // set if this check throws.
            Guard.ParaIdValido(idLocal, "O local não foi informado!");
            // Routed through the setter so the null-or-blank rule is defined in one place.
            Set_hlpIdTicketOctaDesk(idTicketOctadesk);
            loc_id = idLocal;
            hlp_numeroticket = numeroTicket;
            hlp_assunto = assunto;
            hlp_canalOrigem = canalOrigem;
            hlp_origemticket = origemTicket;
            hlp_categoriaassunto = categoriaAssunto;
            hlp_grupoassunto = grupoAssunto;
            hlp_organizacao = organizacao;
            hlp_empresaselecionada = empresaSelecionada;
            hlp_nomeusuario = nomeUsuario;
            hlp_emailusuario = emailUsuario;
            hlp_urlpagina = urlPagina;
            hlp_ambiente = ambiente;
            // The enum casts keep each member's numeric value, so reordering or renumbering those
            // enums changes what is stored.
            hlp_classificacao = (int)classificacao;
            hlp_status = (int)status;
            hlp_prioridade = (int)prioridade;
            hlp_descricaoticket = descricaoTicket;
            hlp_tituloticket = tituloTicket;
            hlp_telefone = telefone;
            // Unlike idLocal, the user id passes through without any Guard check.
            usu_id = idUsuario;
            hlp_dataabertura = dataAbertura;
            hlp_dataconclusao = dataConclusao;
            // Goes last through the setter so the 8000-character limit applies to the constructor
            // as well.
            Set_hlpLinksanexos(linksAnexos);
        }

        public void Set_hlpAmbiente(string valor)
        {
            hlp_ambiente = valor;
        }

        public void Set_hlpAssunto(string valor)
        {
            hlp_assunto = valor;
        }

        public void Set_hlpCanalOrigem(string valor)
        {
            hlp_canalOrigem = valor;
        }

        public void Set_hlpCategoriaAssunto(string valor)
        {
            hlp_categoriaassunto = valor;
        }

        public void Set_hlpDescricaoTicket(string valor)
        {
            hlp_descricaoticket = valor;
        }

        public void Set_hlpEmailusuario(string valor)
        {
            hlp_emailusuario = valor;
        }

        public void Set_hlpEmpresaSelecionada(string valor)
        {
            hlp_empresaselecionada = valor;
        }

        public void Set_hlpGrupo(string valor)
        {
            hlp_grupoassunto = valor;
        }

        public void Set_hlpNomeUsuario(string valor)
        {
            hlp_nomeusuario = valor;
        }

        public void Set_hlpNumeroTicket(long valor)
        {
            hlp_numeroticket = valor;
        }

        public void Set_hlpOrganizacao(string valor)
        {
            hlp_organizacao = valor;
        }

        public void Set_hlpOrigemTicket(string valor)
        {
            hlp_origemticket = valor;
        }

        public void Set_hlpTelefone(string valor)
        {
            hlp_telefone = valor;
        }

        public void Set_hlpTitulolTicket(string valor)
        {
            hlp_tituloticket = valor;
        }

        public void Set_hlpUrlPagina(string valor)
        {
            hlp_urlpagina = valor;
        }

        /// <summary>
        /// Passing null clears the conclusion date.
        /// </summary>
        public void Set_hlpDataConclusao(DateTime? valor)
        {
            hlp_dataconclusao = valor;
        }

        /// <summary>
        /// The same check runs from the constructor and from any later change of the external code.
        /// </summary>
        public void Set_hlpIdTicketOctaDesk(string idTicketOctadesk)
        {
            Guard.ParaNullOuEmBranco(idTicketOctadesk, "O código do ticket não foi informado!");
            hlp_idticketoctadesk = idTicketOctadesk;
        }

        /// <summary>
        /// Keeps the int copy of the enum in step with hlp_status.
        /// </summary>
        public void Set_hlpStatus(StatusHelpDesk status)
        {
            hlp_status = (int)status;
        }

        public void Set_hlpClassificacao(ClassificacaoHelpDesk classificacao)
        {
            hlp_classificacao = (int)classificacao;
        }

        public void Set_hlpPrioridade(PrioridadeHelpDesk prioridade)
        {
            hlp_prioridade = (int)prioridade;
        }

        /// <summary>
        /// For example, an empty string skips the length check and is stored as empty, while a
        /// 9000-character string is handed to ValidarTamanhoString with the 8000 limit.
        /// </summary>
        public void Set_hlpLinksanexos(string linksAnexos)
        {
            if (!string.IsNullOrEmpty(linksAnexos))
                Guard.ValidarTamanhoString(linksAnexos, 8000, "Os links dos anexos devem ter no máximo 8000 caracteres!");
            hlp_linksanexos = linksAnexos;
        }
    }
}
