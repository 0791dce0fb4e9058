/*
 * Bundles the Aliquota handler and the ParametrosCalculoTributario worker for tax-related work.
 */
using MidaZa.Domain.Interfaces;

namespace Client.Interfaces.Workers.Services;

public interface IWorkerTributarioServices
{
    IAliquotaHandlerClient Aliquota { get; }
    ParametrosCalculoTributario.IParametrosCalculoTributarioWorker ParametrosCalculoTributario { get; }
}
