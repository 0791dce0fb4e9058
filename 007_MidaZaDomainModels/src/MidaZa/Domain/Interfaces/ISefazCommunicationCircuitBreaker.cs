/*
 * Contract that tells, per UF, whether the circuit is open.
 */
using System.Threading.Tasks;

namespace MidaZa.Domain.Interfaces
{
    public interface ISefazCommunicationCircuitBreaker
    {
        Task<bool> IsCircuitOpenAsync(string uf);
    }
}
