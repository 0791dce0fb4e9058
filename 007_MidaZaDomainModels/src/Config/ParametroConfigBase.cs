/*
 * Builds lookup keys that identify a setting by its Titulo string alone. Each static factory
 * returns a new ParametroConfigBase with a fixed Titulo and leaves Valor null. ParametroConfig
 * extends this type, but these factories return the base type, so the results carry no
 * ParametroConfig filter fields.
 */
namespace MidaZa.Domain.Models.Config
{
    public class ParametroConfigBase
    {
        /// <summary>
        /// The bucket factories differ only in their literal Titulo, and each title is stored
        /// exactly as written, with no case change.
        /// </summary>
        public static ParametroConfigBase AsBucketEnviroment()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketEnviroment"
            };
        }

        public static ParametroConfigBase AsBucketName()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketName"
            };
        }

        public static ParametroConfigBase AsBucketNameCancellations()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameCancellations"
            };
        }

        public static ParametroConfigBase AsBucketNameEvents()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameEvents"
            };
        }

        public static ParametroConfigBase AsBucketNameNfseEntrada()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameNfseEntrada"
            };
        }

        public static ParametroConfigBase AsBucketNameNfseEventosEntrada()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameNfseEventosEntrada"
            };
        }

        public static ParametroConfigBase AsBucketNameNfseEventosSaida()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameNfseEventosSaida"
            };
        }

        public static ParametroConfigBase AsBucketNameNfseSaida()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameNfseSaida"
            };
        }

        public static ParametroConfigBase AsBucketNameNfeEntrada()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameNfeEntrada"
            };
        }

        public static ParametroConfigBase AsBucketNameNfeEventosEntrada()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameNfeEventosEntrada"
            };
        }

        public static ParametroConfigBase AsBucketNameRejections()
        {
            return new ParametroConfigBase
            {
                Titulo = "BucketNameRejections"
            };
        }

        /// <summary>
        /// Builds the title from a fixed prefix plus the lower-cased UF. For example, "SP" gives
        /// "prazodecancelamentonfcesp". A null uf throws NullReferenceException from ToLower.
        /// </summary>
        public static ParametroConfigBase AsPrazoCancelamentoInMinutes(string uf)
        {
            return new ParametroConfigBase
            {
                Titulo = "prazodecancelamentonfce" + uf.ToLower()
            };
        }

        /// <summary>
        /// Unlike the bucket titles, this title is all lower case, like the cancellation-deadline
        /// prefix.
        /// </summary>
        public static ParametroConfigBase AsSorteioPremiado()
        {
            return new ParametroConfigBase
            {
                Titulo = "sorteiopremiado"
            };
        }

        /// <summary>
        /// Set by every factory in this class. Valor is never set here.
        /// </summary>
        public string Titulo { get; set; }

        public string Valor { get; set; }
    }
}
