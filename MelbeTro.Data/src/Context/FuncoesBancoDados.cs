using System.IO;

namespace MelbeTro.Data.Context
{
    /// <summary>
    /// Cria no banco as funções que o SQL da aplicação chama (FuncoesBancoDados.sql, recurso deste assembly);
    /// chamado logo depois de criar o banco a partir do modelo. Pode ser chamado de novo: as funções são substituídas.
    /// </summary>
    public static class FuncoesBancoDados
    {
        public static void Criar(MelbeTroContext contexto)
        {
            using (var script = new StreamReader(typeof(FuncoesBancoDados).Assembly.GetManifestResourceStream("MelbeTro.Data.Context.FuncoesBancoDados.sql")))
            {
                contexto.Database.ExecuteSqlCommand(script.ReadToEnd());
            }
        }
    }
}
