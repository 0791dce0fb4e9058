/*
 * Packages the RSA encryption service and the certificate service into one dependency, returning
 * the instances passed to the constructor.
 */
using Client.Common.Interfaces;
using Client.Interfaces.Workers.Services;

namespace Client.Workers.Services;
public class WorkerSecurityServices : IWorkerSecurityServices
{
    private IRsaCriptografy _rsaCriptografy;
    private ICertificado _certificado;

    public WorkerSecurityServices(IRsaCriptografy rsa, ICertificado certificado)
    {
        _rsaCriptografy = rsa;
        _certificado = certificado;
    }

    public ICertificado Certificado
        => _certificado;

    public IRsaCriptografy RsaCriptografy
        => _rsaCriptografy;
}
