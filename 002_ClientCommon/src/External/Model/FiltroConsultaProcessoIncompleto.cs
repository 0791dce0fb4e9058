/*
 * Date-range filter whose bounds are kept as strings, so their format is not checked here.
 */
using System.ComponentModel.DataAnnotations;

namespace Client.Common.External.Model
{
    public class FiltroConsultaProcessoIncompleto
    {
        public string DataFinal { get; set; }
        public string DataInicial { get; set; }
    }
}
