/*
 * Persists RequisicaoSat rows through DataRepositoryBase and finds them by key, NF-e key or
 * session number. Deletion can use the key directly or first resolve it from an NF-e key. Updates
 * reload the stored row, copy the incoming values onto it, key included, and save it. SalvarAsync
 * chooses insert or update from a zero key.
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
    public class RequisicaoSatRepository : DataRepositoryBase<RequisicaoSat>, IRequisicaoSatRepository
    {
        public RequisicaoSatRepository(ClientCoreDBContext context) : base(context) { }

        /// <summary>
        /// Unlike the other copy helpers, this one also copies ID_requisicaoSAT, so a new instance
        /// built when no row was found still carries the caller's key.
        /// </summary>
        private static RequisicaoSat GetRequisicaoSATByRequisicaoSAT(RequisicaoSat oRequisicaoSATUpdate, RequisicaoSat oRequisicaoSAT = null)
        {
            #region "Incluidos"
            if (oRequisicaoSAT == null)
            {
                oRequisicaoSAT = new RequisicaoSat();
            }
            oRequisicaoSAT.ID_requisicaoSAT = oRequisicaoSATUpdate.ID_requisicaoSAT;
            oRequisicaoSAT.chaveNFe = oRequisicaoSATUpdate.chaveNFe;
            oRequisicaoSAT.dataHoraRequisicao = oRequisicaoSATUpdate.dataHoraRequisicao;
            oRequisicaoSAT.nroSerieSAT = oRequisicaoSATUpdate.nroSerieSAT;
            oRequisicaoSAT.nroSessao = oRequisicaoSATUpdate.nroSessao;
            oRequisicaoSAT.valorTotalCFe = oRequisicaoSATUpdate.valorTotalCFe;
            return oRequisicaoSAT;
            #endregion
        }

        public async Task DeleteRequisicaoSatAsync(RequisicaoSat oRequisicaoSAT)
        {
            // Deletes by key alone; the argument must not be null, because its key is read
            // directly.
            await base.DeleteAsync(oRequisicaoSAT.ID_requisicaoSAT);
        }

        public async Task DeleteRequisicaoSatByChaveNfeAsync(string sChaveNFe)
        {
            // Resolves the key first; when no row has this NF-e key, the method returns without
            // deleting, and when several do, only the first match is removed.
            var oReqSAT = await GetByChaveNFeAsync(sChaveNFe);
            if (oReqSAT == null) return;
            await base.DeleteAsync(oReqSAT.ID_requisicaoSAT);
        }

        public async Task<RequisicaoSat> GetByChaveNFeAsync(string sChaveNFe)
        {
            return await base.FirstOrDefaultAsync(o => o.chaveNFe == sChaveNFe);
        }

        public async Task<RequisicaoSat> GetBydIdAsync(int id)
        {
            return await base.FirstOrDefaultAsync(f => f.ID_requisicaoSAT == id);
        }

        public async Task<RequisicaoSat> GetByNroSessaoAsync(string sNroSessao)
        {
            // Returns only the first row with this session number, or null.
            return await base.FirstOrDefaultAsync(o => o.nroSessao == sNroSessao);
        }

        public async Task<IList<RequisicaoSat>> GetRequisicoesSATAsync()
        {
            var listaAll = new List<RequisicaoSat>();
            listaAll.AddRange(await GetAllAsync());
            return listaAll;
        }

        public async Task SalvarAsync(RequisicaoSat oRequisicaoSAT)
        {
            // A zero key inserts and any other key updates, the same rule as the other save
            // methods.
            if (oRequisicaoSAT.ID_requisicaoSAT == 0)
                await base.AddAsync(oRequisicaoSAT);
            else
                await base.UpdateAsync(oRequisicaoSAT);
        }

        public async Task UpdateRequisicaoSatAsync(RequisicaoSat oRequisicaoSAT)
        {
            var oReqSAT = await base.FirstOrDefaultAsync(o => o.ID_requisicaoSAT == oRequisicaoSAT.ID_requisicaoSAT);
            oReqSAT = GetRequisicaoSATByRequisicaoSAT(oRequisicaoSAT, oReqSAT);
            await base.UpdateAsync(oReqSAT);
        }
    }
}
