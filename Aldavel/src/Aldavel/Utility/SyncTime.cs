/*
 * Sets the Windows clock from an NTP server. It sends one 48-byte client request over UDP port
 * 123, reads the transmit timestamp from the reply, converts it to UTC and passes it to the
 * kernel32 SetSystemTime call. Returns false only when that call fails; DNS, socket and timeout
 * errors surface as exceptions.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Aldavel.Utility
{
    public class SyncTime
    {
        /// <summary>
        /// Field order must stay as declared, because the struct is passed by reference to native
        /// code using sequential layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public ushort Year;
            public ushort Month;
            public ushort DayOfWeek;
            public ushort Day;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public ushort Milliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetSystemTime(ref SYSTEMTIME st);

        public static bool SyncTimeWithNtp(string ntpServer = "pool.ntp.org")
        {
            byte[] ntpData = new byte[48];
            ntpData[0] = 0x1B; // Leap indicator: No warning, Version: 3, Mode: Client

            // Uses the first address that DNS returns for the server name.
            IPEndPoint ipEndPoint = new IPEndPoint(Dns.GetHostEntry(ntpServer).AddressList[0], 123);
            using (var client = new UdpClient())
            {
                // If no reply arrives within 3000 ms, Receive throws a SocketException.
                client.Client.ReceiveTimeout = 3000;
                client.Connect(ipEndPoint);
                client.Send(ntpData, ntpData.Length);
                ntpData = client.Receive(ref ipEndPoint);
            }

            // Bytes 40 to 47 of the reply hold the transmit timestamp: whole seconds since 1900,
            // then a 32-bit binary fraction of a second, both big-endian on the wire.
            ulong intPart = BitConverter.ToUInt32(ntpData, 40);
            ulong fractPart = BitConverter.ToUInt32(ntpData, 44);
            intPart = SwapEndianness(intPart);
            fractPart = SwapEndianness(fractPart);
            // The fraction is scaled by 2^32, so a fractPart of 0x80000000 adds 500 ms; intPart 10
            // with that fraction gives 10500 ms.
            ulong milliseconds = intPart * 1000 + (fractPart * 1000) / 0x100000000L;

            DateTime networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);
            DateTime utcDateTime = networkDateTime.ToUniversalTime();

            SYSTEMTIME systemTime = new SYSTEMTIME
            {
                Year = (ushort)utcDateTime.Year,
                Month = (ushort)utcDateTime.Month,
                Day = (ushort)utcDateTime.Day,
                Hour = (ushort)utcDateTime.Hour,
                Minute = (ushort)utcDateTime.Minute,
                Second = (ushort)utcDateTime.Second,
                Milliseconds = (ushort)utcDateTime.Millisecond
            };

            if (!SetSystemTime(ref systemTime))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reverses the four bytes of the low 32 bits, for example 0x11223344 becomes 0x44332211,
        /// undoing the little-endian read BitConverter does on little-endian machines.
        /// </summary>
        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                          ((x & 0x0000ff00) << 8) +
                          ((x & 0x00ff0000) >> 8) +
                          ((x & 0xff000000) >> 24));
        }
    }
}
