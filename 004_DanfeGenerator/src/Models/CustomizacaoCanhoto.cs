/*
 * Lists canhoto customization options; Todas is 99, apart from 0–2.
 */
namespace DanfeGenerator.Models
{
    public enum CustomizacaoCanhoto
    {
        Nenhum = 0,
        ValorNota = 1,
        Destinatario = 2,
        Todas = 99
    }
}
