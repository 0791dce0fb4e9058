/*
 * Reads and writes AutorizacoesPendentes rows through the generic base repository, and uses the
 * injected emitter repository to translate between emitter ids and CNPJs. Most reads load rows by
 * product with SearchListAsync and then filter, cap and sort them in memory. The two listings for
 * the off-line contingency screen also fill each row's Cnpj and StatusDescricao, which the update
 * copy never writes. The monitoring methods count rows by product and status inside a window
 * measured back from the local clock.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.VALNENEX.Model;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using MidaZa.Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{
    public class AutorizacoesPendentesRepository : DataRepositoryBase<AutorizacoesPendentes>, IAutorizacoesPendentesRepository
    {
        /// <summary>
        /// Used to turn Id_emit values into CNPJs for the listings, and a CNPJ into an Id_emit for
        /// the synthetic report.
        /// </summary>
        private readonly IEmitRepository _emitRepository;

        public AutorizacoesPendentesRepository(ClientCoreDBContext context, IEmitRepository emitRepository) : base(context)
        {
            _emitRepository = emitRepository;
        }

        /// <summary>
        /// Copies the stored fields from dto onto autorizacao, or onto a fresh instance when none
        /// is given, and returns that target. Id_autorizacao, Cnpj and StatusDescricao are not
        /// copied, so an existing row keeps its own key and the two values filled by the listings
        /// are not written through this path.
        /// </summary>
        static private AutorizacoesPendentes GetautorizacoesPendentesDTO(AutorizacoesPendentes dto, AutorizacoesPendentes? autorizacao = null)
        {
            autorizacao ??= new AutorizacoesPendentes();

            autorizacao.data = dto.data;
            autorizacao.Id_emit = dto.Id_emit;
            autorizacao.Id_produto = dto.Id_produto;
            autorizacao.Lx_status = dto.Lx_status;
            autorizacao.numeroNota = dto.numeroNota;
            autorizacao.serie = dto.serie;
            autorizacao.xml = dto.xml;

            autorizacao.retorno = dto.retorno;
            autorizacao.dataLimite = dto.dataLimite;
            autorizacao.json_canc_inut = dto.json_canc_inut;
            autorizacao.Evento_XML = dto.Evento_XML;
            autorizacao.Consulta_Status = dto.Consulta_Status;
            autorizacao.retorno_SAT = dto.retorno_SAT;
            autorizacao.email_SAT = dto.email_SAT;
            autorizacao.Permite_Inutilizar_Contingencia = dto.Permite_Inutilizar_Contingencia;
            autorizacao.URL_Autorizacao = dto.URL_Autorizacao;
            autorizacao.DataProximaConsulta = dto.DataProximaConsulta;
            autorizacao.StatusSincronizacaoSAP = dto.StatusSincronizacaoSAP;
            autorizacao.StatusOcorrenciaClient = dto.StatusOcorrenciaClient;
            return autorizacao;
        }

        public async Task AtualizarAutorizacaoAsync(AutorizacoesPendentes autorizacaopendente)
        {
            // Loads the stored row by Id_autorizacao so the update is applied to that instance
            // with its own key; the incoming object only supplies the field values.
            var autorizacao = await FirstOrDefaultAsync(o => o.Id_autorizacao == autorizacaopendente.Id_autorizacao);
            autorizacao = GetautorizacoesPendentesDTO(autorizacaopendente, autorizacao);
            await UpdateAsync(autorizacao);
        }

        /// <summary>
        /// Deletes by the int key Id_autorizacao; if no row has that key, DeleteAsync throws
        /// because it passes null to Remove.
        /// </summary>
        public async Task ExcluirAutorizacaoAsync(AutorizacoesPendentes aut)
        {
            await DeleteAsync(aut.Id_autorizacao);
        }

        public async Task<IList<AutorizacoesPendentes>> GetAutorizacoesAsync()
        {
            var result = new List<AutorizacoesPendentes>();
            // Copied into a new List so callers receive a mutable IList instead of the base
            // result.
            result.AddRange(await GetAllAsync());
            return result;
        }

        public async Task<AutorizacoesPendentes> GetAutorizacoesByIdAsync(Int64 idAutorizacao)
        {
            return (await FirstOrDefaultAsync(x => x.Id_autorizacao == idAutorizacao));
        }

        /// <summary>
        /// Keeps rows whose numeroNota parses as a long inside numeroInicial..numeroFinal, both
        /// ends inclusive. Non-numeric numbers and a parsed 0 are dropped: with 10..20, "15" and
        /// "015" pass, while "0", "" and "15A" do not.
        /// </summary>
        static private IList<AutorizacoesPendentes> GetContingenciaNFSinteticoFiltraIntervaloNumero(IEnumerable<AutorizacoesPendentes> selecao,
                                                                                                    long numeroInicial,
                                                                                                    long numeroFinal)
        {
            var Result = new List<AutorizacoesPendentes>();

            foreach (var item in selecao)
            {
                if (long.TryParse(item.numeroNota, out var number))
                {
                    if ((number != 0) && (number >= numeroInicial) && (number <= numeroFinal))
                        Result.Add(item);
                }
            }
            return Result;
        }

        /// <summary>
        /// Builds the off-line contingency list for one product, at most 100 rows before the
        /// optional CNPJ filter. Nota and Serie, when given, are exact string matches. Pending rows
        /// come first, oldest first; remaining slots go to Pendente_Cancelamento and then
        /// Pendente_Inutilizacao rows, each oldest first. For example, 70 pending and 50
        /// cancellation rows give all 70 plus the 30 oldest cancellation rows.
        /// </summary>
        public async Task<IList<AutorizacoesPendentes>> GetContigenciaOffFiltrosAsync(Filtros filtros, int idProduto = (int)TipoProduto.NFe)
        {
            var ListaAutorizacao = await SearchListAsync(x => x.Id_produto == idProduto);
            // No rows for the product: returns an empty list before any filter or emitter lookup.
            if (!ListaAutorizacao.Any())
                return new List<AutorizacoesPendentes>();

            if (!string.IsNullOrEmpty(filtros?.Nota))
            {
                var ListaAuxiliar = new List<AutorizacoesPendentes>();
                ListaAuxiliar.AddRange(ListaAutorizacao.Where(w => w.numeroNota == filtros.Nota));
                ListaAutorizacao = ListaAuxiliar;
            }

            if (!string.IsNullOrEmpty(filtros?.Serie))
            {
                var ListaAuxiliar = new List<AutorizacoesPendentes>();
                ListaAuxiliar.AddRange(ListaAutorizacao.Where(w => w.serie == filtros.Serie));
                ListaAutorizacao = ListaAuxiliar;
            }

            //busca as pendentes
            var listaaux = ListaAutorizacao.Where(w => w.Lx_status == (int)StatusContingencia.Pendente).OrderBy(f => f.data).ToList();

            var lConting = new List<AutorizacoesPendentes>();
            bool ordenaCrescente = true;

            // Caps the pending block at 100, keeping the oldest because listaaux is sorted by data
            // ascending.
            if (listaaux.Count > 100)
            {
                var auxiliar = new List<AutorizacoesPendentes>();
                auxiliar.AddRange(listaaux.Take(100));
                lConting = auxiliar;
            }
            else
            {
                var auxiliar = new List<AutorizacoesPendentes>(listaaux.Count);
                auxiliar.AddRange(listaaux);  // assigns the list         
                lConting = auxiliar;
            }

            if (lConting.Count < 100)
            {
                var auxiliar = new List<AutorizacoesPendentes>();
                auxiliar.AddRange(ListaAutorizacao.Where(w => w.Lx_status == (int)StatusContingencia.Pendente_Cancelamento).OrderBy(f => f.data));
                listaaux = auxiliar;
                // Topo is the number of free slots left; with 70 rows already taken it is 30.
                int Topo = 100 - lConting.Count;
                var auxiliar1 = new List<AutorizacoesPendentes>();
                auxiliar1.AddRange(lConting.Union(listaaux.Take(Topo)));
                lConting = auxiliar1;
            }

            if (lConting.Count < 100)
            {
                var auxiliar = new List<AutorizacoesPendentes>();
                auxiliar.AddRange(ListaAutorizacao.Where(w => w.Lx_status == (int)StatusContingencia.Pendente_Inutilizacao).OrderBy(f => f.data));
                listaaux = auxiliar;
                int Topo = 100 - lConting.Count;
                var auxiliar1 = new List<AutorizacoesPendentes>();
                auxiliar1.AddRange(lConting.Union(listaaux.Take(Topo)));
                lConting = auxiliar1;
            }

            // When none of the three pending states has a row, falls back to the 100 newest rows
            // of any status, and ordenaCrescente switches the final sort to newest first.
            if (lConting.Count == 0)
            {
                ordenaCrescente = false;
                var auxiliar = new List<AutorizacoesPendentes>();
                auxiliar.AddRange(ListaAutorizacao.OrderByDescending(f => f.data).Take(100));
                lConting = auxiliar;
            }

            // Final display order: ascending by data for the pending selection, descending for the
            // fallback.
            if (ordenaCrescente)
            { //ordena para exibir
                var auxiliar = new List<AutorizacoesPendentes>();
                auxiliar.AddRange(lConting.OrderBy(o => o.data));
                ListaAutorizacao = auxiliar;
            }
            else
            {
                var auxiliar = new List<AutorizacoesPendentes>();
                auxiliar.AddRange(lConting.OrderByDescending(o => o.data));
                ListaAutorizacao = auxiliar;
            }


            var lContingencia = ListaAutorizacao.ToList();

            if (lContingencia.Count == 0)
                return lContingencia;

            // Emitters are fetched once for the distinct ids on the page rather than once per row.
            var lEmit = lContingencia.Select(x => x.Id_emit).Distinct().ToList();
            var Result = await _emitRepository.GetEmissoresByIdsAsync(lEmit);
            foreach (var item in lContingencia)
            {
                // Rows whose emitter is not returned keep their Cnpj and StatusDescricao
                // untouched; a status with no case below also leaves StatusDescricao unchanged.
                if (Result.FirstOrDefault(w => w.Id_emit == item.Id_emit) != null)
                {
                    item.Cnpj = Result.First(w => w.Id_emit == item.Id_emit).CNPJ;
                    switch (item.Lx_status)
                    {
                        case (int)StatusContingencia.Pendente:
                            item.StatusDescricao = StatusContingencia.Pendente.ToString();
                            break;
                        case (int)StatusContingencia.Enviando:
                            item.StatusDescricao = StatusContingencia.Enviando.ToString();
                            break;
                        case (int)StatusContingencia.Enviado:
                            item.StatusDescricao = StatusContingencia.Enviado.ToString();
                            break;
                        case (int)StatusContingencia.Cancelado:
                            item.StatusDescricao = StatusContingencia.Cancelado.ToString();
                            break;
                        case (int)StatusContingencia.CancelamentoPendente:
                            item.StatusDescricao = "Cancelamento Pendente";
                            break;
                        case (int)StatusContingencia.CancelamentoEnviando:
                            item.StatusDescricao = "Enviando Cancelamento";
                            break;
                        case (int)StatusContingencia.CancelamentoEnviado:
                            item.StatusDescricao = "Cancelamento Enviado";
                            break;
                        case (int)StatusContingencia.CancelamentoCancelado:
                            item.StatusDescricao = "Cancelamento Cancelado";
                            break;
                        case (int)StatusContingencia.InutilizacaoPendente:
                            item.StatusDescricao = "Inutilização Pendente";
                            break;
                        case (int)StatusContingencia.InutilizacaoEnviando:
                            item.StatusDescricao = "Enviando Inutilização";
                            break;
                        case (int)StatusContingencia.InutilizacaoEnviada:
                            item.StatusDescricao = "Inutilização Enviada";
                            break;
                        case (int)StatusContingencia.InutilizacaoCancelada:
                            item.StatusDescricao = "Inutilização Cancelada";
                            break;
                    }
                }
            }

            // The CNPJ filter runs after the 100-row cap and after Cnpj is filled, so it can
            // return fewer than 100 rows even when that emitter has more qualifying rows.
            if (!string.IsNullOrEmpty(filtros?.Cnpj))
            {
                var auxiliar = new List<AutorizacoesPendentes>();
                auxiliar.AddRange(lContingencia.Where(w => w.Cnpj == filtros.Cnpj));
                lContingencia = auxiliar;
            }
            return (lContingencia);
        }

        /// <summary>
        /// Counts NFe rows still Pendente or Enviando whose data falls within the last 4 hours of
        /// local time.
        /// </summary>
        public async Task<int> GetContingenciaMonitoriaAsync()
        {
            DateTime ds = DateTime.Now.AddHours(-4);
            var list = await SearchListAsync(x => x.Id_produto == (int)TipoProduto.NFe && (x.Lx_status == (int)StatusContingencia.Enviando || x.Lx_status == (int)StatusContingencia.Pendente) && x.data > ds);
            return list.Count();
        }


        /// <summary>
        /// Lists one emitter's Pendente or Enviando rows for a product, selected either by a
        /// note-number range or by a date range. The emitter is looked up by CNPJ and its Id_emit
        /// is used in the query.
        /// </summary>
        public async Task<IList<AutorizacoesPendentes>> GetContingenciaNFSinteticoAsync(int idProduto, string Cnpj, string serie, DateTime dataIni, DateTime dataFim, string numeroInicial, string numeroFinal)
        {
            var emitente = await _emitRepository.GetEmitByCNPJAsync(Cnpj);
            var Id_emit = emitente.Id_emit;

            var iPendente = StatusContingencia.Pendente.GetHashCode();
            var iEnviando = StatusContingencia.Enviando.GetHashCode();
            var selecao = await base.SearchListAsync(w => w.Id_produto == (idProduto) && (w.Lx_status == iPendente || w.Lx_status == iEnviando) && w.Id_emit == Id_emit);
            if (!string.IsNullOrEmpty(serie))
            {
                selecao = selecao.Where(w => (w.serie == serie));
            }
            // An empty or unparsable number leaves 0, which the next test treats as not given.
            _ = long.TryParse(numeroInicial, out long intNumeroInicial);
            _ = long.TryParse(numeroFinal, out long intNumeroFinal);
            // The number range is used only when both numbers are positive and serie is set;
            // otherwise the date range applies, inclusive at both ends. For example serie "1" with
            // numbers "10" and "" falls back to dates, because the final number parses to 0. The
            // two filters are exclusive: with a number range, dataIni and dataFim are ignored.
            if ((intNumeroInicial <= 0) || (intNumeroFinal <= 0) || string.IsNullOrEmpty(serie))
            {
                selecao = selecao.Where(w => (w.data >= dataIni) && (w.data <= dataFim));
            }
            else
            {
                // The range test parses numeroNota, so it runs in memory over the already loaded
                // selection.
                selecao = GetContingenciaNFSinteticoFiltraIntervaloNumero(selecao, intNumeroInicial, intNumeroFinal).AsQueryable();
            }
            var conting = new List<AutorizacoesPendentes>();
            conting.AddRange(selecao);
            return conting;
        }

        /// <summary>
        /// Returns every row for the product ordered by Lx_status, with Cnpj and StatusDescricao
        /// filled as in the filtered listing, but matched against the full emitter list instead of
        /// only the ids on the page.
        /// </summary>
        public async Task<IList<AutorizacoesPendentes>> GetContingenciaOffAsync(int idProduto = 2)
        {
            var l = await base.SearchListAsync(x => x.Id_produto == idProduto);
            var lCont = l.OrderBy(o => o.Lx_status);

            var lEmit = await _emitRepository.GetEmissoresAsync();
            // Rows with an unknown emitter or an unlisted status keep their existing Cnpj or
            // StatusDescricao.
            foreach (var item in lCont)
            {
                if (lEmit.FirstOrDefault(w => w.Id_emit == item.Id_emit) != null)
                {
                    item.Cnpj = lEmit.First(w => w.Id_emit == item.Id_emit).CNPJ;
                    switch (item.Lx_status)
                    {
                        case (int)StatusContingencia.Pendente:
                            item.StatusDescricao = StatusContingencia.Pendente.ToString();
                            break;
                        case (int)StatusContingencia.Enviando:
                            item.StatusDescricao = StatusContingencia.Enviando.ToString();
                            break;
                        case (int)StatusContingencia.Enviado:
                            item.StatusDescricao = StatusContingencia.Enviado.ToString();
                            break;
                        case (int)StatusContingencia.Cancelado:
                            item.StatusDescricao = StatusContingencia.Cancelado.ToString();
                            break;
                        case (int)StatusContingencia.CancelamentoPendente:
                            item.StatusDescricao = "Cancelamento Pendente";
                            break;
                        case (int)StatusContingencia.CancelamentoEnviando:
                            item.StatusDescricao = "Enviando Cancelamento";
                            break;
                        case (int)StatusContingencia.CancelamentoEnviado:
                            item.StatusDescricao = "Cancelamento Enviado";
                            break;
                        case (int)StatusContingencia.CancelamentoCancelado:
                            item.StatusDescricao = "Cancelamento Cancelado";
                            break;
                        case (int)StatusContingencia.InutilizacaoPendente:
                            item.StatusDescricao = "Inutilização Pendente";
                            break;
                        case (int)StatusContingencia.InutilizacaoEnviando:
                            item.StatusDescricao = "Enviando Inutilização";
                            break;
                        case (int)StatusContingencia.InutilizacaoEnviada:
                            item.StatusDescricao = "Inutilização Enviada";
                            break;
                        case (int)StatusContingencia.InutilizacaoCancelada:
                            item.StatusDescricao = "Inutilização Cancelada";
                            break;
                    }
                }
            }
            var lAutorizacoesPendentesresult = new List<AutorizacoesPendentes>();
            lAutorizacoesPendentesresult.AddRange(lCont);
            return lAutorizacoesPendentesresult;
        }

        /// <summary>
        /// Counts NFCe rows still Pendente or Enviando whose data falls within the last 12 hours.
        /// </summary>
        public async Task<int> GetGuardaMonitoriaAsync()
        {
            DateTime ds = DateTime.Now.AddHours(-12);
            var lisAutorizacoesPendentes = await base.SearchListAsync(x => x.Id_produto == (int)TipoProduto.NFCe && (x.Lx_status == (int)StatusContingencia.Enviando || x.Lx_status == (int)StatusContingencia.Pendente) && x.data > ds);
            return lisAutorizacoesPendentes.Count();
        }

        /// <summary>
        /// Counts NFe cancellation and invalidation requests still pending or being sent whose data
        /// falls within the last hour.
        /// </summary>
        public async Task<int> GetInutilizacaoCancelamentoMonitoriaAsync()
        {
            DateTime ds = DateTime.Now.AddHours(-1);
            var list = await SearchListAsync(x => x.Id_produto == (int)TipoProduto.NFe &&
                                                  (x.Lx_status == (int)StatusContingencia.CancelamentoPendente ||
                                                   x.Lx_status == (int)StatusContingencia.CancelamentoEnviando ||
                                                   x.Lx_status == (int)StatusContingencia.InutilizacaoPendente ||
                                                   x.Lx_status == (int)StatusContingencia.InutilizacaoEnviando) &&
                                                  x.data > ds);
            return list.Count();
        }

        /// <summary>
        /// Returns the base query unexecuted so callers can compose further filters before it runs.
        /// </summary>
        public IQueryable<AutorizacoesPendentes> GetQuery()
        {
            return FindQuery();
        }

        /// <summary>
        /// Same product filter as GetContingenciaOffAsync but left as a query, without Cnpj or
        /// StatusDescricao being filled.
        /// </summary>
        public IQueryable<AutorizacoesPendentes> QueryContingenciaOff(int idProduto = (int)TipoProduto.NFe)
        {
            return GetQuery().Where(x => x.Id_produto == idProduto);
        }
    }
}
