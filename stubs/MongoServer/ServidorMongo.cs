// Stand-in for a MongoDB server (none can be had here): a TCP server on the loopback address that answers the
// official driver's wire protocol (the OP_QUERY handshake and OP_MSG commands: hello, insert, find, update, delete,
// aggregate) and keeps the documents in memory, per database and collection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    public class ServidorMongo : IDisposable
    {
        private const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;

        private readonly TcpListener ouvinte;
        private readonly Dictionary<string, List<BsonDocument>> colecoes = new Dictionary<string, List<BsonDocument>>();
        private readonly List<TcpClient> clientes = new List<TcpClient>();
        private int proximaResposta, conexoes;
        private volatile bool parado;

        /// <summary>Listens on 127.0.0.1 at <paramref name="porta"/>.</summary>
        public ServidorMongo(int porta)
        {
            ouvinte = new TcpListener(IPAddress.Loopback, porta);
            ouvinte.Start();
            new Thread(Aceitar) { IsBackground = true, Name = "ServidorMongo" }.Start();
        }

        public void Dispose()
        {
            parado = true;
            ouvinte.Stop();
            lock (clientes)
                foreach (var c in clientes)
                    c.Close();
        }

        private void Aceitar()
        {
            while (!parado)
            {
                TcpClient cliente;
                try { cliente = ouvinte.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (clientes)
                    clientes.Add(cliente);
                new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
            }
        }

        private void Atender(TcpClient cliente)
        {
            int conexao = Interlocked.Increment(ref conexoes);
            try
            {
                var fluxo = cliente.GetStream();
                var leitor = new BinaryReader(fluxo);
                while (!parado)
                {
                    int tamanho = leitor.ReadInt32();
                    int pedido = leitor.ReadInt32();
                    leitor.ReadInt32();
                    int operacao = leitor.ReadInt32();
                    var corpo = new BinaryReader(new MemoryStream(leitor.ReadBytes(tamanho - 16)));
                    if (operacao == OpQuery)
                    {
                        corpo.ReadInt32();
                        string colecao = LerCString(corpo);
                        corpo.ReadInt32();
                        corpo.ReadInt32();
                        var comando = LerDocumento(corpo);
                        var resposta = Executar(colecao.Substring(0, colecao.IndexOf('.')), comando, conexao);
                        Responder(fluxo, pedido, OpReply, e => { e.Write(8); e.Write(0L); e.Write(0); e.Write(1); e.Write(resposta.ToBson()); });
                    }
                    else if (operacao == OpMsg)
                    {
                        uint bandeiras = corpo.ReadUInt32();
                        // A trailing checksum is only skipped and never checked, and replies never
                        // carry one.
                        long fim = corpo.BaseStream.Length - ((bandeiras & 1) != 0 ? 4 : 0);
                        BsonDocument comando = null;
                        var secoes = new List<KeyValuePair<string, BsonArray>>();
                        while (corpo.BaseStream.Position < fim)
                        {
                            if (corpo.ReadByte() == 0)
                                comando = LerDocumento(corpo);
                            else
                            {
                                long limite = corpo.BaseStream.Position + corpo.ReadInt32();
                                string nome = LerCString(corpo);
                                var documentos = new BsonArray();
                                while (corpo.BaseStream.Position < limite)
                                    documentos.Add(LerDocumento(corpo));
                                secoes.Add(new KeyValuePair<string, BsonArray>(nome, documentos));
                            }
                        }
                        foreach (var s in secoes)
                            comando[s.Key] = s.Value;
                        var resposta = Executar(comando.GetValue("$db", "admin").AsString, comando, conexao);
                        if ((bandeiras & 2) == 0)
                            Responder(fluxo, pedido, OpMsg, e => { e.Write(0u); e.Write((byte)0); e.Write(resposta.ToBson()); });
                    }
                    else
                        throw new NotSupportedException("Operação do protocolo não suportada: " + operacao);
                }
            }
            catch (Exception)
            {
                // The driver closed the connection, or the server is stopping.
            }
            finally
            {
                cliente.Close();
            }
        }

        private void Responder(NetworkStream fluxo, int pedido, int operacao, Action<BinaryWriter> escrever)
        {
            var corpo = new MemoryStream();
            escrever(new BinaryWriter(corpo));
            var mensagem = new BinaryWriter(new MemoryStream());
            mensagem.Write(16 + (int)corpo.Length);
            mensagem.Write(Interlocked.Increment(ref proximaResposta));
            mensagem.Write(pedido);
            mensagem.Write(operacao);
            mensagem.Write(corpo.ToArray());
            var bytes = ((MemoryStream)mensagem.BaseStream).ToArray();
            fluxo.Write(bytes, 0, bytes.Length);
        }

        private static string LerCString(BinaryReader leitor)
        {
            var bytes = new List<byte>();
            byte b;
            while ((b = leitor.ReadByte()) != 0)
                bytes.Add(b);
            return System.Text.Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static BsonDocument LerDocumento(BinaryReader leitor)
        {
            int tamanho = leitor.ReadInt32();
            leitor.BaseStream.Position -= 4;
            return BsonSerializer.Deserialize<BsonDocument>(leitor.ReadBytes(tamanho));
        }

        // ---------------------------------------------------------------- commands

        private BsonDocument Executar(string banco, BsonDocument comando, int conexao)
        {
            string nome = comando.GetElement(0).Name;
            try
            {
                lock (colecoes)
                {
                    switch (nome.ToLowerInvariant())
                    {
                        case "hello":
                        case "ismaster":
                            return new BsonDocument
                            {
                                { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
                                { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48000000 }, { "maxWriteBatchSize", 100000 },
                                { "localTime", DateTime.UtcNow }, { "connectionId", conexao },
                                { "minWireVersion", 0 }, { "maxWireVersion", 8 }, { "readOnly", false }, { "ok", 1.0 }
                            };
                        case "insert":
                            {
                                var colecao = Colecao(banco + "." + comando[0].AsString);
                                var documentos = comando["documents"].AsBsonArray;
                                // Nothing checks that _id is unique, so a repeated _id is stored
                                // again, where the server refuses it with a duplicate key write
                                // error.
                                foreach (BsonDocument d in documentos)
                                {
                                    if (!d.Contains("_id"))
                                        d.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                                    colecao.Add(d);
                                }
                                return new BsonDocument { { "n", documentos.Count }, { "ok", 1.0 } };
                            }
                        case "find":
                            {
                                var resultado = Colecao(banco + "." + comando[0].AsString)
                                    .Where(d => Filtro.Atende(d, comando.GetValue("filter", new BsonDocument()).AsBsonDocument));
                                if (comando.Contains("sort"))
                                    resultado = Ordenar(resultado, comando["sort"].AsBsonDocument);
                                if (comando.Contains("skip"))
                                    resultado = resultado.Skip(comando["skip"].ToInt32());
                                if (comando.Contains("limit") && comando["limit"].ToInt32() != 0)
                                    resultado = resultado.Take(Math.Abs(comando["limit"].ToInt32()));
                                // All matches go back in the first batch with cursor id 0, so
                                // getMore is never needed. The server splits large results into
                                // batches and keeps a cursor open. A projection in the command is
                                // ignored here.
                                return Cursor(banco + "." + comando[0].AsString, resultado);
                            }
                        case "aggregate":
                            {
                                IEnumerable<BsonDocument> resultado = Colecao(banco + "." + comando[0].AsString);
                                foreach (BsonDocument etapa in comando["pipeline"].AsBsonArray)
                                {
                                    var operador = etapa.GetElement(0);
                                    switch (operador.Name)
                                    {
                                        // Only $match, $sort, $skip and $limit are run. Any other
                                        // stage ends in an error reply, though the server supports
                                        // many more.
                                        case "$match": resultado = resultado.Where(d => Filtro.Atende(d, operador.Value.AsBsonDocument)).ToList(); break;
                                        case "$sort": resultado = Ordenar(resultado, operador.Value.AsBsonDocument).ToList(); break;
                                        case "$skip": resultado = resultado.Skip(operador.Value.ToInt32()).ToList(); break;
                                        case "$limit": resultado = resultado.Take(operador.Value.ToInt32()).ToList(); break;
                                        default: throw new NotSupportedException("Etapa de agregação não suportada: " + operador.Name);
                                    }
                                }
                                return Cursor(banco + "." + comando[0].AsString, resultado);
                            }
                        case "update":
                            {
                                var colecao = Colecao(banco + "." + comando[0].AsString);
                                int encontrados = 0, alterados = 0;
                                var inseridos = new BsonArray();
                                foreach (BsonDocument alteracao in comando["updates"].AsBsonArray)
                                {
                                    var filtro = alteracao["q"].AsBsonDocument;
                                    var novo = alteracao["u"].AsBsonDocument;
                                    var alvos = colecao.Where(d => Filtro.Atende(d, filtro)).ToList();
                                    if (!alteracao.GetValue("multi", false).ToBoolean())
                                        alvos = alvos.Take(1).ToList();
                                    foreach (var alvo in alvos)
                                    {
                                        encontrados++;
                                        var resultado = Alterar(alvo, novo);
                                        if (!resultado.Equals(alvo))
                                        {
                                            colecao[colecao.IndexOf(alvo)] = resultado;
                                            alterados++;
                                        }
                                    }
                                    if (alvos.Count == 0 && alteracao.GetValue("upsert", false).ToBoolean())
                                    {
                                        // An upsert starts from an empty document and takes only
                                        // _id from the filter. The server also copies the filter's
                                        // other equality fields into the new document.
                                        var documento = Alterar(new BsonDocument(), novo);
                                        if (!documento.Contains("_id"))
                                            documento.InsertAt(0, new BsonElement("_id", filtro.GetValue("_id", ObjectId.GenerateNewId())));
                                        colecao.Add(documento);
                                        inseridos.Add(new BsonDocument { { "index", inseridos.Count }, { "_id", documento["_id"] } });
                                    }
                                }
                                var retorno = new BsonDocument { { "n", encontrados + inseridos.Count }, { "nModified", alterados }, { "ok", 1.0 } };
                                if (inseridos.Count > 0)
                                    retorno["upserted"] = inseridos;
                                return retorno;
                            }
                        case "delete":
                            {
                                var colecao = Colecao(banco + "." + comando[0].AsString);
                                int removidos = 0;
                                foreach (BsonDocument exclusao in comando["deletes"].AsBsonArray)
                                {
                                    var alvos = colecao.Where(d => Filtro.Atende(d, exclusao["q"].AsBsonDocument)).ToList();
                                    if (exclusao.GetValue("limit", 0).ToInt32() == 1)
                                        alvos = alvos.Take(1).ToList();
                                    foreach (var alvo in alvos)
                                        colecao.Remove(alvo);
                                    removidos += alvos.Count;
                                }
                                return new BsonDocument { { "n", removidos }, { "ok", 1.0 } };
                            }
                        case "drop":
                            colecoes.Remove(banco + "." + comando[0].AsString);
                            return new BsonDocument("ok", 1.0);
                        // Unknown command names also get an ok reply, where the server answers
                        // with a command-not-found error.
                        default:
                            // Session, monitoring and other housekeeping commands need no work here.
                            return new BsonDocument("ok", 1.0);
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure gets code 2 whatever its cause, unlike the server's specific error
                // codes.
                return new BsonDocument { { "ok", 0.0 }, { "errmsg", e.Message }, { "code", 2 } };
            }
        }

        private List<BsonDocument> Colecao(string nome)
        {
            List<BsonDocument> colecao;
            if (!colecoes.TryGetValue(nome, out colecao))
                colecoes[nome] = colecao = new List<BsonDocument>();
            return colecao;
        }

        private static BsonDocument Cursor(string ns, IEnumerable<BsonDocument> documentos)
        {
            var lote = new BsonArray(documentos.Select(d => d.DeepClone()));
            return new BsonDocument
            {
                { "cursor", new BsonDocument { { "firstBatch", lote }, { "id", 0L }, { "ns", ns } } },
                { "ok", 1.0 }
            };
        }

        private static IEnumerable<BsonDocument> Ordenar(IEnumerable<BsonDocument> documentos, BsonDocument ordem)
        {
            IOrderedEnumerable<BsonDocument> ordenado = null;
            foreach (var campo in ordem)
            {
                Func<BsonDocument, BsonValue> chave = d => Filtro.Valor(d, campo.Name) ?? BsonNull.Value;
                bool crescente = campo.Value.ToInt32() >= 0;
                ordenado = ordenado == null
                    ? (crescente ? documentos.OrderBy(chave) : documentos.OrderByDescending(chave))
                    : (crescente ? ordenado.ThenBy(chave) : ordenado.ThenByDescending(chave));
            }
            return ordenado ?? documentos;
        }

        /// <summary>A replacement document takes the place of the old one (keeping its _id); $set, $unset and $inc change fields.</summary>
        private static BsonDocument Alterar(BsonDocument atual, BsonDocument alteracao)
        {
            if (alteracao.ElementCount == 0 || !alteracao.GetElement(0).Name.StartsWith("$"))
            {
                var novo = alteracao.DeepClone().AsBsonDocument;
                if (atual.Contains("_id"))
                {
                    if (novo.Contains("_id") && !novo["_id"].Equals(atual["_id"]))
                        throw new InvalidOperationException("O campo _id não pode ser alterado.");
                    novo.Remove("_id");
                    novo.InsertAt(0, new BsonElement("_id", atual["_id"]));
                }
                return novo;
            }
            var resultado = atual.DeepClone().AsBsonDocument;
            foreach (var operador in alteracao)
                foreach (var campo in operador.Value.AsBsonDocument)
                {
                    switch (operador.Name)
                    {
                        // Field names are used as they stand, so a dotted name such as "a.b"
                        // becomes one top-level field here, while the server treats it as a path
                        // into a nested document.
                        case "$set": resultado[campo.Name] = campo.Value; break;
                        case "$unset": resultado.Remove(campo.Name); break;
                        // The sum is always stored as a double, whereas the server keeps an int32
                        // or int64 result when both numbers are integers.
                        case "$inc": resultado[campo.Name] = resultado.GetValue(campo.Name, 0).ToDouble() + campo.Value.ToDouble(); break;
                        default: throw new NotSupportedException("Operador de alteração não suportado: " + operador.Name);
                    }
                }
            return resultado;
        }
    }
}
