/*
 * Gathers authentication, a communication URL, Emit data, an invalid-credentials flag, an optional
 * CFe-usage flag and issuer configuration for database validation. The private constructor leaves
 * Create as the only way to build it, and every property has a private setter, so values are fixed
 * once created. UtilizaCfe is nullable, so a missing answer stays distinct from false.
 */
using Client.VALNENEX;
using MidaZa.Domain.Models.Config;

namespace Client.Models.Validation
{
    public class DataBaseValidationContext
    {
        private DataBaseValidationContext()
        {
        }

        public static DataBaseValidationContext Create(Autenticacao autenticacao, string urlComunicao, Emit dadosEmit, bool usuarioSenhaInvalidos, bool? utilizaCfe, DadosEmissor dadosEmissor)
        {
            return new DataBaseValidationContext
            {
                UrlComunicao = urlComunicao,
                Autenticacao = autenticacao,
                DadosEmit = dadosEmit,
                UsuarioSenhaInvalidos = usuarioSenhaInvalidos,
                UtilizaCfe = utilizaCfe,
                DadosEmissor = dadosEmissor
            };

        }

        public Autenticacao Autenticacao { get; private set; }

        public DadosEmissor DadosEmissor { get; private set; }

        public Emit DadosEmit { get; private set; }

        public string UrlComunicao { get; private set; }
        public bool UsuarioSenhaInvalidos { get; private set; }
        public bool? UtilizaCfe { get; private set; }
    }
}
