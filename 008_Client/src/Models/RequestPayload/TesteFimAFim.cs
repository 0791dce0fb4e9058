/*
 * Adds nothing to AutorizaNf; it is a distinct type with identical members.
 */
namespace Client.Models.RequestPayload;

public class TesteFimAFim : AutorizaNf
{
}
