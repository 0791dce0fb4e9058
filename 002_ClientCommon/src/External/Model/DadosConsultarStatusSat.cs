/*
 * Property bag with a single CodigoDeAtivacao string, null unless set.
 */
namespace Client.Common.External.Model
{
    public class DadosConsultarStatusSat
    {
        public string CodigoDeAtivacao { get; set; }
    }
}
