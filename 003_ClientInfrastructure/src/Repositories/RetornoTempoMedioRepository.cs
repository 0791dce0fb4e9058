/*
 * Persists RetornoTempoMedio rows through DataRepositoryBase. It adds a batch update that sets
 * situacao, and optionally data, for many id_nota values in one SQL statement.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Client.Infrastructure.Repositories
{
    public class RetornoTempoMedioRepository : DataRepositoryBase<RetornoTempoMedio>, IRetornoTempoMedioRepository
    {
        public RetornoTempoMedioRepository(ClientCoreDBContext context) : base(context) { }

        public async Task AtualizarRetornoTempoMedioAsync(RetornoTempoMedio nota)
        {
            if (nota == null) return;
            await base.UpdateAsync(nota);
        }

        public async Task AtualizarRetornoTempoMedioLoteAsync(List<long> id_nota, int situacao, DateTime dtData)
        {
            // A null or empty id list returns before any SQL is built, which also avoids an empty
            // IN list.
            if (id_nota == null || id_nota.Count == 0) return;

            var ids = string.Join(",", id_nota);
            // DateTime.MinValue means leave data unchanged: the clause is dropped, but dtData is
            // still passed as an unused second argument.
            var dataClause = dtData == DateTime.MinValue ? "" : ", data={1}";

            // The doubled braces produce literal {0} and {1} placeholders for the argument values,
            // while the ids are written into the text; for ids 5 and 7, situacao 3 and MinValue,
            // the text is UPDATE RetornoTempoMedio SET situacao = {0} WHERE id_nota IN (5,7).
            var sql = $"UPDATE RetornoTempoMedio SET situacao = {{0}}{dataClause} WHERE id_nota IN ({ids})";
            await base.ExecuteSqlInterpolatedAsync(FormattableStringFactory.Create(sql, situacao, dtData));
        }

        public async Task ExcluirRetornoTempoMedioAsync(int id_nota)
        {
            if (id_nota > 0)
            {
                await base.DeleteAsync(id_nota);
            }
        }

        public IQueryable<RetornoTempoMedio> GetRetornoTempoMedio()
        {
            return FindQuery();
        }

        public async Task<RetornoTempoMedio> SalvarAsync(RetornoTempoMedio nota)
        {
            if (nota != null)
            {
                return await base.AddAsync(nota);
            }
            return null;
        }
    }
}
