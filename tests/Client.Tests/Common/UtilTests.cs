/*
 * Checks that Util.Criptografa and Descriptografa undo each other, called both as static methods
 * and as the string extension. Descriptografa on text it did not encrypt, and Criptografa on an
 * empty string, must throw CriptografiaException.
 */
using Client.Common.Util;
using MidaZa.Domain.Exceptions;

namespace Client.Tests.Common;

public class UtilTests
{
    [Fact]
    public void Criptografa_hides_the_text_and_Descriptografa_gives_it_back()
    {
        const string codigo = "12345678";

        var cifrado = Util.Criptografa(codigo);

        Assert.NotEqual(codigo, cifrado);
        Assert.Equal(codigo, cifrado.Descriptografa());
        Assert.Equal(codigo, Util.Descriptografa(cifrado));
    }

    [Fact]
    public void Descriptografa_refuses_text_that_was_not_encrypted_by_it()
    {
        Assert.Throws<CriptografiaException>(() => Util.Descriptografa("não cifrado"));
        Assert.Throws<CriptografiaException>(() => Util.Criptografa(""));
    }
}
