using System;
using System.Windows.Forms;

namespace btWatch
{
    static class Program
    {
        /// <summary>
        /// Runs setup; the argument Form1 opens the earlier window instead.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "Form1")
            {
                Application.Run(new Form1());
            }
            else
            {
                Application.Run(new setup());
            }
        }
    }
}
