/*
 * Contract for the aliquota work. It enriches two formula objects for a UF and an IBGE
 * municipality code, and fills expressions on one client item. It also tells whether any item
 * needs calculating, with or without issuer data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

namespace MidaZa.Domain.Interfaces
{
    public interface IAliquotaHandler
    {
        Task EnrichAsync(ImpostoSeletivoFormula seletivoFormula, ImpostoIbsCbsFormula ibsCbsFormula, string uf, int codigoIbgeMunicipio);

        Task FillExpressionsOnClientItemAsync(IItemNFCe itemNFCe);

        bool HasAnyItemToCalculate(ICollection<IItemNFCe> items);

        bool HasAnyItemToCalculate(ICollection<IItemNFCe> items, DadosEmissor dadosEmissor);
    }
}
