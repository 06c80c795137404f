// Stand-in for MAPIdotnet, the phone's mail stores: one store a mail account of the phone folder
// (StandIn.PhoneFolder), mail/<account>.txt, whose lines (sender|subject) are the messages of
// its receive folder, oldest first.
using StandIn;

namespace MAPIdotnet
{
    public interface IMAPIContact
    {
        string Name { get; }
    }

    public interface IMAPIMessage
    {
        IMAPIContact Sender { get; }
        string Subject { get; }
    }

    public interface IMAPIFolder
    {
        int NumSubItems { get; }
        IMAPIMessage[] GetNextMessages(int count);
    }

    public interface IMAPIMsgStore
    {
        string DisplayName { get; }
        IMAPIFolder ReceiveFolder { get; }
    }

    public class MAPI
    {
        public IMAPIMsgStore[] MesssageStores
        {
            get
            {
                string[] accounts = PhoneFolder.MailAccounts();
                IMAPIMsgStore[] stores = new IMAPIMsgStore[accounts.Length];
                for (int i = 0; i < accounts.Length; i++) stores[i] = new MailStore(accounts[i]);
                return stores;
            }
        }

        private class MailStore : IMAPIMsgStore, IMAPIFolder
        {
            private readonly string name;

            public MailStore(string name)
            {
                this.name = name;
            }

            public string DisplayName { get { return name; } }
            public IMAPIFolder ReceiveFolder { get { return this; } }
            public int NumSubItems { get { return PhoneFolder.Lines("mail/" + name + ".txt").Length; } }

            /// <summary>
            /// Each call starts again from the first line here, whereas the library's call carries
            /// on from where the last one stopped.
            /// </summary>
            public IMAPIMessage[] GetNextMessages(int count)
            {
                string[] lines = PhoneFolder.Lines("mail/" + name + ".txt");
                IMAPIMessage[] messages = new IMAPIMessage[System.Math.Min(count, lines.Length)];
                for (int i = 0; i < messages.Length; i++) messages[i] = new Mail(lines[i]);
                return messages;
            }
        }

        private class Mail : IMAPIMessage, IMAPIContact
        {
            private readonly string[] fields;

            public Mail(string line)
            {
                fields = (line + "|").Split(new char[] { '|' }, 2);
            }

            public IMAPIContact Sender { get { return this; } }
            public string Name { get { return fields[0]; } }
            public string Subject { get { return fields[1].TrimEnd('|'); } }
        }
    }
}
