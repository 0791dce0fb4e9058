/*
 * Converts between JsonTable and HistoricoJson records and passes storage work to the inherited
 * DataRepositoryBase methods. AddJsonTableAsync copies a JsonTable into a new HistoricoJson before
 * AddAsync, and GetHistoricoJson2JsonAsync performs the reverse copy in memory. The list and query
 * methods return what the base lookups yield without reordering.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Numerics;

namespace Client.Infrastructure.Repositories
{
    public class HistoricoJsonRepository : DataRepositoryBase<HistoricoJson>, IHistoricoJsonRepository
    {
        public HistoricoJsonRepository(ClientCoreDBContext context) : base(context)
        {
        }

        /// <summary>
        /// Copies the fourteen shared fields, Id_json through chave_Autorizacao, into a fresh
        /// HistoricoJson. ID_historicoJson is not set, and Id_json is carried as an ordinary
        /// column. A field added to either entity must be added here, in GetHistoricoJson2JsonAsync
        /// and in JsonRepository.GetjsonDTO to keep the three copies aligned.
        /// </summary>
        public async Task AddJsonTableAsync(JsonTable jsonTable)
        {
            var historicoJson = new HistoricoJson
            {
                Id_json = jsonTable.Id_json,
                jsonRecebido = jsonTable.jsonRecebido,
                data = jsonTable.data,
                API = jsonTable.API,
                numeroNota = jsonTable.numeroNota,
                serie = jsonTable.serie,
                Session = jsonTable.Session,
                retornoSAT = jsonTable.retornoSAT,
                status = jsonTable.status,
                xmlSAT = jsonTable.xmlSAT,
                protocolo = jsonTable.protocolo,
                nCFe_SAT = jsonTable.nCFe_SAT,
                URL_Autorizacao = jsonTable.URL_Autorizacao,
                chave_Autorizacao = jsonTable.chave_Autorizacao,
            };

            await base.AddAsync(historicoJson);
        }

        public async Task ExcluirHistoricoAsync(HistoricoJson historicoJson)
        {
            // Only the key of the passed object is read; the delete matches rows by
            // ID_historicoJson and ignores every other field.
            await base.DeleteAsync(predicate => predicate.ID_historicoJson == historicoJson.ID_historicoJson);
        }

        public async Task<IList<HistoricoJson>> GetByProtocoloAsync(string protocolo)
        {
            var returnList = new List<HistoricoJson>();
            var historicoJsonInBase = await this.SearchListAsync(x => x.protocolo == protocolo);
            // The results are copied into a new List, so the caller gets a list it owns instead of
            // the base result.
            returnList.AddRange(historicoJsonInBase);

            return returnList;
        }

        /// <summary>
        /// Runs synchronously despite its name and touches no database. It builds a new JsonTable
        /// from the same fourteen fields that AddJsonTableAsync copies the other way.
        /// </summary>
        public JsonTable GetHistoricoJson2JsonAsync(HistoricoJson historicoJson)
        {
            return new JsonTable
            {
                Id_json = historicoJson.Id_json,
                jsonRecebido = historicoJson.jsonRecebido,
                data = historicoJson.data,
                API = historicoJson.API,
                numeroNota = historicoJson.numeroNota,
                serie = historicoJson.serie,
                Session = historicoJson.Session,
                retornoSAT = historicoJson.retornoSAT,
                status = historicoJson.status,
                xmlSAT = historicoJson.xmlSAT,
                protocolo = historicoJson.protocolo,
                nCFe_SAT = historicoJson.nCFe_SAT,
                URL_Autorizacao = historicoJson.URL_Autorizacao,
                chave_Autorizacao = historicoJson.chave_Autorizacao,
            };
        }

        public async Task<IList<HistoricoJson>> GetHistoricoJsonHistDTOAsync()
        {
            var resultHistoricoJson = new List<HistoricoJson>();
            // No ordering is applied here, unlike JsonRepository.GetJsonHistDTOAsync, which sorts
            // by data.
            var historicoJsonList = await this.GetAllAsync();
            
            resultHistoricoJson.AddRange(historicoJsonList);

            return resultHistoricoJson;
        }

        public IQueryable<HistoricoJson> GetQuery()
        {
            // Returned as IQueryable so callers can add filters, ordering or Take before running
            // it; JsonRepository.GetSessionAsync relies on this through FindQuery.
            var query = FindQuery();

            return query;
        }

        public async Task UpdateHistoricoDTOAsync(HistoricoJson historicoJson)
        {
            // The caller's object goes straight to UpdateAsync without first loading the stored
            // row. JsonRepository.UpdateJsonTableAsync does load the row first.
            await this.UpdateAsync(historicoJson);
        }
    }
}
