/*
 * Builds update arguments with the -nv switch and a fixed "38400" baud in place of port_baud, then
 * passes them to the base Update.
 */
namespace Unit_Updater
{
    class VDAS2 : BaseInstrument
    {
        public override update_errors Update(string port_string, int port_baud, string filename, string update_application_path)
        {
            string paths = "-com" + port_string + " -nv -baud:" + "38400" + " " + filename;
            return base.Update(paths, update_application_path);
        }
    }
}
