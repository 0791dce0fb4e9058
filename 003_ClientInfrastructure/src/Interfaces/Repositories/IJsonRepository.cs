/*
 * Declares storage for JsonTable records: lookups by id, access key or note details, history
 * listings, saving and updating, plus checks for sent notes, sessions and SAT processing state.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IJsonRepository : IRepository<JsonTable>
{
      Task ExcluirHistoricoAsync(JsonTable json);
      Task<JsonTable> GetByChaveAcessoAsync(string chaveAcesso);
      /// <summary>
      /// Looks up by an int id, while GetByIdJsonTableAsync and GetJsonByIdAsync take a long.
      /// </summary>
      Task<JsonTable> GetBydIdAsync(int id);
      Task<JsonTable> GetByIdJsonTableAsync(long id);
      Task<JsonTable> GetJsonByIdAsync(long id);
      Task<IList<JsonTable>> GetJsonHistDTOAsync();
      /// <summary>
      /// Matches on the id, note number, series and protocol together.
      /// </summary>
      Task<JsonTable> GetNotaAsync(long id, string numeroNota, string serie, string protocolo);
      /// <summary>
      /// Reports whether a note with this number and series was already sent.
      /// </summary>
      Task<bool> GetNotajaEnviadaAsync(string numeroNota, string serie);
      IQueryable<JsonTable> GetQuery();
      Task<int> GetSessionAsync();
      /// <summary>
      /// Unlike SaveAsync, returns the stored entity after saving.
      /// </summary>
      Task<JsonTable> SaveAndRetrieveAsync(JsonTable dto);
      Task SaveAsync(JsonTable dto);
      Task UpdateHistoricoDTOAsync(JsonTable json);
      Task UpdateJsonTableAsync(JsonTable dto);
      Task<bool> Verifica_SAT_ProcessandoAsync();
}
