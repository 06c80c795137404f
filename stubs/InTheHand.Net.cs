// Stand-in for InTheHand.Net, the phone's Bluetooth stack. Devices in range are the lines of
// devices.txt in the phone folder (address|PIN|name, the address as 12 hex digits); pairing is
// recorded as the phone records it, under HKLM\SOFTWARE\Microsoft\Bluetooth\Device\<address>.
// The serial-port service is a TCP listener on 127.0.0.1, port BTWATCH_PORT (default 5150); a
// connecting watch first sends its address in a line, which the stack reads as the link's.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using StandIn;

namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        private readonly byte[] bytes = new byte[6];

        /// <summary>The 6 bytes least significant first, as ToByteArray gives them.</summary>
        public BluetoothAddress(byte[] address)
        {
            Array.Copy(address, bytes, 6);
        }

        /// <summary>
        /// Takes only 12 hex digits with no separators, most significant byte first; the library
        /// also accepts colon-separated forms.
        /// </summary>
        public static BluetoothAddress Parse(string address)
        {
            byte[] b = new byte[6];
            for (int i = 0; i < 6; i++) b[5 - i] = Convert.ToByte(address.Substring(2 * i, 2), 16);
            return new BluetoothAddress(b);
        }

        public uint Sap { get { return BitConverter.ToUInt32(bytes, 0); } }

        public byte[] ToByteArray()
        {
            return (byte[])bytes.Clone();
        }

        public override string ToString()
        {
            string s = "";
            for (int i = 5; i >= 0; i--) s += bytes[i].ToString("X2");
            return s;
        }

        public override bool Equals(object obj)
        {
            return obj is BluetoothAddress && obj.ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }

    public class BluetoothEndPoint : EndPoint
    {
        // the address each accepted link announced, by the TCP port it came from
        internal static readonly Dictionary<int, BluetoothAddress> Links = new Dictionary<int, BluetoothAddress>();
        internal int Port;

        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Address = address;
            Service = service;
        }

        public BluetoothAddress Address { get; private set; }
        public Guid Service { get; private set; }

        /// <summary>
        /// Reports InterNetwork so that the TCP listener in this stub can bind to it; the library's
        /// end point reports the Bluetooth family.
        /// </summary>
        public override AddressFamily AddressFamily { get { return AddressFamily.InterNetwork; } }

        public override SocketAddress Serialize()
        {
            return new IPEndPoint(IPAddress.Loopback, Port).Serialize();
        }

        /// <summary>Called by the socket for its remote end: the address that link announced.</summary>
        public override EndPoint Create(SocketAddress socketAddress)
        {
            IPEndPoint ip = (IPEndPoint)new IPEndPoint(IPAddress.Loopback, 0).Create(socketAddress);
            lock (Links)
            {
                BluetoothAddress address;
                Links.TryGetValue(ip.Port, out address);
                BluetoothEndPoint ep = new BluetoothEndPoint(address, Service);
                ep.Port = ip.Port;
                return ep;
            }
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new Guid("{00001101-0000-1000-8000-00805f9b34fb}");
        public static readonly Guid DialupNetworking = new Guid("{00001103-0000-1000-8000-00805f9b34fb}");
    }

    public class BluetoothRadio
    {
        public static BluetoothRadio PrimaryRadio { get { return new BluetoothRadio(); } }

        public BluetoothAddress LocalAddress { get { return new BluetoothAddress(new byte[6]); } }
    }

    public static class BluetoothSecurity
    {
        internal const string DeviceKey = "SOFTWARE\\Microsoft\\Bluetooth\\Device\\";

        /// <summary>Pairs only with the device's own PIN, and records the pairing.</summary>
        public static bool PairRequest(BluetoothAddress device, string pin)
        {
            foreach (InTheHand.Net.Sockets.BluetoothDeviceInfo info in InTheHand.Net.Sockets.BluetoothDeviceInfo.InRange())
            {
                if (info.DeviceAddress.Equals(device) && info.Pin == pin)
                {
                    Registry.LocalMachine.CreateSubKey(DeviceKey + device.ToString()).Close();
                    return true;
                }
            }
            return false;
        }
    }
}

namespace InTheHand.Net.Sockets
{
    using InTheHand.Net.Bluetooth;

    public class BluetoothDeviceInfo
    {
        internal string Pin;

        public string DeviceName { get; private set; }
        public BluetoothAddress DeviceAddress { get; private set; }
        /// <summary>
        /// A fixed list: every device here offers only the serial-port service, whatever the
        /// library would find on it.
        /// </summary>
        public Guid[] InstalledServices { get { return new Guid[] { BluetoothService.SerialPort }; } }

        public bool Authenticated
        {
            get { return Registry.LocalMachine.OpenSubKey(BluetoothSecurity.DeviceKey + DeviceAddress.ToString()) != null; }
        }

        internal static List<BluetoothDeviceInfo> InRange()
        {
            List<BluetoothDeviceInfo> devices = new List<BluetoothDeviceInfo>();
            foreach (string line in PhoneFolder.Lines("devices.txt"))
            {
                string[] f = line.Split(new char[] { '|' }, 3);
                BluetoothDeviceInfo info = new BluetoothDeviceInfo();
                info.DeviceAddress = BluetoothAddress.Parse(f[0].Trim());
                info.Pin = f[1].Trim();
                info.DeviceName = f[2].Trim();
                devices.Add(info);
            }
            return devices;
        }
    }

    public class BluetoothClient
    {
        private static readonly Dictionary<string, string> pins = new Dictionary<string, string>();

        public BluetoothClient()
        {
        }

        internal BluetoothClient(Socket socket)
        {
            Client = socket;
        }

        public Socket Client { get; private set; }
        public bool Connected { get { return Client != null && Client.Connected; } }
        public int Available { get { return Client.Available; } }

        /// <summary>
        /// The three flags are ignored, unlike the library, which filters by them; every line of
        /// devices.txt up to maxDevices is returned.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown)
        {
            List<BluetoothDeviceInfo> devices = BluetoothDeviceInfo.InRange();
            if (devices.Count > maxDevices) devices.RemoveRange(maxDevices, devices.Count - maxDevices);
            return devices.ToArray();
        }

        /// <summary>
        /// The PIN is only stored here and nothing in this stub reads it, whereas the library uses
        /// it when connecting.
        /// </summary>
        public void SetPin(BluetoothAddress device, string pin)
        {
            lock (pins) pins[device.ToString()] = pin;
        }

        public NetworkStream GetStream()
        {
            return new NetworkStream(Client, false);
        }

        public void Close()
        {
            Client.Close();
        }
    }

    public class BluetoothListener
    {
        private readonly Guid service;
        private Socket socket;

        public BluetoothListener(Guid service)
        {
            this.service = service;
        }

        /// <summary>
        /// Ignored here, so links are accepted without authentication, unlike the library.
        /// </summary>
        public bool Authenticate { get; set; }

        public static int Port
        {
            get
            {
                string port = Environment.GetEnvironmentVariable("BTWATCH_PORT");
                return String.IsNullOrEmpty(port) ? 5150 : Int32.Parse(port);
            }
        }

        public void Start()
        {
            BluetoothEndPoint local = new BluetoothEndPoint(BluetoothRadio.PrimaryRadio.LocalAddress, service);
            local.Port = Port;
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Bind(local);
            socket.Listen(4);
        }

        public void Stop()
        {
            socket.Close();
        }

        public bool Pending()
        {
            return socket.Poll(0, SelectMode.SelectRead);
        }

        /// <summary>Blocks for the next link, and reads the address line its watch sends first.</summary>
        public BluetoothClient AcceptBluetoothClient()
        {
            Socket link = socket.Accept();
            string address = "";
            byte[] b = new byte[1];
            while (link.Receive(b) == 1 && b[0] != '\n')
            {
                if (b[0] != '\r') address += (char)b[0];
            }
            lock (BluetoothEndPoint.Links)
            {
                BluetoothEndPoint.Links[((BluetoothEndPoint)link.RemoteEndPoint).Port] = BluetoothAddress.Parse(address.Trim());
            }
            return new BluetoothClient(link);
        }
    }
}

namespace InTheHand.Net.Ports
{
    public class BluetoothSerialPort
    {
        private static int next = 8;

        private BluetoothSerialPort()
        {
            PortName = "COM" + next++;
        }

        public string PortName { get; private set; }

        /// <summary>
        /// No port is registered, unlike the library; it only hands out the next name (COM8, COM9
        /// and so on), and Close does nothing.
        /// </summary>
        public static BluetoothSerialPort CreateServer(Guid service)
        {
            return new BluetoothSerialPort();
        }

        public static BluetoothSerialPort CreateClient(BluetoothEndPoint endPoint)
        {
            return new BluetoothSerialPort();
        }

        public void Close()
        {
        }
    }
}
