using System;
using MongoDB.Bson;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Metadata for an uploaded attachment, stored in MongoDB, with optional inline content.
    /// </summary>
    public class Anexos : MongoEntityBase
    {
        /// <summary>
        /// Empresa do anexo
        /// </summary>
        public long emp_id { get; set; }

        /// <summary>
        /// EntidadeId pode ser CapId = cap.id (não o código da pessoa)
        /// </summary>
        public long entidadeId { get; set; }

        /// <summary>
        /// Tipo do anexo
        /// </summary>
        public long tpa_id { get; set; }

        /// <summary>
        /// Id do usuário que fez o upload
        /// </summary>
        public long usu_id { get; set; }

        /// <summary>
        /// Nome Final de armazenamento com extensão
        /// </summary>
        public string nomeArquivo { get; set; }

        /// <summary>
        /// Nome original informado pelo usuário
        /// </summary>
        public string nomeOriginal { get; set; }

        /// <summary>
        /// MIME Type 
        /// Ex: "application/pdf"
        /// </summary>
        public string mimeType { get; set; }

        /// <summary>
        /// Data do Upload
        /// </summary>
        public DateTime dataUpload { get; set; }

        /// <summary>
        /// Tamanho em bytes do arquivo
        /// </summary>
        public long tamanho { get; set; }

        /// <summary>
        /// Hash do conteúdo
        /// </summary>
        public string hash { get; set; }

        /// <summary>
        /// Tipo de armazenamento
        /// </summary>
        public string storageTipo { get; set; }

        /// <summary>
        /// Basicamente o ID do arquivo onde está armazenado
        /// </summary>
        public string storageKey { get; set; }

        /// <summary>
        /// The raw file bytes. Nothing in this class keeps tamanho or hash in step with this array;
        /// each is set on its own.
        /// </summary>
        public byte[] conteudo { get; set; }
    }
}
