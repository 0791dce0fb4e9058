/*
 * HTTP verbs 1 to 4; the mixed-case aliases let a case-sensitive parse accept both "POST" and
 * "Post".
 */
namespace Client.Common.Models
{
    public enum TipoHttp
    {
        POST = 1,
        GET = 2,
        DELETE = 3,
        PUT = 4,
        Post = POST,
        Get = GET,
        Put = PUT,
        Delete = DELETE
    }
}
