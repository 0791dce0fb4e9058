/*
 * Stores, lists and deletes ComunicacoesHist rows through the base repository. The listing and the
 * latest-entry lookup both load the whole table and sort it by data in memory, newest first.
 * SalvarAsync normalizes unset dates and the id before inserting.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{
    public class ComunicacoesHistRepository : DataRepositoryBase<ComunicacoesHist>, IComunicacoesHistRepository
    {
        public ComunicacoesHistRepository(ClientCoreDBContext context) : base(context)
        {
        }

        public async Task ExcluirHistoricoAsync(ComunicacoesHist hist)
        {
            // Deletes by the row's own id, so hist must not be null.
            await DeleteAsync(hist.Id_comunicacoesHist);
        }

        public async Task<IList<ComunicacoesHist>> GetComunicacoesHistDTOAsync()
        {
            var historicoComunicacao = await GetAllAsync();

            List<ComunicacoesHist> listaHistorico = [];

            // The sort runs in memory after GetAllAsync, so every call reads the full table.
            listaHistorico.AddRange(historicoComunicacao.OrderByDescending(x => x.data));

            return listaHistorico;
        }

        public async Task<ComunicacoesHist> GetUltimaComunicacaoHistDTOAsync()
        {
            var historicoComunicacaos = await GetAllAsync();
            if (historicoComunicacaos == null || !historicoComunicacaos.Any())
                return null;

            return historicoComunicacaos.OrderByDescending(x => x.data).Take(1).FirstOrDefault();

        }

        public async Task SalvarAsync(ComunicacoesHist comunicacoesHist)
        {
            // DateTime.MinValue is the default of an unset DateTime: an unset dataRetorno is
            // stored as null, and an unset data takes the local current time.
            if (comunicacoesHist.dataRetorno == DateTime.MinValue)
                comunicacoesHist.dataRetorno = null;

            if (comunicacoesHist.data == DateTime.MinValue)
                comunicacoesHist.data = DateTime.Now;

            // Any id the caller set is discarded before the insert.
            comunicacoesHist.Id_comunicacoesHist = 0;

            await AddAsync(comunicacoesHist);

        }
    }
}
