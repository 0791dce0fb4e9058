/*
 * Sets up the Entity Framework Core context for the application's tables. It exposes one DbSet per
 * entity and chooses the database provider whenever a context is configured. It also registers a
 * configuration class for every entity when the model is built. The provider comes from
 * ConfigurationAppSettings.DataBaseOptions: SQLite uses the configured connection string as is,
 * SQL Server gets a rewritten connection string plus retry and timeout settings, any other name
 * throws, and missing options fall back to SqLiteConfigurationOptions.
 */
using Client.VALNENEX.Context.Helper;
using Client.VALNENEX.Context.ModelConfiguration;
using Client.VALNENEX.Domains;
using Client.Tools.ApplicationSettings;
using Client.Tools.ApplicationSettings.DataBase;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;

namespace Client.VALNENEX.Context
{
    public class ClientCoreDBContext : DbContext
    {
        public ClientCoreDBContext(DbContextOptions options) : base(options) { }
        /// <summary>
        /// This constructor passes in no options, so the provider and connection come entirely from
        /// OnConfiguring.
        /// </summary>
        public ClientCoreDBContext() { }

        /// <summary>
        /// Unless something else maps them, EF Core names each table after its DbSet property. For
        /// example, ErrosSat rows go to a table named Erros_SAT and JsonTable rows to one named
        /// Json.
        /// </summary>
        public DbSet<Administradoras> Administradoras { get; set; }
        public DbSet<Autenticacao> Autenticacao { get; set; }
        public DbSet<AutorizacoesPendentes> AutorizacoesPendentes { get; set; }
        public DbSet<CacheDatabase> CacheDatabase { get; set; }
        public DbSet<Domains.Certificado> Certificado { get; set; }
        public DbSet<Comunicacoes> Comunicacoes { get; set; }
        public DbSet<ComunicacoesHist> ComunicacoesHist { get; set; }
        public DbSet<ConciliacaoPendente> ConciliacaoPendente { get; set; }
        public DbSet<Configuracoes> Configuracoes { get; set; }
        public DbSet<ContingenciaOffHistSet> ContingenciaOffHistSet { get; set; }
        public DbSet<DadosPagamentoCartao> DadosPagamentoCartao { get; set; }
        public DbSet<EmissorPrincipal> EmissorPrincipal { get; set; }
        public DbSet<Emit> Emit { get; set; }
        public DbSet<ErrosSat> Erros_SAT { get; set; }
        public DbSet<Excesso> Excesso { get; set; }
        public DbSet<FabricantesAutorizados> Fabricantes_autorizados { get; set; }
        public DbSet<HistoricoJson> HistoricoJson { get; set; }
        public DbSet<HostComunicacaoSat> HostComunicacaoSAT { get; set; }
        public DbSet<IntegracaoSap> IntegracaoSAP { get; set; }
        public DbSet<JsonTable> Json { get; set; }
        public DbSet<Lote> Lote { get; set; }
        public DbSet<ModeloSat> ModeloSAT { get; set; }
        public DbSet<NotaProcessoIncompleto> NotaProcessoIncompleto { get; set; }
        public DbSet<NotasSolicitadas> Notassolicitadas { get; set; }
        public DbSet<RequisicaoIntegrador> RequisicaoIntegrador { get; set; }
        public DbSet<RequisicaoSat> RequisicaoSAT { get; set; }
        public DbSet<RetornoAutorizacoes> RetornoAutorizacoes { get; set; }
        public DbSet<RetornoConsulta> RetornoConsulta { get; set; }
        public DbSet<RetornoTempoMedio> RetornoTempoMedio { get; set; }
        public DbSet<StatusSefaz> Status_sefaz { get; set; }

        /// <summary>
        /// EF Core runs this on every context initialization, including contexts built with the
        /// options constructor. The provider settings below are therefore applied on top of any
        /// options passed in.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // DataBaseOptions is read only after this call, so the provider choice reflects
            // whatever state this call leaves in the static settings.
            ConfigurationAppSettings.GetCurrentDataBaseAppSettings();
            if (ConfigurationAppSettings.DataBaseOptions != null)
            {
                // The switch compares names exactly and case-sensitively, so
                // "microsoft.entityframeworkcore.sqlite" matches no case and reaches the
                // exception.
                switch (ConfigurationAppSettings.DataBaseOptions.ProviderName)
                {
                    case "Microsoft.EntityFrameworkCore.Sqlite":
                        optionsBuilder.UseSqlite(ConfigurationAppSettings.DataBaseOptions.ConnectionString);
                        break;
                    case "Microsoft.EntityFrameworkCore.SqlServer":
                        // The configured connection string is parsed, then four keys are forced,
                        // replacing any values it held. LoadBalanceTimeout is the minimum number
                        // of seconds a pooled connection lives before it may be destroyed.
                        var connectionString = new SqlConnectionStringBuilder(ConfigurationAppSettings.DataBaseOptions.ConnectionString)
                        {
                            TrustServerCertificate = true,
                            Encrypt = true,
                            IntegratedSecurity = false,
                            LoadBalanceTimeout = 20
                        };
                        // Turns off reuse of EF Core's cached internal service provider for
                        // contexts configured on this path.
                        optionsBuilder.EnableServiceProviderCaching(false);

                        // Commands that fail with errors judged transient are retried up to 3
                        // times, with at most 5 seconds between attempts. The null adds no extra
                        // error numbers to the transient list, and each command may run for 60
                        // seconds. With this retrying strategy, EF Core rejects a transaction the
                        // caller opens itself unless that work runs through the context's
                        // execution strategy.
                        optionsBuilder.UseSqlServer(connectionString.ConnectionString,
                             providerOptions => providerOptions.EnableRetryOnFailure(3, TimeSpan.FromSeconds(5), null).CommandTimeout(60)

                        );
                        break;
                    default:
                        // A null provider name shows up as "null" in the message.
                        throw new InvalidOperationException($"Provider {ConfigurationAppSettings.DataBaseOptions.ProviderName ?? "null"} não é suportado.");
                }
            }
            else
            {
                // When no database options are set, the context falls back to SQLite using the
                // connection string SqLiteConfigurationOptions provides.
                var OptionsDataBase = new SqLiteConfigurationOptions();
                optionsBuilder.UseSqlite(OptionsDataBase.ConnectionString);
            }
            // Reached on both non-throwing paths, so sensitive data logging stays off whichever
            // provider is chosen.
            optionsBuilder.EnableSensitiveDataLogging(false);
            base.OnConfiguring(optionsBuilder);
        }


        /// <summary>
        /// Registers one configuration for each of the 30 entity types exposed above. Each entity
        /// keeps EF Core's conventional mapping except where its Configure method adds settings.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new EmitConfiguration());
            modelBuilder.ApplyConfiguration(new ConfiguracoesConfiguration());
            modelBuilder.ApplyConfiguration(new AutorizacoesPendentesConfiguration());
            modelBuilder.ApplyConfiguration(new AutenticacaoConfiguration());
            modelBuilder.ApplyConfiguration(new ComunicacoesConfiguration());
            modelBuilder.ApplyConfiguration(new ComunicacoesHistConfiguration());
            modelBuilder.ApplyConfiguration(new ContingenciaOffHistSetConfiguration());
            modelBuilder.ApplyConfiguration(new EmissorPrincipalConfiguration());
            modelBuilder.ApplyConfiguration(new JsonConfiguration());
            modelBuilder.ApplyConfiguration(new ErrosSatConfiguration());
            modelBuilder.ApplyConfiguration(new AdministradorasConfiguration());
            modelBuilder.ApplyConfiguration(new RequisicaoSatConfiguration());
            modelBuilder.ApplyConfiguration(new HostComunicacaoSatConfiguration());
            modelBuilder.ApplyConfiguration(new HistoricoJsonConfiguration());
            modelBuilder.ApplyConfiguration(new NotaProcessoIncompletoConfiguration());
            modelBuilder.ApplyConfiguration(new FabricantesAutorizadosConfiguration());
            modelBuilder.ApplyConfiguration(new StatusSefazConfiguration());
            modelBuilder.ApplyConfiguration(new NotasSolicitadasConfiguration());
            modelBuilder.ApplyConfiguration(new RetornoAutorizacoesConfiguration());
            modelBuilder.ApplyConfiguration(new RetornoTempoMedioConfiguration());
            modelBuilder.ApplyConfiguration(new ModeloSatConfiguration());
            modelBuilder.ApplyConfiguration(new RequisicaoIntegradorConfiguration());
            modelBuilder.ApplyConfiguration(new DadosPagamentoCartaoConfiguration());
            modelBuilder.ApplyConfiguration(new LoteConfiguration());
            modelBuilder.ApplyConfiguration(new IntegracaoSapConfiguration());
            modelBuilder.ApplyConfiguration(new ExcessoConfiguration());
            modelBuilder.ApplyConfiguration(new RetornoConsultaConfiguration());
            modelBuilder.ApplyConfiguration(new ConciliacaoPendenteConfiguration());
            modelBuilder.ApplyConfiguration(new CacheDatabaseConfiguration());
            modelBuilder.ApplyConfiguration(new CertificadoConfiguration());


            base.OnModelCreating(modelBuilder);
        }
    }
}
