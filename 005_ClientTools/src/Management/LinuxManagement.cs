/*
 * Derives one machine fingerprint from the MD5 hash of the machine name and returns it, each time
 * under a different label, for every hardware identifier the interface asks for.
 */
using System.Security.Cryptography;
using System.Text;
using Client.Tools.ApplicationSettings.Interfaces;

namespace Client.Tools.Management;

public class LinuxManagement : IManagementOSPlataform
{
    private readonly string _universalId;

    /// <summary>
    /// Hashes the ASCII bytes of input and writes each of the 16 hash bytes as two uppercase hex
    /// digits, so the result is always 32 characters long; a byte of 10 becomes "0A". Non-ASCII
    /// characters are encoded as "?" before hashing.
    /// </summary>
    public static string CreateMD5(string input)
    {
        using var md5 = MD5.Create();
        var inputBytes = Encoding.ASCII.GetBytes(input);
        var hashBytes = md5.ComputeHash(inputBytes);

        var sb = new StringBuilder();

        foreach (var t in hashBytes)
        {
            sb.Append(t.ToString("X2"));
        }

        return sb.ToString();
    }

    public string GetBIOSId() => $"biosid:{_universalId}";

    public string GetBoardId() => $"boardid:{_universalId}";

    public string GetCPUIdentifier() => $"cpuid:{_universalId}";

    public string GetDiskIdentifier() => $"diskd:{_universalId}";

    public string GetMacAddress() => $"macaddr:{_universalId}";

    public string GetVideoAdapterId() => $"videoid:{_universalId}";

    public LinuxManagement()
    {
        var machineName = Environment.MachineName ?? Guid.NewGuid().ToString("N");

        _universalId = CreateMD5(machineName);
    }
}
