/*
 * Sends MF-e fiscal operations to a fiscal integrator as XML requests and returns its reply as a
 * string. Each public method puts its arguments into a list of named parameters and passes the
 * list to Envia_Funcao_MFe. That method wraps the list in an Integrador envelope tagged with a
 * fresh identifier, writes it through GravaArquivo and waits through LerArquivo for the matching
 * reply. The result is the content of the reply's retorno tag, a "ClassName=… Message=…" summary
 * when that tag is absent, FALHA_COMUNICACAO_INTEGRADOR when nothing usable arrives, or an error
 * text when writing or reading throws.
 */
using System;
using Client.VALNENEX;
using Client.Common.External;
using Client.Common.Interfaces;
using Client.Common.Models.IntegradorFiscal;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services.Core;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Every operation returns plain text; a timeout or a caught exception is reported as a string
    /// and is not thrown, so callers must inspect the returned value.
    /// </summary>
    public class MFe : AbstractIntegradorFiscal, Interfaces.Services.IMFe
    {
        /// <summary>
        /// Sent as the Componente Nome attribute of every request and used as the leading part of
        /// each request's file name.
        /// </summary>
        private const string _COMPONENTE = "MF-e";
        private const string _METODO_ASSOCIAR_ASSINATURA = "AssociarAssinatura";
        private const string _METODO_ATIVAR_SAT = "AtivarSAT";
        private const string _METODO_ATUALIZAR_SOFTWARE_SAT = "AtualizarSoftwareSAT";
        private const string _METODO_BLOQUEAR_SAT = "BloquearSAT";
        private const string _METODO_CANCELAR_ULTIMA_VENDA = "CancelarUltimaVenda";
        private const string _METODO_COMUNICAR_CERTIFICADO_ICP_BRASIL = "ComunicarCertificadoIcpbrasil";
        private const string _METODO_CONSULTAR_NUMERO_SESSAO = "ConsultarNumeroSessao";
        private const string _METODO_CONSULTAR_SAT = "ConsultarSAT";
        private const string _METODO_CONSULTAR_STATUS_OPERACIONAL = "ConsultarStatusOperacional";
        private const string _METODO_DESBLOQUEAR_SAT = "DesbloquearSAT";
        private const string _METODO_ENVIAR_DADOS_VENDA = "EnviarDadosVenda";
        private const string _METODO_EXTRAIR_LOGS = "ExtrairLogs";
        private const string _METODO_TESTE_FIM_A_FIM = "TesteFimAFim";
        private const string _METODO_TROCAR_CODIGO_DE_ATIVACAO = "TrocarCodigoDeAtivacao";
        
        /// <summary>
        /// Builds, sends and waits for one request. For example, ConsultarSAT with session 7
        /// produces a Componente named MF-e, a Metodo named ConsultarSAT and one Parametro with
        /// Nome numeroSessao and Valor 7. The file name is MF-eConsultarSAT followed by the
        /// identifier.
        /// </summary>
        private string Envia_Funcao_MFe(string Componente, string Metodo, ParametrosIntegrador oParametros)
        {
            string Resultado = "";

            // One identifier is fetched per call and reused in three places: the envelope's Valor,
            // the file name and the LerArquivo lookup. All three must agree for the reply to be
            // matched.
            string Identificador = GetIdentificador();
            // Component, method, parameter names and values are concatenated as they are. Payload
            // parameters are passed through IncludeCdata by the callers before they reach here.
            string XML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Integrador><Identificador><Valor>" + Identificador + "</Valor></Identificador>" +
                         "<Componente Nome=\"" + Componente + "\">" +
                         "<Metodo Nome=\"" + Metodo + "\">" +
                         "<Parametros>";
            // Parameters are appended in list order, so the envelope follows the order of the Add
            // calls in each caller. Integer values are rendered as decimal text by the string
            // concatenation, and an empty list yields an empty Parametros element.
            oParametros.Parametros.ForEach(obj =>  XML += "<Parametro><Nome>" + obj.Nome + "</Nome><Valor>" + obj.Valor + "</Valor></Parametro>" );
            XML += "</Parametros></Metodo></Componente></Integrador>";
            // Taken before the write, so the elapsed time logged later covers both writing the
            // request and waiting for the reply.
            DateTime InicioProcessamento = DateTime.Now;
            string NomeArquivo = Componente + Metodo + Identificador;

            // The whole envelope, including every parameter value and CDATA payload, is written to
            // the information log before sending.
            _logger.LogAsInformation("Componente=" + Componente + " Metodo=" + Metodo + " XML=" + XML, nameof(Envia_Funcao_MFe));

            try
            {
                GravaArquivo(NomeArquivo, XML);

                // The same configured tempoTimeOutMFE value is passed for both timing arguments. A
                // null or empty reply is handled by the checks below as no response.
                string Retorno = LerArquivo(Identificador, NomeArquivo, Configuracoes.tempoTimeOutMFE, Configuracoes.tempoTimeOutMFE, true);

                if (!string.IsNullOrEmpty(Retorno))
                {
                    // Normal case: the operation's answer is the text inside the reply's retorno
                    // tag.
                    Resultado = UtilTransformadores.GetConteudoTag(Retorno, "retorno");
                    // This branch runs only when no retorno content was found and the literal
                    // "<retorno>" does not occur anywhere in the reply; such a reply is read as an
                    // error report. A reply that does contain "<retorno>" but yields empty content
                    // skips this branch and ends in the no-response path below.
                    if (string.IsNullOrEmpty(Resultado) && !(Retorno.Contains("<retorno>")))
                    {
                        // The Replace removes an opening ClassName tag in case
                        // RetornarConteudoEntre's result still carries it; the same is done for
                        // Message on the next line.
                        Resultado = "ClassName=" + UtilTransformadores.RetornarConteudoEntre(Retorno, "<ClassName>", "</ClassName>").Replace("<ClassName>", "");
                        Resultado = Resultado + " Message=" + UtilTransformadores.RetornarConteudoEntre(Retorno, "<Message>", "</Message>").Replace("<Message>", "");
                    }
                }

                // Null, empty and whitespace-only results all count as no response. The
                // ClassName/Message summary always contains text, so it never reaches this branch.
                if (string.IsNullOrWhiteSpace(Resultado))
                {
                    _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(InicioProcessamento) + "O integrador fiscal não respondeu dentro do prazo de timeout definido pelo sistema (Método=" + Metodo + " Identificador=" + Identificador + ")", nameof(Envia_Funcao_MFe));
                    // Callers detect a timeout by comparing the result with
                    // FALHA_COMUNICACAO_INTEGRADOR.
                    Resultado = FALHA_COMUNICACAO_INTEGRADOR;
                    return Resultado;
                }

                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(InicioProcessamento) + "Método=" + Metodo + " retorno: " + Resultado, nameof(Envia_Funcao_MFe));

                return Resultado;
            }
            catch (Exception ex)
            {
                _logger.LogAsError(ex, "Erro inesperado", nameof(Envia_Funcao_MFe));
                // The exception's full text is embedded in the returned string, so an error can
                // only be told apart from a normal result by its content. Exceptions raised before
                // the try, such as from GetIdentificador, are not caught here.
                return "Ocorreu um erro no método " + Metodo + " do Integrador VFPe. Erro=" + ex;
            }
        }

        /// <summary>
        /// The Nome strings below are sent literally as parameter names in the envelope and are
        /// listed in the order the request carries them.
        /// </summary>
        public string AssociarAssinatura(int numeroSessao, string codigoDeAtivacao, string cnpjValue, string assinaturaCNPJs)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "cnpjValue", Valor = cnpjValue });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "assinaturaCNPJs", Valor = assinaturaCNPJs });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_ASSOCIAR_ASSINATURA, Parametros);
        }

        /// <summary>
        /// The three integer arguments are sent as decimal text; the two strings are forwarded
        /// unchanged.
        /// </summary>
        public string AtivarSAT(int numeroSessao, int subComando, string codigoDeAtivacao, string cnpj, int cUf)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "subComando", Valor = subComando });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "cnpj", Valor = cnpj });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "cUf", Valor = cUf });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_ATIVAR_SAT, Parametros);
        }

        /// <summary>
        /// Sends only the session number and activation code, like BloquearSAT, DesbloquearSAT,
        /// ConsultarStatusOperacional and ExtrairLogs.
        /// </summary>
        public string AtualizarSoftwareSAT(int numeroSessao, string codigoDeAtivacao)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_ATUALIZAR_SOFTWARE_SAT, Parametros);
        }

        public string BloquearSAT(int numeroSessao, string codigoDeAtivacao)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_BLOQUEAR_SAT, Parametros);
        }

        public string CancelarUltimaVenda(int numeroSessao, string codigoDeAtivacao, string chave, string dadosCancelamento)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });
            // Removes every occurrence of "CFe", not only a leading one, so "CFe123" becomes
            // "123". A null chave throws here, before Envia_Funcao_MFe and its try block are
            // reached.
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "chave", Valor = chave.Replace("CFe", "") });
            // The cancellation payload goes through IncludeCdata before being spliced into the
            // envelope.
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "dadosCancelamento", Valor = IncludeCdata(dadosCancelamento) });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_CANCELAR_ULTIMA_VENDA, Parametros);
        }

        public string ComunicarCertificadoIcpbrasil(int numeroSessao, string codigoDeAtivacao, string certificado)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "certificado", Valor = certificado });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_COMUNICAR_CERTIFICADO_ICP_BRASIL, Parametros);
        }

        /// <summary>
        /// Carries two session numbers under different names: numeroSessao, which every request
        /// sends, and cNumeroDeSessao, which only this method adds.
        /// </summary>
        public string ConsultarNumeroSessao(int numeroSessao, string codigoDeAtivacao, int cNumeroDeSessao)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "cNumeroDeSessao", Valor = cNumeroDeSessao });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_CONSULTAR_NUMERO_SESSAO, Parametros);
        }

        /// <summary>
        /// Unlike the other operations, this one sends no activation code, only numeroSessao.
        /// </summary>
        public string ConsultarSAT(int numeroSessao)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_CONSULTAR_SAT, Parametros);
        }

        public string ConsultarStatusOperacional(int numeroSessao, string codigoDeAtivacao)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_CONSULTAR_STATUS_OPERACIONAL, Parametros);
        }

        public string DesbloquearSAT(int numeroSessao, string codigoDeAtivacao)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_DESBLOQUEAR_SAT, Parametros);
        }

        /// <summary>
        /// dadosVenda is wrapped with IncludeCdata while nrDocumento is sent as raw text, so
        /// nrDocumento goes into the envelope without that wrapping.
        /// </summary>
        public string EnviarDadosVenda(int numeroSessao, string codigoDeAtivacao, string dadosVenda, string nrDocumento)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "dadosVenda", Valor = IncludeCdata(dadosVenda) });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "nrDocumento", Valor = nrDocumento });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_ENVIAR_DADOS_VENDA, Parametros);
        }

        public string ExtrairLogs(int numeroSessao, string codigoDeAtivacao)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_EXTRAIR_LOGS, Parametros);
        }

        /// <summary>
        /// The base constructor receives the same three objects in a different parameter order.
        /// _logger is also set here, so Envia_Funcao_MFe logs through the logger given to this
        /// constructor.
        /// </summary>
        public MFe(VALNENEX.Configuracoes configuracoes, ILoggerAdapter logger, IUnitOfWork unitOfWork) : base(configuracoes, unitOfWork, logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Same parameter layout as EnviarDadosVenda minus nrDocumento, with the sale payload
        /// likewise wrapped by IncludeCdata.
        /// </summary>
        public string TesteFimAFim(int numeroSessao, string codigoDeAtivacao, string dadosVenda)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "dadosVenda", Valor = IncludeCdata(dadosVenda) });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_TESTE_FIM_A_FIM, Parametros);
        }

        /// <summary>
        /// The new code and its confirmation are both forwarded as given; this method does not
        /// compare them, and opcao is sent as decimal text.
        /// </summary>
        public string TrocarCodigoDeAtivacao(int numeroSessao, string codigoDeAtivacao, int opcao, string novoCodigo, string confNovoCodigo)
        {
            ParametrosIntegrador Parametros = new ParametrosIntegrador();

            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "numeroSessao", Valor = numeroSessao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "codigoDeAtivacao", Valor = codigoDeAtivacao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "opcao", Valor = opcao });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "novoCodigo", Valor = novoCodigo });
            Parametros.Parametros.Add(new ParametroIntegrador() { Nome = "confNovoCodigo", Valor = confNovoCodigo });

            return Envia_Funcao_MFe(_COMPONENTE, _METODO_TROCAR_CODIGO_DE_ATIVACAO, Parametros);
        }
    }
}
