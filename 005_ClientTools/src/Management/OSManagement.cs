/*
 * Chooses the hardware-identifier implementation once, on first use of Instance: Windows gets the
 * WMI-based WindowsManagement, and every other platform gets LinuxManagement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Client.Tools.ApplicationSettings.Interfaces;

namespace Client.Tools.Management;

[ExcludeFromCodeCoverage]
public static class OSManagement
{
    private static readonly Lazy<IManagementOSPlataform> _managementInstance =
        new(() => RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
            ? new WindowsManagement()
            : new LinuxManagement());

    public static IManagementOSPlataform Instance => _managementInstance.Value;
}
