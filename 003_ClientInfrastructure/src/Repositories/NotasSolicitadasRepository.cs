/*
 * Stores NotasSolicitadas rows through DataRepositoryBase, with add, delete, lookup and a
 * fetch-then-copy update. UpdateNotasSolicitadasAsync loads the stored row by id_nota and passes
 * it through GetnotassolicitadasDTO, which copies the editable fields onto it before saving.
 * SalvarAsync and Novo_RegistroAsync both always insert, whatever id the entity holds.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.VALNENEX.Interface;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Linq.Expressions;

namespace Client.Infrastructure.Repositories
{
   
    public class NotasSolicitadasRepository : DataRepositoryBase<NotasSolicitadas>, INotasSolicitadasRepository
    {
        public NotasSolicitadasRepository(ClientCoreDBContext context) : base(context)
        {
        }

        /// <summary>
        /// Copies every field except id_nota from dto onto nota, so the target keeps its own key; a
        /// null target becomes a fresh instance with a default id.
        /// </summary>
        private static NotasSolicitadas GetnotassolicitadasDTO(NotasSolicitadas dto, NotasSolicitadas nota = null)
        {
            #region "Incluidos"
            if (nota == null)
            {
                nota = new NotasSolicitadas();
            }
            nota.id_produto = dto.id_produto;
            nota.data_solicitacao = dto.data_solicitacao;
            nota.data_finalizacao = dto.data_finalizacao;
            nota.erro = dto.erro;
            nota.cnpj = dto.cnpj;
            nota.numeroNota = dto.numeroNota;
            nota.serie = dto.serie;
            nota.chaveNFCe = dto.chaveNFCe;
            nota.Tempo_Processamento = dto.Tempo_Processamento;
            return nota;

            #endregion
        }

        public async Task AtualizarNotasSolicitadasAsync(NotasSolicitadas nota)
        {
            await base.UpdateAsync(nota);
        }

        public async Task DeleteNotaSolicitadaAsync(int id)
        {
            if (id <= 0) return; // Validação de entrada

            await base.DeleteAsync(id); // Chamada ao repositório subjacente
        }

        /// <summary>
        /// Unlike DeleteNotaSolicitadaAsync, the id is not checked, so zero or negative values go
        /// straight to DeleteAsync.
        /// </summary>
        public async Task ExcluirNotasSolicitadasAsync(int idNota)
        {
            await base.DeleteAsync(idNota); // Deletando uma nota específica
        }

        public async Task<NotasSolicitadas> GetBydIdAsync(int id)
        {
            return await base.FirstOrDefaultAsync(f => f.id_nota == id); // Busca por ID
        }

        public IQueryable<NotasSolicitadas> GetNotasSolicitadas()
        {
            return FindQuery(); // Retorna consulta IQueryable
        }

        public IQueryable<NotasSolicitadas> GetQuery()
        {
            return FindQuery(); // Retorna consulta IQueryable
        }

        public async Task<NotasSolicitadas> Novo_RegistroAsync(NotasSolicitadas nota)
        {
            return await base.AddAsync(nota); // Adiciona novo registro
        }

        public async Task<NotasSolicitadas> SalvarAsync(NotasSolicitadas nota)
        {
            // Same call as Novo_RegistroAsync: an insert, with no check on id_nota.
            return await base.AddAsync(nota); // Adiciona/salva nova nota
        }

        public async Task UpdateNotasSolicitadasAsync(NotasSolicitadas dto)
        {
            var notaSolicitada = await base.FirstOrDefaultAsync(o => o.id_nota == dto.id_nota);
            // If no row matched, notaSolicitada is null here, and the copy lands on a new instance
            // whose id_nota stays at its default; that instance is what UpdateAsync receives.
            notaSolicitada = GetnotassolicitadasDTO(dto, notaSolicitada);
            await base.UpdateAsync(notaSolicitada);
        }
    }
}
