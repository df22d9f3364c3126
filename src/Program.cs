/*
 * Starts the window with the crossing file named in the first argument, or with Cruce.xml next to
 * the executable.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ProjecteTFG
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new Principal(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cruce.xml")));
        }
    }
}
