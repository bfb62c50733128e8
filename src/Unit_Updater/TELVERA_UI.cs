/*
 * Reads the slave version and builds update arguments from "-com", the port and the file for the
 * base Update. The port_baud argument is not used.
 */
namespace Unit_Updater
{
    class TELVERA_UI : Base
    {
        public override string SlaveVersionq()
        {
            string response = "";
            response = try_command("SLAVE ID?");
            if (response != "" && response != "E91" && response != "SLAVE ID?")
            {
                Release();
                return string_helpers.VersionStringFromString(response);
            }
            return "";
        }

        public override update_errors Update(string port_string, int port_baud, string filename, string working_directory)
        {
            string paths = "-com" + port_string + " " + filename;
            return base.Update(paths, working_directory);
        }
    }
}
