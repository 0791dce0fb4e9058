/*
 * In-memory cache contract for certificates, issuer data, XSD schema settings and environment
 * registration. It also offers generic typed get, set and remove. Expiring entries take their
 * lifetime in seconds.
 */
using Client.Common.Models;
using MidaZa.Domain.Models.Config;
using System;
using System.Threading.Tasks;
using System.Xml;
using System.Collections.Generic;

namespace Client.Common.Interfaces
{
    public interface ICacheInMemory
    {
        /// <summary>
        /// Exists tells whether the certificate was found; the nullable elements carry its bytes,
        /// password and serial number.
        /// </summary>
        Task<(bool Exists, byte[]? ArrayBytesCertificado, string? Password, string? NumeroSerie)> CheckCertificadoAsync(string cnpj, string certificadoKey);
        bool ChecksIfIssuerExistsInCache(string emissorKey);
        Task<bool> GenerateDadosEmissorAsync(DadosEmissor dadosEmissor, bool indicaAcessoServidor, int prazoSegundos, bool verifyExists);
        /// <summary>
        /// Schemas are keyed by a pair of SefazActionSchema and a string, and each key maps to its
        /// XmlReaderSettings.
        /// </summary>
        Task GenerateSchemaXSDAsync(IDictionary<Tuple<SefazActionSchema, string>, XmlReaderSettings> schemaFiles, int prazoSegundos);
        T GetCache<T>(string key);
        RegisterEnvironment IndicatesEnvironment();
        void RegisterClientMemoryInCache<T>(string key, T value);
        bool RegisterEnvironment(string dadosEmit);
        void RemoveCache(string key);
        /// <summary>
        /// The signature allows a null expirationTimeSeconds; the two-argument overload below takes
        /// no lifetime at all.
        /// </summary>
        void SetCache<T>(string key, T value, int? expirationTimeSeconds);
        void SetCache<T>(string key, T value);
        /// <summary>
        /// Returns whether the issuer is in the cache, with its cache key.
        /// </summary>
        Task<(bool ExistInCache, string EmissorKey)> ThereIsNoCacheAsync(bool verifyExists, string cnpj, string uf);
    }
}
