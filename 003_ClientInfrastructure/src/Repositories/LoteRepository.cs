/*
 * Repository for Lote records with two ways to delete: by id_lote, skipping ids of zero or below,
 * and by id_nota through a predicate. Novo_RegistroAsync and SalvarAsync both return the AddAsync
 * result, and GetLote and GetQuery both expose FindQuery. UpdateLoteAsync loads the stored lote
 * and copies seven fields onto it, whereas AtualizarLoteAsync passes the caller's object straight
 * to UpdateAsync.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Client.Infrastructure.Repositories
{
    public class LoteRepository : DataRepositoryBase<Lote>, ILoteRepository
    {
        public LoteRepository(ClientCoreDBContext context) : base(context)
        {
        }

        public async Task AtualizarLoteAsync(Lote lote)
        {
            await UpdateAsync(lote);
        }

        public async Task DeleteLoteByIdAsync(int id)
        {
            if (id <= 0)
            {
                return;
            }

            // The predicate matches the id_lote column, unlike ExcluirLoteAsync below, which
            // matches on id_nota.
            await DeleteAsync(x => x.id_lote == id);
        }

        public async Task ExcluirLoteAsync(int id_nota)
        {
            await base.DeleteAsync(predicate => predicate.id_nota == id_nota);
        }

        public async Task<Lote> GetBydIdAsync(int id)
        {
            var result = await FirstOrDefaultAsync(f => f.id_lote == id);
            return result;
        }

        public IQueryable<Lote> GetLote()
        {
            var query = FindQuery();

            return query;
        }

        public IQueryable<Lote> GetQuery()
        {
            var query = FindQuery();

            return query;
        }

        public async Task<Lote> Novo_RegistroAsync(Lote lote)
        {
            return await AddAsync(lote);
        }

        public async Task<Lote> SalvarAsync(Lote lote)
        {
            var result = await AddAsync(lote);
            return result;
        }

        public async Task UpdateLoteAsync(Lote dto)
        {
            var result = await FirstOrDefaultAsync(o => o.id_lote == dto.id_lote);
            // If no lote has this id_lote, GetLoteDTO builds a new Lote from dto and that object
            // is passed to UpdateAsync.
            result = GetLoteDTO(dto, result);

            await UpdateAsync(result);
        }

        /// <summary>
        /// Copies id_lote, id_nota, both dates, both XML fields and CancelamentoPendente; a new
        /// Lote column must be added here for UpdateLoteAsync to write it.
        /// </summary>
        private static Lote GetLoteDTO(Lote dto, Lote lote = null)
        {
            if (lote == null)
            {
                lote = new Lote();
            }

            lote.id_lote = dto.id_lote;
            lote.id_nota = dto.id_nota;
            lote.data_inicio = dto.data_inicio;
            lote.data_fim = dto.data_fim;
            lote.xmlEnvio = dto.xmlEnvio;
            lote.xmlRetorno = dto.xmlRetorno;
            lote.CancelamentoPendente = dto.CancelamentoPendente;

            return lote;
        }
    }
}
