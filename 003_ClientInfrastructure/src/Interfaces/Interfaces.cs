/*
 * Declares the contracts of a fiscal-document client's data and service layers, with no
 * implementations. Each entity repository extends the generic IRepository<T> and adds its own
 * save, update, delete and lookup members. IUnitOfWork exposes one property per repository, the
 * ClientCoreDBContext and a SQLite flag. It is IDisposable, so callers obtain repositories from a
 * unit of work and dispose of it afterwards. The service interfaces cover authorisation,
 * contingency, cancellation, consultation, number voiding, manifestation, document receipt, SAT
 * device commands, Integrador exchanges and payment validation, and return RetornoPadrao,
 * RetornoIntegrador or plain strings.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;
using Client.VALNENEX.Model;
using Client.Common.Models.IntegradorFiscal;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RetornoTempoMedio = Client.VALNENEX.RetornoTempoMedio;

namespace Client.Infrastructure.Interfaces
{
    namespace Repositories
    {
        /// <summary>
        /// Repositório de Notas Por Lote
        /// </summary>
        public interface ILoteRepository : IRepository<Lote>
        {
            /// <summary>
            /// Update returns no value, while SalvarAsync returns the Lote. A caller that needs the
            /// entity after a write must use the save path.
            /// </summary>
            Task AtualizarLoteAsync(Lote lote);

            /// <summary>
            /// Deletion is keyed by an int note id rather than by a Lote instance, so the caller
            /// does not need to load the entity first.
            /// </summary>
            Task ExcluirLoteAsync(int id_nota);

            /// <summary>
            /// The result is an IQueryable, so nothing runs until the caller enumerates it. Any
            /// Where or OrderBy the caller adds composes into the same deferred query.
            /// </summary>
            IQueryable<Lote> GetLote();

            Task<Lote> SalvarAsync(Lote lote);
        }

        /// <summary>
        /// Adds no members. Only the IRepository&lt;T&gt; operations are available, typed to the
        /// CacheDatabase entity in the VALNENEX.Domains namespace.
        /// </summary>
        public interface ICacheDatabaseRepository : IRepository<VALNENEX.Domains.CacheDatabase>
        {
        }

        /// <summary>
        /// Like the cache repository, this is an empty extension of IRepository&lt;T&gt;, typed to
        /// VALNENEX.Excesso.
        /// </summary>
        public interface IExcessoRepository : IRepository<VALNENEX.Excesso>
        {
        }

        /// <summary>
        /// Repositório de modelos SAT
        /// </summary>
        public interface IModeloSatRepository : IRepository<ModeloSat>
        {
            /// <summary>
            /// Manufacturer and model ids are byte here, so only values 0 to 255 can be passed. An
            /// id outside that range cannot be expressed through this contract.
            /// </summary>
            Task<IList<ModeloSat>> GetByFabricanteAsync(byte idFabricante);

            Task<ModeloSat> GetByIdModeloSatAsync(byte idModeloSAT);

            Task UpdateModeloSatAsync(ModeloSat modeloSAT);
        }

        /// <summary>
        /// Unlike the other repositories, this one deletes by passing the whole entity rather than
        /// an id.
        /// </summary>
        public interface INotaProcessoIncompletoRepository : IRepository<NotaProcessoIncompleto>
        {
            Task SalvarNotaProcessoIncompletoAsync(NotaProcessoIncompleto nota);

            Task AtualizarNotaProcessoIncompletoAsync(NotaProcessoIncompleto nota);

            Task ExcluirNotaProcessoIncompletoAsync(NotaProcessoIncompleto nota);

            Task<IList<NotaProcessoIncompleto>> GetNotaProcessoIncompletoAsync();

            /// <summary>
            /// The default idProduto = 2 is compiled into each call site. Callers that omit it send
            /// 2, and changing the default here only affects callers once they are recompiled.
            /// </summary>
            Task<IList<NotaProcessoIncompleto>> GetNotaProcessoIncompletoEnviandoAsync(int idProduto = 2);

            /// <summary>
            /// This member returns an IList synchronously. somentePendentes defaults to false and
            /// idProduto to 2, both fixed at the call site like the other defaults.
            /// </summary>
            IList<NotaProcessoIncompleto> GetNotaProcessoIncompletoFiltrosAsync(FiltrosNota filtros, int idProduto = 2, bool somentePendentes = false);

            Task<IList<NotaProcessoIncompleto>> GetNotaProcessoIncompletoPendenteAsync(int idProduto = 2);

            /// <summary>
            /// This and GetQuery both return IQueryable&lt;NotaProcessoIncompleto&gt;. The
            /// signatures alone do not show any difference in what each one filters.
            /// </summary>
            IQueryable<NotaProcessoIncompleto> GetNotaProcessoIncompletoQuery();

            /// <summary>
            /// Returns a single int count rather than entities.
            /// </summary>
            Task<int> GetProcessoIncompletoMonitoriaAsync();

            IQueryable<NotaProcessoIncompleto> GetQuery();
        }

        /// <summary>
        /// Repositório de Notas Solicitadas
        /// </summary>
        public interface INotasSolicitadasRepository : IRepository<NotasSolicitadas>
        {
            /// <summary>
            /// Same shape as the Lote repository: update returns nothing, delete takes an int id,
            /// and SalvarAsync returns the saved entity.
            /// </summary>
            Task AtualizarNotasSolicitadasAsync(NotasSolicitadas nota);

            Task ExcluirNotasSolicitadasAsync(int idNota);

            IQueryable<NotasSolicitadas> GetNotasSolicitadas();

            Task<NotasSolicitadas> SalvarAsync(NotasSolicitadas nota);
        }

        /// <summary>
        /// Repositório de comunicação com o Integrador
        /// </summary>
        public interface IRequisicaoIntegradorRepository : IRepository<RequisicaoIntegrador>
        {
            /// <summary>
            /// Delete returns a RequisicaoIntegrador instead of a bare Task, so callers can await
            /// it and get an entity back.
            /// </summary>
            Task<RequisicaoIntegrador> DeleteRequisicaoIntegradorAsync(RequisicaoIntegrador requisicaoIntegrador);

            Task<IList<RequisicaoIntegrador>> GetAllAsync();

            /// <summary>
            /// GetAsync and GetByIdAsync share the same signature but are separate members. An
            /// implementation must supply both.
            /// </summary>
            Task<RequisicaoIntegrador> GetAsync(long idRequisicaoIntegrador);

            Task<RequisicaoIntegrador> GetByIdAsync(long id);

            /// <summary>
            /// The lookup takes a string identifier and returns a list, so more than one request
            /// can match the same identificador.
            /// </summary>
            Task<IList<RequisicaoIntegrador>> GetByIdentificadorAsync(string id);

            Task<IList<RequisicaoIntegrador>> GetByJsonAsync(long idJson);

            Task<IList<RequisicaoIntegrador>> GetByNotaAsync(long idNota);

            Task<IList<RequisicaoIntegrador>> GetByStatusAsync(int status);

            /// <summary>
            /// Takes a request id and returns a single RequisicaoIntegrador, the parent record of
            /// that id.
            /// </summary>
            Task<RequisicaoIntegrador> GetParentByRequisicaoIdAsync(long id);

            IQueryable<RequisicaoIntegrador> GetQuery();

            IQueryable<RequisicaoIntegrador> GetrequisicaoIntegrador();

            /// <summary>
            /// The parameter is written as VALNENEX.RequisicaoIntegrador. Other members use the
            /// unqualified name, so both must resolve to the same entity type.
            /// </summary>
            Task SalvarAsync(VALNENEX.RequisicaoIntegrador requisicaoIntegrador);

            Task UpdateRequisicaoIntegradorAsync(RequisicaoIntegrador requisicaoIntegrador);
        }

        /// <summary>
        /// Repositório de requisições SAT
        /// </summary>
        public interface IRequisicaoSatRepository : IRepository<RequisicaoSat>
        {
            /// <summary>
            /// SAT requests can be deleted by entity or by access-key string. Both lookups by key
            /// and by session number use strings rather than numbers.
            /// </summary>
            Task DeleteRequisicaoSatAsync(RequisicaoSat oRequisicaoSAT);

            Task DeleteRequisicaoSatByChaveNfeAsync(string sChaveNFe);

            Task<RequisicaoSat> GetByChaveNFeAsync(string sChaveNFe);

            Task<RequisicaoSat> GetByNroSessaoAsync(string sNroSessao);

            Task<IList<RequisicaoSat>> GetRequisicoesSATAsync();

            Task SalvarAsync(RequisicaoSat oRequisicaoSAT);
        }

        /// <summary>
        /// Lookups by id use int here, while the Integrador repository uses long ids.
        /// </summary>
        public interface IRetornoAutorizacoesRepository : IRepository<RetornoAutorizacoes>
        {
            Task AtualizarRetornoAutorizacoesAsync(RetornoAutorizacoes nota);

            Task ExcluirRetornoAutorizacoesAsync(int id_nota);

            Task<RetornoAutorizacoes> GetByIdAsync(int id);

            IQueryable<RetornoAutorizacoes> GetRetornoAutorizacoes();

            Task<RetornoAutorizacoes> SalvarAsync(RetornoAutorizacoes nota);
        }

        /// <summary>
        /// Mirrors IRetornoAutorizacoesRepository, minus the GetByIdAsync lookup. Reads go through
        /// the IQueryable returned by GetRetornoConsulta.
        /// </summary>
        public interface IRetornoConsultaRepository : IRepository<RetornoConsulta>
        {
            Task AtualizarRetornoConsultaAsync(RetornoConsulta nota);

            Task ExcluirRetornoConsultaAsync(int id_nota);

            IQueryable<RetornoConsulta> GetRetornoConsulta();

            Task<RetornoConsulta> SalvarAsync(RetornoConsulta nota);
        }

        /// <summary>
        /// Through the using alias, RetornoTempoMedio here always means
        /// Client.VALNENEX.RetornoTempoMedio. Changing that alias changes the entity type this
        /// repository and the unit of work expose.
        /// </summary>
        public interface IRetornoTempoMedioRepository : IRepository<RetornoTempoMedio>
        {
            Task AtualizarRetornoTempoMedioAsync(RetornoTempoMedio nota);

            /// <summary>
            /// Updates a batch in one call: every id in the list gets the same situacao and dtData.
            /// Note that the ids are long, while the single-record delete below takes an int.
            /// </summary>
            Task AtualizarRetornoTempoMedioLoteAsync(List<long> id_nota, int situacao, DateTime dtData);

            Task ExcluirRetornoTempoMedioAsync(int id_nota);

            IQueryable<RetornoTempoMedio> GetRetornoTempoMedio();

            Task<RetornoTempoMedio> SalvarAsync(RetornoTempoMedio nota);
        }

        /// <summary>
        /// Repositório para status sefaz
        /// </summary>
        public interface IStatusSefazRepository : IRepository<StatusSefaz>
        {
            /// <summary>
            /// The status code used for single lookups is a string, not a number.
            /// </summary>
            Task<IList<StatusSefaz>> GetAllStatusSefazAsync();

            Task<StatusSefaz> GetStatusSefazAsync(string cod_status_sefaz);

            /// <summary>
            /// The filter is a Func rather than an Expression, so it can only be applied as an
            /// in-memory Enumerable predicate. A LINQ provider cannot translate it into the
            /// database query.
            /// </summary>
            Task<IList<StatusSefaz>> GetWithWhereAsync(Func<StatusSefaz, bool> where);

            Task SaveAsync(StatusSefaz statussefaz);

            Task UpdateStatusSefazAsync(StatusSefaz dto);
        }

        /// <summary>
        /// Unidade de Trabalho de uma Conexão
        /// </summary>
        public interface IUnitOfWork : IDisposable
        {
            /// <summary>
            /// Every repository in this namespace is reachable through a get-only property. Callers
            /// should take repositories from one unit of work instead of constructing them
            /// separately.
            /// </summary>
            IAutenticacaoRepository AutenticacaoRepository { get; }

            IAutorizacoesPendentesRepository AutorizacoesPendentesRepository { get; }

            ICacheDatabaseRepository CacheDatabaseRepository { get; }

            ICertificadoRepository CertificadoRepository { get; }

            IComunicacaoRepository ComunicacaoRepository { get; }

            IComunicacoesHistRepository ComunicacoesHistRepository { get; }

            IConciliacaoPendenteRepository ConciliacaoPendenteRepository { get; }

            IConfiguracaoRepository ConfiguracaoRepository { get; }

            IDadosPagamentoCartaoRepository DadosPagamentoCartaoRepository { get; }

            IEmissorPrincipalRepository EmissorPrincipalRepository { get; }

            IEmitRepository EmitRepository { get; }

            IErrosSatRepository ErrosSatRepository { get; }

            IExcessoRepository ExcessoRepository { get; }

            IFabricantesAutorizadosRepository FabricantesAutorizadosRepository { get; }

            /// <summary>
            /// Exposes the VALNENEX ClientCoreDBContext itself, fetched asynchronously, alongside
            /// the typed repository properties.
            /// </summary>
            Task<VALNENEX.Context.ClientCoreDBContext> GetContextAsync();

            IHistoricoJsonRepository HistoricoJsonRepository { get; }

            IHostComunicacaoSatRepository HostComunicacaoSatRepository { get; }

            IIntegracaoSapRepository IntegracaoSapRepository { get; }

            /// <summary>
            /// IDatabaseInfo declares a property with the same name, but IUnitOfWork does not
            /// extend it. A unit of work is therefore not usable where an IDatabaseInfo is expected
            /// unless its class implements both.
            /// </summary>
            bool IsSqlite { get; }

            IJsonRepository JsonRepository { get; }

            ILoteRepository LoteRepository { get; }

            IModeloSatRepository ModeloSatRepository { get; }

            INotaProcessoIncompletoRepository NotaProcessoIncompletoRepository { get; }

            INotasSolicitadasRepository NotasSolicitadasRepository { get; }

            IRequisicaoIntegradorRepository RequisicaoIntegradorRepository { get; }

            IRequisicaoSatRepository RequisicaoSatRepository { get; }

            IRetornoAutorizacoesRepository RetornoAutorizacoesRepository { get; }

            IRetornoConsultaRepository RetornoConsultaRepository { get; }

            IRetornoTempoMedioRepository RetornoTempoMedioRepository { get; }

            IStatusSefazRepository StatusSefazRepository { get; }
        }
    }

    namespace Services
    {
        /// <summary>
        /// Authorisation is synchronous and takes the sale data as DadosNFCe.
        /// </summary>
        public interface IAutoriza
        {
            RetornoPadrao Autoriza(DadosNFCe dadosVenda);
        }

        /// <summary>
        /// Contingency authorisation is keyed by a long contingency id, with a separate method for
        /// the SAT path.
        /// </summary>
        public interface IAutorizaContingencia
        {
            RetornoPadrao AutorizaContingencia(long idContingencia);

            RetornoPadrao AutorizaContingenciaSAT(long idContingencia);
        }

        /// <summary>
        /// Cancellation is asynchronous and takes DadosCancelamento, the same type the
        /// manifestation methods below accept.
        /// </summary>
        public interface ICancela
        {
            Task<RetornoPadrao> CancelaAsync(DadosCancelamento dadosCancelamento);
        }

        public interface ICartaCorrecao
        {
            RetornoPadrao CartaCorrecaoAsync();
        }

        /// <summary>
        /// Only bConsulta_PDV is required. The remaining flags default to true, true, false, false
        /// in declaration order, so a positional call must keep that order. Defaults are fixed in
        /// the caller's compiled code.
        /// </summary>
        public interface IConsulta
        {
            Task<RetornoPadrao> ConsultaAsync(DadosConsulta dadosConsulta, bool bConsulta_PDV, bool bSomente_Consulta = true, bool verificaProcessoIncompleto = true, bool consultaExterna = false, bool consultaGeral = false);

            Task<RetornoPadrao> GetUltimaNotaAsync(string CNPJ, string serie);

            Task<RetornoPadrao> GetValidadeCertificadoAsync(DadosConsulta dadosConsulta);
        }

        /// <summary>
        /// Implementação de informação de database.
        /// </summary>
        public interface IDatabaseInfo
        {
            /// <summary>
            /// Informa se o banco de dados é SQLite.
            /// </summary>
            Boolean IsSqlite { get; }
        }

        /// <summary>
        /// Number voiding is asynchronous and takes its request as DadosInutilizacao.
        /// </summary>
        public interface IInutiliza
        {
            Task<RetornoPadrao> InutilizaAsync(DadosInutilizacao dadosInutilizacao);
        }

        /// <summary>
        /// Every command takes numeroSessao first, and all except ConsultarSAT also take
        /// codigoDeAtivacao. Every result is a string, since String and string are the same type.
        /// </summary>
        public interface IMFe
        {
            String AssociarAssinatura(int numeroSessao, string codigoDeAtivacao, string cnpjValue, string assinaturaCNPJs);

            string AtivarSAT(int numeroSessao, int subComando, string codigoDeAtivacao, string cnpj, int cUf);

            string AtualizarSoftwareSAT(int numeroSessao, string codigoDeAtivacao);

            string BloquearSAT(int numeroSessao, string codigoDeAtivacao);

            String CancelarUltimaVenda(int numeroSessao, string codigoDeAtivacao, string chave, string dadosCancelamento);

            String ComunicarCertificadoIcpbrasil(int numeroSessao, string codigoDeAtivacao, string certificado);

            /// <summary>
            /// numeroSessao and cNumeroDeSessao are both int, so passing them in swapped order
            /// still compiles.
            /// </summary>
            String ConsultarNumeroSessao(int numeroSessao, string codigoDeAtivacao, int cNumeroDeSessao);

            String ConsultarSAT(int numeroSessao);

            String ConsultarStatusOperacional(int numeroSessao, string codigoDeAtivacao);

            String DesbloquearSAT(int numeroSessao, string codigoDeAtivacao);

            String EnviarDadosVenda(int numeroSessao, string codigoDeAtivacao, String dadosVenda, string nrDocumento);

            String ExtrairLogs(int numeroSessao, string codigoDeAtivacao);

            String TesteFimAFim(int numeroSessao, string codigoDeAtivacao, String dadosVenda);

            /// <summary>
            /// The new code and its confirmation are separate string arguments, alongside an int
            /// opcao.
            /// </summary>
            String TrocarCodigoDeAtivacao(int numeroSessao, string codigoDeAtivacao, int opcao, string novoCodigo, string confNovoCodigo);
        }

        /// <summary>
        /// Interface para a classe de manifestação SEFAZ
        /// </summary>
        public interface IManifesta
        {
            /// <summary>
            /// Manifestação do evento de cancelamento
            /// </summary>
            /// <param name="dadosManifestacao">Dados da manifestação de cancelamento</param>
            Task<RetornoPadrao> ManifestaAsync(DadosCancelamento dadosManifestacao);

            /// <summary>
            /// Manifestação do evento de cancelamento sem NFe
            /// </summary>
            /// <param name="dadosManifestacao">Dados da manifestação de cancelamento</param>
            Task<RetornoPadrao> ManifestaSemNFeAsync(DadosCancelamento dadosManifestacao);
        }

        /// <summary>
        /// Interface para manifestações vinda do XML do Integrador
        /// </summary>
        public interface IManifestaXml
        {
            /// <summary>
            /// Manifestação do evento de cancelamento via XML
            /// </summary>
            /// <param name="dadosXml">Dados do xml da manifestação de cancelamento</param>
            Task<RetornoPadrao> ManifestaXmlAsync(DadosXml dadosXml);

            /// <summary>
            /// Manifestação do evento de cancelamento via XML sem NFe
            /// </summary>
            /// <param name="dadosXml">Dados do xml da manifestação de cancelamento</param>
            Task<RetornoPadrao> ManifestaXmlSemNFeAsync(DadosXml dadosXml);
        }

        /// <summary>
        /// Authorise, cancel, consult and void are synchronous and return RetornoIntegrador. The
        /// other members are asynchronous.
        /// </summary>
        public interface INFCeIntegrador
        {
            RetornoIntegrador Autoriza(AutorizaNFCeIntegrador autorizaNFCeIntegrador);

            RetornoIntegrador Cancelar(CancelaNFCeIntegrador cancelaNFCeIntegrador);

            RetornoIntegrador Consulta(ConsultaNFCeIntegrador consultaNFCeIntegrador);

            Task<bool> CorrecaoCancelamentosAsync();

            /// <summary>
            /// GuardaNFCeIntegradorAsync is overloaded. The parameterless form returns a
            /// Task&lt;bool&gt;. The other takes a start date and a list of RetornoAutorizacoes,
            /// defaults bIntegracaoPDV to false, and returns a Task&lt;RetornoPadrao&gt;.
            /// </summary>
            Task<bool> GuardaNFCeIntegradorAsync();

            Task<RetornoPadrao> GuardaNFCeIntegradorAsync(DateTime dtInicio, List<RetornoAutorizacoes> notasParaGuarda, bool bIntegracaoPDV = false);

            RetornoIntegrador Inutilizar(InutilizaNFCeIntegrador inutilizaNFCeIntegrador);
        }

        /// <summary>
        /// The operations Contexto forwards; ConsultaAsync is reached by casting to IConsulta.
        /// </summary>
        public interface IOperacoes : ICancela, IInutiliza, IManifesta, IManifestaXml, IRecebeNF
        {
            /// <summary>
            /// These two signatures match IConsulta's exactly. A class implementing both interfaces
            /// can satisfy both with one public method each.
            /// </summary>
            Task<RetornoPadrao> GetUltimaNotaAsync(string CNPJ, string serie);

            Task<RetornoPadrao> GetValidadeCertificadoAsync(DadosConsulta dadosConsulta);
        }

        /// <summary>
        /// Interface para a classe de Recebe NFe
        /// </summary>
        public interface IRecebeNF
        {
            /// <summary>
            /// Recebe NFe no formato XML de um emissor
            /// </summary>
            Task<RetornoPadrao> RecebeNFAsync(DadosXml dadosXML);
        }

        /// <summary>
        /// Interface para o Validador Fiscal de pagamentos
        /// </summary>
        public interface IVFPe
        {
            /// <summary>
            /// Mixes awaitable work with one synchronous call, ValidarPagamento. Conciliation
            /// lookup is keyed by the access key string.
            /// </summary>
            Task FinalizaProcessosIntegradorAsync();

            Task<RetornoPadrao> GetRetornoConciliacaoByChaveNotaAsync(string chaveAcesso);

            Task<RetornoPadrao> IniciarVendaAsync(EnviarPagamentoEntity enviarPagamentoEntity);

            Task SincronizaConciliacoesIntegradorComCentralAsync();

            RetornoPadrao ValidarPagamento(VerificarStatusValidadorEntity verificarStatusValidadorEntity);
        }
    }
}
