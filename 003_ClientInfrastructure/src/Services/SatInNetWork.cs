using Client.Common.External.Model;
using Client.Common.Interfaces;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Interfaces.Repositories;
using MidaZa.Domain.Models;
using Client.Tools.Extensions;
using Client.Tools.IO;

namespace Client.Infrastructure.Services;

public class SatInNetWork
{
    private readonly GerenciadorSat _gerenciadorSAT;

    public SatInNetWork(IUnitOfWork unitOfWork, ILoggerAdapter loggerDelegate)
    {
        _gerenciadorSAT = new GerenciadorSat(unitOfWork, loggerDelegate);
    }

    /// <summary>
    /// True only when the host URL contains localhost (any case) or 127.0.0.1. In homologation, a
    /// RemoteConnection.txt file in the working directory forces false, so even a localhost host is
    /// treated as remote.
    /// </summary>
    private static bool CheckAcessLocal(bool ambienteHomologacao, HostSat hostSat)
    {
        if (ambienteHomologacao)
        {
            var homologacaoNotWithNetwork = PathExtensions.CombineOSPlatform(new[] { AppDirectories.WorkingDirectoryFullPath, "RemoteConnection.txt" });
            if (File.Exists(homologacaoNotWithNetwork))
            {
                return false;
            }
        }
        
        if (!hostSat.Url.Contains("localhost", StringComparison.InvariantCultureIgnoreCase) &&
            !hostSat.Url.Contains("127.0.0.1"))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Asks first with the flag false. If nothing comes back, it clears the error marks on the host
    /// list and asks again with the flag true, so hosts marked by RegistraErro get another chance.
    /// </summary>
    private static HostSat? CheckAvailableHost(List<long> listIdUtilizado)
    {
        var hostAvailable = GerenciadorSat.GetSATDisponivel(listIdUtilizado, false);

        if (hostAvailable != null)
        {
            return hostAvailable;
        }

        GerenciadorSat.RemoveErrorFromSatList();

        hostAvailable = GerenciadorSat.GetSATDisponivel(listIdUtilizado, true);

        return hostAvailable;
    }
    
    /// <summary>
    /// Each pass adds one id to listIdUtilizado, so the loop makes at most as many queries as there
    /// are configured hosts, or stops sooner when no host comes back. Example: with three hosts
    /// where the first two answer something other than "08000", two RegistraErro calls are made and
    /// the third host is returned.
    /// </summary>
    private async Task<HostSat?> CheckAvailableListHostAsync(bool checkValidHost)
    {
        if (!checkValidHost)
        {
            // Without validation, the first available host is used without querying its status.
            return CheckAvailableHost(new List<long>());
        }

        var hostsSat = await _gerenciadorSAT.GetListSatAsync();
        
        var listId = new List<long>();

        foreach (var hostSat in hostsSat)
        {
            listId.Add(hostSat.Id);
        }

        var listIdUtilizado = new List<long>();

        while (listIdUtilizado.Count < listId.Count)
        {
            var hostAvailable = CheckAvailableHost(listIdUtilizado);

            if (hostAvailable == null)
            {
                break;
            }

            listIdUtilizado.Add(hostAvailable.Id);

            var statusSat = await _gerenciadorSAT.ConsultarAsync(hostAvailable);

            if (statusSat?.EEEEE == "08000")
            {
                return hostAvailable;
            }

            hostAvailable.RegistraErro();
        }

        // When no host answered "08000", error marks are cleared so later lookups retry every host,
        // and null is returned so the caller reports that none is available.
        GerenciadorSat.RemoveErrorFromSatList();

        return null;
    }

    public async Task<(RetornoPadrao? retorno, bool utilizaSat, HostSat? hostSat)> UseSatNetwork(Sat sat,
        bool ambienteHomologacao, bool checkValidHost, HostSat? hostSatCancelamento = null)
    {
        // A host passed in skips the lookup and is used as given, even if no host is configured.
        if (hostSatCancelamento == null )
        {
            var hostsSat = await _gerenciadorSAT.GetListSatAsync();

            if (hostsSat.Count == 0)
            {
                var retornoPadrao = sat.RetornaMensagemComunicacaoPadrao("Não existe SAT configurado para esta estação");
                return (retornoPadrao, false, null);
            }

            var hostAvailable = await CheckAvailableListHostAsync(checkValidHost);
        
            if (hostAvailable == null)
            {
                var retornoPadrao = sat.RetornaMensagemComunicacaoPadrao("Nenhum Sat está disponível para processamento");
                return (retornoPadrao, false, null);
            }

            hostSatCancelamento = hostAvailable;
        }
        
        var localAccess = CheckAcessLocal(ambienteHomologacao, hostSatCancelamento);

        // A local host is usable only when SAT use is enabled and the driver is initialized;
        // otherwise the error message goes back with no host.
        if (localAccess)
        {
            var retPadraoConcentradorSat = new RetornoPadraoConcentradorSat();

            if (!sat.Utiliza_SAT || SatDeviceDriver.Initialized == false)
            {
                retPadraoConcentradorSat.ret_padrao = sat.RetornaMensagemComunicacaoPadrao("Não foi possível carregar DLL do SAT");
                return (retPadraoConcentradorSat.ret_padrao, false, null);
            }
        }
        
        // A null retorno means a host was chosen; utilizaSat is the opposite of localAccess.
        return (null, !localAccess, hostSatCancelamento);
    }


}
