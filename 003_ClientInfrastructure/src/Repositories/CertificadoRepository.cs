/*
 * Stores Certificado rows through the generic base repository, reading one by IdCertificado or all
 * at once and saving with an insert-or-update choice.
 */
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.VALNENEX.Domains;
using System;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{
    public class CertificadoRepository : DataRepositoryBase<Certificado>, ICertificadoRepository
    {
        public CertificadoRepository(ClientCoreDBContext context) : base(context) { }

        public async Task<Certificado> GetCertificadoByIdAsync(int id)
        {
            return (await FirstOrDefaultAsync(c => c.IdCertificado == id));
        }

        public async Task<IList<Certificado>> GetCertificadosAsync()
        {
            var lCertificados = new List<Certificado>();
            lCertificados.AddRange(await base.GetAllAsync());
            return (lCertificados);
        }

        public async Task SalvarAsync(Certificado certificado)
        {
            // An IdCertificado of 0 marks a new certificate to insert; any other value updates the
            // existing row with that key.
            if (certificado.IdCertificado == 0)
                await base.AddAsync(certificado);
            else
                await base.UpdateAsync(certificado);
        }
    }
}
