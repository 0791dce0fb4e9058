/*
 * Holds one emitter's configuration as a flat set of settable properties. It extends
 * PayloadBaseConfig, so it also carries HasMessageDequeued. Several settings are stored as numbers
 * but read as flags through the Get methods, which use Convert.ToBoolean to turn any nonzero value
 * into true. Autoriza_em_Contingencia is the only setting with both a getter and a setter method,
 * and the setter writes only 0 or 1, so a value written through it reads back unchanged.
 * GetTimeOutComunicacao resolves the nullable timeout against a default supplied by the caller. No
 * method here checks or changes the other properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class DadosEmissor : PayloadBaseConfig
    {
        public byte Ambiente { get; set; }

        /// <summary>
        /// Stored as an int but read as a flag by GetIsAmbienteHomologacao. There, 0 gives false
        /// and any other value, such as 1 or 2, gives true.
        /// </summary>
        public int Ambiente_Homologacao { get; set; }

        public bool Autenticacao_Criptografada { get; set; }

        /// <summary>
        /// A nullable byte read through GetAutorizaEmContingencia, where null counts as false.
        /// SetAutorizaEmContingencia only ever stores 0 or 1.
        /// </summary>
        public byte? Autoriza_em_Contingencia { get; set; }

        public string Bairro { get; set; }

        public string Caracteres_Invalidos { get; set; }

        public int Central_Contingencia { get; set; }

        public string Cep { get; set; }

        public byte[] Certificado { get; set; }

        public string ChaveAcessoValidador { get; set; }

        public int CicloThreadAtualizaStatusSAT { get; set; }

        public int CicloThreadConsultaCNPJ { get; set; }

        public int CicloThreadEnvioTempoMedio { get; set; }

        public int CicloThreadProcessoIncompleto { get; set; }

        public int CicloThreadTempoMedioAutorizacao { get; set; }

        public string CNAE { get; set; }

        public string CNPJ_Software_House { get; set; }

        public string CnpjCpf { get; set; }

        public string CodMunicipioIBge { get; set; }

        public int CodUF { get; set; }

        public string Complemento { get; set; }

        public bool Contingencia2Vias { get; set; }

        public byte CRT { get; set; }

        public DateTime? DataAlteracao { get; set; }

        public DateTime? DataAlteracaoParametrosCalculoTributario { get; set; }

        public string DDD { get; set; }

        public string DescMunicipio { get; set; }

        public int Dias_Retroacao_Emissao_NFCe { get; set; }

        public int Dias_Retroacao_Emissao_NFe { get; set; }

        /// <summary>
        /// These collections have no initializer, so they stay null until assigned, as do
        /// ResponsavelTecnicoList and URLDanfeList below.
        /// </summary>
        public IEnumerable<EmissorSituacaoProdutos> Emissor_Situacao_ProdutosList { get; set; }

        public IEnumerable<EmissorUrl> Emissor_URLList { get; set; }

        public string Endereco_API_SAP { get; set; }

        public int? Estado_Utiliza_CFe_SAT { get; set; }

        public bool? ExigeIdentificacaoDestinatarioContingencia { get; set; }

        public int? HashQRCodeUpper { get; set; }

        public int IdCadastroEmissor { get; set; }

        public int? IdTokenGov { get; set; }

        public string IE_PadLeft { get; set; }

        public bool ImprimeInformacaoAdicionalProduto { get; set; }

        /// <summary>
        /// Read by GetIsInative, which returns false only for 0. Any other value, such as 1 or -1,
        /// returns true.
        /// </summary>
        public int Inativo { get; set; }

        public string InscrEstadual { get; set; }

        public string InscrMunicipal { get; set; }

        public byte[] LogoImagem { get; set; }

        public string Logradouro { get; set; }

        public string MenorVersaoSchemaNFCe { get; set; }

        public string MenorVersaoSchemaNFe { get; set; }

        public string MensagemConsultaM0020 { get; set; }

        public MensagemImpressao MensagemImpressao { get; set; }

        public string MotivoInativacao { get; set; }

        public string NomeAppMobileUF { get; set; }

        public string NomeFantasia { get; set; }

        public string Numero { get; set; }

        public string NumeroSerieCertificado { get; set; }

        public bool OcultarCodigoBarrasCFeSAT { get; set; }

        public int Pais { get; set; }

        public int Permite_CFe_SAT { get; set; }

        /// <summary>
        /// Read by GetEstadoPermiteContingencia, and Permite_Nota_Servico is read the same way by
        /// GetEstadoPermiteNotaServico: any nonzero int means true.
        /// </summary>
        public int Permite_Contingencia { get; set; }

        public int Permite_Nota_Servico { get; set; }

        public bool? PermiteAgendarCancelamento { get; set; }

        public int PrazoLimpezaBDClient { get; set; }

        public int QtdeRegistrosEnvioTempoMedio { get; set; }

        public int QtdNotasContingencia_M0020 { get; set; }

        public string RazaoSocial { get; set; }

        public IEnumerable<ResponsavelTecnico> ResponsavelTecnicoList { get; set; }

        public RodapeDanfe RodapeDanfe { get; set; }

        public string SenhaCertificado { get; set; }

        public string SenhaCertificadoEncrypt { get; set; }

        public string SerieContingencia { get; set; }

        public string SignAC { get; set; }

        public bool SimulaComunicacaoSEFAZ { get; set; }

        /// <summary>
        /// Non-nullable, so it reads as DateTime.MinValue until set. The nullable DataAlteracao, by
        /// contrast, stays null.
        /// </summary>
        public DateTime SyncTime { get; set; }

        public string Telefone { get; set; }

        public int Tempo_Bloqueio_Consumo_Indevido { get; set; }

        public int Tempo_Nova_Consulta { get; set; }

        public double TempoMaximoAutorizacao { get; set; }

        /// <summary>
        /// GetTimeOutComunicacao uses this value only when it is present and greater than zero.
        /// </summary>
        public int? TimeOut_Comunicacao { get; set; }

        public string Token { get; set; }

        public string UF { get; set; }

        public bool? UFUtilizaSerieContingencia { get; set; }

        public string UrlDanfe { get; set; }

        public string UrlDanfeConsulta { get; set; }

        public IEnumerable<URLDanfe> URLDanfeList { get; set; }

        public string Usuario_API_SAP { get; set; }

        public bool Usuario_Servidor { get; set; }

        public int Utiliza_Integrador_Sefaz { get; set; }

        public bool Utiliza_NT_2019_001 { get; set; }

        public bool Utiliza_NT_2020_005 { get; set; }

        public bool Utiliza_NT_2020_006 { get; set; }

        public bool Utiliza_NT_2021_004 { get; set; }

        public bool Utiliza_NT_2022_002_v1_30 { get; set; }

        public bool Utiliza_NT_2022_003 { get; set; }

        public bool Utiliza_NT_2023_001 { get; set; }

        public bool Utiliza_NT_2023_004 { get; set; }

        public bool Utiliza_NT_2024_002_Nfce { get; set; }

        public bool Utiliza_NT_2024_002_Nfe { get; set; }

        public bool Utiliza_NT_2024_003 { get; set; }

        public bool Utiliza_NT_2025_001_QrCode3 { get; set; }

        public bool Utiliza_NT_2025_002 { get; set; }

        public bool Utiliza_NT_2025_002_v1_20 { get; set; }

        public bool Utiliza_NT_2025_002_v1_30 { get; set; }

        public int UtilizaCancelamentoServidor { get; set; }

        public bool UtilizaDanfeEcologica { get; set; }

        public int UtilizaNovaRegraNT { get; set; }

        public int UtilizaNovaRegraNT2015_003 { get; set; }

        public DateTime ValidadeCertificado { get; set; }

        public string Versao_Central { get; set; }

        public string VersaoSchema { get; set; }

        public string VersaoSchemaPadraoNFCe { get; set; }

        public string VersaoSchemaPadraoNFe { get; set; }

        public string xPais { get; set; }

        /// <summary>
        /// Returns false when no value is stored. Otherwise Convert.ToBoolean maps 0 to false and
        /// any other byte, such as 1 or 255, to true.
        /// </summary>
        public bool GetAutorizaEmContingencia()
        {
            if (!Autoriza_em_Contingencia.HasValue)
            {
                return false;
            }

            return Convert.ToBoolean(Autoriza_em_Contingencia.Value);
        }

        public bool GetEstadoPermiteContingencia()
        {
            return Convert.ToBoolean(Permite_Contingencia);
        }

        public bool GetEstadoPermiteNotaServico()
        {
            return Convert.ToBoolean(Permite_Nota_Servico);
        }

        public bool GetIsAmbienteHomologacao()
        {
            return Convert.ToBoolean(Ambiente_Homologacao);
        }

        public bool GetIsInative()
        {
            return Convert.ToBoolean(Inativo);
        }

        /// <summary>
        /// Falls back to timeOutDefault when the stored value is null or not positive. With a
        /// default of 30, a stored null, 0 or -5 returns 30, while a stored 60 returns 60.
        /// </summary>
        public int GetTimeOutComunicacao(int timeOutDefault)
        {
            if (!TimeOut_Comunicacao.HasValue)
            {
                return timeOutDefault;
            }
            else if (!(TimeOut_Comunicacao.Value > 0))
            {
                return timeOutDefault;
            }
            else
            {
                return TimeOut_Comunicacao.Value;
            }
        }

        public void SetAutorizaEmContingencia(bool autorizaEmContingencia)
        {
            // Stores 1 for true and 0 for false. After this call the field is never null, and
            // GetAutorizaEmContingencia returns the same bool that was passed in.
            Autoriza_em_Contingencia = autorizaEmContingencia ? (byte)1 : (byte)0;
        }
    }
}
