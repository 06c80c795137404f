using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace btWatch.Tests
{
    /// <summary>
    /// The watch's side of the link, as the watch stand-in speaks it: its address first, then
    /// AT commands ending in CR. Links stay open to the end of the test unless it closes one,
    /// since the program's monitor waits on them.
    /// </summary>
    public class Watch
    {
        public static readonly string[] SetupCommands = { "AT*SEAM=\"MBW-150\",13", "AT*SEAUDIO=0,0", "AT+CIND=?", "AT+CIND?", "AT+CMER=3,0,0,1", "AT+CCWA=1", "AT+CLIP=1", "AT+GCLIP=1", "AT+CSCS=\"UTF-8\"", "AT*SEMMIR=1", "AT*SEVOL?", "ATE0", "AT+CCLK?" };
        static readonly List<Watch> open = new List<Watch>();

        public Socket Link;
        string pending = "";
        readonly Queue<string> lines = new Queue<string>();

        public static Watch Connect(string address = "0012EE0A1B2C")
        {
            Watch w = new Watch();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (w.Link == null)
            {
                try
                {
                    TcpClient c = new TcpClient("127.0.0.1", 15150);
                    w.Link = c.Client;
                }
                catch (SocketException)
                {
                    Assert.True(DateTime.Now < end, "the phone is not listening");
                    System.Threading.Thread.Sleep(100);
                }
            }
            open.Add(w);
            w.Link.Send(Encoding.ASCII.GetBytes(address + "\r\n"));
            return w;
        }

        public void Send(string command)
        {
            Link.Send(Encoding.ASCII.GetBytes(command + "\r"));
        }

        /// <summary>The phone's next non-empty line, or null when none comes in time or the link closed.</summary>
        public string Line(int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (lines.Count == 0)
            {
                int wait = (int)(end - DateTime.Now).TotalMilliseconds;
                if (wait <= 0 || !Link.Poll(wait * 1000, SelectMode.SelectRead)) return null;
                byte[] buf = new byte[65536];
                int n = Link.Receive(buf);
                if (n == 0) return null;
                string[] parts = (pending + Encoding.GetEncoding(28591).GetString(buf, 0, n)).Split('\n');
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    if (parts[i].Trim('\r') != "") lines.Enqueue(parts[i].Trim('\r'));
                }
                pending = parts[parts.Length - 1];
            }
            return lines.Dequeue();
        }

        /// <summary>Lines up to and with the first that starts with the prefix.</summary>
        public List<string> Until(string prefix, int seconds = 20)
        {
            List<string> lines = new List<string>();
            string line;
            do
            {
                line = Line(seconds);
                Assert.True(line != null, "no " + prefix + " after " + String.Join(" | ", lines));
                lines.Add(line);
            } while (!line.StartsWith(prefix));
            return lines;
        }

        /// <summary>The first line that starts with the prefix.</summary>
        public string Next(string prefix, int seconds = 20)
        {
            List<string> lines = Until(prefix, seconds);
            return lines[lines.Count - 1];
        }

        /// <summary>Sends the setup commands, each after the reply to the last; gives the replies.</summary>
        public List<string> Setup(int answered)
        {
            List<string> replies = new List<string>();
            for (int i = 0; i < answered; i++)
            {
                Send(SetupCommands[i]);
                replies.AddRange(Until("OK"));
            }
            return replies;
        }

        public void Close()
        {
            Link.Close();
        }

        /// <summary>
        /// setup's monitor, once told to stop, ends at its next command: the last watch sends one
        /// and waits for the reply.
        /// </summary>
        public static void StopMonitor()
        {
            if (open.Count == 0) return;
            Watch last = open[open.Count - 1];
            DateTime end = DateTime.Now.AddSeconds(10);
            try
            {
                last.Send("AT+CSIL?");
                string line = "";
                while (line != "+CSIL: 0" && DateTime.Now < end)
                {
                    line = last.Line((int)Math.Ceiling((end - DateTime.Now).TotalSeconds));
                    if (line == null) return;
                }
                last.Line((int)Math.Ceiling((end - DateTime.Now).TotalSeconds));
            }
            catch (SocketException)
            {
            }
        }

        public static void CloseAll()
        {
            foreach (Watch watch in open) watch.Close();
            open.Clear();
        }
    }
}
