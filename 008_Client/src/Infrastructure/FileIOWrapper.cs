/*
 * Stores and reads invoice-related files through an injected IFileSystem. Crash records live in
 * the crash directory: one method writes the serialized RetornoPadrao followed by the payload, a
 * second returns the first line of that file, and a third deletes it. All three build the file
 * name as CNPJ, note number and series joined by underscores, so those formats must stay in step.
 * DANFE bytes and XML text are saved under a caller-given directory, created on demand, and marker
 * and simulation files are looked up in the working directory.
 */
using Client.Common.Helpers;
using Client.Common.Models.IntegradorFiscal;
using Client.Interfaces;
using Client.Tools.Extensions;
using Client.Tools.IO;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.IO.Abstractions;
using System.Text;
using System.Text.Json;

namespace Client.Infrastructure;

public class FileIOWrapper : IFileIOWrapper
{
    private IFileSystem _fileSystem;
    private readonly string _directoryCrash;

    public FileIOWrapper(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
        _directoryCrash = AppDirectories.Crash;
    }

    public async Task AddPayloadInTextFileAsync(DadosNFCe payload, RetornoPadrao retornoPadrao)
    {
        CreateDirectory(_directoryCrash);

        // Example: CNPJ "123", nNF 45, serie 1 gives "123_45_1.txt"; a second call for the same
        // note replaces the earlier file.
        var fullPathTL2File = Path.Combine(_directoryCrash, $"{payload.CNPJ}_{payload.nNF}_{payload.serie}.txt");

        StringBuilder stringBuilder = new();
        // The return record goes first because VerifyCrashFileAsync hands back only line zero of
        // the file.
        stringBuilder.AppendLine(JsonSerializerHelper.Serialize(retornoPadrao));
        stringBuilder.AppendLine(JsonSerializerHelper.Serialize(payload));
        await _fileSystem.File.WriteAllTextAsync(fullPathTL2File, stringBuilder.ToString());
    }

    /// <summary>
    /// Creates the directory only when it does not already exist.
    /// </summary>
    public void CreateDirectory(string directory)
    {
        if (!_fileSystem.Directory.Exists(directory))
        {
            _fileSystem.Directory.CreateDirectory(directory);
        }
    }

    public void DeleteCrashFile(string cnpj, long numeroNota, int serie)
    {
        var path = Path.Combine(_directoryCrash, $"{cnpj}_{numeroNota}_{serie}.txt");
        if (!_fileSystem.File.Exists(path))
        {
            return;
        }

        _fileSystem.File.Delete(path);
    }

    /// <summary>
    /// True exactly when MC020.txt is present in the working directory; its content is never read.
    /// </summary>
    public bool FileExceptionAuthorizationExists()
    {
        var pathManualNfce = PathExtensions.PathCombineOSPlatform(AppDirectories.WorkingDirectory, "MC020.txt");
        if (!_fileSystem.File.Exists(pathManualNfce))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns null when the named file is absent, otherwise its whole text.
    /// </summary>
    public async Task<string?> GetFileSimulationsAsync(string fileName)
    {
        var pathSimulacao = PathExtensions.PathCombineOSPlatform(AppDirectories.WorkingDirectory, fileName);
        if (!_fileSystem.File.Exists(pathSimulacao))
        {
            return null;
        }
        return await _fileSystem.File.ReadAllTextAsync(pathSimulacao);
    }

    public async Task<bool> SaveDanfeInDirectoryAsync(string path, string fileName, byte[] danfe)
    {
        // An empty path or null byte array returns false without touching the disk; fileName is
        // not checked, and an existing file with that name is overwritten.
        if (string.IsNullOrEmpty(path)) { return false; }
        if (danfe == null) { return false; }

        CreateDirectory(path);

        string fullFilePath = Path.Combine(path, fileName);

        await _fileSystem.File.WriteAllBytesAsync(fullFilePath, danfe);
        return true;
    }

    public async Task<bool> SaveXmlInDirectoryAsync(string path, string fileName, string xml)
    {
        // Only the XML is checked here; the text passes through DecodeToZIP before it is written.
        if (string.IsNullOrEmpty(xml)) { return false; }

        CreateDirectory(path);

        string fullFilePath = Path.Combine(path, fileName);
        var xmlUnCompress = xml.DecodeToZIP();
        await _fileSystem.File.WriteAllTextAsync(fullFilePath, xmlUnCompress);
        return true;
    }

    /// <summary>
    /// Null means no crash record exists for this note.
    /// </summary>
    public async Task<string?> VerifyCrashFileAsync(string cnpj, long numeroNota, int serie)
    {
        var path = Path.Combine(_directoryCrash, $"{cnpj}_{numeroNota}_{serie}.txt");

        if (!_fileSystem.File.Exists(path))
        {
            return null;
        }

        var fileLines = await _fileSystem.File.ReadAllLinesAsync(path);
        return fileLines[0];
    }
}
