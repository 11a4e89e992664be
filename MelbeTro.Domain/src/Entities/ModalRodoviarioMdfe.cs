/*
 * Models an electronic freight manifest (ManifestoDocFiscalEletronico) and the rows attached to
 * it. These cover road-modal data with its contracting parties and drivers, predominant cargo,
 * loading municipalities, insurance, events and referenced documents. Child rows point at their
 * parent by id: most carry mdf_id, while contracting parties and drivers carry rod_id, so they
 * belong to a road-modal row rather than directly to the manifest. Each class has only a protected
 * constructor, and apart from keys, navigation properties and apl_id, every data field has a
 * private setter.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// A contracting party of the road-modal data, holding a cpf/cnpj string, a name and a separate
    /// foreign-id field. Its rod_id ties it to ModalRodoviarioMdfe, not to the manifest directly.
    /// </summary>
    [DataContract]
    public class ContratanteMdfe
    {
        [DataMember]
        public Int64 con_id { get; set; }
        [DataMember]
        public Int64 rod_id { get; private set; }
        [DataMember]
        public string con_cpfcnpj { get; private set; }
        [DataMember]
        public string con_nome { get; private set; }
        [DataMember]
        public string con_idestrangeiro { get; private set; }
        public virtual ModalRodoviarioMdfe ModalRodoviarioMdfe { get; set; }
        protected ContratanteMdfe() { }
    }

    /// <summary>
    /// Road-modal block of one manifest (mdf_id) and one vehicle (vei_id), with RNTRC, CIOT and
    /// CIOT-document strings. It owns the contracting parties, drivers and InfoPagtoMdfe entries
    /// that carry its rod_id. The manifest class has no navigation property to this type, so a
    /// manifest's road-modal row is reached through mdf_id.
    /// </summary>
    [DataContract]
    public class ModalRodoviarioMdfe
    {
        [DataMember]
        public Int64 rod_id { get; set; }
        [DataMember]
        public Int64 mdf_id { get; private set; }
        [DataMember]
        public Int64 vei_id { get; private set; }
        [DataMember]
        public string rod_rntrc { get; private set; }
        [DataMember]
        public string rod_ciot { get; private set; }
        [DataMember]
        public string rod_cpfcnpjciot { get; private set; }
        public virtual ManifestoDocFiscalEletronico ManifestoDocFiscalEletronico { get; set; }
        public virtual Veiculo Veiculo { get; set; }
        public virtual ICollection<ContratanteMdfe> ContratanteMdfe { get; set; }
        public virtual ICollection<MotoristasMdfe> MotoristasMdfe { get; set; }
        public virtual ICollection<InfoPagtoMdfe> InfoPagtoMdfe { get; set; }
        protected ModalRodoviarioMdfe() { }
    }

    /// <summary>
    /// Predominant-cargo data for a manifest: an int cargo kind, a description, EAN and NCM codes,
    /// and load and unload points given by CEP plus optional decimal latitude and longitude. Like
    /// the road-modal block, it links to the manifest only from this side.
    /// </summary>
    [DataContract]
    public class ProdutoPredominanteMdfe
    {
        [DataMember]
        public Int64 pme_id { get; set; }
        [DataMember]
        public Int64 mdf_id { get; private set; }
        [DataMember]
        public int pme_tipocarga { get; private set; }
        [DataMember]
        public string pme_descricao { get; private set; }
        [DataMember]
        public string pme_ean { get; private set; }
        [DataMember]
        public string pme_ncm { get; private set; }
        [DataMember]
        public string pme_cepcarrega { get; private set; }
        [DataMember]
        public decimal? pme_latitudecarrega { get; private set; }
        [DataMember]
        public decimal? pme_longetudecarrega { get; private set; }
        [DataMember]
        public string pme_cepdescarrega { get; private set; }
        [DataMember]
        public decimal? pme_latitudedescarrega { get; private set; }
        [DataMember]
        public decimal? pme_longetudedescarrega { get; private set; }
        public virtual ManifestoDocFiscalEletronico ManifestoDocFiscalEletronico { get; set; }
        protected ProdutoPredominanteMdfe() { }
    }

    /// <summary>
    /// One loading municipality of a manifest, pairing mdf_id with a Cidade through the int cid_id.
    /// </summary>
    [DataContract]
    public class MunicipioCarregaMdfe
    {
        [DataMember]
        public Int64 mca_id { get; set; }
        [DataMember]
        public Int64 mdf_id { get; private set; }
        [DataMember]
        public int cid_id { get; private set; }
        public virtual ManifestoDocFiscalEletronico ManifestoDocFiscalEletronico { get; set; }
        public virtual Cidade Cidade { get; set; }
        protected MunicipioCarregaMdfe() { }
    }

    /// <summary>
    /// A driver (a Funcionario, through fun_id) listed on a road-modal row. The nullable evm_id,
    /// when set, ties the driver to the EventosMdfe entry that lists it, so a driver row can exist
    /// without any event.
    /// </summary>
    [DataContract]
    public class MotoristasMdfe
    {
        [DataMember]
        public Int64 mot_id { get; set; }
        [DataMember]
        public Int64 fun_id { get; private set; }
        [DataMember]
        public Int64? evm_id { get; private set; }
        [DataMember]
        public Int64 rod_id { get; private set; }
        public virtual Funcionario Funcionario { get; set; }
        public virtual ModalRodoviarioMdfe ModalRodoviarioMdfe { get; set; }
        public virtual EventosMdfe EventosMdfe { get; set; }
        protected MotoristasMdfe() { }
    }

    /// <summary>
    /// An insurance entry of a manifest, numbered by seg_sequencia, with the responsible party, the
    /// insurer, and the policy and endorsement numbers.
    /// </summary>
    [DataContract]
    public class SeguroMdfe
    {
        [DataMember]
        public Int64 seg_id { get; set; }
        [DataMember]
        public Int64 mdf_id { get; private set; }
        [DataMember]
        public int seg_sequencia { get; private set; }
        [DataMember]
        public int seg_responsavel { get; private set; }
        [DataMember]
        public string seg_cpfcnpjresponsavel { get; private set; }
        [DataMember]
        public string seg_nomeseguradora { get; private set; }
        [DataMember]
        public string seg_cnpjseguradora { get; private set; }
        [DataMember]
        public string seg_numeroapolice { get; private set; }
        [DataMember]
        public string seg_numeroaverbacao { get; private set; }
        /// <summary>
        /// apl_id and seguroapolice have public setters and no DataMember, so data contract
        /// serialization skips them and any code can reassign the optional policy link.
        /// </summary>
        public Int64? apl_id { get; set; }
        public virtual SeguroApolice seguroapolice { get; set; }
        public virtual ManifestoDocFiscalEletronico ManifestoDocFiscalEletronico { get; set; }
        protected SeguroMdfe() { }
    }

    /// <summary>
    /// An event recorded against a manifest, with type, text, sequence, send and processing times,
    /// and protocol. Both times are non-nullable, so an unassigned one reads as DateTime.MinValue.
    /// Its MotoristasMdfe collection gathers the drivers whose evm_id points here.
    /// </summary>
    [DataContract]
    public class EventosMdfe
    {
        [DataMember]
        public Int64 evm_id { get; set; }
        [DataMember]
        public Int64 mdf_id { get; private set; }
        [DataMember]
        public int evm_tipoevento { get; private set; }
        [DataMember]
        public string evm_texto { get; private set; }
        [DataMember]
        public int evm_sequencia { get; private set; }
        [DataMember]
        public DateTime evm_dataenvio { get; private set; }
        [DataMember]
        public DateTime evm_dataprocessamento { get; private set; }
        [DataMember]
        public string evm_protocolo { get; private set; }
        public virtual ManifestoDocFiscalEletronico ManifestoDocFiscalEletronico { get; set; }
        public virtual ICollection<MotoristasMdfe> MotoristasMdfe { get; set; }
        protected EventosMdfe() { }
    }

    /// <summary>
    /// A fiscal document referenced by a manifest, with its model, access key, total value, gross
    /// weight, an int sequence and the Cidade given by cid_id.
    /// </summary>
    [DataContract]
    public class DocReferenciadoMdfe
    {
        [DataMember]
        public Int64 doc_id { get; set; }
        [DataMember]
        public Int64 mdf_id { get; private set; }
        [DataMember]
        public int cid_id { get; private set; }
        [DataMember]
        public string doc_modelodoc { get; private set; }
        [DataMember]
        public string doc_chaveacesso { get; private set; }
        [DataMember]
        public decimal doc_valortotal { get; private set; }
        [DataMember]
        public decimal doc_pesobruto { get; private set; }
        [DataMember]
        public int doc_sequencia { get; private set; }
        public virtual ManifestoDocFiscalEletronico ManifestoDocFiscalEletronico { get; set; }
        public virtual Cidade Cidade { get; set; }
        protected DocReferenciadoMdfe() { }
    }

    /// <summary>
    /// Root of the manifest, holding the issuing location and fiscal series, series number, model,
    /// environment, status, number and access key. It also holds the return code, protocol and
    /// reason, the emitter and modal kinds, start and end states, end municipality code, extra
    /// texts and weight unit. Its collections cover events, referenced documents, insurance,
    /// loading municipalities, route (PercursoMdfe) and SeguroAverbacao rows.
    /// </summary>
    [DataContract]
    public class ManifestoDocFiscalEletronico
    {
        [DataMember]
        public Int64 mdf_id { get; set; }
        [DataMember]
        public Int64 loc_id { get; private set; }
        [DataMember]
        public Int64 ser_id { get; private set; }
        [DataMember]
        public int mdf_serie { get; private set; }
        [DataMember]
        public string mdf_modelo { get; private set; }
        [DataMember]
        public int mdf_ambiente { get; private set; }
        [DataMember]
        public int mdf_status { get; private set; }
        [DataMember]
        public DateTime mdf_datainclusao { get; private set; }
        [DataMember]
        public DateTime mdf_dataemissao { get; private set; }
        [DataMember]
        public long mdf_numero { get; private set; }
        [DataMember]
        public string mdf_chavemdfe { get; private set; }
        [DataMember]
        public int mdf_cstat { get; private set; }
        [DataMember]
        public string mdf_protocolomdfe { get; private set; }
        [DataMember]
        public string mdf_xmotivo { get; private set; }
        [DataMember]
        public int mdf_tipoemitente { get; private set; }
        [DataMember]
        public int mdf_tipomodal { get; private set; }
        [DataMember]
        public string mdf_ufinicio { get; private set; }
        [DataMember]
        public string mdf_uffim { get; private set; }
        [DataMember]
        public string mdf_ibgemunfim { get; private set; }
        [DataMember]
        public string mdf_infadicionalfisco { get; private set; }
        [DataMember]
        public string mdf_infcomplentar { get; private set; }
        [DataMember]
        public int mdf_unidadepeso { get; private set; }
        public virtual Local Local { get; set; }
        public virtual SerieFiscal SerieFiscal { get; set; }
        public virtual ICollection<EventosMdfe> EventosMdfe { get; set; }
        public virtual ICollection<DocReferenciadoMdfe> DocReferenciadoMdfe { get; set; }
        public virtual ICollection<SeguroMdfe> SeguroMdfe { get; set; }
        public virtual ICollection<MunicipioCarregaMdfe> MunicipioCarregaMdfe { get; set; }
        public virtual ICollection<PercursoMdfe> PercursoMdfe { get; set; }
        public virtual ICollection<SeguroAverbacao> SeguroAverbacao { get; set; }
        protected ManifestoDocFiscalEletronico() { }
    }
}
