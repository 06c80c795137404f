// Stand-in for Microsoft.WindowsMobile.PocketOutlook and its MessageInterception, the phone's
// PIM data and SMS inbox, read from the phone folder (StandIn.PhoneFolder):
// tasks.txt (subject|importance|due date or empty|1 when complete),
// appointments.txt (start|end|subject|1 when all day|recurrence type|pattern start|pattern end),
// sms.txt (from address|from name|body; a line added is an SMS arriving) and mail/ (accounts).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using StandIn;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public enum Importance { Low, Normal, High }

    public enum RecurrenceType { NoRecurrence, Daily, Weekly, Monthly, MonthByNumber, Yearly, YearByNumber }

    public class OutlookSession
    {
        public TaskFolder Tasks { get { return new TaskFolder(); } }
        public AppointmentFolder Appointments { get { return new AppointmentFolder(); } }
        public EmailAccountCollection EmailAccounts { get { return new EmailAccountCollection(); } }

        /// <summary>The session holds nothing open here: the phone folder is read afresh each time.</summary>
        public void Dispose()
        {
        }
    }

    public class Task
    {
        public string Subject;
        public Importance Importance;
        public DateTime DueDate;
        public bool Complete;
    }

    public class TaskFolder
    {
        /// <summary>
        /// Each read parses tasks.txt afresh into new objects, so changes to a returned Task are
        /// not kept; the library's items are live and can be saved with Update.
        /// </summary>
        public TaskCollection Items
        {
            get
            {
                TaskCollection items = new TaskCollection();
                foreach (string line in PhoneFolder.Lines("tasks.txt"))
                {
                    string[] f = (line + "|||").Split('|');
                    Task task = new Task();
                    task.Subject = f[0];
                    task.Importance = f[1] == "" ? Importance.Normal : (Importance)Enum.Parse(typeof(Importance), f[1]);
                    task.DueDate = f[2] == "" ? new DateTime(4501, 1, 1) : DateTime.Parse(f[2]);
                    task.Complete = f[3] == "1";
                    items.List.Add(task);
                }
                return items;
            }
        }
    }

    public class TaskCollection
    {
        internal readonly List<Task> List = new List<Task>();

        public TaskCollectionEnumerator GetEnumerator()
        {
            return new TaskCollectionEnumerator(List);
        }

        public class TaskCollectionEnumerator
        {
            private readonly List<Task> list;
            private int index = -1;

            internal TaskCollectionEnumerator(List<Task> list)
            {
                this.list = list;
            }

            public Task Current { get { return list[index]; } }

            public bool MoveNext()
            {
                return ++index < list.Count;
            }
        }
    }

    public class AppointmentRecurrence
    {
        public RecurrenceType RecurrenceType;
        public DateTime PatternStartDate;
        public DateTime PatternEndDate;
    }

    public class Appointment
    {
        public string Subject;
        public DateTime Start;
        public DateTime End;
        public bool AllDayEvent;
        public AppointmentRecurrence RecurrencePattern = new AppointmentRecurrence();

        public bool IsRecurring { get { return RecurrencePattern.RecurrenceType != RecurrenceType.NoRecurrence; } }
    }

    public class AppointmentFolder
    {
        /// <summary>A time without a date means today; the items come in start order.</summary>
        public AppointmentCollection Items
        {
            get
            {
                AppointmentCollection items = new AppointmentCollection();
                foreach (string line in PhoneFolder.Lines("appointments.txt"))
                {
                    string[] f = (line + "||||||").Split('|');
                    Appointment appt = new Appointment();
                    appt.Start = DateTime.Parse(f[0]);
                    appt.End = DateTime.Parse(f[1]);
                    appt.Subject = f[2];
                    appt.AllDayEvent = f[3] == "1";
                    if (f[4] != "") appt.RecurrencePattern.RecurrenceType = (RecurrenceType)Enum.Parse(typeof(RecurrenceType), f[4]);
                    appt.RecurrencePattern.PatternStartDate = f[5] == "" ? appt.Start.Date : DateTime.Parse(f[5]);
                    appt.RecurrencePattern.PatternEndDate = f[6] == "" ? appt.End.Date : DateTime.Parse(f[6]);
                    items.List.Add(appt);
                }
                items.List.Sort(delegate(Appointment a, Appointment b) { return a.Start.CompareTo(b.Start); });
                return items;
            }
        }
    }

    public class AppointmentCollection
    {
        internal readonly List<Appointment> List = new List<Appointment>();

        public AppointmentCollectionEnumerator GetEnumerator()
        {
            return new AppointmentCollectionEnumerator(List);
        }

        public class AppointmentCollectionEnumerator
        {
            private readonly List<Appointment> list;
            private int index = -1;

            internal AppointmentCollectionEnumerator(List<Appointment> list)
            {
                this.list = list;
            }

            public Appointment Current { get { return list[index]; } }

            public bool MoveNext()
            {
                return ++index < list.Count;
            }
        }
    }

    public class EmailAccount
    {
        public readonly string Name;

        internal EmailAccount(string name)
        {
            Name = name;
        }
    }

    public class EmailAccountCollection
    {
        public EmailAccount this[int index]
        {
            get { return new EmailAccount(PhoneFolder.MailAccounts()[index]); }
        }
    }

    public class Recipient
    {
        public string Address;
        public string Name;
    }

    public class Message
    {
        public Recipient From = new Recipient();
    }

    /// <summary>
    /// Adds nothing to Message here; the library's EmailMessage also carries subject, body and
    /// recipients.
    /// </summary>
    public class EmailMessage : Message
    {
    }

    public class SmsMessage : Message
    {
        public string Body;
    }
}

namespace Microsoft.WindowsMobile.PocketOutlook.MessageInterception
{
    public enum InterceptionAction { Notify, NotifyAndDelete }

    public enum MessageProperty { MessageClass, Sender, Body }

    public enum MessagePropertyComparisonType { Equal, Contains, StartsWith, EndsWith }

    public delegate void MessageInterceptorEventHandler(object sender, MessageInterceptorEventArgs e);

    public class MessageInterceptorEventArgs : EventArgs
    {
        public readonly Message Message;

        public MessageInterceptorEventArgs(Message message)
        {
            Message = message;
        }
    }

    public class MessageCondition
    {
        public bool CaseSensitive;
        public MessageProperty Property;
        public MessagePropertyComparisonType ComparisonType;
        public string ComparisonValue;
    }

    /// <summary>
    /// Raises MessageReceived, on the thread that created it, for each line added to sms.txt.
    /// </summary>
    public class MessageInterceptor
    {
        private readonly Timer poll = new Timer();
        private int seen;

        /// <summary>
        /// InterceptionAction and MessageCondition are never read here, so every new line raises
        /// MessageReceived and stays in sms.txt. The library filters by the condition and removes
        /// the message for NotifyAndDelete.
        /// </summary>
        public InterceptionAction InterceptionAction;
        public MessageCondition MessageCondition = new MessageCondition();
        public event MessageInterceptorEventHandler MessageReceived;

        public MessageInterceptor()
        {
            seen = PhoneFolder.Lines("sms.txt").Length;
            poll.Interval = 250;
            poll.Tick += new EventHandler(poll_Tick);
            poll.Enabled = true;
        }

        private void poll_Tick(object sender, EventArgs e)
        {
            string[] lines = PhoneFolder.Lines("sms.txt");
            if (lines.Length < seen) seen = lines.Length;
            while (seen < lines.Length)
            {
                string[] f = (lines[seen++] + "||").Split(new char[] { '|' }, 3);
                SmsMessage sms = new SmsMessage();
                sms.From.Address = f[0];
                sms.From.Name = f[1];
                sms.Body = f[2].TrimEnd('|');
                if (MessageReceived != null) MessageReceived(this, new MessageInterceptorEventArgs(sms));
            }
        }
    }
}
