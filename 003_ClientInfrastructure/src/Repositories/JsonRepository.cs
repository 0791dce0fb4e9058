/*
 * Stores and looks up JsonTable records by key, note number, series, protocol or authorization
 * key, and hands out session numbers. GetSessionAsync draws candidates from Util.GetSession. It
 * rejects those whose text fits inside two fixed patterns or that appear among the 150 newest
 * HistoricoJsonRepository rows, so it depends on that repository's query. Updates through
 * UpdateJsonTableAsync load the stored row and copy fourteen fields onto it with GetjsonDTO.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Client.Infrastructure.Repositories
{
    public class JsonRepository : DataRepositoryBase<JsonTable>, IJsonRepository
    {
        private readonly IHistoricoJsonRepository _historicoJsonRepository;

        public JsonRepository(ClientCoreDBContext context, IHistoricoJsonRepository historicoJsonRepository) : base(context)
        {
            _historicoJsonRepository = historicoJsonRepository;
        }

        public async Task ExcluirHistoricoAsync(JsonTable json)
        {
            // Ids of zero or below are skipped; otherwise the row is deleted by its Id_json key.
            if (json.Id_json <= 0)
            {
                return;
            }

            await this.DeleteAsync(json.Id_json);
        }

        public async Task<JsonTable> GetByChaveAcessoAsync(string chaveAcesso)
        {
            var result = await this.FirstOrDefaultAsync(x => x.chave_Autorizacao == chaveAcesso);

            return result;
        }

        public async Task<JsonTable> GetBydIdAsync(int id)
        {
            var result = await FirstOrDefaultAsync(x => x.Id_json == id);

            return result;
        }

        public async Task<JsonTable> GetByIdJsonTableAsync(long id)
        {
            // The long id is narrowed to int by the cast, so this and GetJsonByIdAsync behave
            // exactly like GetBydIdAsync.
            return await GetBydIdAsync((int)id);
        }

        public async Task<JsonTable> GetJsonByIdAsync(long id)
        {
            return await GetBydIdAsync((int)id);
        }

        public async Task<IList<JsonTable>> GetJsonHistDTOAsync()
        {
            var allJsonhistory = await this.GetAllAsync();
            var resultJsonHistory = new List<JsonTable>();

            // Sorting happens in memory after GetAllAsync has loaded every row, newest data first.
            resultJsonHistory.AddRange(allJsonhistory.OrderByDescending(x => x.data));

            return resultJsonHistory;
        }

        public async Task<JsonTable> GetNotaAsync(long id, string numeroNota, string serie, string protocolo)
        {
            var result = await FirstOrDefaultAsync(f => f.Id_json == id && f.numeroNota == numeroNota && f.serie == serie && f.protocolo == protocolo);

            return result;
        }

        public async Task<bool> GetNotajaEnviadaAsync(string numeroNota, string serie)
        {
            // Only the newest "Autoriza_NFCe" record for the note number and series, chosen by
            // highest Id_json, decides the result. If the latest has status "E", the method
            // returns false even when an older attempt succeeded, and no match also returns false.
            var listJson = await SearchListAsync(x => x.numeroNota == numeroNota && x.serie == serie && x.API == "Autoriza_NFCe");                         
                            
            var orderedJsons = listJson.OrderByDescending(x => x.Id_json);
            
            var oJson = orderedJsons.FirstOrDefault();
            
            if (oJson != null && !string.IsNullOrEmpty(oJson.numeroNota) && oJson.status != "E") 
                return true;
            else 
                return false;            
        }

        public IQueryable<JsonTable> GetQuery()
        {
            var query = this.FindQuery();

            return query;
        }

        public async Task<int> GetSessionAsync()
        {
            var result = 0;
            var createdSession = false;

            // No attempt limit; each rejected candidate blocks the thread for 20 ms with
            // Thread.Sleep before drawing again.
            while (createdSession == false)
            {
                result = Util.GetSession();

                if (CanCauseErrorInSatGertec(result))
                {
                    Thread.Sleep(20);
                    continue;
                }

                // Only the 150 history rows with the highest Id_json are checked, so reuse of an
                // older session is not detected. The records of this repository are not consulted.
                var registry = await _historicoJsonRepository.FindQuery().OrderByDescending(x => x.Id_json).Take(150).ToListAsync();
                if (registry.Any(x => x.Session == result))
                {
                    Thread.Sleep(20);
                    continue;
                }

                createdSession = true;
            }

            return result;
        }

        private static bool CanCauseErrorInSatGertec(int iSession)
        {
            // True when the session's decimal text is a substring of either pattern. Thus 0, 6,
            // 60, 600, 6000, 7, 70, 700 and 7000 are rejected, while 6001 is not.
            return "06000".Contains(iSession.ToString()) || "07000".Contains(iSession.ToString());
        }

        public async Task<JsonTable> SaveAndRetrieveAsync(JsonTable dto)
        {
            // Returns the entity from AddAsync, which SaveAsync discards.
            var result = await AddAsync(dto);

            return result;
        }

        public async Task SaveAsync(JsonTable dto)
        {
            await AddAsync(dto);
        }

        public async Task UpdateHistoricoDTOAsync(JsonTable json)
        {
            await UpdateJsonTableAsync(json);
        }

        public async Task UpdateJsonTableAsync(JsonTable dto)
        {
            // When no stored row matches, GetjsonDTO creates a new JsonTable from dto and that
            // object is passed to UpdateAsync.
            var result = await FirstOrDefaultAsync(o => o.Id_json == dto.Id_json);
            result = GetjsonDTO(dto, result);

            await UpdateAsync(result);
        }

        /// <summary>
        /// Public and static so callers can copy without a repository. It copies the same fourteen
        /// fields as the HistoricoJsonRepository mappings onto json, or onto a new instance when
        /// json is null.
        /// </summary>
        public static JsonTable GetjsonDTO(JsonTable dto, JsonTable json = null)
        {
            if (json == null)
            {
                json = new JsonTable();
            }

            json.Id_json = dto.Id_json;
            json.jsonRecebido = dto.jsonRecebido;
            json.data = dto.data;
            json.API = dto.API;
            json.numeroNota = dto.numeroNota;
            json.serie = dto.serie;
            json.Session = dto.Session;
            json.retornoSAT = dto.retornoSAT;
            json.status = dto.status;
            json.xmlSAT = dto.xmlSAT;
            json.protocolo = dto.protocolo;
            json.nCFe_SAT = dto.nCFe_SAT;
            json.URL_Autorizacao = dto.URL_Autorizacao;
            json.chave_Autorizacao = dto.chave_Autorizacao;

            return json;
        }

        public async Task<bool> Verifica_SAT_ProcessandoAsync()
        {
            var dtNow = DateTime.Now;
            // The window covers the last five seconds of local time, both ends inclusive. Any
            // record whose data falls inside it, with a positive Id_json, counts as SAT
            // processing.
            var dtBase = dtNow.AddSeconds(-5);

            var json = await FirstOrDefaultAsync(t => t.data.Value >= dtBase && t.data.Value <= dtNow);

            return json != null && json.Id_json > 0;
        }
    }
}
