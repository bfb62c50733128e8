using System;
using System.Collections.Generic;
using System.IO;

namespace Unit_Updater
{
    /// <summary>
    /// The instrument list, instruments.csv in the working directory: one "id,name,type" a line,
    /// type being an instr_type member name.
    /// </summary>
    class Database
    {
        private Dictionary<int, string[]> instruments = new Dictionary<int, string[]>();

        public Database(string working_directory)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(working_directory, "instruments.csv")))
            {
                string[] fields = line.Split(',');
                instruments[Convert.ToInt32(fields[0])] = fields;
            }
        }

        public string GetName(int id)
        {
            return instruments.ContainsKey(id) ? instruments[id][1] : "";
        }

        public instr_type GetType(int id)
        {
            return instruments.ContainsKey(id) ? (instr_type)Enum.Parse(typeof(instr_type), instruments[id][2]) : instr_type.none;
        }
    }
}
