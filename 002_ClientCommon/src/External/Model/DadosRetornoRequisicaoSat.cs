/*
 * Result holder with a bSucesso flag, an sRetorno string and an ex Exception; the parameterless
 * constructor passes true, and with either flag the result starts with bSucesso false and both
 * references null.
 */
using System;

namespace Client.Common.External.Model
{
    public class DadosRetornoRequisicaoSat
    {
        public DadosRetornoRequisicaoSat() : this(true) { }
        public DadosRetornoRequisicaoSat(bool setDefaults)
        {
            if (setDefaults)
            {
                bSucesso = false;
                sRetorno = null;
                ex = null;
            }
        }

        public Exception ex { get; set; }
        public bool bSucesso { get; set; }
        public string sRetorno { get; set; }
    }
}
