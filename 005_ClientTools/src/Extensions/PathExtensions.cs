/*
 * Turns backslash-separated paths into the current platform's separator. CombineOSPlatform joins
 * the pieces verbatim with no separator inserted, whereas PathCombineOSPlatform follows
 * Path.Combine's rules.
 */
namespace Client.Tools.Extensions;

public static class PathExtensions
{
    public static string CombineOSPlatform(params string[] paths) => NormalizeToOSPlatform(string.Concat(paths));
    
    public static string NormalizeToOSPlatform(this string path) => path.Replace('\\', Path.DirectorySeparatorChar);
    
    public static string PathCombineOSPlatform(params string[] paths) => NormalizeToOSPlatform(Path.Combine(paths));
}
