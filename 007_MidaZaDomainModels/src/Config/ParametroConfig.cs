/*
 * Builds lookup keys for configuration parameters. Each static factory returns a new
 * ParametroConfig with CodigoParametro set to one CommonConsts.ParameterCode value and only the
 * filter fields that parameter uses. Fields a factory leaves out keep their defaults, null for
 * CNPJ and UF and 0 for the int filters, so an unused filter reads as that default. Titulo and
 * Valor come from ParametroConfigBase and are not set by any factory here. The factories hold no
 * state and can be called in any order.
 */
namespace MidaZa.Domain.Models.Config
{
    public class ParametroConfig : ParametroConfigBase
    {
        /// <summary>
        /// Scoped by UF only. For example, "SP" yields a key with that UF, with GrupoEconomico,
        /// IdProduto and IdSolucao all left at 0.
        /// </summary>
        public static ParametroConfig AsBlockContingenciaPosInutilizacao(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.ContingenciaPosInutilizacao,
                UF = uf
            };
        }

        /// <summary>
        /// Carries only the code, with no UF, CNPJ or id filter.
        /// AsCodigosPermiteInutilizarNotaContingencia, AsMensagemRodapeDanfe,
        /// AsStatusSefazParaAdicionarEstadoEmContingencia and LogoBeltaroRodapeDanfe have the same
        /// shape.
        /// </summary>
        public static ParametroConfig AsCaracteresInvalidos()
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.CaracteresInvalidos
            };
        }

        /// <summary>
        /// Fixes IdProduto to the NFCe member of TipoProduto, cast to int, and leaves UF null, so
        /// the key is not scoped by UF.
        /// </summary>
        public static ParametroConfig AsCodigosDuplicidadeAutorizacaoNFCe()
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.CodigosDuplicidadeAutorizacao,
                IdProduto = (int)TipoProduto.NFCe
            };
        }

        public static ParametroConfig AsCodigosPermiteInutilizarNotaContingencia()
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.CodigosPermiteInutilizarNotaContingencia
            };
        }

        /// <summary>
        /// Same UF-only shape as AsBlockContingenciaPosInutilizacao, with a different code. A null
        /// uf is stored as given.
        /// </summary>
        public static ParametroConfig AsDiasEmissaoNota(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.DiasEmissaoNota,
                UF = uf
            };
        }

        public static ParametroConfig AsEstadoPermiteNotaServico(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.EstadoPermiteNotaServico,
                UF = uf
            };
        }

        /// <summary>
        /// The only factory that combines CNPJ, GrupoEconomico, IdSolucao and UF in one key. A null
        /// cnpj or uf is stored as given, with no check.
        /// </summary>
        public static ParametroConfig AsImprimeDescontosDanfe(string cnpj, int grupoEconomico, int idSolucao, string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.ImprimeDescontosDanfe,
                CNPJ = cnpj,
                GrupoEconomico = grupoEconomico,
                IdSolucao = idSolucao,
                UF = uf
            };
        }

        public static ParametroConfig AsImprimeInformacoesAdicionaisProduto(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.ImprimeInformacoesAdicionaisProduto,
                UF = uf
            };
        }

        public static ParametroConfig AsMensagemRodapeDanfe()
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.MensagemRodapeDanfe
            };
        }

        /// <summary>
        /// Same filter shape as AsVersaoSchema, the NFCe product plus UF, but with the
        /// EstadoMinimaVersaoSchema code.
        /// </summary>
        public static ParametroConfig AsMinimaVersaoSchema(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.EstadoMinimaVersaoSchema,
                IdProduto = (int)TipoProduto.NFCe,
                UF = uf
            };
        }

        /// <summary>
        /// Fixes IdProduto to NFCe with no UF or CNPJ, matching the shape of
        /// AsCodigosDuplicidadeAutorizacaoNFCe.
        /// </summary>
        public static ParametroConfig AsNaoGerarNovoLoteCodeNFCe()
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.NaoGerarNovoLote,
                IdProduto = (int)TipoProduto.NFCe
            };
        }

        /// <summary>
        /// Uses the same CNPJ, GrupoEconomico and IdSolucao filters as
        /// AsOcultarCodigoDeBarrasCfeSat, without UF.
        /// </summary>
        public static ParametroConfig AsNaoPermiteRodapeDanfe(string cnpj, int grupoEconomico, int idSolucao)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.NaoPermiteRodapeDanfe,
                CNPJ = cnpj,
                GrupoEconomico = grupoEconomico,
                IdSolucao = idSolucao
            };
        }

        public static ParametroConfig AsNomeAppMobile(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.NomeAppMobile,
                UF = uf
            };
        }

        public static ParametroConfig AsOcultarCodigoDeBarrasCfeSat(string cnpj, int grupoEconomico, int idSolucao)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.OcultarCodigoDeBarrasCfeSat,
                CNPJ = cnpj,
                GrupoEconomico = grupoEconomico,
                IdSolucao = idSolucao
            };
        }

        /// <summary>
        /// Filtered by IdSolucao alone. SolucaoMultiCnpj has the same shape with a different code.
        /// </summary>
        public static ParametroConfig AsRemoveAssinaturaXmlRespostaSefaz(int idSolucao)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.RemoveAssinaturaXmlRespostaSefaz,
                IdSolucao = idSolucao
            };
        }

        public static ParametroConfig AsStatusSefazParaAdicionarEstadoEmContingencia()
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.StatusSefazParaAdicionarEstadoEmContingencia
            };
        }

        /// <summary>
        /// Filters by CNPJ and GrupoEconomico, leaving IdSolucao, IdProduto and UF at their
        /// defaults.
        /// </summary>
        public static ParametroConfig AsUtilizaDanfeEcologica(string cnpj, int grupoEconomico)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaDanfeEcologica,
                CNPJ = cnpj,
                GrupoEconomico = grupoEconomico
            };
        }

        public static ParametroConfig AsVersaoSchema(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.EstadoVersaoSchema,
                IdProduto = (int)TipoProduto.NFCe,
                UF = uf
            };
        }

        /// <summary>
        /// Built the same way as the As factories despite the name: the code plus GrupoEconomico.
        /// ServidorEmail has the same shape.
        /// </summary>
        public static ParametroConfig GrupoEconomicoMultiCnpj(int grupoEconomico)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.GrupoEconomicoMultiCnpj,
                GrupoEconomico = grupoEconomico
            };
        }

        public static ParametroConfig LogoBeltaroRodapeDanfe()
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.LogoBeltaroRodapeDanfe
            };
        }

        public static ParametroConfig ServidorEmail(int grupoEconomico)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.ServidorEmail,
                GrupoEconomico = grupoEconomico
            };
        }

        public static ParametroConfig SolucaoMultiCnpj(int idSolucao)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.SolucaoMultiCnpj,
                IdSolucao = idSolucao
            };
        }

        /// <summary>
        /// Each UtilizaNT factory pairs one code with a UF filter. The exception is the
        /// UtilizaNT2025_001 pair, which also fixes the NFCe product.
        /// </summary>
        public static ParametroConfig UtilizaNT2019_001(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2019_001,
                UF = uf
            };
        }

        public static ParametroConfig UtilizaNT2021_004(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2021_004,
                UF = uf
            };
        }

        public static ParametroConfig UtilizaNT2022_002_v1_30(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2022_002_v1_30,
                UF = uf
            };
        }

        public static ParametroConfig UtilizaNT2023_004(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2023_004,
                UF = uf
            };
        }

        public static ParametroConfig UtilizaNT2024_003(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2024_003,
                UF = uf
            };
        }

        /// <summary>
        /// Both arguments default to null, so a call with no arguments gives a key with the NFCe
        /// product and neither UF nor CNPJ. UtilizaNT2025_001(null, cnpj) matches
        /// UtilizaNT2025_001Cnpj(cnpj) field for field.
        /// </summary>
        public static ParametroConfig UtilizaNT2025_001(string uf = null, string cnpj = null)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2025_001,
                IdProduto = (int)TipoProduto.NFCe,
                UF = uf,
                CNPJ = cnpj
            };
        }

        /// <summary>
        /// Equivalent to UtilizaNT2025_001 with uf left null. Beyond the code and product, only the
        /// CNPJ filter is set.
        /// </summary>
        public static ParametroConfig UtilizaNT2025_001Cnpj(string cnpj)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2025_001,
                IdProduto = (int)TipoProduto.NFCe,
                CNPJ = cnpj
            };
        }

        public static ParametroConfig UtilizaNT2025_002(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2025_002,
                UF = uf
            };
        }

        public static ParametroConfig UtilizaNT2025_002_v1_20(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2025_002_v1_20,
                UF = uf
            };
        }

        public static ParametroConfig UtilizaNT2025_002_v1_30(string uf)
        {
            return new ParametroConfig
            {
                CodigoParametro = CommonConsts.ParameterCode.UtilizaNT2025_002_v1_30,
                UF = uf
            };
        }

        /// <summary>
        /// Filter fields: when a factory leaves one out, the strings stay null and the ints stay 0.
        /// </summary>
        public string CNPJ { get; set; }

        /// <summary>
        /// Set by every factory in this class, whatever other filters it fills in.
        /// </summary>
        public int CodigoParametro { get; set; }

        public int GrupoEconomico { get; set; }

        public int IdProduto { get; set; }

        public int IdSolucao { get; set; }

        public string UF { get; set; }
    }
}
