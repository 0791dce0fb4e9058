/*
 * Persists RequisicaoIntegrador requests through DataRepositoryBase and finds them by key,
 * identifier, JSON id, note id, status or parent link. List lookups copy the base results into a
 * new List, and single lookups return the first match or null. Updates load the stored row, copy
 * the incoming fields onto it with GetRequisicaoIntegradorDTO and save it. SalvarAsync chooses
 * insert or update from whether the key is 0.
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
    public class RequisicaoIntegradorRepository : DataRepositoryBase<RequisicaoIntegrador>, IRequisicaoIntegradorRepository
    {
        public RequisicaoIntegradorRepository(ClientCoreDBContext context) : base(context) { }


        /// <summary>
        /// Copies all data fields except Id_requisicaoIntegrador, so a loaded row keeps its key;
        /// with no target, a new instance is built whose key stays at its default.
        /// </summary>
        private static RequisicaoIntegrador GetRequisicaoIntegradorDTO(RequisicaoIntegrador dto, RequisicaoIntegrador requisicaoIntegrador = null)
        {
            #region "Incluidos"
            if (requisicaoIntegrador == null)
            {
                requisicaoIntegrador = new RequisicaoIntegrador();
            }
            requisicaoIntegrador.Identificador = dto.Identificador;
            requisicaoIntegrador.DataEnvio = dto.DataEnvio;
            requisicaoIntegrador.XmlEnvio = dto.XmlEnvio;
            requisicaoIntegrador.DataRecebimento = dto.DataRecebimento;
            requisicaoIntegrador.NSU = dto.NSU;
            requisicaoIntegrador.XmlRecebido = dto.XmlRecebido;
            requisicaoIntegrador.ID_parent = dto.ID_parent;
            requisicaoIntegrador.Status = dto.Status;
            requisicaoIntegrador.Etapa = dto.Etapa;
            requisicaoIntegrador.Id_json = dto.Id_json;
            requisicaoIntegrador.Id_nota = dto.Id_nota;
            requisicaoIntegrador.SincronizadoMID = dto.SincronizadoMID;
            return requisicaoIntegrador;
            #endregion
        }
        public async Task<RequisicaoIntegrador> DeleteRequisicaoIntegradorAsync(RequisicaoIntegrador dto)
        {
            // A null request returns null and no delete is issued; otherwise the result of the
            // base delete by key is passed back.
            if (dto == null) return null;
            return await base.DeleteAsync(dto.Id_requisicaoIntegrador);
        }

        /// <summary>
        /// This method shares its name and empty parameter list with the base list method, so the
        /// base qualifier on the inner call is what reaches the base; without it, the call would
        /// bind to this method and recurse.
        /// </summary>
        public async Task<IList<RequisicaoIntegrador>> GetAllAsync()
        {
            var listaAll = new List<RequisicaoIntegrador>();
            listaAll.AddRange(await base.GetAllAsync());
            return listaAll;
        }

        public async Task<RequisicaoIntegrador> GetAsync(long idRequisicaoIntegrador)
        {
            // Runs the same query as GetByIdAsync: the first row with this key, or null.
            return await base.FirstOrDefaultAsync(o => o.Id_requisicaoIntegrador == idRequisicaoIntegrador);
        }

        public async Task<RequisicaoIntegrador> GetByIdAsync(long id)
        {
            RequisicaoIntegrador requisicaoIntegrador = await base.FirstOrDefaultAsync(r => r.Id_requisicaoIntegrador == id);
            return requisicaoIntegrador;
        }
        public async Task<IList<RequisicaoIntegrador>> GetByIdentificadorAsync(string id)
        {
            var listaAll = new List<RequisicaoIntegrador>();
            // Identifier matching is plain equality, so several rows can share one identifier, and
            // all of them are returned.
            listaAll.AddRange(await SearchListAsync(o => o.Identificador == id));
            return listaAll;
        }

        public async Task<IList<RequisicaoIntegrador>> GetByJsonAsync(long idJson)
        {
            var listaAll = new List<RequisicaoIntegrador>();
            listaAll.AddRange(await SearchListAsync(o => o.Id_json == idJson));
            return listaAll;
        }

        public async Task<IList<RequisicaoIntegrador>> GetByNotaAsync(long idNota)
        {
            var listaAll = new List<RequisicaoIntegrador>();
            listaAll.AddRange(await SearchListAsync(o => o.Id_nota == idNota));
            return listaAll;
        }

        public async Task<IList<RequisicaoIntegrador>> GetByStatusAsync(int status)
        {
            var listaAll = new List<RequisicaoIntegrador>();
            listaAll.AddRange(await SearchListAsync(o => o.Status == status));
            return listaAll;
        }

        /// <summary>
        /// Looks for a row whose ID_parent equals id, that is, a child of the given request, and
        /// returns only the first such row, or null.
        /// </summary>
        public async Task<RequisicaoIntegrador> GetParentByRequisicaoIdAsync(long id)
        {
            RequisicaoIntegrador requisicaoIntegrador = await base.FirstOrDefaultAsync(o => o.ID_parent == id);
            return requisicaoIntegrador;
        }

        public IQueryable<RequisicaoIntegrador> GetQuery()
        {
            return FindQuery();
        }

        public IQueryable<RequisicaoIntegrador> GetrequisicaoIntegrador()
        {
            // Delegates to GetQuery, so both return the same unexecuted query over all rows.
            return GetQuery();
        }

        public async Task SalvarAsync(RequisicaoIntegrador requisicaoIntegrador)
        {
            // Key 0 means not yet stored and is inserted; any other key updates the existing row.
            if (requisicaoIntegrador.Id_requisicaoIntegrador == 0)
                await base.AddAsync(requisicaoIntegrador);
            else
                await base.UpdateAsync(requisicaoIntegrador);
        }

        public async Task UpdateRequisicaoIntegradorAsync(RequisicaoIntegrador dto)
        {
            var requisicaoIntegrador = await base.FirstOrDefaultAsync(o => o.Id_requisicaoIntegrador == dto.Id_requisicaoIntegrador);
            requisicaoIntegrador = GetRequisicaoIntegradorDTO(dto, requisicaoIntegrador);
            // The unqualified UpdateAsync reaches the base method because this class declares no
            // member of that name.
            await UpdateAsync(requisicaoIntegrador);
        }
    }
}
