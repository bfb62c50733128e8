using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;

namespace Unit_Updater
{
    /// <summary>
    /// An instrument on a serial port: one command line, one reply line. The default queries hold
    /// the instrument with Control and give it back with Release.
    /// </summary>
    class BaseInstrument
    {
        protected SerialPort port;
        protected string_helpers string_helpers = new string_helpers();
        private port_helpers port_helpers = new port_helpers();

        public void SetPort(SerialPort port)
        {
            this.port = port;
        }

        /// <summary>
        /// Returns the reply line, or "" when nothing came.
        /// </summary>
        public string try_command(string command)
        {
            string response = "";
            port_helpers.SerialWrite(port, command);
            port_helpers.SerialRead(port, ref response);
            return response;
        }

        public bool Control()
        {
            return try_command("CONTROL") == "OK";
        }

        public void Release()
        {
            try_command("RELEASE");
        }

        /// <summary>
        /// The id before the first space of the reply to "ID?", e.g. "1009 V2.0.1" gives 1009; 0
        /// when there is no reply or no number.
        /// </summary>
        public virtual int Instrumentq()
        {
            string response = try_command("ID?");
            int id;
            int.TryParse(response.Split(' ')[0], out id);
            return id;
        }

        /// <summary>
        /// An empty reply, "E91" or an echo of the command counts as no answer and gives "".
        /// </summary>
        string held_query(string command)
        {
            string response = "";
            if (Control())
                response = try_command(command);
            Release();
            if (response == "E91" || response == command)
                return "";
            return response;
        }

        public virtual string Versionq()
        {
            return string_helpers.VersionStringFromString(held_query("ID?"));
        }

        public virtual string SlaveVersionq()
        {
            return string_helpers.VersionStringFromString(held_query("SLAVE ID?"));
        }

        public virtual string Serialq()
        {
            return string_helpers.SerialFromString(held_query("SERIAL?"));
        }

        /// <summary>
        /// The updater gets the port, the baud and the file, e.g. "-com3 -baud:115200 fw.bin".
        /// </summary>
        public virtual update_errors Update(string port_string, int port_baud, string filename, string working_directory)
        {
            string paths = "-com" + port_string + " -baud:" + port_baud + " " + filename;
            return Update(paths, working_directory);
        }

        /// <summary>
        /// Runs Updater.exe from the working directory and waits for it. Exit codes 0 to 3 are
        /// update_errors values; any other code, or no updater to start, is Unknown_Error.
        /// </summary>
        public update_errors Update(string paths, string working_directory)
        {
            try
            {
                ProcessStartInfo start_info = new ProcessStartInfo(Path.Combine(working_directory, "Updater.exe"), paths);
                start_info.UseShellExecute = false;
                Process updater = Process.Start(start_info);
                updater.WaitForExit();
                if (updater.ExitCode >= 0 && updater.ExitCode <= (int)update_errors.Unit_Not_Responding)
                    return (update_errors)updater.ExitCode;
            }
            catch (Exception)
            {
            }
            return update_errors.Unknown_Error;
        }
    }
}
