/*
 * Links a Windows Mobile phone to a Bluetooth device that speaks AT commands over the serial-port
 * service, using the InTheHand Bluetooth library. The user discovers devices and picks one.
 * ConnectDevice stores its address in the registry, pairs if needed and calls ListenForDevice,
 * which blocks until that stored address connects, answers its opening commands and makes the
 * accepted link the shared client field. Two background threads then take over: monitor answers
 * later commands and LookForDisconnect waits for the link to drop, then re-enters ListenForDevice
 * on the UI thread. Phone call events and the two test buttons push +CIEV, RING and +CLIP lines
 * down the same client.
 */
using System;
using System.Data;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.WindowsMobile.Status;
using System.Threading;
using System.IO.Ports;

using InTheHand.Net;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Ports;

namespace btWatch
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Matches ListenForDevice so a worker thread can run it on the UI thread through Invoke.
        /// </summary>
        public delegate void ListenForDeviceCallback(int num);

        /// <summary>
        /// When true, extra protocol traffic and replies are echoed to the output box.
        /// </summary>
        public bool debug = false;
        /// <summary>
        /// The active link. It starts as an unconnected client and is replaced by the accepted
        /// connection at the end of ListenForDevice; monitor, the call handlers and
        /// LookForDisconnect all read this field.
        /// </summary>
        public BluetoothClient client = new BluetoothClient();
        /// <summary>
        /// Raises Changed when the phone's incoming caller number changes, which drives
        /// _incomingCall_Changed.
        /// </summary>
        SystemState _incomingCall = new SystemState(SystemProperty.PhoneIncomingCallerNumber);
        Guid dun = BluetoothService.DialupNetworking;
        /// <summary>
        /// Service id used both for the listener the device connects to and for the endpoints built
        /// from a device address.
        /// </summary>
        Guid spp = BluetoothService.SerialPort;
        /// <summary>
        /// Result of the last discovery; the code indexes it with a 1-based device number minus
        /// one.
        /// </summary>
        public BluetoothDeviceInfo[] devices;
        /// <summary>
        /// Set true by LookForDisconnect when the link ends, and back to false once ListenForDevice
        /// accepts the device again.
        /// </summary>
        public bool outofrange = false;
        /// <summary>
        /// Loop flag for monitor, where true stops it. ListenForDevice clears it before starting a
        /// new monitor, so the order of those two steps matters.
        /// </summary>
        public bool closethreads = false;
        /// <summary>
        /// Set when the device sends AT+CHUP; button2_Click reads it to stop ringing early and
        /// clears it before and after a test call.
        /// </summary>
        public bool hangup = false;
        public RegistryKey HKLM = Registry.LocalMachine;
        BluetoothClient bluetoothClient;


        public class store
        {
            public string address;
            public string name;
            public int i;
        }

        public Form1()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, so the output box exists by the time the
            // handler writes to it.
            _incomingCall.Changed += new ChangeEventHandler(_incomingCall_Changed);
        }

        /// <summary>
        /// Keeps every character except the four separators, so "(12) 3-4" becomes "1234"; anything
        /// else, such as a leading +, passes through unchanged.
        /// </summary>
        private string StripChars(string str)
        {
            //remove parenthesis, dashes and spaces
            char[] ch = str.ToCharArray();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < (str.Length); i++)
            {
                if ((ch[i] == '(') || (ch[i] == ')') || (ch[i] == '-') || (ch[i] == ' '))
                    continue;
                else
                    sb.Append(ch[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs on a background thread started by ListenForDevice and answers each read from the
        /// device with an AT reply until closethreads is set. UI updates go through Invoke or
        /// BeginInvoke because this is not the UI thread.
        /// </summary>
        private void monitor()
        {


            byte[] buf = new byte[100];
            int e = 0;

            while (!closethreads)
            {

                // Checks Available instead of blocking in Receive, so the loop spins without
                // sleeping while nothing is waiting.
                if (client.Client.Available > 0)
                {
                    if (debug)
                    {
                        this.Invoke(new ThreadStart(delegate() { output2.Text += "data ready\r\n"; }));
                    }

                    // One Receive is treated as one command; ByteToString keeps only the text
                    // before the first CR or LF, so "AT+CHUP\r\n" is matched as "AT+CHUP".
                    int count = client.Client.Receive(buf);
                    string line = ByteToString(buf);
                    // BeginInvoke lets this thread carry on without waiting for the UI to append
                    // the line.
                    this.BeginInvoke(new ThreadStart(delegate() { output2.Text += line + "\r\n"; }));

                    DateTime d;
                    d = DateTime.Now;
                    // Current phone time in +CCLK form, built again for each read. Fields are not
                    // zero-padded, so 9:05:07 gives "9:5:7".
                    string str = "+CCLK=\"" + d.Year
                                  + "/" + d.Month
                                  + "/" + d.Day + ","
                                  + d.Hour + ":"
                                  + d.Minute + ":"
                                  + d.Second + "\"\r\n";

                    // Every branch, the default included, sends at least an OK, so the device gets
                    // a reply to any command, known or not.
                    switch (ByteToString(buf))
                    {
                        case "AT*SEMP=1":
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) { this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; })); }
                            break;

                        case "AT*SEMP=2":
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                            break;

                        case "AT*SEMP=5":
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                            break;

                        // The time line goes out first and OK second, each as its own Send.
                        case "AT+CCLK?":
                            client.Client.Send(StringToByte("\r\n" + str));
                            if (debug)
                            {
                                this.Invoke(new ThreadStart(delegate() { output2.Text += "  " + str; }));
                            }
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                            break;

                        case "AT+CSIL?":
                            // Answers the query with a fixed value of 0; the two set commands
                            // below are only acknowledged.
                            client.Client.Send(StringToByte("\r\n+CSIL: 0\r\n"));
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  +CSIL: 0\r\n OK\r\n"; }));
                            break;

                        case "AT+CSIL=1":
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                            break;

                        case "AT+CSIL=0":
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                            break;

                        case "AT+CHUP":
                            // Seen by button2_Click's ring wait, which checks hangup on each pass.
                            hangup = true;
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                            break;

                        default:
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                            break;
                    }

                    e++;
                }
            }

        }

        /// <summary>
        /// Raised when the incoming caller number changes. While the phone reports an incoming
        /// call, it sends RING plus a +CLIP line with the caller's number and name every 6 seconds,
        /// then closes the call-setup indicator once ringing ends. The handler does not return
        /// until the call stops ringing.
        /// </summary>
        private void _incomingCall_Changed(object sender, ChangeEventArgs args)
        {
            string num, name;
            // No watch has connected yet, so there is no link to ring on.
            if (!client.Connected) return;
            // The number is null once a call ends, and for a withheld number.
            num = StripChars(SystemState.PhoneIncomingCallerNumber ?? "");
            // A null name ends up as an empty quoted field below, since concatenating null adds
            // nothing.
            name = SystemState.PhoneIncomingCallerName;

            // Indicator 2 is the second entry in the +CIND=? list sent during ListenForDevice,
            // callsetup, so this marks a call as being set up.
            client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
            if (debug) output2.Text += "+CIEV: 2,1\r\n";

            // PhoneIncomingCall is checked once per round, so ringing can go on up to 6 seconds
            // after the call stops.
            while (SystemState.PhoneIncomingCall)
            {
                DateTime d = DateTime.Now;

                if (debug) output2.Text += "Incoming call: " + num + " " + name + "\r\n";
                client.Client.Send(StringToByte("\r\nRING\r\n"));
                if (debug) output2.Text += "RING\r\n";
                // Caller id line with the stripped number, a fixed type of 129 and the name, each
                // quoted.
                client.Client.Send(StringToByte("\r\n+CLIP: \"" + num + "\", 129, \"" + name + "\"\r\n"));
                if (debug) output2.Text += "+CLIP: \"" + num + "\", 129, \"" + name + "\"\r\n";

                d = DateTime.Now;
                // Seconds since midnight; at 10:00:00 start is 36000 and end 36006, and the inner
                // loop spins until the clock reaches end.
                int start = 3600 * (d.Hour) + 60 * (d.Minute) + d.Second;
                int end = start + 6;
                int cur = start;

                while (cur < end)
                {
                    d = DateTime.Now;
                    cur = 3600 * (d.Hour) + 60 * (d.Minute) + d.Second;
                    // The clock passed midnight, so cur restarted near 0. Without this break, the
                    // wait could last almost a full day.
                    if (cur < start)
                    {
                        if (debug) output2.Text += "break\r\n";
                        break;
                    }
                }
            }

            // Sets callsetup back to 0 once the phone no longer reports an incoming call.
            client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
            if (debug) output2.Text += "+CIEV: 2,0\r\n";

        }

        /// <summary>
        /// Setting closethreads first lets the monitor loop end.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            closethreads = true;
            Application.Exit();
        }

        /// <summary>
        /// Runs a discovery on the UI thread, lists the results numbered from 1 and binds them to
        /// the combo box so the user can pick one for ConnectDevice.
        /// </summary>
        private void DiscoverDevices()
        {
            int i;
            i = 0;

                output2.Text += "Discovering Devices:\r\n";

                Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // Asks for up to 20 devices, including authenticated, remembered and unknown ones;
                // the call blocks while the radio searches.
                devices = client.DiscoverDevices(20, true, true, true);
                if (devices.Length != 0)
                {
                    for (i = 0; i < (devices.Length); i++)
                    {
                        // Numbered from 1 to match the 1-based device number used by ConnectDevice
                        // and the selection box.
                        output2.Text += (i + 1).ToString() + ":  " + devices[i].DeviceName + "  " + devices[i].DeviceAddress.ToString() + "\r\n";
                    }
                    // Caps the selection box at the count, so with 3 devices it ranges from 1 to
                    // 3.
                    selection.Maximum = devices.Length;
                    selection.Enabled = true;
                    button1.Enabled = true;
                }
                else
                {
                    output2.Text += "no devices found\r\n";
                    selection.Enabled = false;
                    button1.Enabled = false;
                }
                output2.Text += "Finished discovering devices.\r\n\r\n";
            

            // Binds even an empty result, replacing any earlier list. The combo box shows each
            // DeviceName, and its SelectedValue is the DeviceAddress that ConnectDevice casts to a
            // BluetoothAddress.
            comboBox1.DataSource = devices;
            comboBox1.DisplayMember = "DeviceName";
            comboBox1.ValueMember = "DeviceAddress";
            comboBox1.Focus();

            Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// num is 1-based, so device 1 is devices[0]. Stores the chosen device's address and name
        /// under HKLM\software\btWatch\Device, pairs with PIN 0000 when the device is not yet
        /// authenticated, and then blocks in ListenForDevice until that device connects back. In
        /// the pairing branch it listens only if PairRequest succeeds.
        /// </summary>
        private void ConnectDevice(int num)
        {
            int i = num - 1;

            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            //pin authentication
            bluetoothClient = new BluetoothClient();
            // Sets PIN 0000 for the address picked in the combo box, which is the same device as
            // devices[i] because button1_Click derives num from the combo's index.
            bluetoothClient.SetPin((BluetoothAddress)comboBox1.SelectedValue, "0000");


            // Creates the parent key and then the Device key if either is missing, so the SetValue
            // calls below have a key to write to.
            if (HKLM.OpenSubKey("software\\btWatch") == null)
            {
                if (debug) output2.Text += "Creating HKLM\\Software\\btWatch\r\n";
                HKLM.CreateSubKey("software\\btWatch");
            }
            if (HKLM.OpenSubKey("software\\btWatch\\Device") == null)
            {
                if (debug) output2.Text += "Creating HKLM\\Software\\btWatch\\Device\r\n";
                HKLM.CreateSubKey("software\\btWatch\\Device");
            }


            if (debug) output2.Text += "Creating Address = " + devices[i].DeviceAddress + "\r\n";
            // ListenForDevice compares each connecting device's address with this stored string,
            // so this value decides which device is admitted later.
            HKLM.CreateSubKey("software\\btWatch\\Device").SetValue("Address", devices[i].DeviceAddress.ToString(), RegistryValueKind.String);

            if (debug) output2.Text += "Creating Name = " + devices[i].DeviceName + "\r\n";
            HKLM.CreateSubKey("software\\btWatch\\Device").SetValue("Name", devices[i].DeviceName, RegistryValueKind.String);

            if (debug)
            {
                output2.Text += "Name: " + Registry.GetValue("HKEY_LOCAL_MACHINE\\software\\btWatch\\Device", "Name", " ") +
                                "\r\n" +
                                "Address: " + Registry.GetValue("HKEY_LOCAL_MACHINE\\software\\btWatch\\Device", "Address", " ") +
                                "\r\n";
            }

            if (!devices[i].Authenticated)
            {
                output2.Text += "Connecting to " + devices[i].DeviceName + "\r\n";
                output2.Text += "Initiating Pairing: \r\n";
                // Pairs with the same PIN set above; on failure nothing listens and the method
                // goes on to the address steps below.
                if (BluetoothSecurity.PairRequest(devices[i].DeviceAddress, "0000"))
                {
                    output2.Text += "Pairing Successfull\r\n";
                    ListenForDevice(num);
                }
                else
                {
                    output2.Text += "Pairing Failed\r\n";
                }
                Guid[] ser = devices[i].InstalledServices;
            }
            else
            {
                output2.Text += "Already Paired! \r\n";
                ListenForDevice(num);
                // Runs after ListenForDevice has returned, so only once the device has connected;
                // the serial port objects are opened and then released at once.
                BluetoothSerialPort bluetoothSerialPort = OpenSerialPort(num);
                SerialPort sp = new SerialPort(bluetoothSerialPort.PortName);
                sp.DataReceived += new SerialDataReceivedEventHandler(sp_DataReceived);
                sp.Dispose();
                bluetoothSerialPort.Close();

            }



            BluetoothAddress ra = devices[i].DeviceAddress;
            String str = ra.ToString();
            byte[] buf = ra.ToByteArray();
            byte[] buf2 = new byte[6];

            for (int x = 0; x < 6; x++)
            {
                // Reverses the 6 address bytes: buf2[0] is buf[5] and buf2[5] is buf[0].
                buf2[x] = buf[(6 - x) - 1];
            }
            String str3 = ByteToString(buf2);
            // Built from the reversed bytes; the PIN below is set for this address.
            BluetoothAddress ba = new BluetoothAddress(buf2);
            if (debug) output2.Text += str + " " + str3 + "\r\n";
            if (debug) output2.Text += "\r\nAdd NAP: " + ba.ToString() + " Add SAP: " + ra.Sap.ToString() + "\r\n";

            BluetoothEndPoint ourEndPt = new BluetoothEndPoint(devices[i].DeviceAddress, spp);

            BluetoothClient cli = new BluetoothClient();
            cli.SetPin(ba, "0000");

            Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        private void sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// num is 1-based. Creates a serial-port client to the device on the serial-port service
        /// (spp).
        /// </summary>
        private BluetoothSerialPort OpenSerialPort(int num)
        {
            // Same 1-based numbering as ConnectDevice.
            int i = num - 1;

            // A server on the serial-port service is created and closed before the client is made;
            // only the client is returned.
            BluetoothSerialPort server = BluetoothSerialPort.CreateServer(spp);

            BluetoothEndPoint ourEndPt = new BluetoothEndPoint(devices[i].DeviceAddress, spp);

            server.Close();
            BluetoothSerialPort bluetoothSerialPort = BluetoothSerialPort.CreateClient(ourEndPt);
            return bluetoothSerialPort;
        }

        /// <summary>
        /// Loops until the client reports data or one Receive returns bytes, then returns without
        /// keeping what was read.
        /// </summary>
        private void ListenForCommands()
        {
            byte[] buf = new byte[100];

            while (true)
            {
                if (client.Available > 0)
                {
                    return;
                }
                if (client.Client.Receive(buf) > 0)
                {
                    return;
                }

            }

        }

        /// <summary>
        /// Blocks the calling thread, which is the UI thread both from the menu and via Invoke from
        /// LookForDisconnect, until the device whose address is stored in the registry connects on
        /// the serial-port service. It then answers up to 10 opening commands, rings once, makes
        /// the connection the shared client and starts the monitor and disconnect threads. num is
        /// not read.
        /// </summary>
        private void ListenForDevice(int num)
        {
            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            bool connected = false;
            BluetoothListener listener = new BluetoothListener(spp);
            output2.Text += "Waiting for device to connect...\r\n";
            listener.Start();
            // Incoming links are accepted without requiring authentication.
            listener.Authenticate = false;

            while (!connected)
            {
                if (listener.Pending())
                {
                    if (debug) output2.Text += "pending...";
                }
                // Blocks until a device connects; Pending above only logs and does not gate this
                // call.
                BluetoothClient conn = listener.AcceptBluetoothClient();
                NetworkStream peer = conn.GetStream();
                byte[] buf = new byte[100];


                if (!conn.Connected)
                {
                    if (debug) output2.Text += "Sucessfully Connected!!\r\n";
                }
                else
                {
                    if (debug) output2.Text += "Already Connected!!\r\n";
                    listener.Stop();
                    BluetoothEndPoint ep = (BluetoothEndPoint)conn.Client.RemoteEndPoint;
                    output2.Text += ("client: " + ep.Address + "\r\n");
                    // Compared as strings with the Address value written by ConnectDevice; a
                    // mismatch closes this connection and restarts the listener for the next one.
                    if (ep.Address.ToString() != Registry.GetValue("HKEY_LOCAL_MACHINE\\software\\btWatch\\Device", "Address", " ").ToString())
                    {
                        output2.Text += "Wrong Device!!!\r\n";
                        output2.Text += "Checking next device.\r\n";
                        conn.Close();
                        listener.Start();
                    }
                    else
                    {
                        // Ends the accept loop once this pass completes.
                        connected = true;
                                DateTime d;
                                d = DateTime.Now;
                                string ok = "ok\r\n";
                                byte[] okbuf = new byte[ok.ToCharArray().Length];
                                int k = 0;

                                //For loop to convert ascii values.
                                foreach (char c in ok.ToCharArray())
                                {
                                    //convert char to a byte
                                    okbuf[k] = (byte)c;
                                    k++;
                                }

                                // Allocate a byte array, and copy the string into it.

                                string str = "+CCLK=\"" + d.Year
                                              + "/" + d.Month
                                              + "/" + d.Day + ","
                                              + d.Hour + ":"
                                              + d.Minute + ":"
                                              + d.Second + "\"\r\n";
                                byte[] clkbuf = new byte[str.ToCharArray().Length];
                                int j = 0;
                                foreach (char c in str.ToCharArray())
                                {
                                    //convert char to a byte
                                    clkbuf[j] = (byte)c;
                                    j++;
                                }
                                BluetoothEndPoint newep = new BluetoothEndPoint(BluetoothRadio.PrimaryRadio.LocalAddress, spp);

                                int z = 0;
                                // Up to 10 reads are answered, with one reply per Receive. The
                                // loop ends early once the watch sends nothing for 3 seconds. If
                                // it sends more, the rest are left for monitor.
                                while (z < 10 && conn.Client.Poll(3000000, SelectMode.SelectRead))
                                {
                                    // Poll has waited up to 3,000,000 microseconds, that is 3
                                    // seconds, and returned true, so data is ready or the link has
                                    // closed.
                                    int count = conn.Client.Receive(buf);
                                    // The byte count is logged even with debug off.
                                    output2.Text += (count + " ");
                                    if (debug) output2.Text += ByteToString(buf);
                                    if (debug) output2.Text += "\r\n";

                                    // Same matching as monitor: only the text before the first CR
                                    // or LF counts, and unknown commands still get OK.
                                    switch (ByteToString(buf))
                                    {
                                        case "AT*SEAM=\"MBW-100\",13":
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT*SEAUDIO=0,0":
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT+CIND=?":
                                            // Declares the indicators in the order message,
                                            // callsetup, call, so +CIEV index 1 is message and
                                            // index 2 is callsetup, which the call and SMS code
                                            // relies on.
                                            conn.Client.Send(StringToByte("\r\n+CIND: (\"message\",(0-1)), (\"callsetup\",(0-3)), (\"call\",(0-1))\r\n"));
                                            if (debug) output2.Text += "  +CIND: (\"message\",(0-1)), (\"call\",(0-1)), (\"callsetup\",(0-3))\r\n";
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT+CIND?":
                                            // Reports all three indicators as 0.
                                            conn.Client.Send(StringToByte("\r\n+CIND: 0,0,0\r\n"));
                                            if (debug) output2.Text += "  +CIND: 0,0\r\n";
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT+CMER=3,0,0,1":
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT+CCWA=1":
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT+CLIP=1":
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT+GCLIP=1":
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT+CSCS=\"UTF-8\"":
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        case "AT+CCLK?":
                                            // Sends the time captured when the device was
                                            // accepted, not when the query arrives.
                                            conn.Client.Send(StringToByte("\r\n" + str));
                                            output2.Text += "Setting time and date on watch\r\n";
                                            if (debug)
                                            {
                                                output2.Text += "  " + str;
                                            }
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;

                                        default:
                                            conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                            if (debug) output2.Text += "  OK\r\n";
                                            break;
                                    }

                                    z++;
                                }

                                string str2 = "RING\r\n";
                                byte[] RingBuf = new byte[str2.ToCharArray().Length];
                                j = 0;
                                foreach (char c2 in str2.ToCharArray())
                                {
                                    //convert char to a byte
                                    RingBuf[j] = (byte)c2;
                                    j++;
                                }

                                // One RING right after the opening exchange.
                                conn.Client.Send(StringToByte("\r\nRING\r\n"));
                                if (debug) output2.Text += "RING\r\n";
                                // From here the shared client is this connection; the threads
                                // below and the call handlers use it.
                                client = conn;

                    }
                }
            }

            if (debug) output2.Text += "stop listening\r\n";
            call.Enabled = true;
            sms.Enabled = true;
            Cursor.Current = System.Windows.Forms.Cursors.Default;
            outofrange = false;
            // Must be false before monitor starts, since LookForDisconnect left it true to stop
            // the previous monitor.
            closethreads = false;
            // The monitor answers the watch from here on; LookForDisconnect waits for the link to
            // close, leaving the watch's data to the monitor.
            Thread t = new Thread(new ThreadStart(delegate() { LookForDisconnect(client); }));
            // Background threads, so they do not keep the process alive after Application.Exit.
            t.IsBackground = true;
            t.Start();
            Thread t2 = new Thread(new ThreadStart(monitor));
            t2.IsBackground = true;
            t2.Start();

        }


        /// <summary>
        /// Blocks peeking at the next byte, which it leaves for monitor, until the link reports end
        /// of data. It then flags outofrange, stops monitor and goes back to the UI thread to wait
        /// for the device to reconnect. The argument is cast, but client is the connection
        /// actually watched.
        /// </summary>
        private void LookForDisconnect(object connection)
        {
            BluetoothClient conn = (BluetoothClient)connection;
            NetworkStream peer = client.GetStream();
            Socket p = client.Client;
            byte[] buf = new byte[100];

            // Peek leaves the byte unread for monitor. Receive returns 0 only when the device
            // closes the link, and returns at once while unread data waits, so the loop spins
            // until then.
            while (p.Receive(buf, 0, 1, SocketFlags.Peek) > 0)
            {

            }
            peer.Close();
            outofrange = true;
            // Stops monitor before ListenForDevice clears the flag again for the next link.
            closethreads = true;
            // Invoke runs ListenForDevice on the UI thread and this thread waits until it returns,
            // which is after the device reconnects and the new threads start.
            this.Invoke(new ListenForDeviceCallback(ListenForDevice), 1);
            return;
        }

        /// <summary>
        /// Busy-waits for the given number of seconds, passed as a boxed int, then shows an alert.
        /// It uses the same seconds-of-day count as the ring waits: with 5 at 23:59:58, start is
        /// 86398 and end 86403, and the wait ends early at midnight when cur drops below start.
        /// </summary>
        private void MonitorConnection(object seconds)
        {
            BluetoothClient conn = client;

            DateTime d = DateTime.Now;
            int start = 3600 * (d.Hour) + 60 * (d.Minute) + d.Second;
            int end = start + (int)seconds;
            int cur = start;

            while (cur < end)
            {
                d = DateTime.Now;
                cur = 3600 * (d.Hour) + 60 * (d.Minute) + d.Second;
                if (cur < start)
                {
                    if (debug) output2.Text += "break\r\n";
                    break;
                }
            }
            MessageBox.Show("done", "alert");
        }

        /// <summary>
        /// Turns received bytes into text one byte per char, stopping at the first CR (13) or LF
        /// (10), so "AT+CCLK?\r\n" gives "AT+CCLK?" and a buffer starting with CR gives an empty
        /// string. With no line end, the whole buffer becomes text, trailing zero bytes included.
        /// </summary>
        private string ByteToString(byte[] buf)
        {
            int i = 0;
            StringBuilder sb = new StringBuilder();
            char[] text = new char[buf.Length];

            while (i < buf.Length)
            {
                if (buf[i] == 13)
                {
                    break;
                }
                if (buf[i] == 10)
                {
                    break;
                }
                text[i] = (char)buf[i];
                i++;
            }

            int k = 0;
            while (k < i)
            {
                sb.Append(text[k]);
                k++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Narrows each char to one byte by keeping its low 8 bits, so ASCII text maps byte for
        /// byte; the result always has the same length as the string.
        /// </summary>
        private byte[] StringToByte(String str)
        {
            //convert to bytes
            byte[] buf = new byte[str.ToCharArray().Length];
            int i = 0;

            foreach (char ch in str.ToCharArray())
            {
                //convert char to a byte
                buf[i] = (byte)ch;
                i++;
            }

            return buf;
        }

        /// <summary>
        /// Clicking the Menu item itself also runs discovery, just as Discover Devices does.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            DiscoverDevices();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Converts the zero-based combo index to the 1-based number ConnectDevice expects.
            ConnectDevice(comboBox1.SelectedIndex + 1);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
        }

        private void menuItem3_Click(object sender, EventArgs e)
        {
            DiscoverDevices();
        }

        /// <summary>
        /// Waits for the device already stored in the registry, without discovering or pairing
        /// again.
        /// </summary>
        private void menuItem4_Click(object sender, EventArgs e)
        {
            ListenForDevice(1);
        }

        /// <summary>
        /// Simulates an incoming call on the UI thread. It raises callsetup, then runs up to three
        /// rounds of RING and a fixed +CLIP, each followed by a 6 second wait that ends early if
        /// the device hangs up, and finally clears callsetup. Commands sent between rings are
        /// answered here as in monitor; the monitor thread reads the same socket, so each command
        /// goes to whichever reader takes it first.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        { 
            output2.Text += "Sending Test Call\r\n";
            client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
            if (debug) output2.Text += "+CIEV: 2,1\r\n";

            DateTime d = DateTime.Now;
            // Cleared so an AT+CHUP from an earlier call does not end this one at once.
            hangup = false;

            // Three rounds; once hangup is set, later rounds only log its value.
            for (int i = 0; i < 3; i++)
            {
                if (!hangup)
                {


                    // Drains and answers whatever the device has sent before the next RING.
                    while (client.Client.Available > 0)
                    {
                        if (debug)
                        {
                            this.Invoke(new ThreadStart(delegate() { output2.Text += "data ready\r\n"; }));
                        }

                        byte[] buf = new byte[100];
                        int num = client.Client.Receive(buf);

                        string str;

                        // Uses d from the start of the handler on the first round and from the
                        // last ring wait afterwards, not the time of the query.
                        str = "+CCLK=\"" + d.Year
                                      + "/" + d.Month
                                      + "/" + d.Day + ","
                                      + d.Hour + ":"
                                      + d.Minute + ":"
                                      + d.Second + "\"\r\n";

                        this.Invoke(new ThreadStart(delegate() { output2.Text += ByteToString(buf) + "\r\n"; }));

                        switch (ByteToString(buf))
                        {
                            case "AT*SEMP=1":
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                                break;

                            case "AT*SEMP=2":
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                                break;

                            case "AT*SEMP=5":
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                                break;

                            case "AT+CCLK?":
                                client.Client.Send(StringToByte("\r\n" + str));
                                if (debug)
                                {
                                    this.Invoke(new ThreadStart(delegate() { output2.Text += "  " + str; }));
                                }
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                                break;

                            case "AT+CSIL?":
                                client.Client.Send(StringToByte("\r\n+CSIL: 0\r\n"));
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  +CSIL: 0\r\n OK\r\n"; }));
                                break;

                            case "AT+CSIL=1":
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                                break;

                            case "AT+CSIL=0":
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                                break;

                            case "AT+CHUP":
                                hangup = true;
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                                break;

                            default:
                                client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() { output2.Text += "  OK\r\n"; }));
                                break;
                        }

                    }


                    if (!hangup)
                    {
                        client.Client.Send(StringToByte("\r\nRING\r\n"));
                        if (debug) output2.Text += "RING\r\n";
                        client.Client.Send(StringToByte("\r\n+CLIP: \"" + "5550100" + "\", 129, \"" + "TestCaller" + "\"\r\n"));
                        if (debug) output2.Text += "\r\n+CLIP: \"" + "5550100" + "\", 129, \"" + "TestCaller" + "\"\r\n";
                        d = DateTime.Now;
                        // The same 6 second seconds-of-day wait as in _incomingCall_Changed, which
                        // here also stops when hangup turns true.
                        int start = 3600 * (d.Hour) + 60 * (d.Minute) + d.Second;
                        int end = start + 6;
                        int cur = start;

                        // The monitor sets hangup when the watch sends AT+CHUP during this wait.
                        while (cur < end && !hangup)
                        {
                            d = DateTime.Now;
                            cur = 3600 * (d.Hour) + 60 * (d.Minute) + d.Second;
                            if (cur < start)
                            {
                                if (debug) output2.Text += "break\r\n";
                                break;
                            }
                        }
                    }




                }
                output2.Text += "hangup: " + hangup.ToString() + "\r\n";
            }
                // Clears callsetup whether the call rang out or was hung up.
                client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
            if (debug) output2.Text += "+CIEV: 2,0\r\n";
            // Leaves hangup false for the next test call.
            hangup = false;
        }

        /// <summary>
        /// Sends the message indicator twice as on, a 6 second busy wait, then off, so the UI
        /// thread is held for about 12 seconds.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            output2.Text += "Sending Message Notification\r\n";
            for (int i = 0; i < 2; i++)
            {

                // Indicator 1 is message in the +CIND=? order sent during ListenForDevice.
                client.Client.Send(StringToByte("\r\n+CIEV: 1,1\r\n"));
                if (debug) output2.Text += "+CIEV: 1,1\r\n";
                DateTime d = DateTime.Now;
                int start = 3600 * (d.Hour) + 60 * (d.Minute) + d.Second;
                int end = start + 6;
                int cur = start;
                while(cur<end)
                {
                    d = DateTime.Now;
                    cur = 3600 * (d.Hour) + 60 * (d.Minute) + d.Second;
                    if (cur < start)
                    {
                        if (debug) output2.Text += "break\r\n";
                        break;
                    }
                }
                client.Client.Send(StringToByte("\r\n+CIEV: 1,0\r\n"));
                if (debug) output2.Text += "+CIEV: 1,0\r\n";
            }
        }
    }
}
