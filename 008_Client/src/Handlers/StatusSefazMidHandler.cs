/*
 * Requests the SEFAZ status list from the remote service. It loads the communication data into a
 * DadosAutorizacaoBll, posts an empty StatusSefaz to a fixed API route, then unzips the compressed
 * field of the standard reply and deserializes that text into a list. The elapsed times are logged
 * together with the list. When the first entry's authorization indicator is "E", an empty list is
 * returned instead.
 */
using Client.BLL.Infrastructure;
using Client.BLL.Interface;
using Client.BLL.Models;
using Client.VALNENEX.Context;
using Client.Common.External.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;

namespace Client.Handlers
{
    public class StatusSefazMidHandler
    {
        private readonly ClientCoreDBContext _context;
        private readonly ILoggerAdapter _logger;

        public StatusSefazMidHandler(ClientCoreDBContext db, ILoggerAdapter logger)
        {
            _context = db;
            _logger = logger;
        }

        public IList<StatusSefaz> ListaCodigos()
        {
            // Start time for the total elapsed time that is logged at the end.
            var tempoTotal = DateTime.Now;

            var dadosAutorizacaoBll = new DadosAutorizacaoBll();
            var servicoComunicacao = new Comunicacao(dadosAutorizacaoBll, _context, _logger);

            // A non-null result means the communication data could not be loaded, so the method
            // throws before any request is sent.
            var erroContexto = servicoComunicacao.RetornaDadosComunicacao(ref dadosAutorizacaoBll);
            if (erroContexto != null)
            {
                throw new InvalidOperationException(Client.Resources.ConfigurationMessages.UrlNotFound);
            }

            var item = new StatusSefaz();
            var retorno = servicoComunicacao.ExecutaHttp(Common.Models.TipoHttp.POST, "api/MIDWebApi/Consulta_Status_Sefaz", JsonSerializerHelper.Serialize(item));
            var retornoPadrao = JsonSerializerHelper.Deserialize<RetornoPadrao>(retorno);

            // XmlCompactado carries the zipped list, and DecodeToZIP turns it back into the text
            // that is deserialized next.
            var statusSefaz = retornoPadrao.XmlCompactado.DecodeToZIP();
            var statusSefazList = JsonSerializerHelper.Deserialize<IList<StatusSefaz>>(statusSefaz);

            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(tempoTotal,
                                                                                 servicoComunicacao?.Tempo_Autenticacao,
                                                                                 servicoComunicacao?.Tempo_Autorizacao),
                                                                                 statusSefazList);

            if (statusSefazList.Count > 0 && statusSefazList[0].Indicador_Autorizacao == "E")
                statusSefazList = new List<StatusSefaz>();

            return statusSefazList;
        }
    }
}
