/*
 * Declares database-level operations: creating, updating, cleaning and checking the database,
 * running raw SQL, and listing update and default scripts.
 */
namespace Client.Infrastructure.Interfaces;

public interface IDatabaseClient
{
    Task<bool> AtualizaDataBaseAsync();
    Task CleanDataBase();
    /// <summary>
    /// Returns the query result as a string; sThread is optional and defaults to empty.
    /// </summary>
    Task<string> ExecGetQueryAsync(string query, string sThread = "");
    Task<string> ExecGetQueryBDCorrompidoAsync(string sTabela, string sThread);
    Task<int> ExecNonQueryAsync(string sql, string sThread = "");
    Task GerarDataBaseAsync();
    Task<List<string>> GetScriptDatabaseUpdateAsync();
    Task<List<string>> GetScriptsDatabaseDefaultAsync();
    Task<bool> VerificaSeExisteBancoDeDadosAsync();
}
