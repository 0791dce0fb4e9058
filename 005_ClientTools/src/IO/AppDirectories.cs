/*
 * Locates the application's folder from the running assembly and exposes named subfolders beneath
 * it, creating each folder when its path is requested. Paths are built with backslashes,
 * normalized to the platform separator, and end with a separator.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Client.Tools.Extensions;

namespace Client.Tools.IO;

public static class AppDirectories
{
    private static string DirectoryFactory(string directoryName)
    {
        // Example: WorkingDirectory /app and name log give /app/log/ on Linux, because the
        // backslash pieces become slashes.
        var path = PathExtensions.CombineOSPlatform(WorkingDirectory, "\\", directoryName, "\\");
        
        Directory.CreateDirectory(path);
        
        return path;
    }

    [ExcludeFromCodeCoverage]
    private static Lazy<string> LazyCrash => new (() => DirectoryFactory("Crash"));

    [ExcludeFromCodeCoverage]
    private static Lazy<string> LazyDataBase => new (() => DirectoryFactory("DataBase"));
    
    [ExcludeFromCodeCoverage]
    private static Lazy<string> LazySettings => new (() => DirectoryFactory("Settings"));

    [ExcludeFromCodeCoverage]
    private static Lazy<string> LazyValidateSchema => new (() => DirectoryFactory("ValidateSchema"));

    /// <summary>
    /// Built once, on the first read of Log, which is also when the folder is created.
    /// </summary>
    private static readonly Lazy<string> _log = new (() => DirectoryFactory("log"));

    public static readonly string TempDirectory = Path.GetTempPath();
    public static readonly string WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!;
    public static readonly string WorkingDirectoryFullPath = WorkingDirectory;

    public static string Crash => LazyCrash.Value;
    public static string DataBase => LazyDataBase.Value;
    public static string Log => _log.Value;
    public static object Settings => LazySettings.Value;
    public static string ValidateSchema => LazyValidateSchema.Value;
}
