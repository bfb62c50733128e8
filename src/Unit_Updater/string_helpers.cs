namespace Unit_Updater
{
    class string_helpers
    {
        /// <summary>
        /// The text after the last "V", e.g. "1009 V2.0.1" gives "2.0.1".
        /// </summary>
        public string VersionStringFromString(string response)
        {
            return response.Substring(response.LastIndexOf('V') + 1);
        }

        /// <summary>
        /// The text after the last space, e.g. "SERIAL 000123" gives "000123".
        /// </summary>
        public string SerialFromString(string response)
        {
            return response.Substring(response.LastIndexOf(' ') + 1);
        }
    }
}
