/*
 * Wraps DataRepositoryBase for RetornoConsulta rows and tolerates bad input: a null entity or a
 * non-positive id makes a call do nothing instead of throwing.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Linq.Expressions;

namespace Client.Infrastructure.Repositories
{
    public class RetornoConsultaRepository : DataRepositoryBase<RetornoConsulta>, IRetornoConsultaRepository
    {
        public RetornoConsultaRepository(ClientCoreDBContext context) : base(context) { }

        public async Task AtualizarRetornoConsultaAsync(RetornoConsulta nota)
        {
            if (nota != null)
            {
                // The entity is passed to UpdateAsync as given, with no reload or field copy.
                await base.UpdateAsync(nota);
            }
        }

        public async Task ExcluirRetornoConsultaAsync(int id_nota)
        {
            if (id_nota > 0)
            {
                await base.DeleteAsync(id_nota);
            }
        }

        public IQueryable<RetornoConsulta> GetRetornoConsulta()
        {
            return FindQuery();
        }

        public async Task<RetornoConsulta> SalvarAsync(RetornoConsulta nota)
        {
            if (nota != null)
            {
                return await base.AddAsync(nota);
            }
            // Null input returns null, so callers must check the result.
            return null;
        }
    }
}
