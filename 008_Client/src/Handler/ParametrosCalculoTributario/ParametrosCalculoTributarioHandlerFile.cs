/*
 * Stores the tax-calculation parameter string in a config file in the application's base
 * directory, behind the same handler interface as the HTTP and in-memory variants.
 */
using Client.Interfaces.ParametrosCalculoTributario;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Client.Handler.ParametrosCalculoTributario;

public class ParametrosCalculoTributarioHandlerFile : IParametrosCalculoTributarioHandler, IParametrosCalculoTributarioHandlerDataManipulation
{
    public ParametrosCalculoTributarioHandlerFile()
    {
        _filePath = Path.Combine(AppContext.BaseDirectory, FileName);
    }

    private const string FileName = "parametros-calculo-tributario.config";
    /// <summary>
    /// Static, so every instance in the process takes this one lock for reads and writes of the
    /// single file.
    /// </summary>
    private static readonly object _fileLock = new ();
    private readonly string _filePath;

    private string GetParametrosFromFile()
    {
        lock (_fileLock)
        {
            if (File.Exists(_filePath))
                return File.ReadAllText(_filePath);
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

    /// <summary>
    /// baseAddress and header are ignored; the result is null until a file has been written.
    /// </summary>
    public Task<string> GetAsync(string baseAddress, string header)
    {
        var parametros = GetParametrosFromFile();

        return Task.FromResult(parametros);
    }

    public void Save(string value)
    {
        SetParametrosAtFile(value: value);
    }
}
