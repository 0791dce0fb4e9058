/*
 * Builds standard client responses from a CodigosErro value: a reason text, a timestamp and a
 * status code.
 */
using Client.Common.Exceptions;
using Client.Common.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using System;

namespace Client.Common.Helpers
{
    public static class GenerateRetornoPadraoHelper
    {
        /// <summary>
        /// descricao fills any {0} placeholder in the code's description. A null ufCode falls back
        /// to UfCode.AN for the time zone.
        /// </summary>
        public static RetornoPadraoClient DefaultResponse(CodigosErro codigo, UfCode? ufCode = default, string descricao = "")
        {
            return new RetornoPadraoClient
            {
                xMotivo = string.Format(codigo.GetDescription(), descricao) ?? "",
                dhRetorno = DateTimeOffset.UtcNow.ToBrasilStateStandardTime(ufCode ?? UfCode.AN).ToStandardFormat(),
                cStat = DefineCodStatus(codigo)
            };
        }
        /// <summary>
        /// Maps the enum's integer value to a status code in one of three bands. For example, 2150
        /// gives "150", 1005 gives "M0005" and 7 gives "MC007".
        /// </summary>
        public static string DefineCodStatus(CodigosErro codigo)
        {
            var value = codigo.GetHashCode();
            if (value >= 2000)
            {
                return (value - 2000).ToString();
            }
            else if (value >= 1000)
            {
                return "M" + (value - 1000).ToString().PadLeft(4, '0');
            }
            else
            {
                return "MC" + value.ToString().PadLeft(3, '0');
            }
        }
        /// <summary>
        /// Returns the bare description trimmed, without the placeholder substitution that
        /// DefaultResponse applies.
        /// </summary>
        public static string DefineDescrStatus(CodigosErro codigo)
        {
            var motivo = codigo.GetDescription();
            return motivo.Trim();
        }

    }
}
