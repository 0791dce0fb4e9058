/*
 * Stores the tax-calculation parameters string in a config file in the application's base
 * directory and reads it back. GetAsync ignores its address and header arguments and returns the
 * file's text, or null when the file does not exist. Save overwrites the whole file with the given
 * value.
 */
using Client.Interfaces.ParametrosCalculoTributario;
using System.IO;

namespace Client.Handlers.ParametrosCalculoTributario
{
    public class ParametrosCalculoTributarioHandlerFile : IParametrosCalculoTributarioHandler, IParametrosCalculoTributarioHandlerDataManipulation
    {
        private const string FileName = "parametros-calculo-tributario.config";
        /// <summary>
        /// Static, so every instance in the process shares one lock around file reads and writes.
        /// </summary>
        private static readonly object _fileLock = new object();
        private readonly string _filePath;

        private string GetParametrosFromFile()
        {
            lock (_fileLock)
            {
                if (File.Exists(_filePath))
                {
                    return File.ReadAllText(_filePath);
                }
            }

            return null;
        }

        private void SetParametrosAtFile(string value)
        {
            lock (_fileLock)
            {
                File.WriteAllText(_filePath, value);
            }
        }

        public Task<string> GetAsync(string baseAddress, string header)
        {
            var parametrosCalculoTributario = GetParametrosFromFile();
            return Task.FromResult(parametrosCalculoTributario);
        }

        public ParametrosCalculoTributarioHandlerFile()
        {
            _filePath = Path.Combine(AppContext.BaseDirectory, FileName);
        }

        public void Save(string value)
        {
            SetParametrosAtFile(value);
        }
    }
}
