/*
 * Starts the Windows Forms application with Form1 as its window, unless another process with the
 * same name is already running.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace _UnitUpdater
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string processName = Process.GetCurrentProcess().ProcessName;
            Process[] processes = Process.GetProcessesByName(processName);
            // The list includes this process itself, so more than one entry means another copy is
            // running.
            if (processes.Length > 1)
            {
                MessageBox.Show("Application is already running", "Unit Updater");
                return;
            }
            Application.Run(new Form1());
        }        
    }
}
