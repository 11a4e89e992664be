using System;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// NF-e event record. There is no DataContract, so it is not serialized as a data contract like
    /// the other entities.
    /// </summary>
    public class EventosNfe : EntidadeSincro
    {
        public Int64 evt_id { get; set; }

        public string evt_chavenfe { get; private set; }

        public Int32 evt_tipoevento { get; private set; }

        public DateTime evt_dataenvio { get; private set; }

        public Int32 evt_sequencia { get; private set; }

        public string evt_texto { get; private set; }

        public DateTime evt_dataprocessamento { get; private set; }

        public string evt_protocolo { get; private set; }
        
        
        //Mapeamentos entity
        protected EventosNfe() { }

        //Método construtor.
        public EventosNfe(string chaveNfe, TipoRecepcaoEvento tipoEvento, DateTime dataEnvio,
           Int32 sequenciaEvento, string correcaoOuJustificativa, DateTime dataProcessamento, string numeroProtocolo)
        {
            SetEvt_ChaveNfe(chaveNfe);
            SetEvt_TipoEvento(tipoEvento);
            SetEvt_DataEnvo(dataEnvio);
            SetEvt_SequenciaEvento(sequenciaEvento);
            SetEvt_Texto(correcaoOuJustificativa);
            SetEvt_DataProcessamento(dataProcessamento);
            SetEvt_Protocolo(numeroProtocolo);
        }

        //Atribui a Chave da NF-e.
        public void SetEvt_ChaveNfe(string chaveNfe)
        {
            // Checks the chave in three steps that must stay in this order: presence, then exactly
            // 44 characters, then the check digit.
            Guard.ParaNullOuEmBrancoMensagemPadrao(chaveNfe, "Chave da NF-e");
            Guard.ValidarTamanhoString(chaveNfe, 44, 44, "A chave da NF-e deve conter 44 caracteres.");
            // The check digit is verified only after the length check, so this call always
            // receives 44 characters.
            Guard.VerificarDvChaveNfe(chaveNfe);
            this.evt_chavenfe = chaveNfe;
        }


        //Método responsavel por atribuir o "Tipo" do evento
        public void SetEvt_TipoEvento(TipoRecepcaoEvento tipoEvento)
        {
            // Stored as the enum's integer value, so renumbering TipoRecepcaoEvento changes the meaning
            // of saved rows.
            this.evt_tipoevento = (int)tipoEvento;
        }

        //Método responsavel por atribuir a "Data" de envio.
        public void SetEvt_DataEnvo(DateTime dataEnvio)
        {
            this.evt_dataenvio = dataEnvio;
        }

        //Método responsavel por atribuir a "sequencia" do evento.
        public void SetEvt_SequenciaEvento(Int32 sequencia)
        {
            // The sequence must be greater than 0. Zero and negative values throw.
            Guard.ParaValorPositivo(sequencia, "A sequencia do evento deve ser informada e o valor dever ser maior que 0.");
            this.evt_sequencia = sequencia;
        }

        //Método responsavel por atribuir o "Texto"
        public void SetEvt_Texto(string texto)
        {
            // Correction or justification text. Null is accepted here.
            this.evt_texto = texto;
        }

        //Método responsavel por atribuir a "Data" do processamento.
        public void SetEvt_DataProcessamento(DateTime dataProcessamento)
        {
            this.evt_dataprocessamento = dataProcessamento;
        }

        //Método responsavel por atribuir o "Numero do Protocolo"
        public void SetEvt_Protocolo(string numeroProtocolo)
        {
            // A protocol number is required, so an event can only be built after a protocol
            // exists.
            Guard.ParaNullOuEmBrancoMensagemPadrao(numeroProtocolo, "Número do Protocolo");
            this.evt_protocolo = numeroProtocolo;
        }
    }
}
