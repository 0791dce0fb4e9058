/*
 * Feeds reply strings to Sat.Parse, split on '|', together with the name of the command that
 * produced them, and checks which field ends up in which property. Field positions differ from
 * command to command, so the command name chooses the layout. The base64 CF-e field comes back
 * decoded as XML text. Base64 builds that field from plain XML as UTF-8.
 */
using Client.Infrastructure.Services;

namespace Client.Tests.Infrastructure;

/// <summary>
/// Sat.Parse reads a SAT reply ("session|code|...") by the layout of the command that produced it.
/// </summary>
public class SatParseTests
{
    private static string Base64(string texto) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(texto));

    [Fact]
    public void A_sale_reply_gives_the_code_the_decoded_CFe_and_the_key()
    {
        // Fields in order: session, code 06000, a second code, message, two empty fields, the CF-e
        // in base64, a timestamp, the key, the total 10.50, a number, and the QR signature.
        var resposta = $"123456|06000|0000|Emitido com sucesso|||{Base64("<CFe><infCFe/></CFe>")}|20250110101010|CFe35250112345678000195590000123450000011234567|10.50|11122233344|QRSIGN";

        var retorno = Sat.Parse("EnviarDadosVenda", resposta.Split('|'));

        Assert.Equal(("123456", "06000", "Emitido com sucesso"), (retorno.numeroSessao, retorno.EEEEE, retorno.mensagem));
        Assert.Equal("<CFe><infCFe/></CFe>", retorno.arquivoCFeBase64);
        Assert.Equal(("CFe35250112345678000195590000123450000011234567", "10.50", "QRSIGN"), (retorno.chaveConsulta, retorno.valorTotalCFe, retorno.assinaturaQRCOD));
    }

    [Fact]
    public void A_status_reply_gives_the_serial_and_the_network_fields()
    {
        var resposta = "654321|10000|Resposta com Sucesso|||900004019|DHCP|10.0.0.5|00:11:22:33:44:55|255.255.255.0|10.0.0.1|8.8.8.8|8.8.4.4|CONECTADO|ALTO|4 GB|1 GB|20250110101010|01.00.00|0.08|000123|35250112345678000195590000123450000011234567|35250112345678000195590000123450000011234567|20250110101010|20250110101010|20240101|20290101|0";

        var retorno = Sat.Parse("ConsultarStatusOperacional", resposta.Split('|'));

        // Of this long status reply, only the code, serial, LAN IP, layout version and the last
        // field, the operating state, are checked.
        Assert.Equal(("10000", "900004019", "10.0.0.5", "0.08", "0"), (retorno.EEEEE, retorno.NSERIE, retorno.LAN_IP, retorno.VER_LAYOUT, retorno.ESTADO_OPERACAO));
    }

    [Fact]
    public void A_session_query_reply_is_read_with_the_layout_of_the_command_it_reports()
    {
        // Each session query is read by the code it reports. 06001 is read as a sale reply with
        // CCCC 1234. 07000 is read as a cancellation with its CFeCanc decoded. 11003 is read as
        // session-not-found, with the message in the third field.
        var venda = Sat.Parse("ConsultarNumeroSessao", "111111|06001|1234|Codigo de ativacao invalido||".Split('|'));
        var cancelamento = Sat.Parse("ConsultarNumeroSessao", $"222222|07000|0000|Cancelado|||{Base64("<CFeCanc/>")}|20250110101010|CFe35250112345678000195590000123450000011234567|10.50||".Split('|'));
        var sessaoNaoEncontrada = Sat.Parse("ConsultarNumeroSessao", "333333|11003|Sessao nao existe||".Split('|'));

        Assert.Equal(("1234", "Codigo de ativacao invalido"), (venda.CCCC, venda.mensagem));
        Assert.Equal("<CFeCanc/>", cancelamento.arquivoCFeBase64);
        Assert.Equal(("11003", "Sessao nao existe"), (sessaoNaoEncontrada.EEEEE, sessaoNaoEncontrada.mensagem));
        // ConsultarSAT with a reply made only of two empty fields gives null.
        Assert.Null(Sat.Parse("ConsultarSAT", "|".Split('|')));
    }
}
