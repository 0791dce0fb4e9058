/*
 * Reads and writes NotaProcessoIncompleto rows through the generic DataRepositoryBase, and adds
 * lookups by product and sync status. The list methods copy the base results into a new List so
 * callers get an IList. The filter method also uses the database context to link each row to its
 * issuer in the Emit set. Saving chooses insert or update from id_nota, so new rows must carry
 * id_nota 0.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.VALNENEX.Model;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Linq.Expressions;

namespace Client.Infrastructure.Repositories
{
    public class NotaProcessoIncompletoRepository : DataRepositoryBase<NotaProcessoIncompleto>, INotaProcessoIncompletoRepository
    {
        /// <summary>
        /// Kept next to the base class so the filter query can reach the Emit set for the issuer
        /// subquery.
        /// </summary>
        private readonly ClientCoreDBContext _context;

        public NotaProcessoIncompletoRepository(ClientCoreDBContext context) : base(context) { _context = context; }

        public async Task AtualizarNotaProcessoIncompletoAsync(NotaProcessoIncompleto nota)
        {
            await base.UpdateAsync(nota);
        }

        public async Task ExcluirNotaProcessoIncompletoAsync(NotaProcessoIncompleto nota)
        {
            // Deletes by matching id_nota only; the other fields of nota are ignored, so a partly
            // filled instance with the right id is enough.
            await base.DeleteAsync(predicate => predicate.id_nota == nota.id_nota);
        }

        public async Task<IList<NotaProcessoIncompleto>> GetNotaProcessoIncompletoAsync()
        {
            var listaAll = new List<NotaProcessoIncompleto>();
            listaAll.AddRange(await GetAllAsync());
            return listaAll;
        }

        public async Task<IList<NotaProcessoIncompleto>> GetNotaProcessoIncompletoEnviandoAsync(int idProduto = 2)
        {
            var listaAll = new List<NotaProcessoIncompleto>();
            // Both conditions must hold; with the default argument, only product 2 rows in the
            // AguardandoSincronizacao state come back.
            listaAll.AddRange(await SearchListAsync(n => n.id_produto == idProduto && n.StatusSincronizacaoSAP == (int)StatusSincronizacaoSap.AguardandoSincronizacao));
            return listaAll;
        }

        /// <summary>
        /// Runs synchronously. The query executes when AddRange enumerates it; the product, the
        /// note's issuer (by its CNPJ), series and number and the pending filters are applied.
        /// </summary>
        public IList<NotaProcessoIncompleto> GetNotaProcessoIncompletoFiltrosAsync(FiltrosNota filtros, int idProduto = 2, bool somentePendentes = false)
        {
            // The Any subquery links on id_emit, so a note matches only when its own issuer row
            // has the given CNPJ; serie and number are compared for exact equality as well.
            IQueryable<NotaProcessoIncompleto> query = FindQuery().Where(n => n.id_produto == idProduto && n.serie == filtros.Serie && n.numeroNota == filtros.Nota
                && _context.Emit.Any(e => e.Id_emit == n.id_emit && e.CNPJ == filtros.Cnpj));

            // The extra Where is combined with the first one by AND; when the flag is false, rows
            // in any sync status are returned.
            if (somentePendentes)
            {
                query = query.Where(n => n.StatusSincronizacaoSAP == (int)StatusSincronizacaoSap.Pendente);
            }

            var results = new List<NotaProcessoIncompleto>();
            results.AddRange(query);
            return results;
        }

        public async Task<IList<NotaProcessoIncompleto>> GetNotaProcessoIncompletoPendenteAsync(int idProduto = 2)
        {
            var listaAll = new List<NotaProcessoIncompleto>();
            listaAll.AddRange(await SearchListAsync(n => n.id_produto == idProduto && n.StatusSincronizacaoSAP == (int)StatusSincronizacaoSap.Pendente));
            return listaAll;
        }

        public IQueryable<NotaProcessoIncompleto> GetNotaProcessoIncompletoQuery()
        {
            return FindQuery();
        }

        public async Task<int> GetProcessoIncompletoMonitoriaAsync()
        {
            // Contagem de registros pendentes
            var pendentes = await SearchListAsync(n => n.StatusSincronizacaoSAP == (int)StatusSincronizacaoSap.Pendente);
            // No id_produto filter is applied here, so the count covers pending rows of every
            // product, unlike the other status lookups.
            return pendentes.Count();
        }

        public IQueryable<NotaProcessoIncompleto> GetQuery()
        {
            return FindQuery();
        }

        public async Task SalvarNotaProcessoIncompletoAsync(NotaProcessoIncompleto nota)
        {
            // An id_nota of 0 counts as not yet stored and goes to AddAsync; any other value goes
            // to UpdateAsync, so a new row given a non-zero id is sent as an update.
            if (nota.id_nota == 0)
            {
                await base.AddAsync(nota);
            }
            else
            {
                await base.UpdateAsync(nota);
            }
        }
    }
}
