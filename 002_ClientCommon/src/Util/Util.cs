using Client.Tools.Management;
using MidaZa.Domain.Helpers;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Client.Common.Util
{
    /// <summary>
    /// Station helpers: this machine's name and addresses, the program's own text encryption, and
    /// the random numbers used as SAT session and digital identification.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Encrypts with the program's own key (CryptographyHelper); the result is Base64 text.
        /// </summary>
        public static string Criptografa(string valor) => CryptographyHelper.Encrypt(valor);

        public static string Descriptografa(this string valor) => CryptographyHelper.Decrypt(valor);

        public static string GetHostName() => Dns.GetHostName();

        /// <summary>
        /// First IPv4 address of an active network interface other than loopback; empty when there
        /// is none.
        /// </summary>
        public static string GetLocalIPAddress() =>
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(placa => placa.OperationalStatus == OperationalStatus.Up && placa.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(placa => placa.GetIPProperties().UnicastAddresses)
                .Select(endereco => endereco.Address)
                .FirstOrDefault(endereco => endereco.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? string.Empty;

        public static string GetMacAddress() => OSManagement.Instance.GetMacAddress();

        /// <summary>
        /// A SAT session number: random, 1 to 999999 (six digits at most).
        /// </summary>
        public static int GetSession() => Random.Shared.Next(1, 1_000_000);

        /// <summary>
        /// A random ten-digit identification of this installation (the column holds 10 characters).
        /// </summary>
        public static string Valor() => Random.Shared.NextInt64(0, 10_000_000_000).ToString("D10");
    }
}
