/*
 * Gives callers one object through which to reach every repository, all built on the single
 * ClientCoreDBContext passed in. Each repository sits behind a Lazy, so none is constructed until
 * its property is first read, and later reads return that same instance. A few repositories also
 * receive the in-memory cache or another repository from this class. That repository comes through
 * its own Lazy, so both share one instance. Dispose releases the context, and the repositories
 * still hold references to it afterwards.
 */
using Client.VALNENEX.Context;
using Client.Common.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Repositories;

namespace Client.Infrastructure
{
    public class UnitOfWork : IUnitOfWork, IDisposable
    {
        /// <summary>
        /// One Lazy per repository. A Lazy built from a factory alone uses thread-safe
        /// execution-and-publication mode, so concurrent first reads still create a single
        /// instance.
        /// </summary>
        private readonly Lazy<IAutenticacaoRepository> _AutenticacaoRepository;
        private readonly Lazy<IAutorizacoesPendentesRepository> _AutorizacoesPendentesRepository;
        private readonly Lazy<ICacheDatabaseRepository> _CacheDatabaseRepository;
        private readonly Lazy<ICertificadoRepository> _CertificadoRepository;
        private readonly Lazy<IComunicacaoRepository> _ComunicacaoRepository;
        private readonly Lazy<IComunicacoesHistRepository> _ComunicacoesHistRepository;
        private readonly Lazy<IConciliacaoPendenteRepository> _ConciliacaoPendenteRepository;
        private readonly Lazy<IConfiguracaoRepository> _ConfiguracaoRepository;
        /// <summary>
        /// Disposed by Dispose. Every repository factory reads this field at the moment it runs.
        /// </summary>
        private readonly ClientCoreDBContext _context;
        private readonly Lazy<IDadosPagamentoCartaoRepository> _DadosPagamentoCartaoRepository;
        /// <summary>
        /// Consulted only by IsSqlite.
        /// </summary>
        private readonly IDatabaseInfo _databaseInfo;
        private readonly Lazy<IEmissorPrincipalRepository> _EmissorPrincipalRepository;
        private readonly Lazy<IEmitRepository> _EmitRepository;
        private readonly Lazy<IErrosSatRepository> _ErrosSatRepository;
        private readonly Lazy<IExcessoRepository> _ExcessoRepository;
        private readonly Lazy<IFabricantesAutorizadosRepository> _FabricantesAutorizadosRepository;
        private readonly Lazy<IHistoricoJsonRepository> _HistoricoJsonRepository;
        private readonly Lazy<IHostComunicacaoSatRepository> _HostComunicacaoSatRepository;
        private readonly Lazy<IIntegracaoSapRepository> _IntegracaoSapRepository;
        private readonly Lazy<IJsonRepository> _JsonRepository;
        private readonly Lazy<ILoteRepository> _LoteRepository;
        private readonly Lazy<IModeloSatRepository> _ModeloSatRepository;
        private readonly Lazy<INotaProcessoIncompletoRepository> _NotaProcessoIncompletoRepository;
        private readonly Lazy<INotasSolicitadasRepository> _NotasSolicitadasRepository;
        private readonly Lazy<IRequisicaoIntegradorRepository> _RequisicaoIntegradorRepository;
        private readonly Lazy<IRequisicaoSatRepository> _RequisicaoSatRepository;
        private readonly Lazy<IRetornoAutorizacoesRepository> _RetornoAutorizacoesRepository;
        private readonly Lazy<IRetornoConsultaRepository> _RetornoConsultaRepository;
        private readonly Lazy<IRetornoTempoMedioRepository> _RetornoTempoMedioRepository;
        private readonly Lazy<IStatusSefazRepository> _StatusSefazRepository;

        /// <summary>
        /// Reading any of these properties runs the matching factory on first access. For example,
        /// the first read of AutenticacaoRepository creates an AutenticacaoRepository over
        /// _context, and the second read returns that same object.
        /// </summary>
        public IAutenticacaoRepository AutenticacaoRepository => _AutenticacaoRepository.Value;
        public IAutorizacoesPendentesRepository AutorizacoesPendentesRepository => _AutorizacoesPendentesRepository.Value;
        public ICacheDatabaseRepository CacheDatabaseRepository => _CacheDatabaseRepository.Value;
        public ICertificadoRepository CertificadoRepository => _CertificadoRepository.Value;
        public IComunicacaoRepository ComunicacaoRepository => _ComunicacaoRepository.Value;
        public IComunicacoesHistRepository ComunicacoesHistRepository => _ComunicacoesHistRepository.Value;
        public IConciliacaoPendenteRepository ConciliacaoPendenteRepository => _ConciliacaoPendenteRepository.Value;
        public IConfiguracaoRepository ConfiguracaoRepository => _ConfiguracaoRepository.Value;
        public IDadosPagamentoCartaoRepository DadosPagamentoCartaoRepository => _DadosPagamentoCartaoRepository.Value;

        /// <summary>
        /// Releases the context the repositories share. Any repository created before or after this
        /// call still refers to that disposed context.
        /// </summary>
        public void Dispose()
        {
            // The null-conditional skips disposal when the constructor received no context.
            // Repositories are not disposed one by one.
            _context?.Dispose();
            // The class declares no finalizer; this call tells the runtime not to finalize this
            // instance.
            GC.SuppressFinalize(this);
        }

        public IEmissorPrincipalRepository EmissorPrincipalRepository => _EmissorPrincipalRepository.Value;
        public IEmitRepository EmitRepository => _EmitRepository.Value;
        public IErrosSatRepository ErrosSatRepository => _ErrosSatRepository.Value;
        public IExcessoRepository ExcessoRepository => _ExcessoRepository.Value;
        public IFabricantesAutorizadosRepository FabricantesAutorizadosRepository => _FabricantesAutorizadosRepository.Value;

        /// <summary>
        /// Wraps the context in an already completed task. No database work happens, and the same
        /// instance is returned on every call.
        /// </summary>
        public async Task<ClientCoreDBContext> GetContextAsync() => await Task.FromResult(_context);

        public IHistoricoJsonRepository HistoricoJsonRepository => _HistoricoJsonRepository.Value;
        public IHostComunicacaoSatRepository HostComunicacaoSatRepository => _HostComunicacaoSatRepository.Value;
        public IIntegracaoSapRepository IntegracaoSapRepository => _IntegracaoSapRepository.Value;

        /// <summary>
        /// Forwards to the injected database info on each read, without caching.
        /// </summary>
        public bool IsSqlite => _databaseInfo.IsSqlite;

        public IJsonRepository JsonRepository => _JsonRepository.Value;
        public ILoteRepository LoteRepository => _LoteRepository.Value;
        public IModeloSatRepository ModeloSatRepository => _ModeloSatRepository.Value;
        public INotaProcessoIncompletoRepository NotaProcessoIncompletoRepository => _NotaProcessoIncompletoRepository.Value;
        public INotasSolicitadasRepository NotasSolicitadasRepository => _NotasSolicitadasRepository.Value;
        public IRequisicaoIntegradorRepository RequisicaoIntegradorRepository => _RequisicaoIntegradorRepository.Value;
        public IRequisicaoSatRepository RequisicaoSatRepository => _RequisicaoSatRepository.Value;
        public IRetornoAutorizacoesRepository RetornoAutorizacoesRepository => _RetornoAutorizacoesRepository.Value;
        public IRetornoConsultaRepository RetornoConsultaRepository => _RetornoConsultaRepository.Value;
        public IRetornoTempoMedioRepository RetornoTempoMedioRepository => _RetornoTempoMedioRepository.Value;
        public IStatusSefazRepository StatusSefazRepository => _StatusSefazRepository.Value;
        /// <summary>
        /// The memory cache is not stored in a field. It is captured only by the factories of the
        /// three repositories that take it.
        /// </summary>
        public UnitOfWork(IDatabaseInfo databaseInfo, ICacheInMemory memory, ClientCoreDBContext dBContext)
        {
            // The factories read _context only when they run, so the value held at first access is
            // what they use.
            _context = dBContext;
            _databaseInfo = databaseInfo;
            // These repositories need only the context. The order of assignment among the Lazy
            // fields does not matter, because each factory runs on first access, after the
            // constructor has set every field.
            _AutenticacaoRepository = new Lazy<IAutenticacaoRepository>(() => new AutenticacaoRepository(_context));
            _CacheDatabaseRepository = new Lazy<ICacheDatabaseRepository>(() => new CacheDatabaseRepository(_context));
            _CertificadoRepository = new Lazy<ICertificadoRepository>(() => new CertificadoRepository(_context));
            _ComunicacoesHistRepository = new Lazy<IComunicacoesHistRepository>(() => new ComunicacoesHistRepository(_context));
            _ConciliacaoPendenteRepository = new Lazy<IConciliacaoPendenteRepository>(() => new ConciliacaoPendenteRepository(_context));
            _DadosPagamentoCartaoRepository = new Lazy<IDadosPagamentoCartaoRepository>(() => new DadosPagamentoCartaoRepository(_context));
            _EmitRepository = new Lazy<IEmitRepository>(() => new EmitRepository(_context));
            _ExcessoRepository = new Lazy<IExcessoRepository>(() => new ExcessoRepository(_context));
            _FabricantesAutorizadosRepository = new Lazy<IFabricantesAutorizadosRepository>(() => new FabricantesAutorizadosRepository(_context));
            _HistoricoJsonRepository = new Lazy<IHistoricoJsonRepository>(() => new HistoricoJsonRepository(_context));
            _IntegracaoSapRepository = new Lazy<IIntegracaoSapRepository>(() => new IntegracaoSapRepository(_context));
            _LoteRepository = new Lazy<ILoteRepository>(() => new LoteRepository(_context));
            _ModeloSatRepository = new Lazy<IModeloSatRepository>(() => new ModeloSatRepository(_context));
            _NotaProcessoIncompletoRepository = new Lazy<INotaProcessoIncompletoRepository>(() => new NotaProcessoIncompletoRepository(_context));
            _NotasSolicitadasRepository = new Lazy<INotasSolicitadasRepository>(() => new NotasSolicitadasRepository(_context));
            _RequisicaoIntegradorRepository = new Lazy<IRequisicaoIntegradorRepository>(() => new RequisicaoIntegradorRepository(_context));
            _ErrosSatRepository = new Lazy<IErrosSatRepository>(() => new ErrosSatRepository(_context));
            _RetornoAutorizacoesRepository = new Lazy<IRetornoAutorizacoesRepository>(() => new RetornoAutorizacoesRepository(_context));
            _StatusSefazRepository = new Lazy<IStatusSefazRepository>(() => new StatusSefazRepository(_context));
            _RequisicaoSatRepository = new Lazy<IRequisicaoSatRepository>(() => new RequisicaoSatRepository(_context));
            _RetornoConsultaRepository = new Lazy<IRetornoConsultaRepository>(() => new RetornoConsultaRepository(_context));
            _RetornoTempoMedioRepository = new Lazy<IRetornoTempoMedioRepository>(() => new RetornoTempoMedioRepository(_context));

            // Building this repository forces EmitRepository to be created too, so both paths
            // share one EmitRepository instance. For example, reading
            // AutorizacoesPendentesRepository and then EmitRepository builds two objects, not
            // three.
            _AutorizacoesPendentesRepository = new Lazy<IAutorizacoesPendentesRepository>(() => new AutorizacoesPendentesRepository(_context, _EmitRepository.Value));
            // These three factories all receive the same cache passed to the constructor.
            _ComunicacaoRepository = new Lazy<IComunicacaoRepository>(() => new ComunicacaoRepository(_context, memory));
            _ConfiguracaoRepository = new Lazy<IConfiguracaoRepository>(() => new ConfiguracaoRepository(_context, memory));
            _EmissorPrincipalRepository = new Lazy<IEmissorPrincipalRepository>(() => new EmissorPrincipalRepository(_context, memory));
            // Building this repository creates ConfiguracaoRepository if it does not exist yet.
            // That repository also brings in the memory cache through its own factory.
            _HostComunicacaoSatRepository = new Lazy<IHostComunicacaoSatRepository>(() => new HostComunicacaoSatRepository(_context, _ConfiguracaoRepository.Value));
            // Likewise forces HistoricoJsonRepository and passes on the same instance its property
            // returns.
            _JsonRepository = new Lazy<IJsonRepository>(() => new JsonRepository(_context, _HistoricoJsonRepository.Value));
        }
    }
}
