/*
 * Reads and updates FabricantesAutorizados rows. The single lookup and the active list use raw SQL
 * ordered by ORDEM, while the full list and updates use the base repository.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{
    public class FabricantesAutorizadosRepository : DataRepositoryBase<FabricantesAutorizados>, IFabricantesAutorizadosRepository
    {
        public FabricantesAutorizadosRepository(ClientCoreDBContext context) : base(context)
        {
        }


        public async Task<FabricantesAutorizados> GetFabricanteAsync(int Id_Fabricante)
        {
            // Id_Fabricante is the argument for the {0} placeholder; rows come back ordered by
            // ORDEM and the first is returned, or null when none match.
            var data = await FromSqlAsync("SELECT * FROM FABRICANTES_AUTORIZADOS WHERE ID_FABRICANTE = {0} ORDER BY ORDEM", Id_Fabricante);
            if(data == null || !data.Any())
                return null;

            return data.FirstOrDefault();

        }

        public async Task<IList<FabricantesAutorizados>> GetFabricantesAtivosAsync()
        {
            List<FabricantesAutorizados> list = [];

            // INATIVO = 0 keeps only active rows; the interpolated string has no holes, so it is
            // plain SQL text.
            list.AddRange(await FromSqlAsync($"SELECT * FROM FABRICANTES_AUTORIZADOS WHERE INATIVO = 0 ORDER BY ORDEM"));

            return list;
        }

        public async Task<IList<FabricantesAutorizados>> GetFabricantesDTOAsync()
        {
            List<FabricantesAutorizados> list = [];
            // Unlike the two SQL queries, this list has no ordering applied.
            list.AddRange(await GetAllAsync());
            return list;
        }

        public async Task UpdateFabricantesAutorizadosAsync(FabricantesAutorizados dto)
        {
            await UpdateAsync(dto);
        }
    }
}
