/*
 * Persists RetornoAutorizacoes rows through DataRepositoryBase. The update path rejects a null
 * entity, reloads the stored row by id_nota and throws when none exists. Otherwise it copies the
 * incoming values onto that row with GetRetornoAutorizacoesDTO before saving. Deletes and lookups
 * ignore non-positive ids instead of throwing, and SalvarAsync always inserts.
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
    public class RetornoAutorizacoesRepository : DataRepositoryBase<RetornoAutorizacoes>, IRetornoAutorizacoesRepository
    {
        public RetornoAutorizacoesRepository(ClientCoreDBContext context) : base(context)
        {
        }
        /// <summary>
        /// Copies every listed field except id_nota, so the reloaded row keeps its key; the null
        /// branch is not reached from AtualizarRetornoAutorizacoesAsync, because that method throws
        /// first.
        /// </summary>
        private static RetornoAutorizacoes GetRetornoAutorizacoesDTO(RetornoAutorizacoes dto, RetornoAutorizacoes nota = null)
        {
            #region "Incluidos"
            if (nota == null)
            {
                nota = new RetornoAutorizacoes();
            }
            nota.id_produto = dto.id_produto;
            nota.data_solicitacao = dto.data_solicitacao;
            nota.situacao = dto.situacao;
            nota.cnpj = dto.cnpj;
            nota.numeroNota = dto.numeroNota;
            nota.serie = dto.serie;
            nota.xml_enviado = dto.xml_enviado;
            nota.jsonretornoAutorizacao = dto.jsonretornoAutorizacao;
            nota.jsonretornoCancelamento = dto.jsonretornoCancelamento;
            nota.jsonretornoInutilizacao = dto.jsonretornoInutilizacao;
            nota.jsonretornoConsulta = dto.jsonretornoConsulta;
            nota.URL_Autorizacao = dto.URL_Autorizacao;
            nota.CodStatus = dto.CodStatus;
            nota.ConsultaExterna = dto.ConsultaExterna;
            nota.ConsultaExternaSincronizada = dto.ConsultaExternaSincronizada;
            nota.data_alteracao = dto.data_alteracao;
            nota.AutorizadaIntegrador = dto.AutorizadaIntegrador;
            nota.StatusSincronizacaoMID = dto.StatusSincronizacaoMID;
            nota.XmlEventoDistribuicao = dto.XmlEventoDistribuicao;
            nota.retorno = dto.retorno;
            nota.ProximaConsulta = dto.ProximaConsulta;
            return nota;

            #endregion
        }

        public async Task AtualizarRetornoAutorizacoesAsync(RetornoAutorizacoes nota)
        {
            if (nota == null) throw new ArgumentNullException(nameof(nota));

            var existingNota = await base.FirstOrDefaultAsync(o => o.id_nota == nota.id_nota);
            // A missing row is an error here, whereas the other repositories' update methods go on
            // with a fresh instance.
            if (existingNota == null)
            {
                throw new InvalidOperationException($"Nota com ID {nota.id_nota} não encontrada.");
            }

            var updatedNota = GetRetornoAutorizacoesDTO(nota, existingNota);
            await base.UpdateAsync(updatedNota); // Atualiza o banco
        }

        public async Task ExcluirRetornoAutorizacoesAsync(int id_nota)
        {
            // Zero or negative ids return quietly, so callers get no signal that nothing was
            // deleted.
            if (id_nota <= 0) return;
            await base.DeleteAsync(id_nota); // Exclui a nota autorizada pelo ID
        }

        public async Task<RetornoAutorizacoes> GetByIdAsync(int id)
        {
            // Returns null for non-positive ids without querying, the same result as an id that
            // matches no row.
            if (id <= 0) return null; // Evita consultas inválidas
            return await base.FirstOrDefaultAsync(f => f.id_nota == id); // Busca por ID
        }

        public IQueryable<RetornoAutorizacoes> GetRetornoAutorizacoes()
        {
            return FindQuery(); // Consulta IQueryable
        }

        public async Task<RetornoAutorizacoes> SalvarAsync(RetornoAutorizacoes nota)
        {
            if (nota == null) throw new ArgumentNullException(nameof(nota));
            // Always inserts, whatever id_nota holds; existing rows go through
            // AtualizarRetornoAutorizacoesAsync.
            return await base.AddAsync(nota); // Adiciona nova nota autorizada
        }
    }
}
