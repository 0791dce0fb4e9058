/*
 * Base for products that talk to a local fiscal integrator through two folders. A request is
 * written as an XML file into the input folder, and the answer is found by polling the output
 * folder for a file that carries the same identifier. The constructor reads both folder paths from
 * the configuration and throws if either is blank. A request goes through GetIdentificador, then
 * GravaArquivo, then LerArquivo, and GeraRetornoIntegrador turns the answer text into a
 * RetornoIntegrador. ExcluirArquivo removes a file using the same matching rule.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.External;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.IntegradorFiscal;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Tools.Extensions;
using Client.Tools.IO;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using DanfeGenerator.Interfaces;

namespace Client.Infrastructure.Services.Core;

public abstract class AbstractIntegradorFiscal : AbstractProduto
{
    protected AbstractIntegradorFiscal(Configuracoes configuracoes, IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate) : base(unitOfWork, loggerDelegate)
    {
        Configuracoes = configuracoes;
        NomeArquivoLog = GeraNomeArquivoLog();
        _logger = loggerDelegate;

        // Configuracoes must be assigned before this call, since it reads both paths from it and
        // throws when either is blank.
        CarregaCaminhosIntegrador();
    }

    protected const string FALHA_COMUNICACAO_INTEGRADOR = "O integrador fiscal não respondeu dentro do prazo de timeout definido pelo sistema";

    protected string IntegradorInput { get; private set; }

    protected string IntegradorOutput { get; private set; }

    protected Configuracoes Configuracoes { get; private set; }

    public string NomeArquivoLog { get; set; }

    /// <summary>
    /// Builds an hourly name from NFCe, the year, then the month, day and hour padded to two
    /// digits. For example, month 3, day 7 and hour 9 give NFCe&lt;year&gt;_03_07_09.txt.
    /// </summary>
    private static string GeraNomeArquivoLog()
    {
        return $"NFCe{DateTime.Today.Year}_{DateTime.Today.Month.ToString().PadLeft(2, '0')}_{DateTime.Today.Day.ToString().PadLeft(2, '0')}_{DateTime.Now.ToString("HH")}.txt";
    }

    private void CarregaCaminhosIntegrador()
    {
        if (string.IsNullOrWhiteSpace(Configuracoes.IntegradorInput))
        {
            throw new Exception("O caminho de Input do integrador não foi informado.");
        }

        if (string.IsNullOrWhiteSpace(Configuracoes.IntegradorOutput))
        {
            throw new Exception("O caminho de Output do integrador não foi informado.");
        }

        IntegradorInput = Configuracoes.IntegradorInput;
        IntegradorOutput = Configuracoes.IntegradorOutput;
    }

    /// <summary>
    /// Reads every field with GetConteudoTag. When the XML has an &lt;Erro&gt; element, Valor is
    /// taken from inside Erro; otherwise, when Codigo is EE, it is taken from the retorno tag.
    /// </summary>
    protected static RetornoIntegrador GeraRetornoIntegrador(string xml)
    {
        var retorno = new RetornoIntegrador()
        {
            CodigoResposta = UtilTransformadores.GetConteudoTag(xml, "Codigo"),
            ValorReposta = UtilTransformadores.GetConteudoTag(xml, "Valor")
        };

        if (xml.Contains("<Erro>"))
        {
            retorno.ValorReposta = UtilTransformadores.GetConteudoTag(UtilTransformadores.GetConteudoTag(xml, "Erro"), "Valor");
        }
        else if (retorno.CodigoResposta == "EE")
        {
            retorno.ValorReposta = UtilTransformadores.GetConteudoTag(xml, "retorno");
        }

        // A blank IdPagamento gives 0, and a non-numeric one makes Convert.ToInt32 throw. IdFila
        // below follows the same rule.
        retorno.IdPagamento = (string.IsNullOrWhiteSpace(UtilTransformadores.GetConteudoTag(xml, "IdPagamento")) ? 0 : Convert.ToInt32(UtilTransformadores.GetConteudoTag(xml, "IdPagamento")));
        retorno.Mensagem = UtilTransformadores.GetConteudoTag(xml, "Mensagem");
        retorno.StatusPagamento = UtilTransformadores.GetConteudoTag(xml, "StatusPagamento");
        retorno.CodigoAutorizacao = UtilTransformadores.GetConteudoTag(xml, "CodigoAutorizacao");
        retorno.Bin = UtilTransformadores.GetConteudoTag(xml, "Bin");
        retorno.DonoCartao = UtilTransformadores.GetConteudoTag(xml, "DonoCartao");
        retorno.DataExpiracao = UtilTransformadores.GetConteudoTag(xml, "DataExpiracao");
        retorno.InstituicaoFinanceira = UtilTransformadores.GetConteudoTag(xml, "InstituicaoFinanceira");
        retorno.UltimosQuatroDigitos = UtilTransformadores.GetConteudoTag(xml, "UltimosQuatroDigitos");
        retorno.CodigoPagamento = UtilTransformadores.GetConteudoTag(xml, "CodigoPagamento");
        retorno.ValorParametro = UtilTransformadores.GetConteudoTag(xml, "ValorPagamento");
        retorno.IdFila = string.IsNullOrWhiteSpace(UtilTransformadores.GetConteudoTag(xml, "IdFila")) ? 0 : Convert.ToInt32(UtilTransformadores.GetConteudoTag(xml, "IdFila"));
        retorno.Tipo = UtilTransformadores.GetConteudoTag(xml, "Tipo");
        retorno.Retorno = UtilTransformadores.GetConteudoTag(xml, "retorno");

        return retorno;
    }

    /// <summary>
    /// Tick count plus a random value below 999,999,999, as a decimal string. The random part makes
    /// two calls in the same tick unlikely to collide.
    /// </summary>
    protected static string GetIdentificador()
    {
        return (DateTime.Now.Ticks + new Random().Next(999999999)).ToString();
    }

    /// <summary>
    /// Removes any CDATA markers already in the text before wrapping it, so the result holds a
    /// single section; for example, a]]&gt;b becomes &lt;![CDATA[ab]]&gt;. A null string throws.
    /// </summary>
    protected static string IncludeCdata(string str)
    {
        return "<![CDATA[" + str.Replace("]]>", "").Replace("<![CDATA[", "") + "]]>";
    }

    /// <summary>
    /// The nested initializer adds to the Parametros collection the new object already holds rather
    /// than assigning one, so that collection must exist once the object is constructed.
    /// </summary>
    protected ConstrutorIntegrador CriaConstrutorIntegrador(string chaveAcessoValidador)
    {
        return new ConstrutorIntegrador
        {
            Parametros =
            {
                Parametros =
                {
                    new ParametroIntegrador
                    {
                        Nome = "chaveAcessoValidador",
                        Valor = chaveAcessoValidador
                    }
                }
            }
        };
    }

    /// <summary>
    /// Reads each file in the folder and deletes the first one whose Identificador tag equals the
    /// identifier, or that contains &lt;Valor&gt;identifier&lt;/Valor&gt;. Returns false when no
    /// file matches. Any I/O failure is logged and rethrown wrapped with the folder and identifier.
    /// </summary>
    protected bool ExcluirArquivo(string caminho, string identificador)
    {
        var retorno = false;

        try
        {
            string conteudo = null;

            foreach (var file in Directory.GetFiles(caminho))
            {
                conteudo = File.ReadAllText(file);
                if (UtilTransformadores.GetConteudoTag(conteudo, "Identificador") == identificador || conteudo.Contains("<Valor>" + identificador + "</Valor>"))
                {
                    File.Delete(file);
                    retorno = true;
                    break;
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogAsError( e, "Erro inesperado","ExcluirArquivo");
            throw new Exception($"Ocorreu um erro ao tentar excluir o arquivo na pasta {caminho} do Integrador VFPe com o identificador {identificador}.", e);
        }

        return retorno;
    }

    protected void GravaArquivo(string identificador, string conteudo)
    {
        try
        {
            // The content is written under a .tmp name and only renamed to .xml once complete, so
            // it never appears as a half-written .xml file.
            var caminhoTemporarioArquivo = PathExtensions.PathCombineOSPlatform(new[] { IntegradorInput, identificador + ".tmp" });
            File.WriteAllText(caminhoTemporarioArquivo, conteudo);
            _logger.LogAsInformation(UtilTransformadores.GetXmlSemEspaco(conteudo), "GravaArquivo");
            // File.Move throws if a file with the .xml name already exists; that error is wrapped
            // below.
            File.Move(caminhoTemporarioArquivo, caminhoTemporarioArquivo.Replace(".tmp", ".xml"));
        }
        catch (Exception e)
        {
            _logger.LogAsError( e, "Erro inesperado","GravaArquivo");
            throw new Exception($"Ocorreu um erro ao tentar grava o arquivo na pasta {IntegradorInput} do Integrador VFPe com o identificador {identificador}", e);
        }
    }

    /// <summary>
    /// Short form that uses tempoTimeOutMFE as both limits, watches no input file and keeps the
    /// answer file.
    /// </summary>
    protected string LerArquivo(string identificador)
    {
        return LerArquivo(identificador, "", Configuracoes.tempoTimeOutMFE, Configuracoes.tempoTimeOutMFE, false);
    }

    /// <summary>
    /// Polls the output folder about once a second and returns the text of the file carrying the
    /// identifier, or null once a limit is reached. While the ArquivoInput request file still lies
    /// in the input folder, the sem_exlusao limit applies, and reaching it deletes that file. Once
    /// the file is gone, or when no ArquivoInput is given, the apos_exlusao limit applies.
    /// </summary>
    protected string LerArquivo(string identificador, string ArquivoInput, int iLimiteTentativas_apos_exlusao, int iLimiteTentativas_sem_exlusao, bool bExcluir_Arquivo)
    {
        string retorno = null;
        int iTentativa = 0;
        string[] arquivos = null;

        // Gives the integrator a second before the first look.
        Thread.Sleep(1000);

        // Gathers the text of read errors across passes; each give-up branch clears it before
        // leaving the loop.
        var sConteudoErro = "";
        while (true)
        {
            try
            {
                _logger.LogAsInformation($"Tenta ler o arquivo com ID {identificador}", "LerArquivo");

                arquivos = Directory.GetFiles(IntegradorOutput);

                if (arquivos != null && arquivos.Any())
                {
                    foreach (var file in arquivos)
                    {
                        retorno = File.ReadAllText(file);

                        if (UtilTransformadores.GetConteudoTag(retorno, "Identificador") == identificador || retorno.Contains("<Valor>" + identificador + "</Valor>"))
                        {
                            _logger.LogAsInformation($"Encontrou o arquivo {file} com o ID {identificador}" + " XML=" + UtilTransformadores.GetXmlSemEspaco(retorno), "LerArquivo");
                            if (bExcluir_Arquivo)
                            {
                                File.Delete(file);
                            }
                            break;
                        }

                        // Clears the text of a non-matching file, so a pass that finds nothing
                        // leaves retorno null and polling continues.
                        retorno = null;
                    }
                }

                if (string.IsNullOrWhiteSpace(retorno))
                {
                    if (!string.IsNullOrEmpty(ArquivoInput))
                    {
                        var caminhoArquivoInput = PathExtensions.PathCombineOSPlatform(new[] { IntegradorInput, ArquivoInput + ".xml" });

                        // Verifica se o arquivo de entrada existe
                        if (!File.Exists(caminhoArquivoInput))
                        {
                            if (iTentativa >= iLimiteTentativas_apos_exlusao)
                            {
                                sConteudoErro = "";
                                break; // Sai do loop se atingiu o limite de tentativas
                            }
                        }
                        else
                        {
                            if (iTentativa >= iLimiteTentativas_sem_exlusao)
                            {
                                // Exclui o arquivo que não foi processado
                                File.Delete(caminhoArquivoInput);
                                sConteudoErro = "";
                                break; // Sai do loop se atingiu o limite de tentativas
                            }
                        }
                    }
                    else
                    {
                        if (iTentativa >= iLimiteTentativas_apos_exlusao)
                        {
                            sConteudoErro = "";
                            break; // Sai do loop se atingiu o limite de tentativas
                        }
                    }

                    // Aguarda antes de tentar novamente
                    Thread.Sleep(1000); // Espera 1 segundo antes de tentar novamente                
                }
                else
                {
                    break;
                }
            }
            catch (Exception e)
            {
                _logger.LogAsError(e, "Erro inesperado", "LerArquivo");
                sConteudoErro = sConteudoErro + $"Ocorreu um erro ao tentar ler o arquivo na pasta {IntegradorOutput} do Integrador VFPe com o identificador {identificador}." + " Erro=" + e.ToString();

                // A failing pass counts against the apos_exlusao limit whatever ArquivoInput
                // holds.
                if (iTentativa >= iLimiteTentativas_apos_exlusao)
                {
                    sConteudoErro = "";
                    break; // Sai do loop se atingiu o limite de tentativas
                }

                Thread.Sleep(1000); // Espera 1 segundo antes de tentar novamente
            }

            // One increment per pass. With a limit of 3, the pass at iTentativa 3 gives up, after
            // four passes and about four seconds including the first sleep.
            iTentativa++;
        }


        if (sConteudoErro != "")
        {
            throw new Exception(sConteudoErro);
        }

        return retorno;
    }

    /// <summary>
    /// True only when the issuer is set to use the integrator and is either in production
    /// (Ambiente_Homologacao 0) or in homologation (1) with UtilizaIntegradorHomol on. A null
    /// issuer, or any other Ambiente_Homologacao value, gives false.
    /// </summary>
    public static bool UsaIntegradorFiscal(DadosEmissor emissor, Configuracoes config)
    {
        if (emissor is null)
        {
            return false;
        }

        return (emissor.Utiliza_Integrador_Sefaz == (int)UtilizaIntegradorSefaz.Sim && emissor.Ambiente_Homologacao == 0) ||
               (emissor.Utiliza_Integrador_Sefaz == (int)UtilizaIntegradorSefaz.Sim && emissor.Ambiente_Homologacao == 1 && config.UtilizaIntegradorHomol);
    }
}
