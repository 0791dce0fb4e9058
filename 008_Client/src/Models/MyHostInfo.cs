/*
 * Holds a host's name, IP address and MAC address as strings.
 */
namespace Client.Models
{
    public class MyHostInfo
    {
        public string HostName { get; set; }
        public string Ip { get; set; }
        public string MacAddress { get; set; }
    }
}
