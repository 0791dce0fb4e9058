/*
 * Contract for reading hardware identifiers, each returned as a string: BIOS, board, CPU, disk,
 * MAC address and video adapter.
 */
namespace Client.Tools.ApplicationSettings.Interfaces
{
    public interface IManagementOSPlataform
    {
        string GetBIOSId();
        string GetBoardId();
        string GetCPUIdentifier();
        string GetDiskIdentifier();
        string GetMacAddress();
        string GetVideoAdapterId();
    }
}
