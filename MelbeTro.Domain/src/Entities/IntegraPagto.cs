/*
 * Stores one payment record received from an integration, tied to a location and optionally to a
 * card acquirer. The constructor sends its seventeen values through matching setters in order.
 * Only the location id, the amount and the JSON payload are checked; every other value is stored
 * as given. Payment type, method, submethod and status arrive as nullable enums and are kept as
 * nullable ints.
 */
namespace MelbeTro.Domain.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using MelbeTro.Domain.Enuns;
    using MelbeTro.Helpers;
    [DataContract]
    public class IntegraPagto : EntidadeSincro
    {
        /// <summary>
        /// Not set by the constructor; it keeps its default until assigned.
        /// </summary>
        [DataMember]
        public long imp_id { get; set; }

        /// <summary>
        /// Nullable in storage, but SetLoc_id takes a non-nullable long, so the setter can never
        /// store null here.
        /// </summary>
        [DataMember]
        public long? loc_id { get; set; }

        [DataMember]
        public string imp_idintegracao { get; private set; }

        [DataMember]
        public DateTime imp_datainclusao { get; private set; }

        /// <summary>
        /// A null TipoPagamento is kept as null and a set value as its underlying int; the method,
        /// submethod and status codes below follow the same rule.
        /// </summary>
        [DataMember]
        public int? imp_tipopgto { get; private set; }

        [DataMember]
        public int? imp_metodopgto { get; private set; }

        [DataMember]
        public int? imp_submetodopgto { get; private set; }

        [DataMember]
        public int? imp_statuspgto { get; private set; }

        [DataMember]
        public string imp_adquirinte { get; private set; }

        [DataMember]
        public string imp_bandeiracartao { get; private set; }

        [DataMember]
        public string imp_autorizacaonsu { get; private set; }

        [DataMember]
        public string imp_autorizacao { get; private set; }

        [DataMember]
        public decimal imp_valor { get; private set; }

        [DataMember]
        public int? imp_qtdeparcelas { get; private set; }

        /// <summary>
        /// Raw JSON payload, limited to 8000 characters by SetImp_Json.
        /// </summary>
        [DataMember]
        public string imp_json { get; private set; }

        [DataMember]
        public string imp_cnpjlocal { get; private set; }

        [DataMember]
        public string imp_cnpjadquirente { get; private set; }

        /// <summary>
        /// Optional key of the card acquirer; AdquirenteCartao is the matching navigation.
        /// </summary>
        [DataMember]
        public long? adq_id { get; private set; }

        /// <summary>
        /// Fiscal-note payment entries that point to this payment record.
        /// </summary>
        public virtual ICollection<NotaFiscalFormaPgto> NotasFiscaisFormasPgtos { get; set; }

        public virtual Local Local { get; set; }

        public virtual AdquirenteCartao AdquirenteCartao { get; set; }

        protected IntegraPagto() { }

        public IntegraPagto(long idLocal, string idIntegracao, DateTime dataInclusao, TipoPagamento? tipoPagamento, MetodoPagamento? metodoPagamento,
                            SubMetodoPagamento? subMetodoPagamento, StatusPagamento? statusPagamento, string adquirinte, string bandeiraCartao, string autorizacaoNsu,
                            string autorizacao, decimal valor, int? qtdeparcelas, string json, string cnpjlocal, string cnpjAdquirente, long? idAdquirente)
        {
            // The location is set and checked first, so a Guard rejection stops construction
            // before any other value is stored.
            this.SetLoc_id(idLocal);
            this.SetImp_IdIntegracao(idIntegracao);
            this.SetImp_DataInclusao(dataInclusao);
            this.SetImp_TipoPagamento(tipoPagamento);
            this.SetImp_MetodoPagamento(metodoPagamento);
            this.SetImp_SubMetodoPagamento(subMetodoPagamento);
            this.SetImp_StatusPagamento(statusPagamento);
            this.SetImp_Adquirinte(adquirinte);
            this.SetImp_BandeiraCartao(bandeiraCartao);
            this.SetImp_AutorizacaoNsu(autorizacaoNsu);
            this.SetImp_Autorizacao(autorizacao);
            // The amount goes through the greater-than-zero Guard.
            this.SetImp_Valor(valor);
            this.SetImp_QtdeParcelas(qtdeparcelas);
            this.SetImp_Json(json);
            this.SetImp_CnpjLocal(cnpjlocal);
            this.SetImp_CnpjAdquirente(cnpjAdquirente);
            // A null acquirer id is accepted and stored as null.
            this.SetIdAdquirente(idAdquirente);
        }

        public void SetLoc_id(long idLocal)
        {
            // idLocal is checked by Guard.ParaIdValido before it is stored.
            Guard.ParaIdValido(idLocal, "O código do local deve ser informado!");
            this.loc_id = idLocal;
        }

        public void SetImp_IdIntegracao(string idIntegracao)
        {
            this.imp_idintegracao = idIntegracao;
        }

        public void SetImp_DataInclusao(DateTime dataInclusao)
        {
            this.imp_datainclusao = dataInclusao;
        }

        public void SetImp_TipoPagamento(TipoPagamento? tipoPagamento)
        {
            // A nullable enum cast to int? stays null when it has no value, so no default code is
            // assigned.
            this.imp_tipopgto = (int?)tipoPagamento;
        }

        public void SetImp_MetodoPagamento(MetodoPagamento? metodoPagamento)
        {
            this.imp_metodopgto = (int?)metodoPagamento;
        }

        public void SetImp_SubMetodoPagamento(SubMetodoPagamento? subMetodoPagamento)
        {
            this.imp_submetodopgto = (int?)subMetodoPagamento;
        }

        public void SetImp_StatusPagamento(StatusPagamento? statusPagamento)
        {
            this.imp_statuspgto = (int?)statusPagamento;
        }

        public void SetImp_Adquirinte(string adquirinte)
        {
            this.imp_adquirinte = adquirinte;
        }

        public void SetImp_BandeiraCartao(string bandeiraCartao)
        {
            this.imp_bandeiracartao = bandeiraCartao;
        }

        public void SetImp_AutorizacaoNsu(string autorizacaoNsu)
        {
            this.imp_autorizacaonsu = autorizacaoNsu;
        }

        public void SetImp_Autorizacao(string autorizacao)
        {
            this.imp_autorizacao = autorizacao;
        }

        public void SetImp_Valor(decimal valor)
        {
            // valor is handed to Guard.ParaValorValidoMaiorZero with its message before it is
            // assigned.
            Guard.ParaValorValidoMaiorZero(valor, "O Valor do pagamento deve ser maior que 0");
            this.imp_valor = valor;
        }

        public void SetImp_QtdeParcelas(int? qtdeparcelas)
        {
            this.imp_qtdeparcelas = qtdeparcelas;
        }

        public void SetImp_Json(string json)
        {
            // The length Guard runs only for non-empty text, so null and "" are stored without any
            // check.
            if (string.IsNullOrEmpty(json) == false)
            {
                // Example: a 7500-character payload goes to ValidarTamanhoString with the 8000
                // limit, while null skips this call entirely.
                Guard.ValidarTamanhoString(json, 8000, "json imp_json maior que tamanho permitido de 8000 caracters");
            }

            this.imp_json = json;
        }

        public void SetImp_CnpjLocal(string cnpjLocal)
        {
            this.imp_cnpjlocal = cnpjLocal;
        }

        public void SetImp_CnpjAdquirente(string cnpjAdquirente)
        {
            this.imp_cnpjadquirente = cnpjAdquirente;
        }

        public void SetIdAdquirente(long? idAdquirente)
        {
            this.adq_id = idAdquirente;
        }
    }
}
