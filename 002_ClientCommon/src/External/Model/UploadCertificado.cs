/*
 * Certificate upload payload: raw certificate bytes, its password, a responsible name, a mock CNPJ
 * and a byte flag.
 */
using System.ComponentModel.DataAnnotations;

namespace Client.Common.External.Model
{
    public class UploadCertificado
    {        
        public byte[] certificado { get; set; }

        public string CnpjMock { get; set; }

        public byte EmitidoPelaBeltaro { get; set; }

        public string responsavel { get; set; }

        public string senha { get; set; }
    }
}
