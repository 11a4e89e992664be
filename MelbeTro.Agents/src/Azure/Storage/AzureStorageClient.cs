/*
 * Uploads a byte array as a block blob, named by the caller, into the container fixed at
 * construction. A new storage connection is built on each call.
 */
using System;
using System.IO;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace MelbeTro.Agents.Azure.Storage
{
    public class AzureStorageClient
    {
        private const string _accountKey = "YOUR_ACCOUNT_KEY";
        public string nomeContainer { get; private set; }

        public AzureStorageClient(string _nomeContainer)
        {
            nomeContainer = _nomeContainer;
        }

        public bool UploadParaBlobStorage(byte[] conteudoArquivo, string nomeArquivo)
        {
            try
            {
                CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse("DefaultEndpointsProtocol=https;AccountName=examplestorageaccount;AccountKey=YOUR_ACCOUNT_KEY");
                CloudBlobClient client = cloudStorageAccount.CreateCloudBlobClient();
                CloudBlobContainer container = client.GetContainerReference(nomeContainer);
                // Getting these references makes no service call. The container must already
                // exist, and an existing blob with the same name is overwritten.
                CloudBlockBlob msgBlock = container.GetBlockBlobReference(nomeArquivo);

                MemoryStream _serializacao = new MemoryStream();

                _serializacao.Write(conteudoArquivo, 0, conteudoArquivo.Length);
                // Writing leaves the stream position at the end, so it is rewound to let
                // UploadFromStream read the whole array.
                _serializacao.Seek(0, SeekOrigin.Begin);

                msgBlock.UploadFromStream(_serializacao);

                // Failures propagate as exceptions, so this method never returns false.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
