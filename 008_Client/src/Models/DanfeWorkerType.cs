/*
 * Lists DANFE worker kinds; Default is zero, so an unset field means Default.
 */
namespace Client.Models;

public enum DanfeWorkerType
{
    Default,
    CFe,
    NFe,
}
