/*
 * Looks up SAT models by manufacturer or by model id, both typed as byte, and updates a model by
 * loading the stored row and copying its fields from the caller's object. The list result is
 * copied into a new List, and a single lookup returns whatever FirstOrDefaultAsync gives.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;

namespace Client.Infrastructure.Repositories
{
    public class ModeloSatRepository : DataRepositoryBase<ModeloSat>, IModeloSatRepository
    {
        public ModeloSatRepository(ClientCoreDBContext context) : base(context)
        {
        }

        public async Task<IList<ModeloSat>> GetByFabricanteAsync(byte idFabricante)
        {
            var result = new List<ModeloSat>();
            var modelos = await this.SearchListAsync(o => o.Id_fabricante == idFabricante);
            result.AddRange(modelos);
            
            return result;
        }
               
        public async Task<ModeloSat> GetByIdModeloSatAsync(byte idModeloSAT)
        {
            var result = await this.FirstOrDefaultAsync(o => o.Id_modeloSAT == idModeloSAT);

            return result;
        }

        public async Task UpdateModeloSatAsync(ModeloSat modeloSAT)
        {
            var result = await FirstOrDefaultAsync(o => o.Id_modeloSAT == modeloSAT.Id_modeloSAT);
            // When no model has this Id_modeloSAT, the helper returns a new ModeloSat filled from
            // the argument, and that object is passed to UpdateAsync.
            result = GetModeloSATDTO(modeloSAT, result);

            await this.UpdateAsync(result);
        }

        /// <summary>
        /// Copies all seven fields, including the key and manufacturer id; a new ModeloSat column
        /// must be added here for UpdateModeloSatAsync to write it.
        /// </summary>
        private static ModeloSat GetModeloSATDTO(ModeloSat modeloSAT, ModeloSat modeloToUpdate)
        {
            if (modeloToUpdate == null)
            {
                modeloToUpdate = new ModeloSat();
            }

            modeloToUpdate.Id_modeloSAT = modeloSAT.Id_modeloSAT;
            modeloToUpdate.Id_fabricante = modeloSAT.Id_fabricante;
            modeloToUpdate.Nome_Modelo = modeloSAT.Nome_Modelo;
            modeloToUpdate.Versao_SAT = modeloSAT.Versao_SAT;
            modeloToUpdate.Versao_layout = modeloSAT.Versao_layout;
            modeloToUpdate.CNPJ_SH_Homol = modeloSAT.CNPJ_SH_Homol;
            modeloToUpdate.CNPJ_Fabricante_Homol = modeloSAT.CNPJ_Fabricante_Homol;

            return modeloToUpdate;
        }
    }
}
