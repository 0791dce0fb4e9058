using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using FastReport;

namespace DanfeGenerator.Extensions
{
    public static class DadosDanfeExtensions
    {
        /// <summary>Prints the caller's logo in the picture, as <see cref="UtilDanfeGenerator.SetBitmap"/>.</summary>
        public static void SetBitmap(this DadosDanfe dadosDanfe, PictureObject picture) => UtilDanfeGenerator.SetBitmap(dadosDanfe, picture);
    }
}
