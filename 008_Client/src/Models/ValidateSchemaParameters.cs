/*
 * Carries the inputs of a schema validation: whether to check, the contingency flag, the SEFAZ
 * action, the issuer's state code and a version string.
 */
using Client.Common.Models;
using MidaZa.Domain.Models;

namespace Client.Models
{
    public class ValidateSchemaParameters
    {
        public bool CheckSchema { get; set; }
        public bool IsContingencia { get; set; }
        public SefazActionSchema SefazActionSchema { get; set; }
        public UfCode UfCodeEmissor { get; set; }
        public string VersionNt { get; set; }
    }
}
