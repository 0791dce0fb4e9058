/*
 * Reads and writes ConciliacaoPendente rows over the base repository. Lookups go by protocol plus
 * CNPJ or by status, and GetQuery hands callers a query they can extend. SalvarAsync chooses
 * insert or update from the key.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Common.Models;
using Client.Common;
using Client.Infrastructure.Interfaces.Repositories;
using Client.VALNENEX.Domains;
using Client.Common.Models.DTO;

namespace Client.Infrastructure.Repositories
{
    public class ConciliacaoPendenteRepository : DataRepositoryBase<ConciliacaoPendente>, IConciliacaoPendenteRepository
    {
        public ConciliacaoPendenteRepository(ClientCoreDBContext context) : base(context)
        {
        }

        public async Task AtualizaConciliacaoAsync(ConciliacaoPendente conciliacao)
        {
            await UpdateAsync(conciliacao);
        }

        public async Task DeleteConciliacoesForaDoPrazoAsync(int id)
        {
            // Deletes through a predicate on IdConciliacaoPendente rather than the key-based
            // DeleteAsync overload.
            await DeleteAsync(predicate => predicate.IdConciliacaoPendente == id);
        }

        public async Task<ConciliacaoPendente?> GetConciliacaoPendenteByProtocoloECnpjAsync(string protocolo, string cnpj)
        {

            // Both protocol and CNPJ must match exactly; with no match the result is null, as the
            // nullable return type allows.
            return await FirstOrDefaultAsync(c => c.Protocolo == protocolo && c.Cnpj == cnpj);

        }

        public async Task<IEnumerable<ConciliacaoPendente>> GetConciliacoesStatusPendentesAsync()
        {
            // LxStatus holds the status as an int, so the filter compares it against
            // ConciliacaoPendenteStatus.Pendente cast to int.
            return await SearchListAsync(c => c.LxStatus == (int)ConciliacaoPendenteStatus.Pendente);

        }

        public IQueryable<ConciliacaoPendente> GetQuery()
        {
            return FindQuery();
        }

        public async Task SalvarAsync(ConciliacaoPendente conciliacao)
        {
            // An id of 0 marks a record not yet stored, so it is added; any other id updates the
            // existing row.
            if (conciliacao.IdConciliacaoPendente == 0)
                await AddAsync(conciliacao);
            else
                await UpdateAsync(conciliacao);
        }
    }
}
