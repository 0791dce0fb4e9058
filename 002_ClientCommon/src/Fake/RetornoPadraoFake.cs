/*
 * Create returns null in Production and for any emulateCode other than "M0020"; for that code,
 * AsM0020 builds a canned response from dados.
 */
using Client.Common.Helpers;
using Client.Common.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;

namespace Client.Common.Fake
{
    public static class RetornoPadraoFake
    {
        /// <summary>
        /// Starts from the default CodStatusProcessoIncompleto response, copies chNFe and stamps
        /// dhRetorno with the local time as text.
        /// </summary>
        private static RetornoPadraoClient AsM0020(DadosNFCe dados)
        {
            RetornoPadraoClient mock = GenerateRetornoPadraoHelper.DefaultResponse(CodigosErro.CodStatusProcessoIncompleto);

            mock.chNFe = dados.chNFe;
            mock.dhRetorno = DateTime.Now.ToString();
            mock.Central_Contingencia = true;

            return mock;
        }

        public static MidaZa.Domain.Models.RetornoPadrao Create(DadosNFCe dados, string emulateCode, MidaZa.Domain.Models.SefazEnvironment environment)
        {
            if (environment == MidaZa.Domain.Models.SefazEnvironment.Production) return null;

            // Exact, case-sensitive match.
            if (emulateCode == "M0020")
            {
                return AsM0020(dados);
            }

            return null;
        }
    }
}
