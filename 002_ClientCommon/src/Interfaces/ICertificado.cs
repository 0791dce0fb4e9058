/*
 * Certificate contract: decrypt a stored certificate to a string with security keys, and
 * asynchronously load an issuer's certificate, with a flag that requests an update.
 */
using Client.VALNENEX.Domains;
using Client.Common.Models.Certificado;
using MidaZa.Domain.Models.Config;
using System.Threading.Tasks;

namespace Client.Common.Interfaces
{
    public interface ICertificado
    {
        string DecryptCertificado(Client.VALNENEX.Domains.Certificado certificado, SecurityKeys securityKeys);

        Task GetCertificadoFromEmissorAsync(DadosEmissor dadosemissormid, SecurityKeys securityKeys, string cnpj, bool updateCertificate);
    }
}
