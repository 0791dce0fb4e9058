/*
 * Drives the VFP-e component of the Integrador Fiscal through files. Each request gets an
 * identifier, is saved as a Pendente row, is written to the input folder, and its answer is read
 * back. Answered payments move from stage 1 to stage 2 once Resposta_FiscalAsync has sent their
 * fiscal answer with the note key, which VinculaNotaAsync has linked.
 * FinalizaProcessosIntegradorAsync closes the requests that passed the timeout without an answer,
 * and SincronizaConciliacoesIntegradorComCentralAsync sends the answered fiscal answers to the
 * cloud.
 */
using Client.Common;
using Client.Common.External;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.IntegradorFiscal;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Services.Core;
using Client.VALNENEX;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// The payment validator (VFP-e) of the Integrador Fiscal: each request is written as an
    /// Integrador XML to the Input folder, its answer read from the Output folder, and both kept in
    /// requisicaoIntegrador.
    /// </summary>
    public class VFPe(Configuracoes configuracoes, Erros erros, IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate)
        : AbstractIntegradorFiscal(configuracoes, unitOfWork, loggerDelegate), IVFPe
    {
        private const string Componente = "VFP-e";
        /// <summary>
        /// The Status values of RequisicaoIntegrador rows: a request starts Pendente and ends
        /// Respondida or SemResposta.
        /// </summary>
        private const int Pendente = 0, Respondida = 1, SemResposta = 2;

        public async Task<RetornoPadrao> IniciarVendaAsync(EnviarPagamentoEntity enviarPagamentoEntity)
        {
            // Goes through EnviaAsync, so the payment is stored and can later be linked to a note
            // and given a fiscal answer.
            var requisicao = await EnviaAsync("EnviarPagamento", enviarPagamentoEntity.ChaveAcessoValidador, enviarPagamentoEntity.Cnpj, enviarPagamentoEntity);
            return ToRetornoPadrao(requisicao.XmlRecebido);
        }

        public RetornoPadrao ValidarPagamento(VerificarStatusValidadorEntity verificarStatusValidadorEntity)
        {
            var identificador = GetIdentificador();
            // Writes and reads the files directly, without a repository row, so a status check
            // leaves no history and is never finalised.
            GravaArquivo(identificador, GeraXml(identificador, "VerificarStatusValidador", verificarStatusValidadorEntity.ChaveAcessoValidador, verificarStatusValidadorEntity));
            return ToRetornoPadrao(LerArquivo(identificador));
        }

        /// <summary>
        /// Gives the validator the fiscal answer of each payment it approved and that has none yet.
        /// </summary>
        public async Task Resposta_FiscalAsync(ConfiguracoesPdv configuracoesPdv)
        {
            // Only an explicit false stops the run; a null configuration lets it go ahead.
            if (configuracoesPdv?.Utiliza == false)
                return;

            // Stage 1 marks answered payments that have had no fiscal answer yet.
            var pagamentos = (await _unitOfWork.RequisicaoIntegradorRepository.GetByStatusAsync(Respondida)).Where(f => f.Metodo == "EnviarPagamento" && f.Etapa == 1).ToList();
            foreach (var pagamento in pagamentos)
            {
                var retorno = GeraRetornoIntegrador(pagamento.XmlRecebido);
                var nota = pagamento.Id_nota is int idNota ? await _unitOfWork.RetornoAutorizacoesRepository.GetByIdAsync(idNota) : null;
                // A payment with no linked note sends its answer with a null key.
                var chave = nota is null ? null : JsonSerializerHelper.Deserialize<RetornoPadrao>(nota.jsonretornoAutorizacao.DecodeToZIP())?.chNFe;
                var resposta = new RespostaFiscalEntity { Cnpj = pagamento.Cnpj, IdFila = retorno.IdFila, Identificador = pagamento.Identificador, ChaveAcesso = chave };
                // The key given to the validator is read from the Valor tag of the payment's
                // stored envelope, and the payment's id becomes the answer's parent.
                await EnviaAsync("RespostaFiscal", UtilTransformadores.GetConteudoTag(pagamento.XmlEnvio, "Valor"), pagamento.Cnpj, resposta, pagamento.Id_requisicaoIntegrador);
                // Set after sending whatever the validator returned, so each payment gets one
                // fiscal answer.
                pagamento.Etapa = 2;
                await _unitOfWork.RequisicaoIntegradorRepository.UpdateRequisicaoIntegradorAsync(pagamento);
            }
        }

        /// <summary>
        /// Joins the approved payments of an authorized sale (by their queue ids) to its stored
        /// note, so that their fiscal answer carries the note's key.
        /// </summary>
        public async Task VinculaNotaAsync(IEnumerable<long> idsFila, string chave)
        {
            // Series and number are parsed from their zero-padded digits, so "001" gives 1. A key
            // that is too short throws here, before anything changes.
            var (cnpj, serie, numero) = (UtilCommon.GetCNPJByChave(chave), int.Parse(UtilCommon.GetSerieByChave(chave)), long.Parse(UtilCommon.GetnfNumeroByChave(chave)));
            var nota = (await _unitOfWork.RetornoAutorizacoesRepository.SearchListAsync(n => n.id_produto == (int)TipoProduto.NFCe && n.cnpj == cnpj && n.serie == serie && n.numeroNota == numero))
                .OrderByDescending(n => n.id_nota).FirstOrDefault();
            // Every answered payment XML is parsed to compare its IdFila, and payments that are
            // not in idsFila are left untouched.
            var pagamentos = (await _unitOfWork.RequisicaoIntegradorRepository.GetByStatusAsync(Respondida))
                .Where(f => f.Metodo == "EnviarPagamento" && idsFila.Contains(GeraRetornoIntegrador(f.XmlRecebido).IdFila));
            foreach (var pagamento in pagamentos)
            {
                // With no stored note, the payments are unlinked, because Id_nota becomes null.
                pagamento.Id_nota = nota?.id_nota;
                await _unitOfWork.RequisicaoIntegradorRepository.UpdateRequisicaoIntegradorAsync(pagamento);
            }
        }

        /// <summary>
        /// The stored fiscal answer given for the note's access key.
        /// </summary>
        public async Task<RetornoPadrao> GetRetornoConciliacaoByChaveNotaAsync(string chaveAcesso)
        {
            var requisicao = _unitOfWork.RequisicaoIntegradorRepository.GetQuery()
                .Where(f => f.Metodo == "RespostaFiscal" && f.XmlEnvio.Contains(chaveAcesso))
                .OrderByDescending(f => f.Id_requisicaoIntegrador).FirstOrDefault();

            return await Task.FromResult(requisicao is null ? erros.RetornaErro(CodigosErro.ErroGenerico, $"Conciliação da chave {chaveAcesso} não encontrada") : ToRetornoPadrao(requisicao.XmlRecebido));
        }

        /// <summary>
        /// Closes the requests left without an answer: a late answer in Output is recorded, else the
        /// request is taken out of Input and marked unanswered.
        /// </summary>
        public async Task FinalizaProcessosIntegradorAsync()
        {
            foreach (var requisicao in await _unitOfWork.RequisicaoIntegradorRepository.GetByStatusAsync(Pendente))
            {
                // Requests younger than the timeout are left alone. With a timeout of 30 seconds,
                // a request sent at 10:00:00 is skipped at 10:00:20 and handled at 10:00:31.
                if (requisicao.DataEnvio > DateTime.Now.AddSeconds(-Configuracoes.tempoTimeOutMFE))
                    continue;

                requisicao.XmlRecebido = LerArquivo(requisicao.Identificador, requisicao.Identificador, 0, 0, true);
                if (string.IsNullOrEmpty(requisicao.XmlRecebido))
                    ExcluirArquivo(IntegradorInput, requisicao.Identificador);

                requisicao.Status = string.IsNullOrEmpty(requisicao.XmlRecebido) ? SemResposta : Respondida;
                requisicao.DataRecebimento = DateTime.Now;
                await _unitOfWork.RequisicaoIntegradorRepository.UpdateRequisicaoIntegradorAsync(requisicao);
            }
        }

        /// <summary>
        /// Sends the answered fiscal answers to the cloud and marks them synchronised.
        /// </summary>
        public async Task SincronizaConciliacoesIntegradorComCentralAsync()
        {
            var respostas = (await _unitOfWork.RequisicaoIntegradorRepository.GetByStatusAsync(Respondida)).Where(f => f.Metodo == "RespostaFiscal" && f.SincronizadoMID == 0).ToList();
            foreach (var resposta in respostas)
            {
                var retorno = await EnviaCloudAsync<RetornoPadrao>(resposta, "api/NFCWebApi/ConciliacaoIntegrador", resposta.Cnpj);
                // Only these status codes mark the row synchronised; any other answer, or none,
                // keeps it for the next run.
                if (retorno?.cStat is "100" or "135" or "MC000")
                {
                    resposta.SincronizadoMID = 1;
                    await _unitOfWork.RequisicaoIntegradorRepository.UpdateRequisicaoIntegradorAsync(resposta);
                }
            }
        }

        private async Task<RequisicaoIntegrador> EnviaAsync(string metodo, string chaveAcessoValidador, string cnpj, object parametros, int? idParent = null)
        {
            var identificador = GetIdentificador();
            var requisicao = new RequisicaoIntegrador
            {
                Identificador = identificador,
                Cnpj = cnpj,
                Metodo = metodo,
                Componente = Componente,
                XmlEnvio = GeraXml(identificador, metodo, chaveAcessoValidador, parametros),
                DataEnvio = DateTime.Now,
                Etapa = 1,
                Status = Pendente,
                ID_parent = idParent
            };
            // Saved before the file is written, so the request exists as Pendente even when no
            // answer arrives. FinalizaProcessosIntegradorAsync later closes such rows.
            await _unitOfWork.RequisicaoIntegradorRepository.SalvarAsync(requisicao);

            GravaArquivo(identificador, requisicao.XmlEnvio);
            requisicao.XmlRecebido = LerArquivo(identificador);
            // An empty read leaves the row Pendente, and the caller's ToRetornoPadrao turns that
            // into an error result.
            if (!string.IsNullOrEmpty(requisicao.XmlRecebido))
            {
                requisicao.Status = Respondida;
                requisicao.DataRecebimento = DateTime.Now;
                await _unitOfWork.RequisicaoIntegradorRepository.UpdateRequisicaoIntegradorAsync(requisicao);
            }

            return requisicao;
        }

        /// <summary>
        /// The Integrador envelope: the component's method, its constructor with the validator's
        /// access key, and one parameter per filled property of the request.
        /// </summary>
        private string GeraXml(string identificador, string metodo, string chaveAcessoValidador, object parametros)
        {
            var integrador = new IntegradorFiscal
            {
                Identificador = { Valor = identificador },
                Componente = { Nome = Componente, Metodo = { Nome = metodo, Construtor = CriaConstrutorIntegrador(chaveAcessoValidador) } }
            };

            // Uses reflection over the public properties: null values are skipped, and the
            // validator key is left out because it already goes in the constructor.
            foreach (var propriedade in parametros.GetType().GetProperties())
            {
                var valor = propriedade.GetValue(parametros);
                if (valor is not null && propriedade.Name != "ChaveAcessoValidador")
                    integrador.Componente.Metodo.Parametros.Parametros.Add(new ParametroIntegrador { Nome = char.ToLowerInvariant(propriedade.Name[0]) + propriedade.Name[1..], Valor = Convert.ToString(valor, System.Globalization.CultureInfo.InvariantCulture) });
            }

            return UtilCommon.ObjectToStringXML(integrador);
        }

        private RetornoPadrao ToRetornoPadrao(string xml)
        {
            // No answer file, or an empty one, gives the no-answer error instead of an exception.
            if (string.IsNullOrEmpty(xml))
                return erros.RetornaErro(CodigosErro.MSG_IntegradorNaoRetornouRequisicao);

            var retornoIntegrador = GeraRetornoIntegrador(xml);
            return new RetornoPadrao
            {
                cStat = retornoIntegrador.CodigoResposta,
                xMotivo = string.IsNullOrEmpty(retornoIntegrador.Mensagem) ? retornoIntegrador.ValorReposta : retornoIntegrador.Mensagem,
                RetornoIntegradorList = [retornoIntegrador],
                dhRetorno = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz")
            };
        }
    }
}
