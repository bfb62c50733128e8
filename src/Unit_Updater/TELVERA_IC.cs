/*
 * Talks to an instrument by text commands to read its serial number, version and slave version,
 * and builds update arguments from the port and file name. Serialq and SlaveVersionq wrap their
 * command in Control and Release, calling Release on every way out. Versionq sends its command
 * without them. A reply counts only if it is non-empty, is not "E91" and is not the command echoed
 * back.
 */
using System.Threading;

namespace Unit_Updater
{
    class TELVERA_IC : BaseInstrument
    {
        public override string Serialq()
        {
            string response = "";
            if (Control())
            {
                // Pausing, then dropping any input already buffered, keeps leftover data from
                // being read as the reply to SERIAL?.
                Thread.Sleep(100);
                port.DiscardInBuffer();
                response = try_command("SERIAL?");
                if (response != "" && response != "E91" && response != "SERIAL?" )
                {
                    Release();
                    return string_helpers.SerialFromString(response);
                }
            }
            Release();
            return "";
        }

        public override string Versionq()
        {
            string response = "";
            response = try_command("ID?");
            if (response != "" && response != "E91" && response != "ID?")
                return string_helpers.VersionStringFromString(response);
            else
                return "";
        }

        public override string SlaveVersionq()
        {
            string response = "";
            if (Control())
            {
                response = try_command("SLAVE ID?");
                if (response != "" && response != "E91" && response != "SLAVE ID?")
                {
                    Release();
                    return string_helpers.VersionStringFromString(response);
                }
            }
            Release();
            return "";
        }

        public override update_errors Update(string port_string, int port_baud, string filename, string working_directory)
        {
            string paths = "-com" + port_string + " " + filename;
            return base.Update(paths, working_directory);
        }
    }
}
