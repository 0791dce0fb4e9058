/*
 * Combines the tax calculation parameters worker and the aliquota client into one injectable
 * object. Its properties return the constructor instances unchanged, so a caller reaches both
 * through a single dependency.
 */
using Client.Interfaces.ParametrosCalculoTributario;
using Client.Interfaces.Workers.Services;
using MidaZa.Domain.Interfaces;

namespace Client.Workers.Services;
public class WorkerTributarioServices : IWorkerTributarioServices
{
    private IParametrosCalculoTributarioWorker _parametrosCalculoTributario;
    private IAliquotaHandlerClient _aliquota;

    public WorkerTributarioServices(IParametrosCalculoTributarioWorker parametros, IAliquotaHandlerClient aliquota)
    {
        _parametrosCalculoTributario = parametros;
        _aliquota = aliquota;
    }

    public IAliquotaHandlerClient Aliquota
        => _aliquota;

    public IParametrosCalculoTributarioWorker ParametrosCalculoTributario
        => _parametrosCalculoTributario;
}
