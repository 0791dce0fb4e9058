/*
 * Manages Emit rows over the base repository: listing, filtering by several keys, deleting,
 * inserting and updating. Inserts and updates stamp InfoUltimaAtualizacao with system information
 * built from the local IP address and the client application version, and cut xNome to 60
 * characters. Updates load the stored row by Id_emit and copy the incoming fields onto it through
 * GetEmissorByEmit, so the loaded entity, not the caller's object, is the one saved.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{
    public class EmitRepository : DataRepositoryBase<Emit>, IEmitRepository
    {
        public EmitRepository(ClientCoreDBContext context) : base(context)
        {
        }

        /// <summary>
        /// Copies each listed field from dto onto emissor, or onto a new Emit when none is given,
        /// and returns the target. Id_emit is not copied, so the target keeps its own key. A field
        /// added to Emit must also be added here, or UpdateEmissorAsync will not save it.
        /// </summary>
        private static Emit GetEmissorByEmit(Emit dto, Emit? emissor = null)
        {
            emissor ??= new Emit();

            emissor.CNPJ = dto.CNPJ;
            emissor.xNome = dto.xNome;
            emissor.xFant = dto.xFant;
            emissor.dadosEmissor = dto.dadosEmissor;
            emissor.Indica_Usuario_Autenticacao = dto.Indica_Usuario_Autenticacao;
            emissor.Lx_Tipo_Filial = dto.Lx_Tipo_Filial;
            emissor.Indica_Emissor = dto.Indica_Emissor;
            emissor.xLgr = dto.xLgr;
            emissor.nro = dto.nro;
            emissor.xCpl = dto.xCpl;
            emissor.xBairro = dto.xBairro;
            emissor.xMun = dto.xMun;
            emissor.CEP = dto.CEP;
            emissor.IE = dto.IE;
            emissor.IM = dto.IM;
            emissor.cRegTrib = dto.cRegTrib;
            emissor.indRatISSQN = dto.indRatISSQN;
            emissor.Id_emissorPrincipal = dto.Id_emissorPrincipal;
            emissor.UF = dto.UF;
            emissor.ValidadeCertificado = dto.ValidadeCertificado;
            emissor.Permite_Contingencia = dto.Permite_Contingencia;
            emissor.Permite_CFe_SAT = dto.Permite_CFe_SAT;
            emissor.UtilizaNovaRegraNT = dto.UtilizaNovaRegraNT;
            emissor.dataAlteracao = dto.dataAlteracao;
            emissor.Central_Contingencia = dto.Central_Contingencia;
            emissor.Logo_Imagem = dto.Logo_Imagem;
            emissor.NFCe = dto.NFCe;
            emissor.NFe = dto.NFe;
            emissor.CFe = dto.CFe;
            emissor.NFe_Entrada = dto.NFe_Entrada;
            emissor.Estado_Utiliza_CFe_SAT = dto.Estado_Utiliza_CFe_SAT;
            emissor.AssCFe = dto.AssCFe;
            emissor.Utiliza_Integrador_Sefaz = dto.Utiliza_Integrador_Sefaz;
            emissor.ChaveAcessoValidador = dto.ChaveAcessoValidador;
            emissor.PrivateKey = dto.PrivateKey;
            emissor.InfoUltimaAtualizacao = dto.InfoUltimaAtualizacao;

            return emissor;
        }

        /// <summary>
        /// Keeps the first 60 characters. For example, a 75-character name keeps characters 0 to
        /// 59, and a name of 60 or fewer characters comes back as is.
        /// </summary>
        private static string NormalizeNomeEmit(string xNome)
        {
            if(xNome.Length > 60)
            {
               return xNome.Substring(0, 60);
            }
            return xNome;
        }

        public async Task DeleteEmitAsync(Emit emissor)
        {
            // A null issuer returns without any database call.
            if (emissor == null)
            {
                return;
            }

            await DeleteAsync(emissor.Id_emit);
        }

        public async Task DeleteEmitByIdAsync(long id)
        {
            // Zero and negative ids return without touching the database; the cast to int needs
            // the id to fit the int range.
            if (id <= 0)
            {
                return;
            }

            await DeleteAsync((int)id);
        }

        public async Task<List<Emit>> GetAllEmitAsync()
        {
            List<Emit> list = [];

            // Copies every row into a new list; GetEmissoresAsync does the same but returns it as
            // IList.
            list.AddRange(await GetAllAsync());

            return list;
        }

        public async Task<Emit?> GetEmissorByIdAsync(int idEmit)
        {
            return await FirstOrDefaultAsync(f => f.Id_emit == idEmit);
        }

        public async Task<IList<Emit>> GetEmissoresAsync()
        {
            List<Emit> list = [];

            list.AddRange(await GetAllAsync());

            return list;
        }

        public async Task<List<Emit>> GetEmissoresByIDEmissorPrincipalAsync(long id)
        {
            List<Emit> list = [];

            list.AddRange(await SearchListAsync(w => w.Id_emissorPrincipal == id));

            return list;
        }

        public async Task<List<Emit>> GetEmissoresByIdsAsync(List<int?> idsEmissores)
        {
            List<Emit> list = [];

            // Each Id_emit is tested against the nullable-int list, so an empty list matches no
            // rows.
            list.AddRange(await SearchListAsync(x => idsEmissores.Contains(x.Id_emit)));

            return list;
        }
        public async Task<Emit?> GetEmitByCNPJAsync(string cnpj)
        {
            // Exact string comparison on CNPJ; null when no issuer has it.
            return await FirstOrDefaultAsync(w => w.CNPJ == cnpj);
        }

        /// <summary>
        /// Returns the first issuer flagged for user authentication.
        /// </summary>
        public async Task<Emit?> GetEmitByIndicaAutorizacaoAsync()
        {
            return await FirstOrDefaultAsync(w => w.Indica_Usuario_Autenticacao == 1);
        }
        public IQueryable<Emit> GetQuery()
        {
            return FindQuery();
        }

        public async Task SalvarEmitAsync(Emit emissor)
        {
            var localIPAddress = Util.GetLocalIPAddress();
            // The version is read with a null-conditional call, so a missing
            // ClientApplicationVersion passes null to GetSystemInfo.
            var clientApplicationVersion = VersionInfo.ClientApplicationVersion?.ToString();
            emissor.InfoUltimaAtualizacao = SystemInfoHelper.GetSystemInfo(clientApplicationVersion, localIPAddress);
            // Truncation runs before AddAsync, so the inserted name is at most 60 characters.
            emissor.xNome = NormalizeNomeEmit(emissor.xNome);
            await AddAsync(emissor);
        }

        public async Task UpdateEmissorAsync(Emit dto)
        {
            var emissor = await FirstOrDefaultAsync(o => o.Id_emit == dto.Id_emit);
            var localIPAddress = Util.GetLocalIPAddress();
            var clientApplicationVersion = VersionInfo.ClientApplicationVersion?.ToString();
            // The stamp is written on dto rather than the loaded row, because GetEmissorByEmit
            // next copies InfoUltimaAtualizacao from dto onto it.
            dto.InfoUltimaAtualizacao = SystemInfoHelper.GetSystemInfo(clientApplicationVersion, localIPAddress);
            emissor = GetEmissorByEmit(dto, emissor);
            // Truncation has to follow the copy, since the copy brings xNome over from dto at full
            // length.
            emissor.xNome = NormalizeNomeEmit(emissor.xNome);
            await UpdateAsync(emissor);

        }
    }
}
