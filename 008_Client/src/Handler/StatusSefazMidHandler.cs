/*
 * Keeps the local status_sefaz table in step with the SEFAZ status codes from the remote service
 * and adds the client's own error codes to it. ListaCodigosAsync fetches the list over HTTP.
 * DownloadStatusSefazAsync upserts each entry by code and then writes the internal codes.
 * ExpurgaCodigosSefazAsync empties the table. All of them go through the injected unit of work's
 * StatusSefazRepository.
 */
using System.Linq.Expressions;
using Client.Common.External.Model;
using Client.VALNENEX.Model;
using Client.Common.Interfaces;
using Client.Common.Util;
using Client.Common;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces;
using Client.Infrastructure.Interfaces.Repositories;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using CodigosErro = Client.Common.Models.CodigosErro;

namespace Client.Handler;

public class StatusSefazMidHandler : IStatusSefazMidHandler
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILoggerAdapter _logger;

    public StatusSefazMidHandler(IUnitOfWork unitOfWork, ILoggerAdapter logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task DownloadStatusSefazAsync(IList<StatusSefaz> statusSefazList)
    {
        // A null or empty list returns at once, so in that case neither the remote codes nor the
        // internal error codes get written.
        if (statusSefazList == null || statusSefazList.Count == 0)
            return;

        foreach (var statusSefazItem in statusSefazList)
        {
            // Each item costs one lookup plus one save or update, run one after another.
            var statusSefazItemExists = await _unitOfWork.StatusSefazRepository.FirstOrDefaultAsync(x => x.cod_status_sefaz.Equals(statusSefazItem.cStat));

            //Da insert no registro desconhecido
            if (statusSefazItemExists is null)
            {
                var newItem = new VALNENEX.StatusSefaz
                {
                    cod_status_sefaz = statusSefazItem.cStat,
                    descr_status_sefaz = statusSefazItem.Descricao,
                    autorizacao = statusSefazItem.Indicador_Autorizacao,
                    canc_inut = statusSefazItem.Indicador_Canc_Inut,
                    consulta = statusSefazItem.Indicador_Consulta
                };
                await _unitOfWork.StatusSefazRepository.SaveAsync(newItem);
            }
            else
            {
                // An existing row keeps its code; only the description and the three indicators
                // are overwritten from the downloaded item.
                statusSefazItemExists.descr_status_sefaz = statusSefazItem.Descricao;
                statusSefazItemExists.autorizacao = statusSefazItem.Indicador_Autorizacao;
                statusSefazItemExists.canc_inut = statusSefazItem.Indicador_Canc_Inut;
                statusSefazItemExists.consulta = statusSefazItem.Indicador_Consulta;
                await _unitOfWork.StatusSefazRepository.UpdateStatusSefazAsync(statusSefazItemExists);
            }
        }

        //Complementa a tabela interna com pendencias de padronizacao APIs SEFAZxMID
        var erroTexto = new Erros();
        VALNENEX.StatusSefaz codigosClient = null;

        // Walks the CodigosErro members, skipping Desconhecido and any member whose GetHashCode is
        // 100 or more, so only the lower codes become rows.
        foreach (var codigoErro in Enum.GetValues(typeof(CodigosErro)))
        {
            if ((CodigosErro)codigoErro == CodigosErro.Desconhecido
            || ((CodigosErro)codigoErro).GetHashCode() >= 100)
                continue;

            // Every internal code starts with R in all three indicators; the checks below override
            // them for specific codes.
            codigosClient = new VALNENEX.StatusSefaz
            {
                cod_status_sefaz = erroTexto.RetornaCodErro((CodigosErro)codigoErro),
                descr_status_sefaz = erroTexto.RetornaDescErro((CodigosErro)codigoErro),
                autorizacao = "R",
                canc_inut = "R",
                consulta = "R",
            };

            // Codes for which Erros returns no description are left out of the table.
            if (string.IsNullOrWhiteSpace(codigosClient.descr_status_sefaz))
                continue;

            if ((CodigosErro)codigoErro == CodigosErro.MidIndisponivel ||
                (CodigosErro)codigoErro == CodigosErro.SefazIndisponivel ||
                (CodigosErro)codigoErro == CodigosErro.SefazIndisponivelTempo ||
                (CodigosErro)codigoErro == CodigosErro.SefazIndisponivelSchema)
            {
                codigosClient.autorizacao = "EC";
                codigosClient.canc_inut = "EC";
                codigosClient.consulta = "EC";
            }

            if ((CodigosErro)codigoErro == CodigosErro.CertificadoA1Ausente)
            {
                codigosClient.autorizacao = "A";
                codigosClient.canc_inut = "A";
                codigosClient.consulta = "A";
            }
            // For these two codes only autorizacao becomes PC; canc_inut and consulta stay R.
            if ((CodigosErro)codigoErro == CodigosErro.RetornoMIDDuplicidade ||
                (CodigosErro)codigoErro == CodigosErro.RedundanciaConsultaSefaz)
            {
                codigosClient.autorizacao = "PC";
            }

            // Upsert by code: a missing code is inserted; otherwise the update uses the newly
            // built object.
            var codigosExists = await _unitOfWork.StatusSefazRepository.FirstOrDefaultAsync(x => x.cod_status_sefaz.Equals(codigosClient.cod_status_sefaz));
            if (codigosExists is null)
                await _unitOfWork.StatusSefazRepository.SaveAsync(codigosClient);
            else
                await _unitOfWork.StatusSefazRepository.UpdateStatusSefazAsync(codigosClient);
        }
    }

    public async Task ExpurgaCodigosSefazAsync()
    {
        // Deletes every row of status_sefaz with raw SQL; nothing is reloaded here.
        await _unitOfWork.StatusSefazRepository.ExecuteSqlAsync("DELETE FROM status_sefaz");
    }

    public async Task<IList<StatusSefaz>> ListaCodigosAsync()
    {
        var dtInicio = DateTime.Now;

        var dadosAutorizacao = new DadosAutorizacao();
        var comunicacao = new Comunicacao(_unitOfWork, dadosAutorizacao, _logger);
        // Communication settings are resolved first; any error stops the call with
        // InvalidOperationException before a request is sent.
        var (erro, _) = await comunicacao.RetornaDadosComunicacao(dadosAutorizacao);
        if (erro is not null)
            throw new InvalidOperationException(Resources.ConfigurationMessages.UrlNotFound);

        var statusSefaz = new StatusSefaz();
        // The request body is an empty StatusSefaz serialized to JSON.
        var json = JsonSerializerHelper.Serialize(statusSefaz);

        var retorno = await comunicacao.ExecutaHttpAsync(TipoHttp.Post,
                $"api/MIDWebApi/Consulta_Status_Sefaz",
                json, "application/json; charset=utf-8", 0, false);

        var retornoPadrao = JsonSerializerHelper.Deserialize<RetornoPadrao>(retorno);
        // The list arrives compressed in XmlCompactado of the RetornoPadrao envelope; DecodeToZIP
        // unpacks it before it is deserialized as JSON.
        var retornoWs = retornoPadrao.XmlCompactado.DecodeToZIP();

        var listaStatus = JsonSerializerHelper.Deserialize<IList<StatusSefaz>>(retornoWs);

        // Logs the time since dtInicio, the authentication and authorization times, and the list
        // received.
        _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio,
            comunicacao?.Tempo_Autenticacao,
            comunicacao?.Tempo_Autorizacao), listaStatus);

        // When the first entry's authorization indicator is E, the whole list becomes empty, so
        // DownloadStatusSefazAsync would then write nothing.
        if (listaStatus.Count > 0 && listaStatus[0].Indicador_Autorizacao == "E")
            listaStatus = new List<StatusSefaz>(); //Para atender a validacao no MID  

        return listaStatus;
    }
}
