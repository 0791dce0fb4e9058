/*
 * Collects hardware identifiers through WMI queries in the constructor and caches them, so the
 * getters only return stored strings and building an instance is the costly step. Each value comes
 * from the first instance of a WMI class whose property can be turned into text, and several are
 * composites of properties joined by spaces. Reads that fail yield empty text instead of an
 * exception, so parts of an identifier can be empty.
 */
using System.Management;
using Client.Tools.ApplicationSettings.Interfaces;

namespace Client.Tools.Management;

public class WindowsManagement : IManagementOSPlataform
{
    private readonly string _biosId;
    private readonly string _boardId;
    private readonly string _cpuIdentifier;
    private readonly string _diskIdentifier;
    private readonly string _macAdress;
    private readonly string _videoAdapterId;

    public string GetBIOSId() => _biosId;

    public string GetBoardId() => _boardId;

    public string GetCPUIdentifier() => _cpuIdentifier;

    public string GetDiskIdentifier() => _diskIdentifier;

    public string GetMacAddress() => _macAdress;

    public string GetVideoAdapterId() => _videoAdapterId;

    /// <summary>
    /// Empty properties still leave their separating space, so missing parts show up as runs of
    /// spaces.
    /// </summary>
    private static string BoardId() => @$"{Identificador("Win32_BaseBoard", "Model")} {Identificador("Win32_BaseBoard", "Manufacturer")} {Identificador("Win32_BaseBoard", "Name")} {Identificador("Win32_BaseBoard", "SerialNumber")}";
    
    private static string BiosId() => @$"{Identificador("Win32_BIOS", "Manufacturer")} {Identificador("Win32_BIOS", "SMBIOSBIOSVersion")} {Identificador("Win32_BIOS", "IdentificationCode")} {Identificador("Win32_BIOS", "SerialNumber")} {Identificador("Win32_BIOS", "ReleaseDate")} {Identificador("Win32_BIOS", "Version")}";

    /// <summary>
    /// Falls back through UniqueId, ProcessorId and Name, using the first non-empty one. Only if
    /// all three are empty does it join Manufacturer and MaxClockSpeed, with no separator.
    /// </summary>
    private static string CpuId()
    {
        var retVal = Identificador("Win32_Processor", "UniqueId");

        if (retVal != "") 
            return retVal;

        retVal = Identificador("Win32_Processor", "ProcessorId");
        
        if (retVal != "") 
            return retVal;

        retVal = Identificador("Win32_Processor", "Name");
        
        if (retVal != "") 
            return retVal;

        return Identificador("Win32_Processor", "Manufacturer") + Identificador("Win32_Processor", "MaxClockSpeed");
    }
    
    private static string DiskId() => @$"{Identificador("Win32_DiskDrive", "Model")} {Identificador("Win32_DiskDrive", "Manufacturer")} {Identificador("Win32_DiskDrive", "Signature")} {Identificador("Win32_DiskDrive", "TotalHeads")}";

    /// <summary>
    /// Works like the two-argument overload, but skips instances whose wmiMustBeTrue property does
    /// not read as "True".
    /// </summary>
    private static string Identificador(string wmiClass, string wmiProperty, string wmiMustBeTrue)
    {
        var result = "";
        var win32managementClass = new ManagementClass(wmiClass);
        var managementObjectCollection = win32managementClass.GetInstances();

        foreach (var managementBaseObject in managementObjectCollection)
        {
            if (managementBaseObject[wmiMustBeTrue].ToString() != "True")
                continue;

            try
            {
                // A missing or null property makes this read throw; the catch moves on to the next
                // instance.
                result = managementBaseObject[wmiProperty].ToString();
                break;
            }
            catch
            {
                // Ignored
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the property of the first instance that yields text, or empty text when no instance
    /// does.
    /// </summary>
    private static string Identificador(string wmiClass, string wmiProperty)
    {
        var result = "";
        var win32managementClass = new ManagementClass(wmiClass);
        var managementObjectCollection = win32managementClass.GetInstances();

        foreach (var managementBaseObject in managementObjectCollection)
        {
            try
            {
                result = managementBaseObject[wmiProperty].ToString();
                break;
            }
            catch
            {
                // Ignored
            }
        }

        return result;
    }

    /// <summary>
    /// Only adapters with IPEnabled set to true count, so this is the MAC address of the first
    /// adapter that has IP enabled.
    /// </summary>
    private static string MacId() => Identificador("Win32_NetworkAdapterConfiguration", "MACAddress", "IPEnabled");

    private static string VideoId() => Identificador("Win32_VideoController", "DriverVersion") + Identificador("Win32_VideoController", "Name");


    public WindowsManagement()
    {
        _cpuIdentifier = CpuId();
        _biosId = BiosId();
        _videoAdapterId = VideoId();
        _diskIdentifier = DiskId();
        _macAdress = MacId();
        _boardId = BoardId();
    }
}
