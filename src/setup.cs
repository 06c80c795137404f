/*
 * Runs a Windows Mobile form that pairs with a Bluetooth watch, answers its AT-command handshake
 * over a serial-port-profile link, and then sends it caller ID, SMS, email, media, status, task
 * and appointment screens as hex-encoded bitmap columns. The setup handlers store the chosen
 * device and the options under HKLM\SOFTWARE\btWatch\Device. setup_Load writes default values and
 * builds the glyph table that stringToHexFont uses to render text. ListenForDevice accepts the
 * watch, stores the link in the static client and starts monitor on a background thread; monitor
 * reads the watch's commands and starts the menu, status, task and appointment routines on further
 * threads. Phone, email and media-player change events write to the same client, and the threads
 * coordinate through static flags such as hangup, interrupt, nextMenu and currentState. Most
 * screens are framed by +CIEV: 2,1 and +CIEV: 2,0, with +GCLIP lines of 192 hex digits in between.
 */
namespace btWatch
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using System.Text;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using InTheHand.Net;
    using InTheHand.Net.Bluetooth;
    using InTheHand.Net.Sockets;
    using Microsoft.Win32;
    using System.IO;
    using Microsoft.WindowsMobile.Status;
    using Microsoft.WindowsMobile.Telephony;
    using Microsoft.WindowsMobile.PocketOutlook;
    using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;
    using MAPIdotnet;

   


   public partial class setup : Form
    {
       /// <summary>
       /// Wires the phone, email and media-player change notifications and sets up SMS
       /// interception. InitializeComponent runs first, so the designer's controls such as Welcome
       /// already exist before any handler that writes to them can fire.
       /// </summary>
       public setup()
        {
            InitializeComponent();

            // Use live items
             incomingCall.Changed += new ChangeEventHandler(incomingCall_Changed);
             // Email notifications are driven by changes in the unread email total, but
             // incomingEmail_Changed decides whether to page the watch by comparing item counts in
             // the MAPI receive folder.
             incomingEmail.Changed += new ChangeEventHandler(incomingEmail_Changed);
             // Each track change shows artist and title on the watch through displayTrackInfo,
             // which does nothing until a connection is established.
             WMPtrack.Changed += new ChangeEventHandler(WMPtrack_Changed);

             //Messaging
             nSms = new MessageInterceptor();
             // With Notify, MessageReceived is raised and the message is still delivered. The
             // condition set on the following lines matches any message whose MessageClass
             // contains SMS, ignoring letter case.
             nSms.InterceptionAction = InterceptionAction.Notify;
             nSms.MessageCondition.CaseSensitive = false;
             nSms.MessageCondition.Property = MessageProperty.MessageClass;
             nSms.MessageCondition.ComparisonType = MessagePropertyComparisonType.Contains;
             nSms.MessageCondition.ComparisonValue = "SMS";
             // nSms_MessageReceived casts every matched message to SmsMessage, so the MessageClass
             // condition above has to keep non-SMS items out.
             nSms.MessageReceived += new MessageInterceptorEventHandler(nSms_MessageReceived);
        }




/*******************************
 * Public Data Objects 
 *******************************/

      public string CurVer = "0.1.8";
/*******************************
 * Private Data Objects
 *******************************/
      private static bool debug = false;
      /// <summary>
      /// Toggled by the Monitor Connection menu item. When it is true, monitor echoes each incoming
      /// line to the Welcome box through Invoke, because monitor runs off the UI thread.
      /// </summary>
      private static bool debugInput = false;
      /// <summary>
      /// Every option and the paired device are kept under SOFTWARE\btWatch\Device below this root.
      /// The (int) casts applied to these values throw unless the values are stored as DWords,
      /// which is how setup_Load and SaveOptions_Click write them.
      /// </summary>
      private static RegistryKey HKLM = Registry.LocalMachine;
      /// <summary>
      /// ListenForDevice replaces this with the accepted connection. Every Send in this class goes
      /// through client.Client, so no screen can reach the watch before that assignment has been
      /// made.
      /// </summary>
      private static BluetoothClient client = new BluetoothClient();

      //bluetooth device info
      private static BluetoothDeviceInfo[] devices;
      /// <summary>
      /// The Serial Port service GUID. It is used both by the listener in ListenForDevice and by
      /// the local endpoint built during the handshake.
      /// </summary>
      private Guid spp = BluetoothService.SerialPort;

      //state variables
      private static bool connectionEstablished = false;
      /// <summary>
      /// Set by monitor when a one-byte read returns nothing, meaning the link has closed. While it
      /// is set, monitor skips command parsing.
      /// </summary>
      private static bool outofrange = false;
      /// <summary>
      /// Checked at the top of every pass of monitor's loop. Exit_Click raises it so that loop
      /// ends, and ListenForDevice clears it after a new connection.
      /// </summary>
      private static bool closethreads = false;
      /// <summary>
      /// Raised by monitor on AT+CHUP and by TestCall_Click on the silence and hang-up commands.
      /// The ring and call loops poll it so they can stop early, and they clear it when they
      /// finish.
      /// </summary>
      private static bool hangup = false;
      /// <summary>
      /// Holds the single byte that monitor reads ahead of each Receive. That first character of a
      /// command is joined back onto the rest before the command is matched.
      /// </summary>
      private static string cmdBuf = "";
      /// <summary>
      /// In the shown code only waiting, appointments and menu are ever written to currentState.
      /// monitor compares currentState against appointments and menu to decide what AT+CSIL=1 and
      /// AT+CHUP do.
      /// </summary>
      public enum state {waiting, status, wmp, email, sms, call, tasks, appointments, menu};
      /// <summary>
      /// Stored as an int and read and written from the UI thread, monitor and the worker threads
      /// with no locking. appointments saves and restores it around its own run.
      /// </summary>
      private static int currentState = (int)state.waiting;
      /// <summary>
      /// Set by monitor to cut appointments short. The wait loops in appointments, mainMenu,
      /// ShowBmp_Click and incomingEmail_Changed poll it between frames.
      /// </summary>
      private static bool interrupt = false;
      /// <summary>
      /// Counts AT+CCLK? requests in a row. When it reaches 4, WMPactive flips. Every other named
      /// command in monitor resets it to 0, except AT+CSIL=1.
      /// </summary>
      private static int enableWMP = 0;
      /// <summary>
      /// When true, the watch's AT*SEMP buttons control the media player instead of opening the
      /// status screen or the menu.
      /// </summary>
      private static bool WMPactive = false;
      /// <summary>
      /// The entry selected in mainMenu, from 1 to 4. monitor sets it to 1 before each menu thread
      /// starts, and mainMenu resets it to 1 when it finishes.
      /// </summary>
      private static int menu = 1;
      /// <summary>
      /// Set by monitor on AT+CSIL=1 or AT+CHUP while the menu is shown. mainMenu consumes it to
      /// step to the next entry and restart its 3-second window.
      /// </summary>
      private static bool nextMenu = false;

      //phone id
      private Phone myPhone = new Phone();

      //Outlook
      private OutlookSession outlook = new OutlookSession();

      //windows mobile state
      //incomingCall event
      private SystemState incomingCall = new SystemState(SystemProperty.PhoneIncomingCallerNumber);
      /// <summary>
      /// Only its unread count is read, by the SMS notification code. setup_Load copies the
      /// starting value into unreadSMS, so texts already unread at launch do not page the watch.
      /// </summary>
      private SystemState incomingSMS = new SystemState(SystemProperty.MessagingSmsUnread);
      private SystemState incomingEmail = new SystemState(SystemProperty.MessagingTotalEmailUnread);
      private SystemState appointment = new SystemState(SystemProperty.CalendarNextAppointmentTime);
      /// <summary>
      /// Subscribed in the constructor, so each media-player track change calls displayTrackInfo.
      /// </summary>
      private SystemState WMPtrack = new SystemState(SystemProperty.MediaPlayerCurrentTrack);
      /// <summary>
      /// The last unread SMS count seen. incomingSMS_Changed notifies only when the current count
      /// is higher, so reading messages, which lowers the count, does not page the watch.
      /// </summary>
      private int unreadSMS = 0;
      /// <summary>
      /// The last item count seen in the chosen account's MAPI receive folder. This is a count of
      /// all items in the folder, not only unread ones, and an email notification fires only when
      /// that count grows.
      /// </summary>
      private int unreadEmail = 0;

      //names for font files
      public string[,] fontTable = new string[100, 2];

      //Messaging
      private MessageInterceptor nSms;
      private MessageInterceptor nEmail;
      /// <summary>
      /// Supplies the message stores whose receive-folder sizes drive email notifications. The
      /// registry value EmailAccount is used as an index into its MesssageStores array.
      /// </summary>
      private MAPI mapiSession = new MAPI();


/*****************************
 * Windows message send keys
 * used for WMP control
 *****************************/
      [DllImport("coredll", SetLastError = true)]
      static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);


      [DllImport("User32.dll", CharSet = CharSet.Auto)]
      protected static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);


/*******************************
 * "common" methods
 *******************************/

      private string bmpToHex(string path)
      {

          // The path is taken relative to the folder of the running assembly, so
          // Resources\Menu\status.bmp has to ship under the executable's directory.
          string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + path;
          FileStream fs = File.OpenRead(filePath);
          // The first 38 bytes hold the BMP file header and the start of the info header. That is
          // just enough to reach the image-size field at offsets 34 to 37.
          byte[] buf = new byte[38];

          fs.Read(buf, 0, 38);

          // Each header field is rebuilt by joining the hex text of its bytes, highest offset
          // first, and parsing the result as base 16. The offsets follow the BMP layout: 2 to 5
          // file size, 10 to 13 pixel-data offset, 18 to 21 width, 22 to 25 height, 34 to 37 image
          // size.
          int dfileSize = Convert.ToInt32(buf[5].ToString("X") + buf[4].ToString("X") + buf[3].ToString("X") + buf[2].ToString("X"), 16);
          int doffbits = Convert.ToInt32(buf[13].ToString("X") + buf[12].ToString("X") + buf[11].ToString("X") + buf[10].ToString("X"), 16);
          int dbitWidth = Convert.ToInt32(buf[21].ToString("X") + buf[20].ToString("X") + buf[19].ToString("X") + buf[18].ToString("X"), 16);
          int dbitHeight = Convert.ToInt32(buf[25].ToString("X") + buf[24].ToString("X") + buf[23].ToString("X") + buf[22].ToString("X"), 16);
          int dbitEnd = Convert.ToInt32(buf[37].ToString("X") + buf[36].ToString("X") + buf[35].ToString("X") + buf[34].ToString("X"), 16);

          // bestHpad is the number of bytes in one stored row, rounded up to a whole 32-bit word
          // as BMP requires. A width of 96 gives 96 % 32 = 0 and 4 * 3 = 12 bytes. A width of 100
          // gives num 96 with a remainder, so 4 * (3 + 1) = 16 bytes.
          int bestHpad = 4;
          int num = dbitWidth - dbitWidth % 32;
          if (dbitWidth % 32 > 0)
          {
              bestHpad = 4 * ((num / 32) + 1);
          }
          else
          {
              bestHpad = 4 * (num / 32);
          }
          // This skips from byte 38 to the start of the pixel data by reading into buf. buf holds
          // only 38 bytes, so the pixel data must begin no more than 76 bytes into the file, as it
          // does for a 1-bit image with a two-entry palette, where it starts at 62.
          fs.Read(buf, 0, doffbits - 38);

          // Only temp[0] is used. Each read below pulls exactly one byte of pixel data into it.
          byte[] temp = new byte[dbitEnd];

          // Indexed as [column, row]. The column-major walk below depends on that order.
          char[,] bmp = new char[dbitWidth, dbitHeight];

          for (int height = 0; height < dbitHeight; height++)
          {
              string bin = "";
              string binTmp = "";
              string line = "";
              // Reads the whole padded row byte by byte, so the stream stays aligned with the next
              // row even though the padding bits are never used.
              for (int width = 0; width < bestHpad; width++)
              {
                  fs.Read(temp, 0, 1);
                  // Turns the byte into binary text without leading zeros. For example 0x05
                  // becomes "101", and the loop below left-pads it to "00000101".
                  bin = Convert.ToString(Convert.ToInt32(temp[0].ToString("X"), 16), 2);
                  binTmp = "";
                  if (bin.Length < 8)
                  {
                      for (int i = 0; i < 8 - bin.Length; i++)
                      {
                          binTmp += "0";
                      }

                  }
                  binTmp += bin;

                  line += binTmp;
              }
              char[] lineBin = line.ToCharArray();
              // Only the first dbitWidth bits of the row are kept, which drops the padding. A
              // 100-pixel row keeps 100 of its 128 bits.
              for (int i = 0; i < dbitWidth; i++)
              {
                  // 48 is the character '0', so a clear bit is stored as '1' and a set bit as '0'.
                  // This inverts the image. The first row read from the file is written at index
                  // dbitHeight-1.
                  if (lineBin[i] == 48)
                  {
                      bmp[i, dbitHeight - 1 - height] = '1';
                  }
                  else
                  {
                      bmp[i, dbitHeight - 1 - height] = '0';

                  }
              }
          }
          string hexData = "";
          string binData = "";
          // Walks the bitmap column by column. The inner loop runs from index dbitHeight-1 down to
          // 0, so each column's bit string begins with the first row that was read from the file.
          for (int width = 0; width < dbitWidth; width++)
          {
              for (int height = dbitHeight - 1; height >= 0; height--)
              {
                  binData += bmp[width, height].ToString();

              }
              // Cuts each column into 8-bit pieces, so the height must be a multiple of 8 or
              // Substring throws. A 16-row image gives two bytes, which is four hex digits per
              // column.
              for (int i = 0; i < binData.Length; i += 8)
              {
                  string subbin = binData.Substring(i, 8);
                  hexData += String.Format("{0:X2}", Convert.ToInt32(subbin, 2));

              }
              binData = "";
          }

          string row1 = "";
          string row2 = "";
          string pad = "";

          // Pads to 384 digits, which is 96 columns at four digits each, so the splitting loop
          // below always covers a full-width screen.
          for (int i = 0; i < 384 - hexData.Length; i++)
          {
              pad += "0";
          }
          hexData += pad;

          // The four-digit stepping assumes columns of either 16 or 8 rows. For 16 rows, a column
          // such as "3C81" sends "3C" (the byte holding the first-read rows) to row2 and "81" to
          // row1.
          for (int i = 0; i <= hexData.Length - 4; i += 4)
          {
              if (dbitHeight > 8) //two 96x8 chars
              {
                  row2 += hexData[i];
                  row2 += hexData[i + 1];

                  row1 += hexData[i + 2];
                  row1 += hexData[i + 3];

              }
              else
              {
                  // For an 8-row image each column is only two digits, so every step copies two
                  // whole columns into row1. row1 grows to the full 384 digits and is cut back to
                  // 192 below, while row2 stays empty.
                  row1 += hexData[i].ToString() + hexData[i + 1] + hexData[i + 2] + hexData[i + 3];
              }
          }

          pad = "";
          // Each row is forced to exactly 192 hex digits, which is 96 bytes: zeros are added when
          // it is shorter and the excess is cut when it is longer.
          for (int i = 0; i < 192 - row1.Length; i++)
          {
              pad += "0";
          }
          row1 += pad;
          row1 = row1.Substring(0, 192);

          pad = "";
          for (int i = 0; i < 192 - row2.Length; i++)
          {
              pad += "0";
          }
          row2 += pad;
          row2 = row2.Substring(0, 192);

          fs.Close();
          return row1 + row2;
      }

      private void tasks()
      {
          // Enumerates the entire task list from the shared OutlookSession. Completed tasks are
          // filtered out inside the loop, so they are read but never shown.
          TaskCollection tasks = outlook.Tasks.Items;
          TaskCollection.TaskCollectionEnumerator enumerator = tasks.GetEnumerator();
          string pad = "";
          string line = "";
          string delim = "\r\n";
          string hexStr = "";
          int nTasks = 0;

          // Opens the display with +CIEV: 2,1. The +CIND=? reply in ListenForDevice lists
          // callsetup as the second indicator. The matching +CIEV: 2,0 at the end closes it.
          client.Client.Send(StringToByte(delim + "+CIEV: 2,1" + delim));
          // The "00" prefix adds one blank byte before the glyphs. Padding to 192 and then cutting
          // to 192 makes every line exactly 192 digits, so text wider than one line is dropped.
          // For example, glyphs totalling 120 digits give 122 digits, followed by 70 zeros.
          line = "00" + stringToHexFont("TASKS TO");
          for (int i = 0; i < (192 - line.Length); i++)
          {
              pad += "0";
          }
          line += pad;
          line = line.Substring(0, 192);
          client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
          pad = "";
          hexStr = "00" + stringToHexFont("COMPLETE.");
          for (int i = 0; i < (192 - hexStr.Length); i++)
          {
              pad += "0";
          }
          hexStr += pad;
          hexStr = hexStr.Substring(0, 192);
          client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));
          pad = "";

          // Waits 3 seconds by polling the clock. This thread does nothing else in the meantime,
          // and this wait does not check interrupt.
          DateTime dt1 = DateTime.Now;
          DateTime dt2 = dt1.AddSeconds(3);
          while (dt1 < dt2)
          {
              dt1 = DateTime.Now;
          }

          pad = "";

          while (enumerator.MoveNext())
          {
              if (!enumerator.Current.Complete)
              {
                  nTasks++;
                  string dueDate = "None";
                  DateTime date = new DateTime(4501, 1, 1);
                  // A due date equal to the fixed sentinel built on the previous line is shown as
                  // None.
                  if (date == enumerator.Current.DueDate)
                  {
                      dueDate = "None";
                  }
                  else
                  {
                      // Written as month/day with no leading zeros and no year, so it stays short
                      // enough for one watch line.
                      dueDate = enumerator.Current.DueDate.Month + "/" + enumerator.Current.DueDate.Day;
                  }
                  Task task = enumerator.Current;
                  // The subject is upper-cased before rendering. stringToHexFont matches
                  // characters exactly against fontTable, and a character with no row there is
                  // silently left out.
                  line = "00" + stringToHexFont(task.Subject.ToUpper());
                  for (int i = 0; i < (192 - line.Length); i++)
                  {
                      pad += "0";
                  }
                  line += pad;
                  line = line.Substring(0, 192);
                  client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
                  pad = "";
                  // Importance is rendered through its enum name, followed by the due date text
                  // from above.
                  hexStr = "00" + stringToHexFont(task.Importance + " - Due: " + dueDate);
                  for (int i = 0; i < (192 - hexStr.Length); i++)
                  {
                      pad += "0";
                  }
                  hexStr += pad;
                  hexStr = hexStr.Substring(0, 192);

                  client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));
                  pad = "";
                  dt1 = DateTime.Now;
                  dt2 = dt1.AddSeconds(5);
                  while (dt1 < dt2)
                  {
                      dt1 = DateTime.Now;
                  }
                  pad = "";

              }
 
          }
          
          if (nTasks == 0)
          {
              pad = "";
              line = "00" + stringToHexFont("No Tasks!");
              for (int i = 0; i < (384 - line.Length); i++)
              {
                  pad += "0";
              }

              line += pad;
              hexStr = line.Substring(192, 192);
              line = line.Substring(0, 192);
              client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
              client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));
              dt1 = DateTime.Now;
              dt2 = dt1.AddSeconds(3);
              // This is the only wait in tasks that stops early when interrupt is set.
              while (dt1 < dt2 && !interrupt)
              {
                  dt1 = DateTime.Now;
              }
          }

          // Closes the display and sends OK. monitor starts this method after a menu choice or
          // after an appointments interruption, and in both cases the watch receives the same
          // ending.
          client.Client.Send(StringToByte(delim + "+CIEV: 2,0" + delim));
          client.Client.Send(StringToByte(delim + "OK" + delim));

      }

      private void appointments()
      {
          // Walks every appointment. Further down, the first appointment dated after today is
          // treated as the end of today's list, so this logic assumes the collection yields
          // appointments in ascending start order.
          AppointmentCollection appts = outlook.Appointments.Items;
          AppointmentCollection.AppointmentCollectionEnumerator enumerator = appts.GetEnumerator();
          string pad = "";
          string line = "";
          string delim = "\r\n";
          string hexStr = "";
          int nAppts = 0;
          // Saves currentState and marks this screen as running. monitor's AT+CSIL=1 branch checks
          // for this value, sets interrupt, and spins until the restore at the end of this method
          // lets it continue.
          int temp = currentState;
          currentState = (int)state.appointments;

          client.Client.Send(StringToByte(delim + "+CIEV: 2,1" + delim));
          line = "00" + stringToHexFont("TODAY'S");
          for (int i = 0; i < (192 - line.Length); i++)
          {
              pad += "0";
          }
          line += pad;
          line = line.Substring(0, 192);
          client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
          pad = "";
          hexStr = "00" + stringToHexFont("APPOINTMENTS.");
          for (int i = 0; i < (192 - hexStr.Length); i++)
          {
              pad += "0";
          }
          hexStr += pad;
          hexStr = hexStr.Substring(0, 192);
          client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));

          pad = "";

          DateTime dt1 = DateTime.Now;
          DateTime dt2 = dt1.AddSeconds(3);
          // A 3-second header display that ends early if monitor raises interrupt.
          while (dt1 < dt2 && !interrupt)
          {
              dt1 = DateTime.Now;
          }

          pad = "";

          // Checking interrupt here, together with the checks in the inner waits, lets AT+CSIL=1
          // leave the list after at most one more poll.
          while (enumerator.MoveNext() && !interrupt )
          {
              bool allDay = false;
              // A non-recurring all-day event keeps allDay true whatever its date. A recurring one
              // keeps it true only if the pattern range includes now and its start equals its end,
              // or if its subject matches the calendar event SystemState reports.
              if (enumerator.Current.AllDayEvent)
              {
                  allDay = true;
                  if ((enumerator.Current.IsRecurring) && (enumerator.Current.RecurrencePattern.RecurrenceType != RecurrenceType.NoRecurrence))
                  {
                      AppointmentRecurrence ar = enumerator.Current.RecurrencePattern;
                      DateTime start = ar.PatternStartDate;
                      DateTime end = ar.PatternEndDate;
                      if (end < DateTime.Now || start > DateTime.Now) allDay = false;
                      if (start != end) allDay = false;
                      if (SystemState.CalendarEvent != null)
                      {
                          if ((enumerator.Current.Subject == SystemState.CalendarEvent.Subject)) allDay = true;
                      }
                  }

              }
              // Appointments dated today or earlier, and all-day ones, are shown. The first
              // appointment dated later takes the else branch, which shows the closing message.
              if ((enumerator.Current.Start.Date <= DateTime.Now.Date) || allDay)
              {
                  nAppts++;

                  // Skips appointments that have already started, unless they are all-day. If the
                  // list runs out or moves past today, nAppts is reset to 0, which also discards
                  // any count from earlier screens so the closing message after the loop is shown.
                  while ((enumerator.Current.Start < DateTime.Now) && !interrupt && !allDay)
                  {
                      if (!enumerator.MoveNext())
                      {
                          nAppts = 0;
                          break;
                      }
                      if (enumerator.Current.Start.Date > DateTime.Now.Date)
                      {
                          nAppts = 0;
                          break;
                      }
                      if (SystemState.CalendarEvent != null)
                      {
                          if ((enumerator.Current.Subject == SystemState.CalendarEvent.Subject)) allDay = true;
                      }
                      
                  }
                  // Leaves the outer loop after the skip-ahead finds nothing more for today. The
                  // check after the loop then shows "No More Appointments Today!".
                  if (nAppts == 0) break;

                  
                  Appointment appt = enumerator.Current;
                  // All-day events show a fixed label. Other appointments show their start and end
                  // times in the device's short-time format.
                  if (allDay)
                  {
                      line = "00" + stringToHexFont("All Day Event");
                  }
                  else line = "00" + stringToHexFont(appt.Start.ToShortTimeString() + " to " + appt.End.ToShortTimeString());
                  for (int i = 0; i < (192 - line.Length); i++)
                  {
                      pad += "0";
                  }
                  line += pad;
                  line = line.Substring(0, 192);
                  client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
                  pad = "";
                  // The subject is not upper-cased here, so lowercase letters render only if
                  // lowercase glyph files were loaded into fontTable.
                  hexStr = "00" + stringToHexFont(appt.Subject);
                  for (int i = 0; i < (192 - hexStr.Length); i++)
                  {
                      pad += "0";
                  }
                  hexStr += pad;
                  hexStr = hexStr.Substring(0, 192);

                  client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));
                  pad = "";
                  dt1 = DateTime.Now;
                  dt2 = dt1.AddSeconds(5);
                  // Each appointment stays on screen for 5 seconds, or less if monitor raises
                  // interrupt.
                  while (dt1 < dt2 && !interrupt)
                  {
                      dt1 = DateTime.Now;
                  }
                  pad = "";

              }
              else
              {
                  // Reached at the first appointment dated after today. It shows the closing
                  // message for 3 seconds and stops the walk.
                  pad = "";
                  line = "00" + stringToHexFont("No More Appointments Today!");
                  for (int i = 0; i < (384 - line.Length); i++)
                  {
                      pad += "0";
                  }
                  line += pad;
                  hexStr = line.Substring(192, 192);
                  line = line.Substring(0, 192);
                  client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
                  client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));
                  dt1 = DateTime.Now;
                  dt2 = dt1.AddSeconds(3);
                  while (dt1 < dt2 && !interrupt)
                  {
                      dt1 = DateTime.Now;
                  }
                  break;
              }
          }
          // Shows the closing message when the walk ended with nothing current. It is skipped
          // after an interruption, so the tasks screen that monitor starts next is not delayed.
          if ((nAppts == 0) && !interrupt)
          {
              pad = "";
              line = "00" + stringToHexFont("No More Appointments Today!");
              for (int i = 0; i < (384 - line.Length); i++)
              {
                  pad += "0";
              }

              line += pad;
              hexStr = line.Substring(192, 192);
              line = line.Substring(0, 192);
              client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
              client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));
              dt1 = DateTime.Now;
              dt2 = dt1.AddSeconds(3);
              while (dt1 < dt2 && !interrupt)
              {
                  dt1 = DateTime.Now;
              }

          }

          client.Client.Send(StringToByte(delim + "+CIEV: 2,0" + delim));
          client.Client.Send(StringToByte(delim + "OK" + delim));
          // Restoring the saved state is what releases monitor's busy wait on state.appointments.
          currentState = temp;
      }
      private void nEmail_MessageReceived(object sender, MessageInterceptorEventArgs e)
      {
          // Shows the intercepted message's sender name in a message box on the device.
          MessageBox.Show(e.Message.From.Name);
      }

      private void nSms_MessageReceived(object sender, MessageInterceptorEventArgs e)
      {
          // The cast depends on the constructor's MessageClass condition admitting only SMS items.
          SmsMessage message = (SmsMessage)e.Message;
          if (connectionEstablished)
          {
              // The registry is read on every message, so a change saved in Options applies to the
              // next text without a restart.
              if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EnableSMS") == 1)
              {
                  if (debug) Welcome.Text += "Sending Message Notification\r\n";
                  // The whole notification, from RING through the paged body, is sent twice.
                  for (int i = 0; i < 2; i++)
                  {
                      client.Client.Send(StringToByte("RING\r\n"));
                      if (debug) Welcome.Text += "RING\r\n";
                      client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
                      if (debug) Welcome.Text += "+CIEV: 2,1\r\n";
                      // The count shown is the unread SMS total from SystemState at the moment the
                      // message is intercepted.
                      client.Client.Send(StringToByte("\r\n+CLIP: \"NEW SMS: " + incomingSMS.CurrentValue.ToString() + "\", 129\r\n"));
                      if (debug) Welcome.Text += "\r\n+CLIP: \"" + incomingSMS.CurrentValue.ToString() + "\", 129\r\n";
                      // Leaves the +CLIP count on screen for 2 seconds before the body pages
                      // replace it.
                      DateTime dt1 = DateTime.Now;
                      DateTime dt2 = dt1.AddSeconds(2);
                      while (dt1 < dt2)
                      {
                          dt1 = DateTime.Now;
                      }
                      // Renders "SENDER: BODY" in upper case as one hex string, which the loop
                      // below cuts into 384-digit pages of two lines each.
                      string stringHexFont = stringToHexFont(message.From.Address.ToUpper() + ": " + message.Body.ToUpper());
                      int left = stringHexFont.Length;
                      string pad = "";
                      // For 900 digits: the first page takes 384 and leaves 516, the second takes
                      // 384 and leaves 132, and the third pads 132 with 252 zeros and sets left to
                      // 0. That is three pages. Exactly 384 digits gives one page, and an empty
                      // string gives none.
                      while (left > 0)
                      {
                          string line = stringHexFont;
                          if (stringHexFont.Length < 384)
                          {
                              for (int j = 0; j < (384 - stringHexFont.Length); j++)
                              {
                                  pad += "0";
                              }
                              line += pad;
                          }
                          else line = stringHexFont.Substring(0, 384);


                          client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + line.Substring(0, 192) + "\"\r\n"));
                          client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + line.Substring(192, 192) + "\"\r\n"));

                          dt1 = DateTime.Now;
                          dt2 = dt1.AddSeconds(3);
                          while (dt1 < dt2)
                          {
                              dt1 = DateTime.Now;
                          }
                          pad = "";
                          if (stringHexFont.Length > 384)
                          {
                              stringHexFont = stringHexFont.Substring(384, stringHexFont.Length - 384);
                              left -= 384;
                          }
                          else
                          {
                              left = 0;
                          }
                      }
                      client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
                      if (debug) Welcome.Text += "+CIEV: 2,0\r\n";
                  }
              }
              // Records the count after paging, so incomingSMS_Changed will not page again for the
              // same message.
              unreadSMS = (int)incomingSMS.CurrentValue;
          }
      }
      private void incomingCall_Changed(object sender, ChangeEventArgs args)
      {
          // Caller ID is pushed only while the watch link is up and EnableCID is 1 in the
          // registry.
          if (connectionEstablished)
          {
              if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EnableCID") == 1)
              {
                  // Rings holds the Options combo index: 0 to 3 mean "1" to "4" and 4 means "ALL".
                  // Adding 1 gives the number of RING passes. A stored 1 gives 2 RINGs, and "ALL"
                  // becomes 5, which the next line raises to 100 so that RING is sent on
                  // practically every pass.
                  int rings = (int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("Rings") + 1;
                  if (rings == 5) rings = 100;

                  client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
                  if (debug) Welcome.Text += "+CIEV: 2,1\r\n";

               


                  int i = 0;

                  // Cleared at the start so that a hang-up left over from an earlier call cannot
                  // end this one at once. monitor sets it when the watch sends AT+CHUP.
                  hangup = false;

                  // One pass for each 5-second ring period, repeated while the phone still reports
                  // an incoming call and the watch has not hung up.
                  while (SystemState.PhoneIncomingCall && !hangup)
                  {
                      //null for a withheld number or a caller not in the contacts
                      string num = StripChars(SystemState.PhoneIncomingCallerNumber ?? "");
                      string name = SystemState.PhoneIncomingCallerName ?? "";
                      DateTime start = DateTime.Now;
                      if (debug) Welcome.Text += "Incoming call: " + num + " " + name + "\r\n";
                      // RING is sent only on the first rings passes and only when vibration is
                      // enabled. With rings = 2, passes 0 and 1 send RING, and later passes send
                      // only the name and number.
                      if (i < rings && (int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EnableVibration") == 1)
                      {
                          client.Client.Send(StringToByte("\r\nRING\r\n"));
                          if (debug) Welcome.Text += "RING\r\n";

                      }
                      string pad = "";
                      string hexStr = "00" + stringToHexFont(name.ToUpper());
                      for (int j = 0; j < (192 - hexStr.Length); j++)
                      {
                          pad += "0";
                      }
                      hexStr += pad;
                      hexStr = hexStr.Substring(0, 192);
                      client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + hexStr + "\"\r\n"));

                      pad = "";
                      string hexStr2 = "00" + stringToHexFont(num);
                      for (int j = 0; j < (192 - hexStr2.Length); j++)
                      {
                          pad += "0";
                      }
                      hexStr2 += pad;
                      hexStr2 = hexStr2.Substring(0, 192);
                      client.Client.Send(StringToByte("\r\n+GCLIP: 2,\"" + hexStr2 + "\"\r\n"));
                      pad = "";
                      start = DateTime.Now;
                      DateTime end = start.AddSeconds(5);
                      // Waits up to 5 seconds per pass. If hangup arrives during the wait, the key
                      // event below is sent to the phone and the wait ends.
                      while (start < end && !hangup)
                      {
                          start = DateTime.Now;
                          if (hangup)
                          {
                              // A keybd_event press followed by a release of the same key; flag
                              // 0x0002 marks the release. It goes to whichever window currently
                              // has focus.
                              keybd_event(0x73, 0, 0, 0);
                              keybd_event(0x73, 0, 0x0002, 0);
                              break;
                          }

                      }
                      i++;
                   }
                   // Clears hangup so the next call starts with a fresh flag.
                   if (hangup)
                   {
                       //clear any callQueue remainders
                       hangup = false;
                   }
                   // Closes the caller display whether the call ended or the watch hung up.
                   client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
                   if (debug) Welcome.Text += "+CIEV: 2,0\r\n";
              }
          }
      }
      private void incomingSMS_Changed(object sender, ChangeEventArgs args)
      {
          if (connectionEstablished)
          {
              // Notifies only when the unread count rose past the last value recorded. A drop,
              // from messages being read, only updates the baseline below.
              if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EnableSMS") == 1 &&
                  unreadSMS < (int)incomingSMS.CurrentValue)
              {
                  if (debug) Welcome.Text += "Sending Message Notification\r\n";
                  for (int i = 0; i < 2; i++)
                  {
                      client.Client.Send(StringToByte("RING\r\n"));
                      if (debug) Welcome.Text += "RING\r\n";
                      client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
                      if (debug) Welcome.Text += "+CIEV: 2,1\r\n";
                      // Two passes, each sending RING, opening the display and showing the unread
                      // total as the +CLIP text.
                      client.Client.Send(StringToByte("\r\n+CLIP: \"SMS: " + incomingSMS.CurrentValue.ToString() + "\", 129\r\n"));
                      if (debug) Welcome.Text += "\r\n+CLIP: \"" + incomingSMS.CurrentValue.ToString() + "\", 129\r\n";
                      DateTime dt = DateTime.Now;
                      // Waits about 6 seconds by comparing seconds since midnight. Starting at
                      // 23:59:57 gives start 86397 and end 86403; at 00:00:00 cur becomes 0, which
                      // is less than start, so the loop breaks after about 3 seconds instead of
                      // running on.
                      int start = 3600 * dt.Hour + 60 * dt.Minute + dt.Second;
                      int end = start + 6;
                      int cur = start;
                      while (cur < end)
                      {
                          dt = DateTime.Now;
                          cur = 3600 * dt.Hour + 60 * dt.Minute + dt.Second;
                          if (cur < start)
                          {
                              if (debug) Welcome.Text += "break\r\n";
                              break;
                          }
                      }
                  }
                  client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
                  if (debug) Welcome.Text += "+CIEV: 2,0\r\n";
              }
              // Updated whether or not a notification was sent, so the comparison always uses the
              // newest count.
              unreadSMS = (int)incomingSMS.CurrentValue;
          }
      }
      private void incomingEmail_Changed(object sender, ChangeEventArgs args)
      {
          EmailAccount em;
          EmailMessage message = new EmailMessage();

          OutlookSession emailSession = new OutlookSession();
          em = emailSession.EmailAccounts[0];
          emailSession.Dispose();

          if (connectionEstablished)
          {
              // setup_Load writes a default of 0 for this value, so the cast finds a DWord. The
              // value is used as an index into mapiSession.MesssageStores.
              int nAccount = (int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EmailAccount");

              // Fires only when the chosen account's receive folder holds more items than last
              // time. Deleting or moving mail lowers the count and only resets the baseline below.
              if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EnableEmail") == 1 &&
                  unreadEmail < (int)mapiSession.MesssageStores[nAccount].ReceiveFolder.NumSubItems)
              {
                  if (debug) Welcome.Text += "Sending Message Notification\r\n";
                  for (int i = 0; i < 2; i++)
                  {
                      client.Client.Send(StringToByte("RING\r\n"));
                      if (debug) Welcome.Text += "RING\r\n";
                      client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
                      if (debug) Welcome.Text += "+CIEV: 2,1\r\n";
                      // The +CLIP line shows the unread email total from SystemState, not the
                      // receive-folder count used in the condition above.
                      client.Client.Send(StringToByte("\r\n+CLIP: \"Email: " + incomingEmail.CurrentValue.ToString() + "\", 129\r\n"));
                      if (debug) Welcome.Text += "\r\n+CLIP: \"" + incomingEmail.CurrentValue.ToString() + "\", 129\r\n";
                      DateTime dt = DateTime.Now;
                      DateTime end = dt.AddSeconds(3);
                      // Holds the count for 3 seconds, or less if interrupt is raised.
                      while (dt < end && !interrupt)
                      {
                          dt = DateTime.Now;
                      }

                      IMAPIMsgStore[] messsageStores = mapiSession.MesssageStores;
                      int nAcc = 0;
                      // Writes EmailAccount = 0 if the value is missing, so the read on the next
                      // line always finds a DWord.
                      if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EmailAccount") == null)
                      {
                          HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EmailAccount", 0, RegistryValueKind.DWord);
                      }
                      nAcc = (int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EmailAccount");
                      // The sender and subject are shown only when the configured index names an
                      // existing message store.
                      if (nAcc < messsageStores.Length)
                      {
                          IMAPIFolder receiveFolder = messsageStores[nAcc].ReceiveFolder;
                          IMAPIMessage message1 = receiveFolder.GetNextMessages((int)receiveFolder.NumSubItems)[(int)receiveFolder.NumSubItems - 1];
                          Thread.Sleep(300);
                          string senderName = "";
                          senderName = message1.Sender.Name;
                          string subject = "";
                          subject = message1.Subject;
                          string pad = "";
                          // Both lines are built the same way as the other screens: "00", the
                          // glyphs, then zeros to 192 digits, with any excess cut.
                          string hexStr = "00" + stringToHexFont(senderName);
                          for (int j = 0; j < (192 - hexStr.Length); j++)
                          {
                              pad += "0";
                          }
                          hexStr += pad;
                          hexStr = hexStr.Substring(0, 192);
                          pad = "";
                          string hexStr2 = "00" + stringToHexFont(subject);
                          for (int j = 0; j < (192 - hexStr2.Length); j++)
                          {
                              pad += "0";
                          }
                          hexStr2 += pad;
                          hexStr2 = hexStr2.Substring(0, 192);
                          client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + hexStr + "\"\r\n"));
                          client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + hexStr2 + "\"\r\n"));
                          dt = DateTime.Now;
                          end = dt.AddSeconds(4);
                          while (dt < end && !interrupt)
                          {
                              dt = DateTime.Now;
                          }
                      }


                  }
                  // Closes the display after both passes.
                  client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
                  if (debug) Welcome.Text += "+CIEV: 2,0\r\n";
              }
              // Recorded after paging, so the same message does not trigger a second notification
              // on the next change event.
              unreadEmail = (int)mapiSession.MesssageStores[nAccount].ReceiveFolder.NumSubItems;
          }
      }

      private void DiscoverDevices()
      {
          SetupTxt.Text += "Discovering Devices:" + "\r\n";
          // Discovery runs on the UI thread, so the form is blocked until it returns. The wait
          // cursor covers that time.
          Cursor.Current = Cursors.WaitCursor;
        //make an array of available devices
          devices = client.DiscoverDevices(20,true,true,true);

          // devices is the array that ConnectDevice and PairDev_Click index with
          // BtDevs.SelectedIndex. The combo box has to stay bound to this array so each index
          // refers to the same device.
          if ( devices.Length != 0 )
          {
              // Pin entry and Connect are enabled only when discovery found at least one device.
              // With an empty result they stay disabled, so PairDev_Click cannot index an empty
              // array.
              UsePin.Enabled = true;
              Pin.Enabled = true;
              PairDev.Enabled = true;
              SetupTxt.Text += "Finished discovering devices." + "\r\n\r\n";
              //Initialize the combo box to contain a list of available bluetooth devicess
              BtDevs.DataSource = devices;
              // The combo box shows each device's name while its value is the device address.
              // Binding replaces the "Click Search" placeholder item.
              BtDevs.DisplayMember = "DeviceName";
              BtDevs.ValueMember = "DeviceAddress";

              BtDevs.Focus();
          }
          else
          {
              SetupTxt.Text += "No devices found!" + "\r\n";
              UsePin.Enabled = false;
              Pin.Enabled = false;
              PairDev.Enabled = false;
          }
          
          Cursor.Current = Cursors.Default;
      }

      private bool ConnectDevice()
      {
          Cursor.Current = Cursors.WaitCursor;
          // Pairing is attempted only for devices that are not yet authenticated. Already-paired
          // devices return true straight away.
          if (!devices[BtDevs.SelectedIndex].Authenticated)
          {
              // Pairs using the text typed in the Pin box, which the designer fills with 0000 by
              // default.
              if (BluetoothSecurity.PairRequest(devices[BtDevs.SelectedIndex].DeviceAddress, Pin.Text))
              {
                  SetupTxt.Text += "Pairing Successfull!" + "\r\n";
                  // After pairing succeeds, the device's name is written under the Bluetooth
                  // stack's registry key for that address.
                  string btDev = "SOFTWARE\\Microsoft\\Bluetooth\\Device\\" + devices[BtDevs.SelectedIndex].DeviceAddress;
                  HKLM.OpenSubKey(btDev, true).SetValue("name", devices[BtDevs.SelectedIndex].DeviceName, RegistryValueKind.String);
                  Cursor.Current = Cursors.Default;
                  return true;
              }
              else
              {
                  SetupTxt.Text += "Pairing Failed!" + "\r\n";
                  Cursor.Current = Cursors.Default;
                  return false;
              }
          }
          else 
          {
              SetupTxt.Text += "Already Paired!" + "\r\n";
              Cursor.Current = Cursors.Default;
              // Already-paired devices count as success, so PairDev_Click saves them the same way.
              return true;
          }

      }


      private string ByteToString(byte[] buf)
      {

          // Converts bytes to text up to the first carriage return, line feed or NUL, or to the
          // end of the buffer. "AT+CHUP\r\n" becomes "AT+CHUP", so command matching always sees
          // just the first line.
          int i = 0;
          StringBuilder h = new StringBuilder();
          char[] c = new char[buf.Length];
          
          while (i < buf.Length)
          {
              if (buf[i] == 13) //carriage return
              {
                  break;
              }
              if (buf[i] == 10) //new line
              {
                  break;
              }
              if (buf[i] == 0) //null
              {
                  break;
              }
              // Each byte becomes the char with the same code (0 to 255), with no encoding step.
              c[i] = (char)buf[i];
              i++;
          }
          int n = 0;
          while (n < i)
          {
              h.Append(c[n]);
              n++;
          }

          return h.ToString();
      }

      private byte[] StringToByte(string str)
      {
      
          // Each char keeps only its low byte, so text above U+00FF changes: é (U+00E9) becomes
          // 0xE9, but € (U+20AC) becomes 0xAC. The hex strings and AT replies sent here are all
          // ASCII.
          byte[] array = new byte[(str.ToCharArray().Length)];

          int i = 0;
          foreach (char c in str.ToCharArray())
          {
              array[i] = (byte)c;
              i++;
          }
          return array;
      }

      private string StripChars(string str)
      {
          // Drops '(', ')', '-' and ' ' and keeps every other character, so "(12) 34-5" becomes
          // "12345". An empty input gives an empty result.
          char[] tmp = str.ToCharArray();
          StringBuilder num = new StringBuilder();
          int i = 0;
          while (i < str.Length)
          {
              if (tmp[i] != '(' &&
                  tmp[i] != ')' &&
                  tmp[i] != '-' &&
                  tmp[i] != ' ')
              {
                  num.Append(tmp[i]);
              }
              i++;
          }
          return num.ToString();
      }

/*******************************
 * Main methods
 *******************************/
      private void ListenForDevice()
      {
 

          // Runs on the UI thread, whether called from ConnectDev_Click or through monitor's
          // Invoke after a lost link, so the form stays blocked until a watch connects or the
          // 30-second wait ends.
          Cursor.Current = Cursors.WaitCursor;

          bool loop = false;
          //initial variables

          BluetoothListener l = new BluetoothListener(spp);
          Welcome.Text = "Waiting for device to connect..." + "\r\n" + "Press the upper right button on your watch." + "\r\n";
          // The listener is started before Authenticate is set, and Authenticate false lets
          // connections be accepted without Bluetooth authentication.
          l.Start();
          l.Authenticate = false; //needed for Asus MyPal

          // Repeats until the device stored in the registry connects. Other devices are closed and
          // listening resumes.
          while (!loop)
          {
              if (l.Pending())
              {
                  if (debug) Welcome.Text += "pending...";
              }
              BluetoothClient conn = l.AcceptBluetoothClient(); //this blocks

              NetworkStream ns = conn.GetStream();

              byte[] array = new byte[100];

              // When the accepted client reports it is not connected, only the debug trace runs
              // and the loop accepts again. The listener is still running at that point.
              if (!conn.Connected)
              {
                  if (debug) Welcome.Text += "Sucessfully Connected!!" + "\r\n";
              }
              else
              {
                  if (debug) Welcome.Text += "Already Connected!!" + "\r\n";
                  // The listener is stopped while the remote address is checked. It is restarted
                  // only if the address does not match.
                  l.Stop();
                  BluetoothEndPoint ep = (BluetoothEndPoint)conn.Client.RemoteEndPoint;
                  if (debug) Welcome.Text += "client: " + ep.Address.ToString() + "\r\n";
                  // Compared as text with the stored Address value. The default " " cannot match
                  // any address, so without a paired watch every connection is rejected.
                  if (ep.Address.ToString() != HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("Address", " ").ToString())
                  {
                      Welcome.Text += "Wrong Device!!!" + "\r\n";
                      Welcome.Text += "Checking next device.\r\n";
                      // Closes the wrong device and restarts the listener for the next accept.
                      conn.Close();
                      l.Start();
                  }
                  else
                  {
                      // Ends the outer loop after this pass, whether the handshake below completes
                      // or times out.
                      loop = true;
                      string str = "ok\r\n";
                      //convert string to bytes

                      byte[] bytes = new byte[str.ToCharArray().Length];
                      int i = 0;
                      foreach (char c in str.ToCharArray())
                      {
                          bytes[i] = (byte)c;
                          i++;
                      }

                      //send client strings and process responses

                      DateTime startWait = DateTime.Now;

                      string strTime = "";
                      BluetoothEndPoint localEP = new BluetoothEndPoint(BluetoothRadio.PrimaryRadio.LocalAddress, spp);

                      int count = 0;
                      // Polls for up to 30 seconds until the watch sends its first bytes.
                      DateTime end = startWait.AddSeconds(30);
                      bool stopLoop = false;
                      while (conn.Client.Available == 0)
                      {

                          // On timeout, Connect is enabled again so the user can retry, and the
                          // connection is marked down so the event handlers stay quiet.
                          if (DateTime.Now > end)
                          {

                              Welcome.Text = "No input from Watch!\r\nPlease push a button on the Watch.\r\n";
                              stopLoop = true;
                              ConnectDev.Enabled = true;
                              connectionEstablished = false;
                              break;
                          }
                          count++;

                      }
                      // Closes the silent connection and leaves the listen loop. loop is already
                      // true, so the break ends this call.
                      if (stopLoop)
                      {
                          conn.Close();
                          break;

                      }

                      // A fixed 3-second handshake window. Every command that arrives in it gets a
                      // reply here, and commands that arrive later are left for monitor.
                      startWait = DateTime.Now;
                      DateTime endWait = startWait.AddSeconds(3);
                      DateTime dt;

                      while (DateTime.Now < endWait)
                      {
                          if (conn.Client.Available > 0)
                          {
                              // The time string has no zero padding, so a minute of 5 is written
                              // as 5 rather than 05. It is the reply to AT+CCLK?.
                              dt = DateTime.Now;

                              //connect successfull, get current time
                              strTime = "+CCLK=\"" + dt.Year + "/" + dt.Month + "/" + dt.Day + "," +
                                  dt.Hour + ":" + dt.Minute + ":" + dt.Second + "\"\r\n";

                              //convert string to bytes

                              byte[] data = new byte[strTime.ToCharArray().Length];
                              int j = 0;
                              foreach (char ch in strTime.ToCharArray())
                              {
                                  data[j] = (byte)ch;
                                  j++;
                              }
                              //read incoming data

                              int len = conn.Client.Receive(array);
                              if (debug) Welcome.Text += ByteToString(array);
                              if (debug) Welcome.Text += "\r\n";
                              // Each Receive reads up to 100 bytes and only the first line is
                              // matched, so when two commands arrive in one read only the first
                              // gets its own reply. array is not cleared, but ByteToString stops
                              // at the new command's line end.
                              switch (ByteToString(array))
                              {
                                  // Identification, audio and the various enable commands below
                                  // are answered with a plain OK.
                                  case "AT*SEAM=\"MBW-100\",13": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT*SEAM=\"MBW-150\",13": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT*SEAUDIO=0,0": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  // The order of this reply numbers the indicators: message is 1,
                                  // callsetup is 2 and call is 3. That is why the screens use
                                  // +CIEV: 2,x and the SMS test uses +CIEV: 1,x.
                                  case "AT+CIND=?": conn.Client.Send(StringToByte("\r\n+CIND: (\"message\",(0-1)), (\"callsetup\",(0-3)), (\"call\",(0-1))" + "\r\n"));
                                      if (debug) Welcome.Text += "  +CIND: (\"message\",(0-1)), (\"call\",(0-1)), (\"callsetup\",(0-3))\r\n";
                                      conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  // Reports all three indicators as off at connect time.
                                  case "AT+CIND?": conn.Client.Send(StringToByte("\r\n+CIND: 0,0,0\r\n"));
                                      if (debug) Welcome.Text += "  +CIND: 0,0\r\n";
                                      conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT+CMER=3,0,0,1": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT+CCWA=1": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT+CLIP=1": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT+GCLIP=1": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT+CSCS=\"UTF-8\"": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT*SEMMIR=1": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT*SEMMIR=2": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  // Answers the volume query with three fixed lines before OK.
                                  case "AT*SEVOL?": conn.Client.Send(StringToByte("\r\n*SEVOL:1,8\r\n"));
                                      conn.Client.Send(StringToByte("\r\n*SEVOL:2,8\r\n"));
                                      conn.Client.Send(StringToByte("\r\n*SEVOL:3,15\r\n"));
                                      if (debug) Welcome.Text += "  SEVOL:1,8\r\n";
                                      if (debug) Welcome.Text += "  SEVOL:2,8\r\n";
                                      if (debug) Welcome.Text += "  SEVOL:3,15\r\n";
                                      conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "ATE0": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT*SEMP=1": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT*SEMP=2": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT*SEMP=5": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  case "AT+CHUP": conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;
                                  // Replies with the current time followed by OK.
                                  case "AT+CCLK?": conn.Client.Send(StringToByte("\r\n" + strTime));
                                      if (debug) Welcome.Text += "  " + strTime;
                                      conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";

                                      break;
                                  // Any other command gets OK, so the watch always receives a
                                  // reply.
                                  default: conn.Client.Send(StringToByte("\r\nOK\r\n"));
                                      if (debug) Welcome.Text += "  OK\r\n";
                                      break;

                              }
                          }

                      }
                      count = 0;

                      // After the window, the current time is pushed to the watch with +CCLK= even
                      // if it never asked for it.
                      dt = DateTime.Now;
                      strTime = "+CCLK=\"" + dt.Year + "/" + dt.Month + "/" + dt.Day + "," +
                                  dt.Hour + ":" + dt.Minute + ":" + dt.Second + "\"\r\n";
                      conn.Client.Send(StringToByte("\r\n" + strTime));
                      Welcome.Text += "Setting time and date on watch\r\n";
                      if (debug) Welcome.Text += "  " + strTime;
                      conn.Client.Send(StringToByte("\r\nOK\r\n"));
                      if (debug) Welcome.Text += "  OK\r\n";

                      // From here on every routine sends through this connection, including
                      // animation() on the next lines.
                      client = conn;

                      conn.Client.Send(StringToByte("\r\nRING\r\n"));
                      if (debug) Welcome.Text += "RING\r\n";

                      // The animation is sent before connectionEstablished is set, so the phone
                      // and message event handlers do not write to the watch while it runs.
                      animation();
                      // This must be true before the thread starts, because monitor's loop
                      // condition requires it and would exit at once otherwise.
                      connectionEstablished = true;
                      Thread t2;
                      ThreadStart ts2 = new ThreadStart(monitor);
                      t2 = new Thread(ts2);
                      // As a background thread, monitor does not keep the process alive after
                      // Application.Exit.
                      t2.IsBackground = true;
                      t2.Start();

                      // Connect is disabled and the Test menu items are enabled, since each of
                      // them sends through client.
                      ConnectDev.Enabled = false;
                      TestCall.Enabled = true;
                      TestSMS.Enabled = true;
                      menuItem2.Enabled = true;
                      PhoneStatus.Enabled = true;
                      Heart.Enabled = true;
                      FontTest.Enabled = true;
                      ShowBmp.Enabled = true;
                      MonitorConnectionStatus.Enabled = true;
                      // Clears flags left over from an earlier lost connection so the new monitor
                      // loop runs.
                      outofrange = false;
                      closethreads = false;
                  }
              }
          }
          if (debug) Welcome.Text += "stop listening\r\n";
          Cursor.Current = Cursors.Default;
      }

    
/*******************************
 * Menu button events
 * and support methods
 *******************************/

      private void About_Click(object sender, EventArgs e)
      {
          // The version shown comes from CurVer.
          string msg = "This application was created to enable communication between WM6 and " +
                        "bluetooth enabled watches.\r\n" +
                        "\r\nUse at your own risk!" +
                        "\r\n\r\nVersion " + CurVer + "\r\n" +
                        "\r\n2008 Example Studio" + "\r\n";

          MessageBox.Show(msg, "About btWatch", MessageBoxButtons.OK,
              MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
      }

      private void Exit_Click(object sender, EventArgs e)
      {
          // monitor checks this flag at the top of each loop pass. Because it is a background
          // thread, Application.Exit does not wait for it.
          closethreads = true;
          Application.Exit();
      }

      private void hideUI()
      {
          // Hides every setup and option control and disables the clickable links, including
          // Welcome. Each screen handler calls this first and then shows only its own controls.
          Welcome.Visible = false;
          SetupTitle.Visible = false;
          BtDevs.Visible = false;
          Search.Visible = false;
          Search.Enabled = false;
          UsePin.Visible = false;
          UsePin.Enabled = false;
          Pin.Visible = false;
          Pin.Enabled = false;
          PairDev.Visible = false;
          PairDev.Enabled = false;
          CancelAdd.Visible = false;
          CancelAdd.Enabled = false;
          SetupTxt.Visible = false;
          OptionCID.Visible = false;
          OptionEmail.Visible = false;
          OptionRings.Visible = false;
          OptionSMS.Visible = false;
          OptionStartup.Visible = false;
          OptionVib.Visible = false;
          CancelOptions.Visible = false;
          CancelOptions.Enabled = false;
          SaveOptions.Visible = false;
          SaveOptions.Enabled = false;
          label1.Visible = false;
          label2.Visible = false;
      }

      private void AddWatch_Click(object sender, EventArgs e)
      {
          hideUI();

          SetupTitle.Text = "Add New Device:";
          SetupTitle.Visible = true;
          BtDevs.Visible = true;
          // Selects the first item, which is the "Click Search" placeholder until Search binds the
          // discovered devices.
          BtDevs.SelectedIndex = 0;
          Search.Visible = true;
          Search.Enabled = true;
          UsePin.Visible = true;
          // The PIN and Connect controls stay disabled until DiscoverDevices finds a device.
          UsePin.Enabled = false;
          Pin.Visible = true;
          Pin.Enabled = false;
          PairDev.Visible = true;
          PairDev.Enabled = false;
          CancelAdd.Visible = true;
          CancelAdd.Enabled = true;
          SetupTxt.Visible = true;

      }

      private void CancelAdd_Click(object sender, EventArgs e)
      {
          // Returns to the Welcome text without saving anything.
          hideUI();

          Welcome.Visible = true;
      }

      private void Options_Click(object sender, EventArgs e)
      {
          hideUI();

          SetupTitle.Text = "Configure Device Options:";
          SetupTitle.Visible = true;
          OptionCID.Visible = true;
          OptionEmail.Visible = true;
          OptionRings.Visible = true;
          // This preset is overwritten by the stored Rings value at the end of this method.
          OptionRings.SelectedIndex = 1;
          OptionSMS.Visible = true;
          OptionStartup.Visible = true;
          OptionVib.Visible = true;
          CancelOptions.Visible = true;
          CancelOptions.Enabled = true;
          SaveOptions.Visible = true;
          SaveOptions.Enabled = true;
          label1.Visible = true;
          label2.Visible = true;
          
            //read options from registry and populate component values
          if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EnableCID") == 1)
          {
                // The checkboxes are only ever set to checked here. A box left unchecked keeps
                // whatever state the control already had.
                OptionCID.Checked = true;
          }

          if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EnableEmail") == 1)
          {
                OptionEmail.Checked = true;
          }
          if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EnableSMS") == 1)
          {
                OptionSMS.Checked = true;
          }
          if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("AutoStart") == 1)
          {
                OptionStartup.Checked = true;
          }
          if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EnableVibration") == 1)
          {
                OptionVib.Checked = true;
          }
          // Rings is stored as the combo index, 0 to 4. A stored value outside that range makes
          // the SelectedIndex assignment throw.
          OptionRings.SelectedIndex = (int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("Rings");
      }
      private void CancelOptions_Click(object sender, EventArgs e)
      {
          // Leaves the registry unchanged. Unsaved edits stay in the hidden controls until
          // Options_Click reloads them.
          hideUI();

          Welcome.Visible = true;
      }

      private void Search_Click(object sender, EventArgs e)
      {
          // Discovery populates BtDevs and decides whether pairing is offered.
          DiscoverDevices();
      }

      private void PairDev_Click(object sender, EventArgs e)
      {
          SetupTxt.Text += "Selected Device is ";
          // Both branches save the same values. Only devices that are not yet authenticated go
          // through ConnectDevice first.
          if (devices[BtDevs.SelectedIndex].Authenticated)
          {
              SetupTxt.Text += "Already Paired!" + "\r\n";
                //save values to regstry
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("Name", devices[BtDevs.SelectedIndex].DeviceName, RegistryValueKind.String);
                // Saved in the same ToString form that ListenForDevice later compares against the
                // connecting device's endpoint address.
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("Address", devices[BtDevs.SelectedIndex].DeviceAddress.ToString(), RegistryValueKind.String);
                // ExistingDev = 1 makes setup_Load show the detected-watch text and enable Connect
                // on the next launch.
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("ExistingDev", 1, RegistryValueKind.DWord);

                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("Pin", Pin.Text, RegistryValueKind.String);

                // Connect becomes available once a device is stored.
                ConnectDev.Enabled = true;
                Welcome.Text = "Your watch has been detected!" + "\r\n" + "\r\n" + "Name: " +
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("Name").ToString() +
                "\r\n" + "Address: " + HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("Address").ToString() + "\r\n" + "\r\n" +
                "Press Connect to initiate connection with your watch.\r\n\r\n" +
                "If you wish to use a different device please select Menu-" +
                "> Setup-> Add Watch.\r\n\r\n";

                hideUI();
                Welcome.Visible = true;

          }
          else
          {
              SetupTxt.Text += "Pairing With Phone." + "\r\n";

              // The values are stored only after pairing succeeds. On failure the form stays on
              // the add screen so the PIN can be changed.
              if (ConnectDevice())  
              {

                  //save values to regstry
                  HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("Name", devices[BtDevs.SelectedIndex].DeviceName, RegistryValueKind.String);
                  HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("Address", devices[BtDevs.SelectedIndex].DeviceAddress.ToString(), RegistryValueKind.String);
                  HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("ExistingDev", 1, RegistryValueKind.DWord);

                  HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("Pin", Pin.Text, RegistryValueKind.String);

                  ConnectDev.Enabled = true;
                  Welcome.Text = "Your watch has been detected!" + "\r\n" + "\r\n" + "Name: " +
                  HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("Name").ToString() +
                  "\r\n" + "Address: " + HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("Address").ToString() + "\r\n" + "\r\n" +
                  "Press Connect to initiate connection with your watch.\r\n\r\n" +
                  "If you wish to use a different device please select Menu-" +
                  "> Setup-> Add Watch.\r\n\r\n";

                  hideUI();
                  Welcome.Visible = true;

              }
              else
              {
                  // Pairing failed, so nothing is saved and the user can retry with a different
                  // PIN.
                  SetupTxt.Text += "Pin may be incorrect." + "\r\n";
              }
          }
      }


      private void SaveOptions_Click(object sender, EventArgs e)
      {
            // Each checkbox is saved as a DWord 0 or 1, which is the format the (int) == 1 checks
            // elsewhere read.
            if (OptionCID.Checked)
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableCID", 1, RegistryValueKind.DWord);
            }
            else
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableCID", 0, RegistryValueKind.DWord);
            }
            if (OptionEmail.Checked)
            {
                 HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableEmail", 1, RegistryValueKind.DWord);
            }
            else
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableEmail", 0, RegistryValueKind.DWord);
            }
            if (OptionSMS.Checked)
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableSMS", 1, RegistryValueKind.DWord);
            }
            else
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableSMS", 0, RegistryValueKind.DWord);
            }
            if (OptionStartup.Checked)
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("AutoStart", 1, RegistryValueKind.DWord);
            }
            else
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("AutoStart", 0, RegistryValueKind.DWord);
            }
            if (OptionVib.Checked)
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableVibration", 1, RegistryValueKind.DWord);
            }
            else
            {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableVibration", 0, RegistryValueKind.DWord);
            }

            // Saves the combo index itself. incomingCall_Changed adds 1 to it, and treats index 4,
            // "ALL", as 100 rings.
            HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("Rings", OptionRings.SelectedIndex, RegistryValueKind.DWord);
            hideUI();

            // Returns to the Welcome text and adds a confirmation line.
            Welcome.Visible = true;

            Welcome.Text += "Options Saved!\r\n";

      }

      /*******************************
       * Main Button Events
       *******************************/
      private void setup_Load(object sender, EventArgs e)
      {
          //check if a device has been configured
          bool existingDev = false;
          // Records the unread SMS count at launch, so only texts that arrive later raise the
          // count and page the watch.
          unreadSMS = (int)incomingSMS.CurrentValue;

          // A device counts as configured only if the key exists and ExistingDev is 1.
          if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device") != null)
          {
              if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("ExistingDev") != null &&
                  (int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("ExistingDev") == 1)
              {
                  existingDev = true;
              }
          }
          if (!existingDev)
          {
              // CreateSubKey opens the key if it already exists, so these calls are harmless when
              // only ExistingDev was missing or 0.
              HKLM.CreateSubKey("SOFTWARE\\btWatch");
              HKLM.CreateSubKey("SOFTWARE\\btWatch\\Device");
              // Marks that no watch is configured yet. PairDev_Click sets it to 1 after saving a
              // device.
              HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("ExistingDev", 0, RegistryValueKind.DWord);

              ConnectDev.Enabled = false;

              Welcome.Text = "There is currently no watch associated with the application." +
              "\r\n" + "\r\n" + "Please select Menu-" + "> Setup-" + "> Add Watch." + "\r\n" + "\r\n";

          }
          else
          {
              // Name and Address were written together with ExistingDev = 1 in PairDev_Click, so
              // they are present here.
              ConnectDev.Enabled = true;
              Welcome.Text = "Your watch has been detected!" + "\r\n" + "\r\n" + "Name: " +
                 HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("Name").ToString() +
                 "\r\n" + "Address: " + HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("Address").ToString() + "\r\n" + "\r\n" +
                 "Press Connect to initiate connection with your watch.\r\n\r\n" +
                 "If you wish to use a different device please select Menu-" +
                 "> Setup-> Add Watch.\r\n\r\n";

          }

          //check for options and set defaults if not found
         if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EnableCID") == null)
         {
                // Writes defaults only for missing values: caller ID, email, SMS and vibration on,
                // auto-start off, Rings index 1 ("2"), and email account 0. Values already saved
                // are left as they are.
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableCID", 1, RegistryValueKind.DWord);
         }
         if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EnableEmail") == null)
         {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableEmail", 1, RegistryValueKind.DWord);
         }
         if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EnableSMS") == null)
         {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableSMS", 1, RegistryValueKind.DWord);
         }
         if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("AutoStart") == null)
         {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("AutoStart", 0, RegistryValueKind.DWord);
         }
         if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EnableVibration") == null)
         {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EnableVibration", 1, RegistryValueKind.DWord);
         }
         if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("Rings") == null)
         {
                HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("Rings", 1, RegistryValueKind.DWord);
         }
         if (HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).GetValue("EmailAccount") == null)
         {
             HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EmailAccount", 0, RegistryValueKind.DWord);
         }

      

         // The glyph bitmaps are loaded from Resources\Fonts\Font1 beside the executable.
         string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Resources\\Fonts\\Font1\\";

         // This must run before any text is rendered. stringToHexFont reads only fontTable, so
         // text sent before this point would come out empty.
         loadFontTable(filePath);

         int nAccount = (int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EmailAccount");

         // Records the receive-folder item count, so mail that is already present does not trigger
         // a notification.
         unreadEmail = (int)mapiSession.MesssageStores[nAccount].ReceiveFolder.NumSubItems;

      }

      private void ConnectDev_Click(object sender, EventArgs e)
      {
          // Blocks the UI thread until a watch connects or the 30-second wait for input runs out.
          ListenForDevice();
      }

      private void TestSMS_Click(object sender, EventArgs e)
      {
          // Sends two rounds of +CIEV: 1,1 and then 1,0. Indicator 1 is message according to the
          // +CIND=? reply.
          if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EnableSMS") == 1)
          {
              Welcome.Text += "Sending Message Notification\r\n";
              for (int i = 0; i < 2; i++)
              {
                  client.Client.Send(StringToByte("\r\n+CIEV: 1,1\r\n"));
                  if (debug) Welcome.Text += "+CIEV: 1,1\r\n";
                  DateTime dt = DateTime.Now;
                  // The same seconds-since-midnight wait as incomingSMS_Changed: about 6 seconds,
                  // cut short if the clock passes midnight.
                  int start = 3600 * dt.Hour + 60 * dt.Minute + dt.Second;
                  int end = start + 6;
                  int cur = start;
                  while (cur < end)
                  {
                      dt = DateTime.Now;
                      cur = 3600 * dt.Hour + 60 * dt.Minute + dt.Second;
                      if (cur < start)
                      {
                          if (debug) Welcome.Text += "break\r\n";
                          break;
                      }
                  }
                  client.Client.Send(StringToByte("\r\n+CIEV: 1,0\r\n"));
                  if (debug) Welcome.Text += "+CIEV: 1,0\r\n";
              }
          }
      }

      private void TestCall_Click(object sender, EventArgs e)
      {
          // Simulates a call on the UI thread while monitor is also reading the same socket.
          if ((int)HKLM.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EnableCID") == 1)
          {
              if (debug) Welcome.Text += "Sending Test Call\r\n";
              client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
              if (debug) Welcome.Text += "+CIEV: 2,1\r\n";

              DateTime start = DateTime.Now;
              // Cleared first so a leftover hang-up does not cancel the test at once.
              hangup = false;
              for (int i = 0; i < 2; i++)
              {
                  if (!hangup)
                  {
                      // Before each ring, any commands waiting on the socket are read and answered
                      // here in the same way monitor does.
                      while (client.Client.Available > 0)
                      {
                          byte[] temp = new byte[100];
                          if (debug) this.Invoke(new ThreadStart(delegate() {
                              Welcome.Text += "data ready\r\n";
                          }));
                          int count = client.Client.Receive(temp);

                          // The time reply uses the time at which the round started, not the time
                          // the query arrived.
                          string strT = "+CCLK=\"" + start.Year + "/" + start.Month + "/" + start.Day + "," +
                           start.Hour + ":" + start.Minute + ":" + start.Second + "\"\r\n";

                          this.Invoke(new ThreadStart(delegate()
                          {
                              Welcome.Text += ByteToString(temp) + "\r\n";
                          }));

                          switch (ByteToString(temp))
                          {
                              case "AT*SEMP=1": client.Client.Send(StringToByte("\r\nOK\r\n"));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  OK\r\n";
                                  }));
                                  break;
                              case "AT*SEMP=2": client.Client.Send(StringToByte("\r\nOK\r\n"));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  OK\r\n";
                                  }));
                                  break;
                              case "AT*SEMP=5": client.Client.Send(StringToByte("\r\nOK\r\n"));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  OK\r\n";
                                  }));
                                  break;
                              case "AT+CCLK?": client.Client.Send(StringToByte("\r\n" + strT));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  " + strT;
                                  }));
                                  client.Client.Send(StringToByte("\r\nOK\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() {
                                    Welcome.Text += "  OK\r\n";
                                }));
                                  break;
                              // The silence query and settings and AT+CHUP all count as a hang-up
                              // and stop the remaining rings.
                              case "AT+CSIL?": hangup = true;
                                  client.Client.Send(StringToByte("\r\n+CSIL: 0\r\n"));
                                  client.Client.Send(StringToByte("\r\nOK\r\n"));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  +CSIL: 0\r\n OK\r\n";
                                  }));
                                  break;
                              case "AT+CSIL=1": hangup = true;
                                  client.Client.Send(StringToByte("\r\nOK\r\n"));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  OK\r\n";
                                  }));
                                  break;
                              case "AT+CSIL=0": hangup = true;
                                  client.Client.Send(StringToByte("\r\nOK\r\n"));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  OK\r\n";
                                  }));
                                  break;
                              case "AT+CHUP": hangup = true;
                                  client.Client.Send(StringToByte("\r\nOK\r\n"));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  OK\r\n";
                                  }));
                                  break;
                              default: client.Client.Send(StringToByte("\r\nOK\r\n"));
                                  if (debug) this.Invoke(new ThreadStart(delegate() {
                                      Welcome.Text += "  OK\r\n";
                                  }));
                                  break;

                          }
                      }
                      if (!hangup)
                      {
                          client.Client.Send(StringToByte("\r\nRING\r\n"));
                          if (debug) Welcome.Text += "RING\r\n";

                          // Each round that has not been hung up sends RING and a fixed test
                          // caller.
                          client.Client.Send(StringToByte("\r\n+CLIP: \"TestCaller\", 129, \"5555550100\"\r\n"));
                          if (debug) Welcome.Text += "\r\n+CLIP: \"TestCaller\", 129, \"5555550100\"\r\n";
                          start = DateTime.Now;
                          int st = 3600 * start.Hour + 60 * start.Minute + start.Second;
                          int end = st + 6;
                          int cur = st;
                          // Waits about 6 seconds, ending early on hangup or when the clock passes
                          // midnight.
                          while (cur < end && !hangup)
                          {
                              start = DateTime.Now;
                              cur = 3600 * start.Hour + 60 * start.Minute + start.Second;
                              if (cur < st)
                              {
                                  if (debug) Welcome.Text += "break\r\n";
                                  break;
                              }
                          }
                      }
                  }
                  if (debug) Welcome.Text += "hangup: " + hangup.ToString() + "\r\n";
              }
              client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
              if (debug) Welcome.Text += "+CIEV: 2,0\r\n";
              // Cleared at the end so the next call or test starts with a fresh flag.
              hangup = false;
          }
         
      }

      private void MonitorConnection_Click(object sender, EventArgs e)
      {
           
          // Flips the menu check mark and debugInput together, so the mark always shows whether
          // monitor echoes incoming data.
          if (MonitorConnectionStatus.Checked)
          {
              MonitorConnectionStatus.Checked = false;
              debugInput = false;
              
          }
          else
          {
              MonitorConnectionStatus.Checked = true;
              debugInput = true;
          }

      }

      private void menuItem2_Click(object sender, EventArgs e)
      {
          //test scrolling text    
          client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
          if (debug) Welcome.Text += "+CIEV: 2,1\r\n";
          // The test text is 23 characters long and scrolls through an 11-character window.
          string sent = "Test of scrolling Text!";
          // send first frame
          client.Client.Send(StringToByte("\r\n+CLIP: \"" + "Email: " + incomingEmail.CurrentValue.ToString() + "\", 129, \"" +
              "SMS: " + incomingSMS.CurrentValue.ToString() + "\"" + "\r\n"));

          // The first frame shows the unread email and SMS counts in +CLIP. The debug trace prints
          // placeholder text instead.
          if (debug) Welcome.Text += "\r\n+CLIP: \"test1\", 129, \"sms\"\r\n";
          // Holds the counts for about 6 seconds, less if hangup is raised or the clock passes
          // midnight.
          DateTime dt = DateTime.Now;
          int start = 3600 * dt.Hour + 60 * dt.Minute + dt.Second;
          int end = start + 6;
          int cur = start;
          while (cur < end && !hangup)
          {
              dt = DateTime.Now;
              cur = 3600 * dt.Hour + 60 * dt.Minute + dt.Second;
              if (cur < start)
              {
                  if (debug) Welcome.Text += "break\r\n";
                  break;
              }
          }
          // Closing and reopening the display clears the screen before the scrolling starts.
          client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
          if (debug) Welcome.Text += "+CIEV: 2,0\r\n";
          client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
          if (debug) Welcome.Text += "+CIEV: 2,1\r\n";
          // The window holds 11 characters. The first frame copies up to the first 11 characters
          // of the text, and fewer if the text is shorter.
          char[] line = new char[11];
          char[] tmp2 = sent.ToCharArray();
          int i = 0;
          int ct = 0;
          for (i = 0; i < 11; i++)
          {
              if (i < sent.ToCharArray().Length)
              {
                  line[i] = tmp2[i];
              }
              else
              {
                  break;
              }
          }
          ct += i;

          StringBuilder h = new StringBuilder();

          int n = 0;
          while (n < ct)
          {
              h.Append(line[n]);
              n++;
          }
          // This line is added to Welcome even when debug is off.
          Welcome.Text += "partial: " + h.ToString() + "\r\n";

          client.Client.Send(StringToByte("\r\n+CLIP: \"" + h.ToString() + "\", 129\r\n"));
          if (debug) Welcome.Text += "\r\n+CLIP: \"" + h.ToString() + "\", 129\r\n";
          //wait

          dt = DateTime.Now;
          // Holds the first frame for about 1 second.
          start = 3600 * dt.Hour + 60 * dt.Minute + dt.Second;
          end = start + 1;
          cur = start;
          while (cur < end && !hangup)
          {
              dt = DateTime.Now;
              cur = 3600 * dt.Hour + 60 * dt.Minute + dt.Second;
              if (cur < start)
              {
                  if (debug) Welcome.Text += "break\r\n";
                  break;
              }
          }
          int start2 = ct;
          // ct becomes the index of the next character to bring into the window.
          ct = 11;

          // Each frame shifts the window by 3 characters. With 23 characters the frames start at
          // ct = 11, 14, 17, 20, 23, 26 and 29, which is 7 frames, stopping at 32 = 23 + 9. From
          // ct = 23 onward spaces come in and the text scrolls off.
          while (ct < sent.ToCharArray().Length + 9)
          {
              for (int j = 0; j < 3; j++) //number of chars to shift
              {
                  // Moves slots 1 to 10 into slots 0 to 9. When the loop ends i is 10, so the new
                  // character goes into the last of the 11 slots.
                  for (i = 0; i < 10; i++)
                  {
                      line[i] = line[i + 1];
                  }
                  if (ct < sent.ToCharArray().Length)
                  {
                      line[i] = tmp2[ct];
                  }
                  else
                  {
                      line[i] = ' ';
                  }
                  ct++;
              }
              h.Remove(0, h.Length);

              n = 0;
              while (n < 11)
              {
                  h.Append(line[n]);
                  n++;
              }
 
              //send string
              client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
              if (debug) Welcome.Text += "+CIEV: 2,0\r\n";
              client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
              if (debug) Welcome.Text += "+CIEV: 2,1\r\n";
              client.Client.Send(StringToByte("\r\n+CLIP: \"" + h.ToString() + "\", 129\r\n"));
              if (debug) Welcome.Text += "\r\n+CLIP: \"" + h.ToString() + "\", 129\r\n";
              dt = DateTime.Now;
              // A 40-millisecond pause between frames, done by polling the clock.
              DateTime endSleep = dt.AddMilliseconds(40);
              while (dt < endSleep)
              {
                  dt = DateTime.Now;
              }
          }
          client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
          if (debug) Welcome.Text += "+CIEV: 2,0\r\n";
      }

      private void PhoneStatus_Click(object sender, EventArgs e)
      {

          // status() runs on the UI thread here, so the form is blocked for its 5-second display.
          status();
      }

      private string hexFont(string word)
      {
          // Renders a string directly from the glyph files, one file per character. loadFontTable
          // calls this once per file to fill fontTable.
          char[] chars = word.ToCharArray();

          string msg = "";
 
          foreach (char c in chars)
          {
              string img = "";
              // Maps each character to its glyph file name. This switch must mirror the
              // name-to-character switch in loadFontTable, or the table and the files will
              // disagree.
              switch (c)
              {
                  case ' ': img = "space"; break;
                  case ':': img = "colon"; break;
                  case '-': img = "dash"; break;
                  case '&': img = "amp"; break;
                  case '\'': img = "apostrophe"; break;
                  case '*': img = "asterix"; break;
                  case '@': img = "at"; break;
                  case '^': img = "carrot"; break;
                  case ',': img = "comma"; break;
                  case '$': img = "dollar"; break;
                  case '=': img = "equal"; break;
                  case '!': img = "exclamation"; break;
                  case '/': img = "fs"; break;
                  case '\\': img = "bs"; break;
                  case '>': img = "gthan"; break;
                  case '[': img = "lbrace"; break;
                  case '{': img = "lcurl"; break;
                  case '(': img = "lparen"; break;
                  case '<': img = "lthan"; break;
                  case '#': img = "num"; break;
                  case '%': img = "percent"; break;
                  case '.': img = "period"; break;
                  case '+': img = "plus"; break;
                  case '?': img = "question"; break;
                  case '"': img = "quote"; break;
                  case ']': img = "rbrace"; break;
                  case '}': img = "rcurl"; break;
                  case ')': img = "rparen"; break;
                  case ';': img = "scolon"; break;
                  case '~': img = "tilde"; break;
                  case '_': img = "underscore"; break;
                  case 'A': img = "AA"; break;
                  case 'B': img = "BB"; break;
                  case 'C': img = "CC"; break;
                  case 'D': img = "DD"; break;
                  case 'E': img = "EE"; break;
                  case 'F': img = "FF"; break;
                  case 'G': img = "GG"; break;
                  case 'H': img = "HH"; break;
                  case 'I': img = "II"; break;
                  case 'J': img = "JJ"; break;
                  case 'K': img = "KK"; break;
                  case 'L': img = "LL"; break;
                  case 'M': img = "MM"; break;
                  case 'N': img = "NN"; break;
                  case 'O': img = "OO"; break;
                  case 'P': img = "PP"; break;
                  case 'Q': img = "QQ"; break;
                  case 'R': img = "RR"; break;
                  case 'S': img = "SS"; break;
                  case 'T': img = "TT"; break;
                  case 'U': img = "UU"; break;
                  case 'V': img = "VV"; break;
                  case 'W': img = "WW"; break;
                  case 'X': img = "XX"; break;
                  case 'Y': img = "YY"; break;
                  case 'Z': img = "ZZ"; break;
                  // Any other character uses its own text as the file name, so 'a' opens a.bmp and
                  // '7' opens 7.bmp. Upper-case letters use doubled names such as AA.bmp.
                  default: img = c.ToString(); break;
              }
              string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Resources\\Fonts\\Font1\\";
              string filename = filePath + img + ".bmp";

              // A character with no matching file makes File.OpenRead throw.
              FileStream fs = File.OpenRead(filename);
              byte[] buf = new byte[38];

              fs.Read(buf, 0, 38);

              // The header is parsed the same way as in bmpToHex, reading the same offsets.
              int dfileSize = Convert.ToInt32(buf[5].ToString("X") + buf[4].ToString("X") + buf[3].ToString("X") + buf[2].ToString("X"), 16);
              int doffbits = Convert.ToInt32(buf[13].ToString("X") + buf[12].ToString("X") + buf[11].ToString("X") + buf[10].ToString("X"), 16);
              int dbitWidth = Convert.ToInt32(buf[21].ToString("X") + buf[20].ToString("X") + buf[19].ToString("X") + buf[18].ToString("X"), 16);
              int dbitHeight = Convert.ToInt32(buf[25].ToString("X") + buf[24].ToString("X") + buf[23].ToString("X") + buf[22].ToString("X"), 16);
              int dbitEnd = Convert.ToInt32(buf[37].ToString("X") + buf[36].ToString("X") + buf[35].ToString("X") + buf[34].ToString("X"), 16);

              int bestHpad = 4;
              int num = dbitWidth - dbitWidth % 32;
              if (dbitWidth % 32 > 0)
              {
                  bestHpad = 4 * ((num / 32) + 1);
              }
              else
              {
                  bestHpad = 4 * (num / 32);
              }
              fs.Read(buf, 0, doffbits - 38);

              byte[] temp = new byte[dbitEnd];

              char[,] bmp = new char[dbitWidth, dbitHeight];

              for (int height = 0; height < dbitHeight; height++)
              {
                  string bin = "";
                  string binTmp = "";
                  string l = "";
                  for (int width = 0; width < bestHpad; width++)
                  {
                      fs.Read(temp, 0, 1);
                      bin += Convert.ToString(Convert.ToInt32(temp[0].ToString("X"), 16), 2);
                      binTmp = "";
                      if (bin.Length < 8)
                      {
                          for (int i = 0; i < 8 - bin.Length; i++)
                          {
                              binTmp += "0";
                          }

                      }
                      binTmp += bin;

                      l += binTmp;
                  }
                    
                  // Only the first dbitWidth bits of each row are used, and '0' is stored as '1',
                  // the same inversion as in bmpToHex.
                  char[] ltemp = l.ToCharArray();
                  for (int i = 0; i < dbitWidth; i++)
                  {
                      if (ltemp[i] == 48)
                      {
                          bmp[i, dbitHeight - 1 - height] = '1';
                      }
                      else
                      {
                          bmp[i, dbitHeight - 1 - height] = '0';

                      }
                  }
              }
              string hexData = "";
              string binData = "";
              // Each column's bits form one number, formatted as at least two hex digits. An 8-row
              // glyph gives one byte per column, so a glyph 6 columns wide adds 12 digits.
              for (int width = 0; width < dbitWidth; width++)
              {
                  for (int height = dbitHeight - 1; height >= 0; height--)
                  {
                      binData += bmp[width, height].ToString();

                  }
                  hexData += String.Format("{0:X2}", Convert.ToInt32(binData, 2));
                  binData = "";
              }

              fs.Close();
              // The glyph columns are appended with no gap. Any spacing has to be part of each
              // bitmap.
              msg += hexData;

          }

          return msg;

      }

      private void status()
      {
          // Takes a snapshot of missed calls, unread email and SMS, battery, signal, accessories
          // and voicemail at call time. The screen does not update while it is shown.
          string missedCalls = SystemState.PhoneMissedCalls.ToString();
          string unreadEmail = SystemState.MessagingTotalEmailUnread.ToString();
          string unreadSMS = SystemState.MessagingSmsUnread.ToString();
          string batt = SystemState.PowerBatteryStrength.ToString();
          int signal = SystemState.PhoneSignalStrength;
          bool hsPresent = SystemState.HeadsetPresent;
          bool carkitPresent = SystemState.CarKitPresent;
          int voiceMail = SystemState.MessagingVoiceMailTotalUnread;
          string pad = "";
          string hexStr = "";

          string msg = "";
          string delim = "\r\n";

          client.Client.Send(StringToByte(delim + "+CIEV: 2,1" + delim));

          hexStr = "00" + stringToHexFont("Email: " + unreadEmail);
          pad = "";
          for (int i = 0; i < (96 - hexStr.Length); i++)
          {
              pad += "0";
          }

          client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + hexStr + "\"" + delim));
          client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + pad + "\"" + delim));
          msg += hexStr+ pad;
          hexStr = "00" + stringToHexFont("SMS: " + unreadSMS);
          pad = "";
          for (int i = 0; i < (96 - hexStr.Length); i++)
          {
              pad += "0";
          }
          client.Client.Send(StringToByte(delim + "+GCLIP: 2,\"" + hexStr + "\"" + delim));
          client.Client.Send(StringToByte(delim + "+GCLIP: 3,\"" + pad + "\"" + delim));
          msg += hexStr + pad;
          hexStr = "00" + stringToHexFont("Calls: " + missedCalls);
          pad = "";
          string hexTmp = "";

          // The fixed bit pattern is converted 8 bits at a time into hex pairs, and "00" is added
          // after it.
          if (voiceMail > 0)
          {
              string tmpBin =
                  "000010000001000000001000000000000001000000001000000100000000100000010000";
              string n = "";
              char[] ltmp = tmpBin.ToCharArray();

              for (int i = 0; i < tmpBin.Length; i += 8)
              {
                  for (int j = 0; j < 8; j++)
                  {
                      n += ltmp[i + j].ToString();
                  }
                  hexTmp += String.Format("{0:X2}", Convert.ToInt32(n, 2));
                  n = "";
              }
              hexTmp += "00";
          }
          pad = "";
          for (int i = 0; i < (96 - hexStr.Length - hexTmp.Length); i++)
          {
              pad += "0";
          }
          client.Client.Send(StringToByte(delim + "+GCLIP: 4,\"" + hexStr + pad + "\"" + delim));
          client.Client.Send(StringToByte(delim + "+GCLIP: 5,\"" + hexTmp + "\"" + delim));
          msg += hexStr + pad;

          hexStr = "";

          // Builds one bit string of icons from a fixed leading piece, a battery piece, spacing, a
          // headset piece, more spacing and the signal bars. It is converted to hex further down.
          hexStr += "00000000000111000111011101000001";
 
          // The battery piece is chosen by comparing names with BatteryLevel members. A level with
          // no match adds nothing, so the icons after it move left.
          if (batt == BatteryLevel.VeryHigh.ToString())
          {
              hexStr += "010111010101110101011101010111010101110101011101010000010111111100000000";
          }
          if (batt == BatteryLevel.High.ToString())
          {
              hexStr += "010000010101110101011101010111010101110101011101010000010111111100000000";
          }
          if (batt == BatteryLevel.Medium.ToString())
          {
              hexStr += "010000010100000101011101010111010101110101011101010000010111111100000000";
          }
          if (batt == BatteryLevel.Low.ToString())
          {
              hexStr += "010000010100000101000001010111010101110101011101010000010111111100000000";
          }
          if (batt == BatteryLevel.VeryLow.ToString())
          {
              hexStr += "010000010100000101000001010000010101110101011101010000010111111100000000";
          }

          hexStr += "000000000000000000000000000000000000000000000000";

          if (hsPresent || !hsPresent)
          {
              hexStr += "00000000000000000011110000011010000000010110000101000001010110100011110000000000";
          }
          else
          {
              hexStr += "00000000000000000000000000000000000000000000000000000000000000000000000000000000";
          }

          hexStr += "000000000000000000000000000000000000000000000000";
 
          hexStr += "00000000";

          // One 16-bit piece is added for each threshold passed, and an 8-bit piece for the last
          // one. A signal of 40 passes 0, 15 and 30, which adds three pieces or 48 bits.
          if (signal > 0)
          {
              hexStr += "0110000000000000";

              if (signal > 15)
              {
                  hexStr += "0111000000000000";
                              
                  if (signal > 30)
                  {
                      hexStr += "0111100000000000";
                                  
                      if (signal > 50)
                      {
                          hexStr += "0111110000000000";
                                      
                          if (signal > 70)
                          {
                              hexStr += "0111111000000000";
                                          
                              if (signal > 85)
                              {
                                  hexStr += "01111111";
                              }
                          }
                      }
                  }
              }
          }

          
          // Converts 8 bits at a time, so the total length must be a multiple of 8 or the ltmp2[i
          // + j] index runs past the end. Every piece appended above is a multiple of 8 bits.
          string tmp = "";
          char[] ltmp2 = hexStr.ToCharArray();

          hexStr = "";
          for (int i = 0; i < ltmp2.Length; i += 8)
          {
              for (int j = 0; j < 8; j++)
              {
                  tmp += ltmp2[i + j].ToString();
              }
              hexStr += String.Format("{0:X2}", Convert.ToInt32(tmp, 2));
              tmp = "";
          }

          pad = "";
          for (int i = 0; i < (96 - hexStr.Length); i++)
          {
              pad += "0";
          }

          client.Client.Send(StringToByte(delim + "+GCLIP: 6,\"" + hexStr + "\"" + delim));
          client.Client.Send(StringToByte(delim + "+GCLIP: 7,\"" + pad + "\"" + delim));
          msg += hexStr + pad;
          DateTime dt = DateTime.Now;
          DateTime end = dt.AddSeconds(5);
          // Holds the status screen for 5 seconds and then closes it.
          while (dt < end)
          {
              dt = DateTime.Now;
          }

          client.Client.Send(StringToByte(delim + "+CIEV: 2,0" + delim));
      }

      private void animation()
      {
          // A frame pattern stored as binary text. The loop below converts it to hex with the bit
          // order reversed within each byte.
          string mybase = "000000000000000000000000000000000000000000000000000000000000000000000001000000000000000000011111111000000001110000000000000000000000000000000100000001000000000000000000000000000000000000000000000000000000110001111100000000000000000000000000000000000000010000000100000000000000000000000000000001000000000000000000000111111110000000011100000000000000000000000000000001000000010000000000000000000000000000000000000000000000000000001100011111000000000000000000000000000000000000000100000001000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
          //base I 
          string baseI = "000000010000000100000001000000010000000100000001000000010000000100000000000000110000010000000011000000000111111100010000000011110000000100000000000000000000000100000001000000010000001000000010000000010000000000011111000001100000000100000001000000010000000000000000000000010000000100000001000000000000001100000100000000110000000001111111000100000000111100000001000000000000000000000001000000010000000100000010000000100000000100000000000111110000011000000001000000010000000100000000000000000000000100000001000000010000000000000011000001000000001100000000011111110001000000001111000000010000000000000000000000010000000100000001000000100000001000000001000000000001111100000110000000010000000100000001000000000000000000000001000000010000000100000001000000010000000100000001";
          string tmp = "";
          char[] tmp2 = mybase.ToCharArray();
          string arry = "";
          int i = 0;
          // Reads each 8-bit group backwards, so "00000001" becomes "10000000", which is "80".
          for (i = 0; i < mybase.Length; i += 8)
          {
              for (int j = 7; j >= 0; j--)
              {
                  tmp += tmp2[i + j].ToString();
              }
              arry += String.Format("{0:X2}",Convert.ToInt32(tmp, 2));
              tmp = "";
          }
          mybase = arry;
          //now convert baseI
          arry = "";
          tmp = "";
          tmp2 = baseI.ToCharArray();
          i = 0;
          // baseI is converted in normal bit order, so "00000001" becomes "01".
          for (i = 0; i < baseI.Length; i += 8)
          {
              for (int j = 0; j < 8; j++)
              {
                  tmp += tmp2[i + j].ToString();
              }
              arry += String.Format("{0:X2}", Convert.ToInt32(tmp, 2));
              tmp = "";
          }
          baseI = arry;
          client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
          string line = "";
          string tmpLine = "";
          string pad = "";
       
          //show frames

          tmp = "";
          char[] temp3 = mybase.ToCharArray();
          char[] temp4 = baseI.ToCharArray();
          i = 0;
          // Each step adds 6 hex digits (three bytes) to both growing lines and resends them, so
          // the pattern appears to draw across the screen. temp4 is indexed with the same offsets
          // as temp3, so baseI must convert to at least as many digits as mybase.
          for ( i = 0; i < temp3.Length; i+= 6)
          {
              tmpLine = tmpLine + temp4[i] + temp4[i + 1] + temp4[i + 2] + temp4[i + 3] + temp4[i + 4] + temp4[i + 5];
              line = line + temp3[i] + temp3[i + 1] + temp3[i + 2] + temp3[i + 3] + temp3[i + 4] + temp3[i + 5];
              int j = 0;
              for(j = 0; j < 192 - line.Length; j++){
                  pad += '0';
              }
              client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + line + "\"\r\n"));
              client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + pad + "\"\r\n"));
              client.Client.Send(StringToByte("\r\n+GCLIP: 2,\"" + tmpLine + "\"\r\n"));
              client.Client.Send(StringToByte("\r\n+GCLIP: 3,\"" + pad + "\"\r\n"));
              pad = "";
          }

          client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
          // Leaves the shared state at waiting after the animation.
          currentState = (int)state.waiting;
      }
 
      private void EKG_Click(object sender, EventArgs e)
      {
          animation();
      }

      /************************
       * run in seperate thread
      ************************/
      private void monitor()
      {
          // array holds each Receive, and temp2 holds cmdBuf followed by array, so a command split
          // across the two reads is matched as one line.
          byte[] array = new byte[100];
          byte[] temp2 = new byte[200];
          // Runs until Exit or until the link drops. ListenForDevice sets connectionEstablished
          // before starting this thread.
          while (!closethreads && connectionEstablished)
          {
              NetworkStream ns = client.GetStream();
              byte[] data = new byte[1];
              // Blocks until one byte arrives. A result of 0 means the watch closed the link.
              int len = ns.Read(data, 0, 1);
              if (len > 0)
              {
                  // NUL bytes are skipped. A carriage return or line feed also adds nothing,
                  // because ByteToString stops at it.
                  if (data[0] != '\0')
                  {
                      cmdBuf += ByteToString(data);
                  }
                  outofrange = false;
                  data.Initialize();
 
              }
              else
              {
                  // On a lost link, the state is cleared and a message is shown through Invoke,
                  // because this is not the UI thread.
                  outofrange = true;
                  cmdBuf = "";
                  data.Initialize();
                  ns.Close();
                  connectionEstablished = false;
                  this.Invoke(new ThreadStart(delegate()
                  {
                      Welcome.Text = "Connection Lost! Waiting for reconnect.\r\n";
                  }));
                  // Invoke is synchronous, so this thread waits while ListenForDevice runs on the
                  // UI thread. After a reconnect, that call starts a fresh monitor, and this
                  // thread then aborts itself.
                  this.Invoke(new ThreadStart(delegate()
                  {
                      ListenForDevice();
                  }));
                  Thread.CurrentThread.Abort();
              }
            if (!outofrange)
            {
                // Parses when the socket has more data or a byte is already buffered in cmdBuf.
                if (client.Client.Available > 0 || cmdBuf !="")
                {
                    if (debugInput)
                    {
                        this.Invoke(new ThreadStart(delegate()
                        {
                            Welcome.Text += "Incoming Data: " + "\r\n";
                        }));
                    }
                    int received = client.Client.Receive(array);
                    // Joins the buffered byte and the received block. For example "A" followed by
                    // "T+CHUP\r\n" becomes "AT+CHUP" after ByteToString.
                    byte[] temp = StringToByte(cmdBuf);
                    for (int i = 0; i < cmdBuf.Length; i++)
                    {
                        temp2[i] = temp[i];
                    }
                    for (int i = 0; i < array.Length; i++)
                    {
                        temp2[i + temp.Length] = array[i];
                    }
                    cmdBuf = "";
                    array.Initialize();
                    DateTime dt = DateTime.Now;
                    string strTime = "+CCLK=\"" + dt.Year + "/" + dt.Month + "/" + dt.Day + "," +
                                dt.Hour + ":" + dt.Minute + ":" + dt.Second + "\"\r\n";
                    if (debugInput)
                    {
                        this.Invoke(new ThreadStart(delegate()
                        {
                            Welcome.Text += ByteToString(temp2) + "\r\n";
                        }));
                    }
                    // Only the first line of the combined buffer is matched, in the same way as
                    // the handshake in ListenForDevice.
                    switch (ByteToString(temp2))
                    {
                        // In media mode, this starts the player and sends a play/pause key.
                        // Otherwise it shows the status screen, which runs on this thread, so no
                        // watch input is read during its 5-second display.
                        case "AT*SEMP=1": enableWMP = 0;
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke( new ThreadStart(delegate() { Welcome.Text += "  OK\r\n"; }));
                            if (WMPactive)
                            {
                                // The key press goes to the window that has focus, so the
                                // 70-millisecond poll sits between starting the player and the key
                                // event.
                                Process.Start("wmplayer.exe", "");
                                DateTime dt3 = dt.AddMilliseconds(70);
                                while (dt < dt3)
                                {
                                    dt = DateTime.Now;
                                }
                                pausePlay();
                            }
                            else
                            {
                                status();
                            }
                          
                            break;
                        case "AT*SEMP=2": enableWMP = 0;
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  OK\r\n";
                            }));

                            if (WMPactive)
                            {
                                Process.Start("wmplayer.exe", "");
                                DateTime dt3 = dt.AddMilliseconds(70);
                                while (dt < dt3)
                                {
                                    dt = DateTime.Now;
                                }
                                pausePlay();
                            }
                            else
                            {
                                status();
                            }
                            break;
                        // In media mode this skips to the next track. Otherwise it opens the menu
                        // on its own thread, so this loop keeps reading the presses that advance
                        // it.
                        case "AT*SEMP=5": enableWMP = 0;
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  OK\r\n";
                            }));
                            if (WMPactive)
                            {
                                Process.Start("wmplayer.exe", "");
                                DateTime dt3 = dt.AddMilliseconds(80);
                                while (dt < dt3)
                                {
                                    dt = DateTime.Now;
                                }
                                nextTrack();

                            }

                            else
                            {
                                menu = 1; //first menu item
                                Thread t;
                                ThreadStart ts = new ThreadStart(mainMenu);
                                t = new Thread(ts);
                                t.IsBackground = true;
                                t.Start();
                            }
                            break;
                        // Counts the time queries in a row. The fourth in a row toggles media
                        // mode.
                        case "AT+CCLK?": enableWMP++;
                            client.Client.Send(StringToByte("\r\n" + strTime));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  " + strTime;
                            }));
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  OK\r\n";
                            }));
                            // For example, four AT+CCLK? requests with only unrecognised lines
                            // between them reach 4. enableWMP resets to 0 and WMPactive flips.
                            if (enableWMP >= 4)
                            {
                                enableWMP = 0;
                                if (WMPactive)
                                {
                                    // Turning media mode off shows a two-line notice for 4
                                    // seconds.
                                    WMPactive = false;
                                    client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));

                                    string hexStr = "00" + stringToHexFont("WMP CONTROL");
                                    string pad = "";
                                    for (int j = 0; j < (192 - hexStr.Length); j++)
                                    {
                                        pad += "0";
                                    }
                                    hexStr += pad;
                                    hexStr = hexStr.Substring(0, 192);
                                    string hexStr2 = "00" + stringToHexFont("DEACTIVATED");
                                    pad = "";
                                    for (int j = 0; j < (192 - hexStr2.Length); j++)
                                    {
                                        pad += "0";
                                    }
                                    hexStr2 += pad;
                                    hexStr2 = hexStr2.Substring(0, 192);
                                    client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + hexStr + "\"\r\n"));
                                    client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + hexStr2 + "\"\r\n"));
                                    DateTime dt3 = DateTime.Now;
                                    DateTime dt2 = dt3.AddSeconds(4);
                                    while (dt3 < dt2)
                                    {
                                        dt3 = DateTime.Now;
                                    }

                                    client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
                                    client.Client.Send(StringToByte("\r\nOK\r\n"));
                                    currentState = (int)state.waiting;
                                    if (debug) this.Invoke(new ThreadStart(delegate() {
                                        Welcome.Text += "WMP Deactivated\r\n";
                                    }));

                                }
                                else
                                {
                                    // Turning media mode on also starts the player, so the
                                    // following button presses have a window to act on.
                                    WMPactive = true;
                                    client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));

                                    string hexStr = "00" + stringToHexFont("WMP CONTROL");
                                    string pad = "";
                                    for (int j = 0; j < (192 - hexStr.Length); j++)
                                    {
                                        pad += "0";
                                    }
                                    hexStr += pad;
                                    hexStr = hexStr.Substring(0, 192);
                                    string hexStr2 = "00" + stringToHexFont("ACTIVATED");
                                    Process.Start("wmplayer.exe", "");
                                    pad = "";
                                    for (int j = 0; j < (192 - hexStr2.Length); j++)
                                    {
                                        pad += "0";
                                    }
                                    hexStr2 += pad;
                                    hexStr2 = hexStr2.Substring(0, 192);
                                    client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + hexStr + "\"\r\n"));
                                    client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + hexStr2 + "\"\r\n"));
                                    DateTime dt3 = DateTime.Now;
                                    DateTime dt2 = dt3.AddSeconds(4);
                                    while (dt3 < dt2)
                                    {
                                        dt3 = DateTime.Now;
                                    }

                                    client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
                                    client.Client.Send(StringToByte("\r\nOK\r\n"));
                                    currentState = (int)state.waiting;
                                    if (debug) this.Invoke(new ThreadStart(delegate() {
                                        Welcome.Text += "WMP Activated\r\n";
                                    }));

                                }
                            }
                            break;
                        // Answers the silence query with 0 and resets the media counter.
                        case "AT+CSIL?": enableWMP = 0;
                            client.Client.Send(StringToByte("\r\n+CSIL: 0\r\n"));
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  +CSIL: 0\r\n OK\r\n";
                            }));
                            break;
                        // This command leaves enableWMP unchanged, unlike the other named
                        // commands.
                        case "AT+CSIL=1":
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  OK\r\n";
                            }));
                            // While appointments is running, this sets interrupt and busy-waits
                            // until appointments restores currentState, then clears the flag and
                            // shows tasks on a new thread.
                            if (currentState == (int)state.appointments)
                            {
                                interrupt = true;
                                while (currentState == (int)state.appointments) { }
                                interrupt = false;
                                Thread t;
                                ThreadStart ts = new ThreadStart(tasks);
                                t = new Thread(ts);
                                t.IsBackground = true;
                                t.Start();
                            }
                            // While the menu is shown, the display is closed and reopened and
                            // nextMenu is set, so mainMenu steps to the next entry.
                            if (currentState == (int)state.menu)
                            {
                                client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
                                client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
                                nextMenu = true;
                            }
                            break;
                        case "AT+CSIL=0": enableWMP = 0;
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  OK\r\n";
                            }));
                            break;
                        // A hang-up. hangup is set here for the call loops to poll.
                        case "AT+CHUP": enableWMP = 0;
                            hangup = true;
                            client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  OK\r\n";
                            }));
                            // In the menu, a hang-up advances to the next entry. Otherwise a key
                            // press and release is sent to the focused window and the display is
                            // closed.
                            if (currentState == (int)state.menu)
                            {
                                nextMenu = true;
                            }
                            else
                            {
                                keybd_event(0x73, 0, 0, 0);
                                keybd_event(0x73, 0, 0x0002, 0);

                                client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
                                if (debug) this.Invoke(new ThreadStart(delegate() {
                                    Welcome.Text += "  +CIEV: 2,0\r\n";
                                }));
                            }
                            break;
                        // Any other command gets OK without changing any state.
                        default: client.Client.Send(StringToByte("\r\nOK\r\n"));
                            if (debug) this.Invoke(new ThreadStart(delegate() {
                                Welcome.Text += "  OK\r\n";
                            }));
                            break;

                    } 
                    cmdBuf = "";

                }
            }
            else
            {
                closethreads = true;
            }
          }
      }

      private void mainMenu()
      {
          string msg = "";
          string line = "";
          string pad = "";
          // The menu stays up for 3 seconds after the last step. Each nextMenu restarts that
          // window.
          DateTime dt1 = DateTime.Now;
          DateTime dt2 = dt1.AddSeconds(3);
          // Setting menu state routes monitor's AT+CSIL=1 and AT+CHUP to nextMenu instead of their
          // normal handling.
          currentState = (int)state.menu;
          client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
          while (dt1 < dt2 && !interrupt)
          {
              dt1 = DateTime.Now;
              // Steps the entry from 1 to 4 and wraps from 4 back to 1.
              if (nextMenu)
              {
                  if (menu < 4)
                  {
                      menu++;
                  }
                  else
                  {
                      menu = 1;
                  }
                  dt2 = dt1.AddSeconds(3);
                  nextMenu = false;
              }
              // Every pass of the loop reads the selected bitmap again and resends it, so the
              // watch is refreshed continuously until the window ends.
              switch (menu)
              {
                  case 1: msg = bmpToHex("Resources\\Menu\\status.bmp");
                      line = msg.Substring(0, 192);
                      pad = msg.Substring(192, 192);
                      break;
                  case 2: msg = bmpToHex("Resources\\Menu\\appointments.bmp");
                      line = msg.Substring(0, 192);
                      pad = msg.Substring(192, 192);
                      break;
                  case 3: msg = bmpToHex("Resources\\Menu\\tasks.bmp");
                      line = msg.Substring(0, 192);
                      pad = msg.Substring(192, 192);
                      break;
                  case 4: msg = bmpToHex("Resources\\Menu\\weather.bmp");
                      line = msg.Substring(0, 192);
                      pad = msg.Substring(192, 192);
                      break;
                  default: msg = bmpToHex("sample.bmp");
                      line = msg.Substring(0, 192);
                      pad = msg.Substring(192, 192);
                      break;
              }
              client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + line + "\"\r\n"));
              client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + pad + "\"\r\n"));
          }
          // When the window ends, the display is closed and OK is sent before the chosen screen
          // starts.
          client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
          client.Client.Send(StringToByte("\r\nOK\r\n"));
          currentState = (int)state.waiting;
          // The chosen screen runs on its own thread. Two steps from the start leave menu at 3,
          // which starts tasks; entry 4 starts nothing.
          switch (menu)
          {
              case 1: Thread t;
                  ThreadStart ts = new ThreadStart(status);
                  t = new Thread(ts);
                  t.IsBackground = true;
                  t.Start(); break;
              case 2: Thread t1;
                  ThreadStart ts1 = new ThreadStart(appointments);
                  t1 = new Thread(ts1);
                  t1.IsBackground = true;
                  t1.Start(); break;
              case 3: Thread t2;
                  ThreadStart ts2 = new ThreadStart(tasks);
                  t2 = new Thread(ts2);
                  t2.IsBackground = true;
                  t2.Start(); break;
              case 4: break;
          }
          // Reset so the next menu starts at the first entry with no step pending.
          menu = 1;
          nextMenu = false;
      }


    
 /*******************************
 * WMP Control
 *******************************/

      private void pausePlay()
      {
          // A keybd_event press and release of one key, sent to the focused window, followed by
          // the current track details.
          keybd_event(0x0D, 0, 0, 0);
          keybd_event(0x0D, 0, 0x0002, 0);
          displayTrackInfo();
      }

      private void nextTrack()
      {
          // A press and release of a different key, with no track display. The WMPtrack change
          // event shows the new track instead.
          keybd_event(0x27, 0, 0, 0);
          keybd_event(0x27, 0, 0x0002, 0);
      }

      private void WMPtrack_Changed(object sender, ChangeEventArgs args)
      {
          displayTrackInfo();
      }

      private void displayTrackInfo()
      {
          if (connectionEstablished)
          {
              //display track info on the watch
              
              //null for a track without artist or title
              string hexStr = "00" + stringToHexFont(SystemState.MediaPlayerTrackArtist ?? "");
              client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
              string pad = "";
              for (int i = 0; i < (192 - hexStr.Length); i++)
              {
                  pad += "0";
              }
              hexStr += pad;
              hexStr = hexStr.Substring(0, 192);
              string hexStr2 = "00" + stringToHexFont(SystemState.MediaPlayerTrackTitle ?? "");
              pad = "";
              for (int i = 0; i < (192 - hexStr2.Length); i++)
              {
                  pad += "0";
              }
              hexStr2 += pad;
              hexStr2 = hexStr2.Substring(0, 192);
              client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + hexStr + "\"\r\n"));
              client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + hexStr2 + "\"\r\n"));
              DateTime dt3 = DateTime.Now;
              DateTime dt = dt3.AddSeconds(4);
              while (dt3 < dt)
              {
                  dt3 = DateTime.Now;
              }

              // Closes the display and sends OK once the 4-second hold ends.
              client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
              client.Client.Send(StringToByte("\r\nOK\r\n"));

          }
      }

      private void FontTest_Click(object sender, EventArgs e)
      {
          string pad = "";
          string line = "";
          string delim = "\r\n";
          string hexStr = "";

          // Shows three two-line screens of sample characters, 7 seconds each. Characters without
          // a fontTable row vanish, so the screens show which glyphs were loaded.
          if (connectionEstablished)
          {
              client.Client.Send(StringToByte(delim + "+CIEV: 2,1" + delim));
              // Upper-case letters and digits. The second screen repeats this with lowercase
              // letters.
              line = "00" + stringToHexFont("ABCDEFGHIJKLMNOPQRS");
              for (int i = 0; i < (192 - line.Length); i++)
              {
                  pad += "0";
              }
              line += pad;
              line = line.Substring(0, 192);
              client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
              hexStr = "00" + stringToHexFont("TUVWXYZ0123456789");
              pad = "";
              for (int i = 0; i < (192 - hexStr.Length); i++)
              {
                  pad += "0";
              }
              hexStr += pad;
              hexStr = hexStr.Substring(0, 192);

              client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));
              DateTime dt = DateTime.Now;
              DateTime end = dt.AddSeconds(7);
              while (dt < end)
              {
                  dt = DateTime.Now;
              }

              line = "00" + stringToHexFont("abcdefghijklmnopqrst");
              pad = "";
              for (int i = 0; i < (192 - line.Length); i++)
              {
                  pad += "0";
              }
              line += pad;
              line = line.Substring(0, 192);
              client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
              hexStr = "00" + stringToHexFont("uvwxyz0123456789");
              pad = "";
              for (int i = 0; i < (192 - hexStr.Length); i++)
              {
                  pad += "0";
              }
              hexStr += pad;
              hexStr = hexStr.Substring(0, 192);

              client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));

              dt = DateTime.Now;
              end = dt.AddSeconds(7);
              while (dt < end)
              {
                  dt = DateTime.Now;
              }

              // Symbols, each of which must map to a glyph file through the name switches in
              // hexFont and loadFontTable.
              line = "00" + stringToHexFont("~!@#$%^&*()_-+=");
              pad = "";
              for (int i = 0; i < (192 - line.Length); i++)
              {
                  pad += "0";
              }
              line += pad;
              line = line.Substring(0, 192);
              client.Client.Send(StringToByte(delim + "+GCLIP: 0,\"" + line + "\"" + delim));
              hexStr = "00" + stringToHexFont("{}:;\"'\\/?><,.");
              pad = "";
              for (int i = 0; i < (192 - hexStr.Length); i++)
              {
                  pad += "0";
              }
              hexStr += pad;
              hexStr = hexStr.Substring(0, 192);

              client.Client.Send(StringToByte(delim + "+GCLIP: 1,\"" + hexStr + "\"" + delim));

              dt = DateTime.Now;
              end = dt.AddSeconds(7);
              while (dt < end)
              {
                  dt = DateTime.Now;
              }
              client.Client.Send(StringToByte(delim + "+CIEV: 2,0" + delim));
              client.Client.Send(StringToByte(delim + "OK" + delim));
          }
      }

      private void loadFontTable(string path)
      {
          // Every file in the font folder fills one table row, in the order GetFiles returns them.
          string[] filePaths = Directory.GetFiles(path);
          int i = 0;
          foreach (string file in filePaths)
          {
              string fileEx = Path.GetFileName(file);
              // The file name before its first dot is used. A name with no dot makes Substring
              // throw.
              string fileName = fileEx.Substring(0, fileEx.IndexOf('.'));
              string img = "";
              // The reverse of hexFont's switch: it maps a file name back to the character that
              // the glyph draws.
              switch (fileName)
              {
                  case "space": img = " "; break;
                  case "colon": img = ":"; break;
                  case "dash": img = "-"; break;
                  case "amp": img = "&"; break;
                  case "apostrophe": img = "'"; break;
                  case "asterix": img = "*"; break;
                  case "at": img = "@"; break;
                  case "carrot": img = "^"; break;
                  case "comma": img = ","; break;
                  case "dollar": img = "$"; break;
                  case "equal": img = "="; break;
                  case "exclamation": img = "!"; break;
                  case "fs": img = "/"; break;
                  case "bs": img = "\\"; break;
                  case "gthan": img = ">"; break;
                  case "lbrace": img = "["; break;
                  case "lcurl": img = "{"; break;
                  case "lparen": img = "("; break;
                  case "lthan": img = "<"; break;
                  case "num": img = "#"; break;
                  case "percent": img = "%"; break;
                  case "period": img = "."; break;
                  case "plus": img = "+"; break;
                  case "question": img = "?"; break;
                  case "quote": img = "\""; break;
                  case "rbrace": img = "]"; break;
                  case "rcurl": img = "}"; break;
                  case "rparen": img = ")"; break;
                  case "scolon": img = ";"; break;
                  case "tilde": img = "~"; break;
                  case "underscore": img = "_"; break;
                  // Other names map to their first character, so AA becomes "A" and a becomes "a".
                  default: img = fileName.Substring(0, 1); break;
              }
              // fontTable has 100 rows, so a folder with more than 100 files overruns it.
              fontTable[i, 0] = img;
              // The glyph hex is cached here, so each file is read once. stringToHexFont then only
              // searches this table.
              fontTable[i, 1] = hexFont(img);
              i++;
          }
          
      }

      private string stringToHexFont(string phrase)
      {
          char[] chars = phrase.ToCharArray();
          string msg = "";

          // Output is laid out in 192-digit lines, matching one GCLIP line.
          int lineSize = 192;
          bool nextString = false;

          foreach (char c in chars)
          {
              // Every row is scanned, and each matching row appends its glyph. A character with no
              // row adds nothing.
              for (int i = 0; i < fontTable.GetLength(0); i++)
              {
                  if (fontTable[i, 0] == c.ToString())
                  {
                    
                      // When a glyph would cross the line end, "00" pairs fill the line and the
                      // limit moves to the next 192 digits. At 186 digits with a 12-digit glyph,
                      // three pairs reach 192 and the glyph starts the next line.
                      if ((msg.Length + fontTable[i, 1].Length) > lineSize)
                      {
                          while (msg.Length < lineSize)
                          {
                              msg += "00";
                          }
                          lineSize += 192;
                          nextString = true;
                      }
                      // After a wrap, spaces are skipped until the next visible character, so no
                      // line starts with a space.
                      if (nextString)
                      {
                          if (c != ' ')
                          {
                              msg += fontTable[i, 1];
                            nextString = false;
                          }
                      }
                      else msg += fontTable[i, 1];
                  }
              }

          }

          // The result is not padded at the end. Callers add "00" in front and pad to 192 or 384
          // digits themselves.
          return msg;

      }

      private void ShowBmp_Click(object sender, EventArgs e)
      {
          client.Client.Send(StringToByte("\r\n+CIEV: 2,1\r\n"));
          // Shows each of the four menu bitmaps, the same ones mainMenu uses, for 1 second, and
          // holds the last for 3 seconds.
          string bmp = bmpToHex("Resources\\Menu\\status.bmp");
          string line = bmp.Substring(0, 192);
          string pad = bmp.Substring(192, 192);

          client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + line + "\"\r\n"));
          client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + pad + "\"\r\n"));
          DateTime dt = DateTime.Now;
          DateTime end = dt.AddSeconds(1);
          while (dt < end && !interrupt)
          {
              dt = DateTime.Now;
          }

          bmp = bmpToHex("Resources\\Menu\\appointments.bmp");
          line = bmp.Substring(0, 192);
          pad = bmp.Substring(192, 192);

          client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + line + "\"\r\n"));
          client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + pad + "\"\r\n"));
          dt = DateTime.Now;
          end = dt.AddSeconds(1);
          while (dt < end)
          {
              dt = DateTime.Now;
          }

          bmp = bmpToHex("Resources\\Menu\\tasks.bmp");
          line = bmp.Substring(0, 192);
          pad = bmp.Substring(192, 192);

          client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + line + "\"\r\n"));
          client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + pad + "\"\r\n"));
          dt = DateTime.Now;
          end = dt.AddSeconds(1);
          while (dt < end)
          {
              dt = DateTime.Now;
          }

          bmp = bmpToHex("Resources\\Menu\\weather.bmp");
          line = bmp.Substring(0, 192);
          pad = bmp.Substring(192, 192);

          client.Client.Send(StringToByte("\r\n+GCLIP: 0,\"" + line + "\"\r\n"));
          client.Client.Send(StringToByte("\r\n+GCLIP: 1,\"" + pad + "\"\r\n"));
          dt = DateTime.Now;
          end = dt.AddSeconds(3);
          while (dt < end)
          {
              dt = DateTime.Now;
          }
          client.Client.Send(StringToByte("\r\n+CIEV: 2,0\r\n"));
          client.Client.Send(StringToByte("\r\nOK\r\n"));
      }

      private void pickEmail_Click(object sender, EventArgs e)
      {
          // The email chooser is shown non-modally. Show returns at once, and this form stays
          // usable.
          ChooseEmail email = new ChooseEmail();
          email.Show();
      }
    }

}
