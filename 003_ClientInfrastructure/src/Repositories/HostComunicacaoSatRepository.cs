/*
 * Keeps the stored SAT communication hosts in step with a list submitted by the caller. The list
 * form of SalvarAsync first checks every tempoEstabilizacao. It then deletes, one per pass, each
 * stored host whose id is absent from the list. Next it updates entries with a positive id and
 * inserts the rest, and finally stamps ultimaAlteracaoHostSAT through the configuration
 * repository. Updating an existing host copies only prioridade and tempoEstabilizacao, so url and
 * nroSerieSAT change only on insert or through the serial-number methods.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;

namespace Client.Infrastructure.Repositories
{
    public class HostComunicacaoSatRepository : DataRepositoryBase<HostComunicacaoSat>, IHostComunicacaoSatRepository
    {
        /// <summary>
        /// Used only to record when the host list last changed, after a list save has written at
        /// least one host.
        /// </summary>
        private readonly IConfiguracaoRepository _configuracaoRepository;

        public HostComunicacaoSatRepository(
            ClientCoreDBContext context,
            IConfiguracaoRepository configuracaoRepository) : base(context)
        {
            _configuracaoRepository = configuracaoRepository;
        }

        public async Task DeleteHostComunicacaoSatAsync(HostComunicacaoSat oHostComunicacaoSAT)
        {
            // A null host is ignored without error.
            if (oHostComunicacaoSAT == null)
            {
                return;
            }
            await DeleteAsync(oHostComunicacaoSAT.ID_hostComunicacaoSAT);
        }

        public async Task DeleteHostComunicacaoSatByIdAsync(int id)
        {
            // Ids of zero or below are treated as never stored and skipped.
            if (id <= 0)
            {
                return;
            }

            await DeleteAsync(id);
        }

        public async Task<HostComunicacaoSat> GetBydIdAsync(int id)
        {
            return await FirstOrDefaultAsync(x => x.ID_hostComunicacaoSAT == id);
        }

        public async Task<IList<HostComunicacaoSat>> GetHostComunicacaoSatAsync()
        {
            var result = new List<HostComunicacaoSat>();
            var hosts = await this.GetAllAsync();

            result.AddRange(hosts);

            return result;
        }

        public async Task SalvarAsync(HostComunicacaoSat oHostComunicacaoSAT)
        {
            oHostComunicacaoSAT.url = RemoveDoubleBar(oHostComunicacaoSAT.url);

            await AddAsync(oHostComunicacaoSAT);
        }

        public async Task<string> SalvarAsync(IList<HostComunicacaoSat> listHostComunicacaoSatToSave)
        {
            // Validation runs before anything is deleted or written. One host with
            // tempoEstabilizacao 0 or negative aborts the whole save and returns the message,
            // while an empty string means success.
            foreach (var host in listHostComunicacaoSatToSave)
            {
                if (host.tempoEstabilizacao < 1)
                {
                    return "Informe a estabilização";
                }
            }

            var bAlterouAlgo = false;
            var hasToCheckIfThereIsAnyHostToRemove = true;
            // Each pass deletes at most one stored host and reports whether it did, so the loop
            // ends on the first pass that deletes nothing. For example, stored ids 1, 2, 3 and a
            // list holding 2 and a new 0 delete 1, then 3, then stop on the third pass.
            while (hasToCheckIfThereIsAnyHostToRemove)
            {
                hasToCheckIfThereIsAnyHostToRemove = await ChecksIfHostShouldBeRemovedAsync(listHostComunicacaoSatToSave);
            }

            foreach (var host in listHostComunicacaoSatToSave)
            {
                // A positive ID updates the stored row. Zero or negative inserts through the
                // single-host SalvarAsync, which also trims the double slash that updates never
                // touch.
                if (host.ID_hostComunicacaoSAT > 0)
                {
                    await UpdateHostComunicacaoSatAsync(host);
                }
                else
                {
                    await SalvarAsync(host);
                }

                // Set for each entry, so it is true for any non-empty list. An empty list still
                // deletes every stored host in the loop above but skips the timestamp.
                bAlterouAlgo = true;
            }

            if (bAlterouAlgo)
            {
                var configuracoes = await _configuracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                // The configuration is read fresh before the local-time stamp is set, and then
                // written back to both database and cache.
                configuracoes.ultimaAlteracaoHostSAT = DateTime.Now;
                await _configuracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(configuracoes);
            }

            return "";
        }

        /// <summary>
        /// Rereads all stored hosts and checks each stored id against the list ids. The first id
        /// not found is deleted and true is returned at once, and false means every stored id is
        /// present in the list.
        /// </summary>
        private async Task<bool> ChecksIfHostShouldBeRemovedAsync(IList<HostComunicacaoSat> listHostComunicacaoSatToSave)
        {
            var hostsInDatabase = await GetHostComunicacaoSatAsync();
            var idListInDataBase = hostsInDatabase.Select(x => x.ID_hostComunicacaoSAT).ToList();
            foreach (var idInDataBase in idListInDataBase)
            {
                var shouldBeRemoved = true;
                foreach (var host in listHostComunicacaoSatToSave)
                {
                    if (idInDataBase == host.ID_hostComunicacaoSAT)
                    {
                        shouldBeRemoved = false;
                        break;
                    }
                }

                if (shouldBeRemoved)
                {
                    await DeleteAsync(idInDataBase);
                    return true;
                }
            }

            return false;
        }

        public async Task UpdateHostComunicacaoSatAsync(HostComunicacaoSat oHostComunicacaoSAT)
        {
            // If no row matches, the helper below builds a new HostComunicacaoSat holding only
            // three fields, and that object is what reaches UpdateAsync.
            var hostComunicacaoSAT = await FirstOrDefaultAsync(o => o.ID_hostComunicacaoSAT == oHostComunicacaoSAT.ID_hostComunicacaoSAT);
            hostComunicacaoSAT = GetHostComunicacaoSATByHostComunicacaoSAT(oHostComunicacaoSAT, hostComunicacaoSAT);
            await UpdateAsync(hostComunicacaoSAT);
        }

        /// <summary>
        /// Only the id, prioridade and tempoEstabilizacao are copied, so url and nroSerieSAT on the
        /// target keep whatever values it already had.
        /// </summary>
        private static HostComunicacaoSat GetHostComunicacaoSATByHostComunicacaoSAT(HostComunicacaoSat oHostComunicacaoSATUpdate, HostComunicacaoSat oHostComunicacaoSAT = null)
        {
            if (oHostComunicacaoSAT == null)
            {
                oHostComunicacaoSAT = new HostComunicacaoSat();
            }
            oHostComunicacaoSAT.ID_hostComunicacaoSAT = oHostComunicacaoSATUpdate.ID_hostComunicacaoSAT;            
            oHostComunicacaoSAT.prioridade = oHostComunicacaoSATUpdate.prioridade;
            oHostComunicacaoSAT.tempoEstabilizacao = oHostComunicacaoSATUpdate.tempoEstabilizacao;
            return oHostComunicacaoSAT;
        }

        public async Task UpdateNroSerieSATAsync(long id, string nroSerieSAT)
        {
            // A missing id makes this a no-op, and only nroSerieSAT is changed on a found row.
            var hostComunicacaoSAT = await FirstOrDefaultAsync(o => o.ID_hostComunicacaoSAT == id);
            if (hostComunicacaoSAT != null)
            {
                hostComunicacaoSAT.nroSerieSAT = nroSerieSAT;
                await UpdateAsync(hostComunicacaoSAT);
            }
        }

        public async Task UpdateNumeroSerieSatLocalAsync(string numeroSerieSat)
        {
            var listHostComunicacaoSatInDataBase = await GetHostComunicacaoSatAsync();
            // Picks the first host whose url contains "LOCALHOST" in any letter case; with none,
            // nothing is written.
            var oHostComunicacao = listHostComunicacaoSatInDataBase.FirstOrDefault(f => f.url.Contains("LOCALHOST", StringComparison.CurrentCultureIgnoreCase));
            if (oHostComunicacao == null)
            {
                return;
            }

            // Only nroSerieSAT is written; UpdateHostComunicacaoSatAsync would copy prioridade and
            // tempoEstabilizacao alone.
            await UpdateNroSerieSATAsync(oHostComunicacao.ID_hostComunicacaoSAT, numeroSerieSat);
        }

        private static string RemoveDoubleBar(string url)
        {
            // Only the ending is checked and only one character is removed, so a URL ending in
            // three slashes keeps two.
            if (url.EndsWith("//"))
            {
                return url[..^1];
            }

            return url;
        }
    }
}
