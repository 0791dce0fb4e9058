/*
 * Incomplete-process states 1 to 6 with aliases; Ok resolves to Resolvido, 5, and Enviada resolves
 * to Enviado, 3.
 */
namespace Client.Common.Models
{
    public enum StatusNotaProcessoIncompleto
    {
        Pendente = 1,
        Enviando = 2,
        Enviado = 3,
        Cancelado = 4,
        Resolvido = 5,
        Processando_Sefaz = 6,
        AguardandoEnvio = Pendente,
        Enviada = Enviado,
        Cancelada = Cancelado,
        Ok = Resolvido
    }
}
