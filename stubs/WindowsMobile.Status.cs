// Stand-in for Microsoft.WindowsMobile.Status, the phone's State and Notifications Broker.
// Values come from the phone folder (StandIn.PhoneFolder): state.txt, sms.txt, mail/ and
// appointments.txt. An instance polls its property on the thread that created it and raises
// Changed there, as the phone raises it on the UI thread.
using System;
using System.Windows.Forms;
using MAPIdotnet;
using Microsoft.WindowsMobile.PocketOutlook;
using StandIn;

namespace Microsoft.WindowsMobile.Status
{
    public enum SystemProperty
    {
        PhoneIncomingCallerNumber,
        MessagingSmsUnread,
        MessagingTotalEmailUnread,
        CalendarNextAppointmentTime,
        MediaPlayerCurrentTrack
    }

    public enum BatteryLevel { VeryLow, Low, Medium, High, VeryHigh }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public class ChangeEventArgs : EventArgs
    {
        public readonly object NewValue;

        public ChangeEventArgs(object newValue)
        {
            NewValue = newValue;
        }
    }

    public class SystemState
    {
        private readonly SystemProperty property;
        private readonly Timer poll = new Timer();
        private object last;

        public event ChangeEventHandler Changed;

        public SystemState(SystemProperty property)
        {
            this.property = property;
            last = CurrentValue;
            poll.Interval = 250;
            poll.Tick += new EventHandler(poll_Tick);
            poll.Enabled = true;
        }

        private void poll_Tick(object sender, EventArgs e)
        {
            object value = CurrentValue;
            if (Object.Equals(value, last)) return;
            last = value;
            if (Changed != null) Changed(this, new ChangeEventArgs(value));
        }

        public object CurrentValue
        {
            get
            {
                switch (property)
                {
                    case SystemProperty.PhoneIncomingCallerNumber: return PhoneIncomingCallerNumber;
                    case SystemProperty.MessagingSmsUnread: return MessagingSmsUnread;
                    case SystemProperty.MessagingTotalEmailUnread: return MessagingTotalEmailUnread;
                    case SystemProperty.CalendarNextAppointmentTime: return CalendarNextAppointmentTime;
                    default: return MediaPlayerCurrentTrack;
                }
            }
        }

        public static bool PhoneIncomingCall { get { return PhoneFolder.StateInt("PhoneIncomingCall") != 0; } }
        public static string PhoneIncomingCallerNumber { get { return PhoneFolder.State("PhoneIncomingCallerNumber"); } }
        public static string PhoneIncomingCallerName { get { return PhoneFolder.State("PhoneIncomingCallerName"); } }
        public static int PhoneMissedCalls { get { return PhoneFolder.StateInt("PhoneMissedCalls"); } }
        public static int PhoneSignalStrength { get { return PhoneFolder.StateInt("PhoneSignalStrength"); } }
        public static bool HeadsetPresent { get { return PhoneFolder.StateInt("HeadsetPresent") != 0; } }
        public static bool CarKitPresent { get { return PhoneFolder.StateInt("CarKitPresent") != 0; } }
        public static int MessagingVoiceMailTotalUnread { get { return PhoneFolder.StateInt("MessagingVoiceMailTotalUnread"); } }
        public static string MediaPlayerTrackArtist { get { return PhoneFolder.State("MediaPlayerTrackArtist"); } }
        public static string MediaPlayerTrackTitle { get { return PhoneFolder.State("MediaPlayerTrackTitle"); } }
        public static string MediaPlayerCurrentTrack { get { return MediaPlayerTrackArtist + " - " + MediaPlayerTrackTitle; } }

        public static BatteryLevel PowerBatteryStrength
        {
            get
            {
                // A missing value reads as VeryHigh; the library reports the battery's actual
                // level.
                string level = PhoneFolder.State("PowerBatteryStrength");
                return String.IsNullOrEmpty(level) ? BatteryLevel.VeryHigh : (BatteryLevel)Enum.Parse(typeof(BatteryLevel), level);
            }
        }

        /// <summary>Every line of sms.txt is an unread message.</summary>
        public static int MessagingSmsUnread { get { return PhoneFolder.Lines("sms.txt").Length; } }

        /// <summary>Every message in the mail stores is unread.</summary>
        public static int MessagingTotalEmailUnread
        {
            get
            {
                int unread = 0;
                foreach (IMAPIMsgStore store in new MAPI().MesssageStores)
                {
                    unread += store.ReceiveFolder.NumSubItems;
                }
                return unread;
            }
        }

        public static DateTime CalendarNextAppointmentTime
        {
            get
            {
                foreach (Appointment appt in new OutlookSession().Appointments.Items.List)
                {
                    if (appt.Start > DateTime.Now) return appt.Start;
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>Today's all-day event, or null.</summary>
        public static Appointment CalendarEvent
        {
            get
            {
                foreach (Appointment appt in new OutlookSession().Appointments.Items.List)
                {
                    if (appt.AllDayEvent && appt.Start.Date <= DateTime.Today && appt.End.Date >= DateTime.Today) return appt;
                }
                return null;
            }
        }
    }
}
