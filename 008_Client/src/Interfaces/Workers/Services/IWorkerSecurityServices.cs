/*
 * Pairs the certificate service with RSA cryptography for worker use.
 */
using Client.Common.Interfaces;

namespace Client.Interfaces.Workers.Services;

public interface IWorkerSecurityServices
{
    ICertificado Certificado { get; }
    IRsaCriptografy RsaCriptografy { get; }
}
