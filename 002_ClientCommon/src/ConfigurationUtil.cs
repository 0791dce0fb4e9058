/*
 * Treats the integer environment flag as homologation only when it equals 1.
 */
namespace Client.Common;

public static class ConfigurationUtil
{
    public static bool IsHmlEnvironment(int ambienteHomologacao) => ambienteHomologacao == 1;
}
