/*
 * Fetches tax calculation parameters as a string from a set of handlers and copies them into the
 * writable handlers. GetAsync tries the readers in injected order and backfills only the stores
 * that missed. GetAndSaveAsync reads through the ParametrosCalculoTributarioHandlerHttpClient
 * reader and writes to every writer, and Save writes a given value to every writer. A null result
 * raises ParametrosCalculoTributarioNotFoundException.
 */
using Client.Common.Exceptions;
using Client.Handler.ParametrosCalculoTributario;
using Client.Interfaces.ParametrosCalculoTributario;

namespace Client.Workers.ParametrosCalculoTributario;
public class ParametrosCalculoTributarioWorker : IParametrosCalculoTributarioWorker
{
    private readonly IParametrosCalculoTributarioHandler _reader;
    private readonly IEnumerable<IParametrosCalculoTributarioHandler> _targetsReader;
    private readonly IEnumerable<IParametrosCalculoTributarioHandlerDataManipulation> _targetsWriter;

    public ParametrosCalculoTributarioWorker(IEnumerable<IParametrosCalculoTributarioHandler> targetsReader, IEnumerable<IParametrosCalculoTributarioHandlerDataManipulation> targetsWriter)
    {
        // First throws when no reader of this type is injected.
        _reader = targetsReader.OfType<ParametrosCalculoTributarioHandlerHttpClient>().First();
        _targetsReader = targetsReader;
        _targetsWriter = targetsWriter;
    }

    private static void ResultIsValid(string result)
    {
        if (result is null)
        {
            throw new ParametrosCalculoTributarioNotFoundException();
        }
    }

    private void SaveInternal(string result)
    {
        foreach (IParametrosCalculoTributarioHandlerDataManipulation target in _targetsWriter)
        {
            target.Save(result);
        }
    }

    public async Task<string> GetAndSaveAsync(string baseAddress, string header)
    {
        var result = await _reader.GetAsync(baseAddress, header);
        ResultIsValid(result);
        SaveInternal(result);

        return result;
    }

    public async Task<string> GetAsync(string baseAddress, string header)
    {
        var needToSave = new HashSet<Type>();
        string result = null;

        foreach (IParametrosCalculoTributarioHandler target in _targetsReader)
        {
            result = await target.GetAsync(baseAddress, header);

            if (result is null)
            {
                // Writers are matched to missed readers by exact runtime type, so only a class
                // that is both reader and writer gets backfilled. Example: with readers A, B and
                // C, where A and B return null and C returns a value, needToSave becomes {A, B},
                // and only writers of type A or B save the value.
                needToSave.Add(target.GetType());
            }

            if (result is not null)
            {
                break;
            }
        }

        ResultIsValid(result);

        if (needToSave.Count == 0)
        {
            return result;
        }

        foreach (IParametrosCalculoTributarioHandlerDataManipulation target in _targetsWriter)
        {
            if (needToSave.Contains(target.GetType()))
            {
                target.Save(result);
            }
        }

        return result;
    }

    public void Save(string value)
        => SaveInternal(value);
}
