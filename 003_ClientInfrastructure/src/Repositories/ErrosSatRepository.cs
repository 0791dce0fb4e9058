/*
 * Maintains ErrosSat rows. Lookups and updates find rows by codigo_erro, while deletion passes the
 * given id to the base DeleteAsync. Non-positive ids are turned away before any query, and a null
 * passed to save or update throws ArgumentNullException.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{
    public class ErrosSatRepository : DataRepositoryBase<ErrosSat>, IErrosSatRepository
    {
        private const int CODIGO_ERRO_INEXISTENTE = 0;

        public ErrosSatRepository(ClientCoreDBContext context) : base(context)
        {
        }

        /// <summary>
        /// Copies codigo_erro, tag_xml, descricao and erro_permite_contingencia from dto onto the
        /// target, creating one when none is passed; the target's other fields keep their values.
        /// </summary>
        private static ErrosSat Geterros_SATDTO(ErrosSat dto, ErrosSat? erros_SAT = null)
        {
            erros_SAT ??= new ErrosSat();

            erros_SAT.codigo_erro = dto.codigo_erro;
            erros_SAT.tag_xml = dto.tag_xml;
            erros_SAT.descricao = dto.descricao;
            erros_SAT.erro_permite_contingencia = dto.erro_permite_contingencia;

            return erros_SAT;

        }
        public async Task DeleteErrosSatByIdAsync(int id)
        {
            if (id <= 0)
            {
                return;
            }

            await DeleteAsync(id);
        }

        public async Task<IList<ErrosSat>> GetAllErrosSatAsync()
        {
            List<ErrosSat> list = [];

            list.AddRange(await GetAllAsync());

            return list;
        }

        public async Task<ErrosSat?> GetBydIdAsync(int id)
        {
            // A non-positive code returns null without a query.
            if (id <= 0)
            {
                return null;
            }

            // Matches on codigo_erro, not on the row key.
            return await FirstOrDefaultAsync(x => x.codigo_erro == id);
        }

        public async Task SaveAsync(ErrosSat dto)
        {
            if (dto == null) throw new ArgumentNullException(nameof(dto));

            await AddAsync(dto);
        }
        public async Task UpdateErrosSatAsync(ErrosSat dto)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            // A code with no stored row throws InvalidOperationException instead of inserting, so
            // updates only change codes that already exist.
            var erros_SAT = await FirstOrDefaultAsync(filter => filter.codigo_erro == dto.codigo_erro) ?? throw new InvalidOperationException($"Erro SAT com código {dto.codigo_erro} não encontrado.");

            erros_SAT = Geterros_SATDTO(dto, erros_SAT);

            await UpdateAsync(erros_SAT);
        }
    }
}
