/*
 * Cuts fields out of a fixed-position access key ("chave") by offset and length: CNPJ, modelo,
 * série, número and tipo de emissão. It also joins some of them into a note identifier. In a
 * standard 44-character key, positions 0–1 hold the UF code, 6–19 the CNPJ, 20–21 the modelo,
 * 22–24 the série, 25–33 the número and 34 the tipo de emissão. For Inutilizado and
 * InutilizacaoReprovada the layout starts two characters earlier (4/18/20/23). The CF-e modelo and
 * NFS-e use their own offsets. GetStartIndex picks the offset, GetValueFromStartIndex does the
 * cut, and the public getters combine the two.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;

namespace MidaZa.Domain.Helpers
{
    public static class ChaveDataExtractorHelper
    {
        private const int CnpjFromChaveNFSeStartIndex = 9;

        private const int CnpjFromChaveNotaLength = 14;

        private const int CnpjFromChaveNotaStartIndexDefault = 6;

        private const int CnpjFromChaveNotaStartIndexInutilizacao = 4;

        private const int ModeloFromChaveNotaLength = 2;

        private const int ModeloFromChaveNotaStartIndexDefault = 20;

        private const int ModeloFromChaveNotaStartIndexInutilizacao = 18;

        private const int NumeroFromChaveNFSeLength = 13;

        private const int NumeroFromChaveNFSeStartIndex = 23;

        private const int NumeroFromChaveNotaCfeLength = 6;

        private const int NumeroFromChaveNotaLength = 9;

        private const int NumeroFromChaveNotaStartIndexCfe = 31;

        private const int NumeroFromChaveNotaStartIndexDefault = 25;

        private const int NumeroFromChaveNotaStartIndexInutilizacao = 23;

        private const int SerieFromChaveNotaCfeLength = 9;

        private const int SerieFromChaveNotaLength = 3;

        private const int SerieFromChaveNotaStartIndexDefault = 22;

        private const int SerieFromChaveNotaStartIndexInutilizacao = 20;

        private const int TipoEmissaoFromChaveNotaLength = 1;

        private const int TipoEmissaoFromChaveNotaStartIndexDefault = 34;

        #region Methods

        /// <summary>
        /// The identifier is CNPJ-número-série-(int)tipoProduto. statusNota flows into all three
        /// reads, so keys with an inutilização status are read at their shorter offsets.
        /// </summary>
        private static string BuildNotaIdentifier(string chave, TipoProduto tipoProduto, StatusNota statusNota)
        {
            return $"{GetCnpjFromChaveNota(chave, statusNota)}-{GetNumeroFromChave(chave, statusNota)}-{GetSerieFromChave(chave, statusNota)}-{(int)tipoProduto}";
        }

        /// <summary>
        /// An NFS-e key has its own layout: the CNPJ is 14 characters from index 9, the número is
        /// 13 characters from index 23, and there is no série segment.
        /// </summary>
        private static string BuildNotaIdentifierNfse(string chave, TipoProduto tipoProduto)
        {
            var cnpj = GetCnpjFromNFSeChave(chave);
            var numero = GetValueFromStartIndex(chave, NumeroFromChaveNFSeStartIndex, NumeroFromChaveNFSeLength, true);

            return $"{cnpj}-{numero}-{(int)tipoProduto}";
        }

        /// <summary>
        /// Returns the default offset unless GetStartIndexFromGeneral answers 0, which it does only
        /// for the two inutilização statuses. This relies on every default offset being above 0.
        /// Any other TypeDocument, meaning Modelo, falls through to offset 18.
        /// </summary>
        private static int GetStartIndex(TypeDocument typeDocument, StatusNota statusNota)
        {
            var indexGeneral = GetStartIndexFromGeneral(typeDocument, statusNota);
            if (indexGeneral > 0)
                return indexGeneral;

            switch (typeDocument)
            {
                case TypeDocument.Cnpj:
                    return CnpjFromChaveNotaStartIndexInutilizacao;

                case TypeDocument.Numero:
                    return NumeroFromChaveNotaStartIndexInutilizacao;

                case TypeDocument.Serie:
                    return SerieFromChaveNotaStartIndexInutilizacao;
            }

            return ModeloFromChaveNotaStartIndexInutilizacao;
        }

        private static int GetStartIndexFromGeneral(TypeDocument typeDocument, StatusNota statusNota)
        {
            // A return of 0 signals "use the inutilização layout" to GetStartIndex; every other
            // status, including None, gets the default offsets.
            if (statusNota.Equals(StatusNota.Inutilizado) || statusNota.Equals(StatusNota.InutilizacaoReprovada))
                return 0;

            switch (typeDocument)
            {
                case TypeDocument.Cnpj:
                    return CnpjFromChaveNotaStartIndexDefault;

                case TypeDocument.Numero:
                    return NumeroFromChaveNotaStartIndexDefault;

                case TypeDocument.Serie:
                    return SerieFromChaveNotaStartIndexDefault;
            }

            return ModeloFromChaveNotaStartIndexDefault;
        }

        private static string GetValueFromStartIndex(string chave, int startIndex, int length, bool useTrimmed = false)
        {
            // Only the start is checked. A null, blank or too-short key gives an empty string. On
            // the plain Substring path, a key at least startIndex long but shorter than startIndex
            // + length throws ArgumentOutOfRangeException. For example, a 30-character key read
            // for the CNPJ at 6 with length 14 succeeds, but the same key read for the número at
            // 25 with length 9 would not fit.
            if (string.IsNullOrWhiteSpace(chave) || chave.Length < startIndex)
                return string.Empty;

            return useTrimmed ? chave.TrimmedSubstring(startIndex, length) : chave.Substring(startIndex, length);
        }

        public static string GetCnpjFromChaveNota(string chave, StatusNota statusNota = StatusNota.Autorizado)
        {
            var startIndex = GetStartIndex(TypeDocument.Cnpj, statusNota);

            return GetValueFromStartIndex(chave, startIndex, CnpjFromChaveNotaLength);
        }

        public static string GetCnpjFromNFSeChave(string chave)
        {
            return GetValueFromStartIndex(chave, CnpjFromChaveNFSeStartIndex, CnpjFromChaveNotaLength);
        }

        public static string GetModeloFromChave(string chave, StatusNota statusNota = StatusNota.Autorizado)
        {
            var startIndex = GetStartIndex(TypeDocument.Modelo, statusNota);

            return GetValueFromStartIndex(chave, startIndex, ModeloFromChaveNotaLength);
        }

        /// <summary>
        /// NFS-e goes through its own layout and every other product through the status-dependent
        /// one. The default StatusNota.None is not an inutilização status, so it reads at the
        /// default offsets.
        /// </summary>
        public static string GetNotaIdentifierFromChave(string chave, TipoProduto tipoProduto, StatusNota statusNota = StatusNota.None)
        {
            return tipoProduto == TipoProduto.NFSe
                ? BuildNotaIdentifierNfse(chave, tipoProduto)
                : BuildNotaIdentifier(chave, tipoProduto, statusNota);
        }

        public static string GetNumeroFromChave(string chave, StatusNota statusNota = StatusNota.Autorizado)
        {
            // The modelo is read with the default status regardless of statusNota. When it equals
            // CommonConsts.ModeloCfe, the número is always 6 characters from index 31.
            var modelo = GetModeloFromChave(chave);
            if (modelo == CommonConsts.ModeloCfe)
                return GetValueFromStartIndex(chave, NumeroFromChaveNotaStartIndexCfe, NumeroFromChaveNotaCfeLength, true);

            var startIndex = GetStartIndex(TypeDocument.Numero, statusNota);

            return GetValueFromStartIndex(chave, startIndex, NumeroFromChaveNotaLength, true);
        }

        public static string GetSerieFromChave(string chave, StatusNota statusNota = StatusNota.Autorizado)
        {
            var modelo = GetModeloFromChave(chave);

            // The CF-e série is 9 characters starting at 22, the same start as the default série
            // but three times as long, and it does not depend on statusNota.
            if (modelo == CommonConsts.ModeloCfe)
                return GetValueFromStartIndex(chave, SerieFromChaveNotaStartIndexDefault, SerieFromChaveNotaCfeLength, true);

            var startIndex = GetStartIndex(TypeDocument.Serie, statusNota);

            return GetValueFromStartIndex(chave, startIndex, SerieFromChaveNotaLength, true);
        }

        public static string GetTipoEmissaoFromChaveNota(string chave)
        {
            // The tipo de emissão is a single character at index 34, and no status changes its
            // position.
            return GetValueFromStartIndex(chave, TipoEmissaoFromChaveNotaStartIndexDefault, TipoEmissaoFromChaveNotaLength);
        }

        public static UfCode GetUfCodeFromChave(string chave)
        {
            // Unlike the other getters, this one has no length guard, so a null key or a key
            // shorter than 2 characters throws here, before the conversion to UfCode.
            var estado = chave.Substring(0, 2);

            return estado.ToEnum<UfCode>();
        }

        #endregion Methods

        /// <summary>
        /// Selects which field's offset GetStartIndex resolves. Modelo is also the value both
        /// switches fall back to.
        /// </summary>
        private enum TypeDocument
        {
            Cnpj,
            Numero,
            Serie,
            Modelo
        }
    }
}
