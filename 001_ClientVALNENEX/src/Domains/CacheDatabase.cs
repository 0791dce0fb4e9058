/*
 * Entity with an integer primary key marked by [Key], a boolean flag and two optional string
 * values.
 */
using System.ComponentModel.DataAnnotations;
namespace Client.VALNENEX.Domains
{
    public class CacheDatabase
    {
        [Key]
        public int IdCacheDatabase { get; set; }

        public bool UpdateDatabase { get; set; }

        public string? EmissorKey { get; set; }

        public string? DataEmissor { get; set; }
    }
}
