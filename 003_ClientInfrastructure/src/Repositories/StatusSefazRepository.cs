/*
 * Repository for StatusSefaz rows on ClientCoreDBContext, built on the inherited GetAllAsync,
 * FirstOrDefaultAsync, AddAsync and UpdateAsync. Reads copy their results into a new List.
 * Filtered reads apply the caller's predicate in memory after loading, then sort. Updates look up
 * the row by cod_status_sefaz, copy the incoming fields onto it and save it.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;

namespace Client.Infrastructure.Repositories
{
    public class StatusSefazRepository(ClientCoreDBContext context) : DataRepositoryBase<StatusSefaz>(context), IStatusSefazRepository
    {
        /// <summary>
        /// Copies the five status fields from dto onto the target and returns it. When the target
        /// is null, a new StatusSefaz is created, filled and returned.
        /// </summary>
        private static StatusSefaz GetStatusSefazDTO(StatusSefaz dto, StatusSefaz? statussefaz = null)
        {
            statussefaz ??= new StatusSefaz();

            statussefaz.cod_status_sefaz = dto.cod_status_sefaz;
            statussefaz.descr_status_sefaz = dto.descr_status_sefaz;
            statussefaz.autorizacao = dto.autorizacao;
            statussefaz.canc_inut = dto.canc_inut;
            statussefaz.consulta = dto.consulta;

            return statussefaz;
        }

        public async Task<IList<StatusSefaz>> GetAllStatusSefazAsync()
        {
            var r = new List<StatusSefaz>();
            r.AddRange(await GetAllAsync());

            return r;
        }

        public async Task<StatusSefaz> GetStatusSefazAsync(string cod_status_sefaz)
        {
            return await FirstOrDefaultAsync(predicate: x => x.cod_status_sefaz.Equals(cod_status_sefaz));
        }

        public async Task<IList<StatusSefaz>> GetWithWhereAsync(Func<StatusSefaz, bool> where)
        {
            var statussefaz = await GetAllAsync();
            var r = new List<StatusSefaz>();
            // The predicate runs over every row returned by GetAllAsync, and the matches come back
            // ordered by cod_status_sefaz.
            r.AddRange(statussefaz.Where(where).OrderBy(o => o.cod_status_sefaz));
            return r;
        }

        public async Task SaveAsync(StatusSefaz statussefaz)
        {
            await AddAsync(statussefaz);
        }

        public async Task UpdateStatusSefazAsync(StatusSefaz dto)
        {
            var r = await FirstOrDefaultAsync(o => o.cod_status_sefaz == dto.cod_status_sefaz);

            // If the lookup returned null, a new entity filled from dto is what goes to
            // UpdateAsync.
            r = GetStatusSefazDTO(dto, r);

            await UpdateAsync(r);
        }
    }
}
