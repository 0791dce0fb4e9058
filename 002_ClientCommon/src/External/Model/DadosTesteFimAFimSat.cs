/*
 * Holds the codigoDeAtivacao and dadosVenda strings; the parameterless constructor passes true,
 * and with either flag both start null.
 */
namespace Client.Common.External.Model
{
    public class DadosTesteFimAFimSat
    {
        public DadosTesteFimAFimSat() : this(true) { }
        public DadosTesteFimAFimSat(bool setDefaults)
        {
            if (setDefaults)
            {
                this.dadosVenda = null;
                this.codigoDeAtivacao = null;
            }
        }

        public string codigoDeAtivacao { get; set; }
        public string dadosVenda { get; set; }
    }
}
