/*
 * Fills the IS and IBS/CBS rate fields of an invoice item's tax formulas from a table of tax
 * parameters and attaches calculation expressions to the item. Subclasses supply the two abstract
 * lookups (plain key and hash field), and every rate lookup here funnels through them via
 * GetAlicotaAsync or GetHashFieldAsync. EnrichInternalAsync is the entry point. It sets the IS
 * rate, checks whether the CST requires the IBS/CBS group, and then runs the IBS/CBS steps in a
 * fixed order. The list of expression fillers is built once per instance and shared by
 * FillExpressionsOnItem and the item checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MidaZa.Common.Handlers.Authorization.FillItemsExpressions;
using MidaZa.Common.Interfaces;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.Cache.Aliquota;
using MidaZa.Domain.Models.Config.Aliquota;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

namespace MidaZa.Common.Handlers.Authorization
{
    public abstract class AliquotaHandlerBase
    {
        /// <summary>
        /// Holds the IS filler followed by the IbsCbs filler. It is consulted both to decide
        /// whether an item needs expressions and to fill them.
        /// </summary>
        private readonly List<IFillItemsExpressions> _fillItemsExpressions;

        protected AliquotaHandlerBase()
        {
            _fillItemsExpressions = InitializeFillItemsExpressions();
        }

        /// <summary>
        /// Order matters. The CBS, IBS UF and IBS Mun steps create GCBS, GIBSUF and GIBSMun, and
        /// EnrichReducaoAsync dereferences all three without null checks, so it must run after
        /// them.
        /// </summary>
        protected async Task EnrichIbsCbsAsync(AliquotaResponse data, ImpostoIbsCbsFormula impostoIbsCbsFormula, string uf, int codigoIbgeMunicipio)
        {
            impostoIbsCbsFormula.GIBSCBS ??= new GrupoIbsCbs();
            await EnrichCbsAsync(data, impostoIbsCbsFormula.GIBSCBS);
            await EnrichIbsUfAsync(data, impostoIbsCbsFormula.GIBSCBS, uf);
            await EnrichIbsMunicipalAsync(data, impostoIbsCbsFormula.GIBSCBS, codigoIbgeMunicipio);
            await EnrichTribRegularAsync(data, impostoIbsCbsFormula.GIBSCBS);
            await EnrichReducaoAsync(data, impostoIbsCbsFormula.Cst, impostoIbsCbsFormula.cClassTrib, impostoIbsCbsFormula.GIBSCBS);
        }

        protected async Task EnrichInternalAsync(AliquotaResponse data, ImpostoSeletivoFormula seletivoFormula, ImpostoIbsCbsFormula ibsCbsFormula, string uf, int codigoIbgeMunicipio)
        {
            await EnrichIsAsync(data, seletivoFormula);
            // A null formula or CalculaIBSCBS false leaves the IBS/CBS group untouched, while IS
            // is still handled.
            if (ibsCbsFormula is { CalculaIBSCBS: true })
            {
                // Reads the "obrigatoriedade-gIBSCBS" hash with the CST as field. A missing field
                // comes back as default(bool), which takes the else branch and drops the group.
                var hasCst = await GetHashFieldAsync<bool>(data, "obrigatoriedade-gIBSCBS", ibsCbsFormula.Cst);
                if (hasCst)
                {
                    await EnrichIbsCbsAsync(data, ibsCbsFormula, uf, codigoIbgeMunicipio);
                    // Runs after EnrichIbsCbsAsync because it copies the rates just computed into
                    // GTribRegular before overwriting them with the suspension rate.
                    await EnrichIbsCbsSuspensaoAsync(data, ibsCbsFormula.GIBSCBS, ibsCbsFormula.cClassTrib, ibsCbsFormula.Cst);
                }
                else
                {
                    ibsCbsFormula.GIBSCBS = null;
                }
            }
        }

        protected async Task EnrichIsAsync(AliquotaResponse data, ImpostoSeletivoFormula impostoSeletivoFormula)
        {
            // A null formula or CalculaIS false skips the lookup. When no rate is found, an
            // existing pIS is kept rather than cleared.
            if (impostoSeletivoFormula is not { CalculaIS: true })
            {
                return;
            }

            var aliquotaIs = await GetAlicotaAsync(data, "aliquota-is");
            if (aliquotaIs is null)
            {
                return;
            }

            impostoSeletivoFormula.pIS = aliquotaIs;
        }

        protected void FillExpressionsOnItem(AliquotaResponse data, Domain.Interfaces.IItemNFCe item)
        {
            // Nothing is attached unless at least one filler accepts the item. Once one does,
            // every filler in the list receives the model.
            if (!_fillItemsExpressions.Any(x => x.CanCalculate(item)))
            {
                return;
            }

            // Expressions come only from the entry keyed "formulas:default". A null response, a
            // null parameter list or an absent entry leaves the item without expressions.
            var model = data?.ParametrosCalculoTributario?.FirstOrDefault(x => x.Key is "formulas:default");
            if (model is null)
            {
                return;
            }

            item.Expressions ??= new();
            foreach (var fillItemExpressions in _fillItemsExpressions)
            {
                fillItemExpressions.FillExpressions(model, item);
            }
        }

        protected bool HasAnyItemToCalculateInternal(ICollection<Domain.Interfaces.IItemNFCe> items)
        {
            // An empty collection gives false.
            if (_fillItemsExpressions.Any(x => items.Any(item => x.CanCalculate(item))))
            {
                return true;
            }
            return false;
        }

        protected bool HasAnyItemToCalculateInternal(Domain.Models.Config.DadosEmissor dadosEmissor)
        {
            return dadosEmissor.Utiliza_NT_2025_002;
        }

        private async Task EnrichCbsAsync(AliquotaResponse data, GrupoIbsCbs grupoIbsCbs)
        {
            grupoIbsCbs.GCBS ??= new GrupoIbsCbsItem();
            // Tries "aliquota-cbs" as a plain key first. If that is missing or has no Aliquota, it
            // falls back to the "CBS" field of the "aliquota-referencia" hash, and if both miss,
            // PCBS ends up null.
            grupoIbsCbs.GCBS.PCBS = await GetAlicotaAsync(data, "aliquota-cbs")
                                    ?? await GetAlicotaAsync(data, "aliquota-referencia", "CBS");
        }

        private async Task EnrichIbsCbsSuspensaoAsync(AliquotaResponse data, GrupoIbsCbs grupoIbsCbs, string cClassTrib, string cst)
        {
            const string key = "codigo-classificacao-tributaria-rt-suspensao";
            // The hash key combines the prefix and the CST, and the field is cClassTrib. For a CST
            // of "550", the key is "codigo-classificacao-tributaria-rt-suspensao:550".
            var aliquotaIbsCbsSuspensao = await GetAlicotaAsync(data, $"{key}:{cst}", cClassTrib);
            if (aliquotaIbsCbsSuspensao is null)
            {
                return;
            }

            grupoIbsCbs ??= new GrupoIbsCbs();
            grupoIbsCbs.GCBS ??= new GrupoIbsCbsItem();
            grupoIbsCbs.GIBSUF ??= new GrupoIbsCbsItem();
            grupoIbsCbs.GIBSMun ??= new GrupoIbsCbsItem();

            // Example: with PCBS 0.9 and a suspension rate of 0, pAliqEfetRegCBS becomes 0.9 and
            // PCBS becomes 0. A null current rate keeps the value already in GTribRegular.
            var hasGrupoTribRegular = HasGrupoTribRegular(grupoIbsCbs);
            if (hasGrupoTribRegular)
            {
                grupoIbsCbs.GTribRegular.pAliqEfetRegCBS = grupoIbsCbs.GCBS.PCBS ?? grupoIbsCbs.GTribRegular.pAliqEfetRegCBS;
                grupoIbsCbs.GTribRegular.pAliqEfetRegIBSUF = grupoIbsCbs.GIBSUF.PIBSUF ?? grupoIbsCbs.GTribRegular.pAliqEfetRegIBSUF;
                grupoIbsCbs.GTribRegular.pAliqEfetRegIBSMun = grupoIbsCbs.GIBSMun.PIBSMun ?? grupoIbsCbs.GTribRegular.pAliqEfetRegIBSMun;
            }

            grupoIbsCbs.GCBS.PCBS = aliquotaIbsCbsSuspensao;
            grupoIbsCbs.GIBSUF.PIBSUF = aliquotaIbsCbsSuspensao;
            grupoIbsCbs.GIBSMun.PIBSMun = aliquotaIbsCbsSuspensao;
        }

        private static bool HasGrupoTribRegular(GrupoIbsCbs gIBSCBS)
        {
            // GTribRegular counts as present only when cClassTribReg has text. An empty or
            // whitespace value means the regular-taxation steps are skipped.
            if (gIBSCBS.GTribRegular is null || string.IsNullOrWhiteSpace(gIBSCBS.GTribRegular.cClassTribReg))
            {
                return false;
            }

            return true;
        }

        private async Task EnrichIbsMunicipalAsync(AliquotaResponse data, GrupoIbsCbs grupoIbsCbs, int codigoIBGEMunicipio)
        {
            grupoIbsCbs.GIBSMun ??= new GrupoIbsCbsItem();
            // Uses the IBGE code converted to text as the field and falls back to the "IBS Mun"
            // field of "aliquota-referencia".
            grupoIbsCbs.GIBSMun.PIBSMun = await GetAlicotaAsync(data, "aliquota-ibs-municipal", codigoIBGEMunicipio.ToString())
                                          ?? await GetAlicotaAsync(data, "aliquota-referencia", "IBS Mun");
        }

        private async Task EnrichIbsUfAsync(AliquotaResponse data, GrupoIbsCbs grupoIbsCbs, string uf)
        {
            grupoIbsCbs.GIBSUF ??= new GrupoIbsCbsItem();
            // Uses the UF as the field and falls back to the "IBS UF" field of
            // "aliquota-referencia".
            grupoIbsCbs.GIBSUF.PIBSUF = await GetAlicotaAsync(data, "aliquota-ibs-uf", uf)
                                        ?? await GetAlicotaAsync(data, "aliquota-referencia", "IBS UF");
        }

        private async Task EnrichReducaoAsync(AliquotaResponse data, string cst, string cClassTrib, GrupoIbsCbs gIBSCBS)
        {
            // Without cClassTrib, no reduction is looked up and any existing GRed is kept.
            if (string.IsNullOrWhiteSpace(cClassTrib))
            {
                return;
            }

            // The same reduction percentage is applied to all three groups, and each gets a fresh
            // GRed object.
            var reducao = await GetHashFieldAsync<double?>(data, $"codigo-classificacao-tributaria-rt:{cst}", cClassTrib);
            if (reducao is not null)
            {
                SetReducao(gIBSCBS.GIBSUF, reducao);
                SetReducao(gIBSCBS.GIBSMun, reducao);
                SetReducao(gIBSCBS.GCBS, reducao);
            }
        }

        private static void SetReducao(GrupoIbsCbsItem grupoIbsCbsItem, double? reducao)
        {
            grupoIbsCbsItem.GRed = new GrupoCamposReducaoAliquota { pRedAliq = reducao ?? 0d };
        }

        private async Task EnrichTribRegularAsync(AliquotaResponse data, GrupoIbsCbs gIBSCBS)
        {
            var hasRegular = HasGrupoTribRegular(gIBSCBS);
            if (!hasRegular)
            {
                return;
            }

            // Whatever the lookup returns, null included, replaces pRedAliqReg. The key uses
            // CSTReg and the field uses cClassTribReg.
            var trib = await GetHashFieldAsync<double?>(data, $"codigo-classificacao-tributaria-rt:{gIBSCBS.GTribRegular.CSTReg}", gIBSCBS.GTribRegular.cClassTribReg);
            gIBSCBS.GTribRegular.pRedAliqReg = trib;
        }

        private async Task<double?> GetAlicotaAsync(AliquotaResponse data, string key, string field)
        {
            var aliquota = await GetHashFieldAsync<Imposto>(data, key, field);
            // Returns null when the hash field is absent or carries no Aliquota, which is what the
            // fallbacks above rely on.
            return aliquota?.Aliquota;
        }

        private async Task<double?> GetAlicotaAsync(AliquotaResponse data, string key)
        {
            var aliquota = await GetAsAsync<Imposto>(data, key);
            return aliquota?.Aliquota;
        }

        private static List<IFillItemsExpressions> InitializeFillItemsExpressions() =>
            new()
            {
                new FillItemsExpressionsIs(),
                new FillItemsExpressionsIbsCbs()
            };

        /// <summary>
        /// Implementations decide where values are read from; the data argument may be ignored.
        /// </summary>
        protected abstract Task<T> GetAsAsync<T>(AliquotaResponse data, string key);
        protected abstract Task<T> GetHashFieldAsync<T>(AliquotaResponse data, string hashKey, string field);
    }
}
