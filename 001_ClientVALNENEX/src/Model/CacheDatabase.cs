/*
 * Entity holding the DataEmissor and EmissorKey strings and an UpdateDatabase flag, keyed by
 * IdCacheDatabase; without a Table attribute, its table name follows EF Core conventions.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.AccessControl;

namespace Client.VALNENEX.Model
{
        public class CacheDatabase
        {
        public string DataEmissor { get; set; }

        public string EmissorKey { get; set; }

        [Key]
        public int IdCacheDatabase { get; set; }

        public bool UpdateDatabase { get; set; }

    }
    }
