using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Common
{
    /// <summary>
    /// The error catalogue: the status code and the message of each CodigosErro. The message is
    /// the value's [Description]; its {0}, {1}... take the parameters given, in order.
    /// </summary>
    public class Erros : IErros
    {
        /// <summary>
        /// Shown when a query answers that the note is still without a final result.
        /// </summary>
        public static string MensagemConsultaM0020 => CodigosErro.CodStatusProcessoIncompleto.GetDescription();

        private readonly Dictionary<CodigosErro, (string Codigo, string Descricao)> _erros = [];

        public Erros()
        {
            CarregaErros();
        }

        public void CarregaErros()
        {
            if (_erros.Count > 0)
                return;

            foreach (var erro in Enum.GetValues<CodigosErro>().Distinct())
                _erros[erro] = (DefineCodigo(erro), erro.GetDescription());
        }

        public string RetornaCodErro(CodigosErro erro) => _erros[erro].Codigo;

        public string RetornaDescErro(CodigosErro erro) => _erros[erro].Descricao;

        public RetornoPadrao RetornaErro(CodigosErro erro) => RetornaErro(erro, []);

        /// <summary>
        /// A placeholder with no parameter left for it is dropped, and the message trimmed.
        /// </summary>
        public RetornoPadrao RetornaErro(CodigosErro erro, params string[] parametros)
        {
            var descricao = RetornaDescErro(erro);
            for (var i = 0; descricao.Contains($"{{{i}}}"); i++)
                descricao = descricao.Replace($"{{{i}}}", i < parametros?.Length ? parametros[i] : string.Empty);

            return new RetornoPadrao
            {
                cStat = RetornaCodErro(erro),
                xMotivo = descricao.Trim(),
                dhRetorno = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz")
            };
        }

        /// <summary>
        /// Codes from 3000 up are the older lettered ones (3001 is X001, 4003 Y003, 5022 Z022); the
        /// rest follow GenerateRetornoPadraoHelper (1023 is M0023, 7 is MC007).
        /// </summary>
        private static string DefineCodigo(CodigosErro erro)
        {
            var valor = (int)erro;
            return valor >= 3000
                ? $"{(char)('X' + valor / 1000 - 3)}{valor % 1000:D3}"
                : GenerateRetornoPadraoHelper.DefineCodStatus(erro);
        }
    }
}
