/*
 * Maps CodigosErro values to codes, descriptions and RetornoPadrao objects; the last can also be
 * built with extra string parameters.
 */
using Client.Common.Models;
using MidaZa.Domain.Models;

namespace Client.Common.Interfaces
{
    public interface IErros
    {
        void CarregaErros();

        string RetornaCodErro(CodigosErro erro);

        string RetornaDescErro(CodigosErro erro);

        RetornoPadrao RetornaErro(CodigosErro erro);

        RetornoPadrao RetornaErro(CodigosErro erro, params string[] parametros);
    }
}
