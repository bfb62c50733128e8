/*
 * Collects version-tagged file paths from one or more directories and narrows them to a list that
 * callers read from filtered_files. FindFiles must run first. It fills the private files list with
 * names that contain "[V" and "]" plus the extension, with no duplicates. FilterFiles then runs
 * one filter, which clears filtered_files and refills it from files. Every filter splits paths
 * into primary and secondary by whether they contain "Base" or "IC". All filters but the every
 * filter also require the unit id as a separate number before the version tag, and versions are
 * compared as numbers from VersionStringToNumber.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Unit_Updater
{
    class FileFinder
    {
        /// <summary>
        /// Matched as a plain substring of each path to put a file in the working group. A path
        /// under "data\\warehouse" is still counted as warehouse.
        /// </summary>
        string working_directory;
        /// <summary>
        /// Candidate paths gathered by FindFiles, kept unique. It persists across single-directory
        /// FindFiles calls until ClearFiles or a multi-path FindFiles overload empties it.
        /// </summary>
        ArrayList files = new ArrayList();
        /// <summary>
        /// Holds the result of the last filter run. Callers read it directly after calling
        /// FilterFiles.
        /// </summary>
        public ArrayList filtered_files = new ArrayList();

        public FileFinder(string working_directory)
        {
            this.working_directory = working_directory;
        }

        public void ClearFiles()
        {
            files.Clear();
        }

        /// <summary>
        /// Takes the text between the last "[V" and the "]" after it, e.g. "unit[V1.2.3].bin" gives
        /// "1.2.3".
        /// </summary>
        public string VersionStringFromFile(string filename)
        {
            int v_start = filename.LastIndexOf("[V") + 2;
            // If a "[V" is present but no "]" follows it, v_end is -1 and Substring throws. Names
            // admitted by FindFiles contain both markers.
            int v_end = filename.IndexOf("]", v_start);
            string version = filename.Substring(v_start, v_end-v_start);
            return version;
        }

        public string FilenameFromFile(string filename)
        {
            int name_start = filename.LastIndexOf("\\") + 1;
            int name_end = filename.Length;
            string name = filename.Substring(name_start, name_end - name_start);
            return name;
        }

        /// <summary>
        /// True when the path before the version tag holds the id as a whole number, so id 1
        /// matches "A 1[V2.0]" but not "A 12[V1.0]".
        /// </summary>
        bool HoldsID(string filename, int id)
        {
            // Only the text before the last "[V" is searched, so digits in the version never
            // count. Directory names are part of that text, so a folder holding the id as a
            // separate number also matches.
            return Regex.IsMatch(filename.Substring(0, filename.LastIndexOf("[V")), "(?<![0-9])" + id + "(?![0-9])");
        }

        /// <summary>
        /// Turns a version into a sortable number: each number after the first dot is padded to
        /// three digits and the second dot removed, e.g. "1.2.10" becomes 1.002010. A later dot is
        /// kept and makes parsing fail.
        /// </summary>
        public double VersionStringToNumber(string version)
        {
            // With no dot, first is -1, so the prefix is empty and the whole string is padded. For
            // example, "7" becomes "007" and parses as 7.
            int first = version.IndexOf('.');
            // Padding makes later parts compare by value. "1.9" becomes 1.009 and "1.10" becomes
            // 1.010, so 1.10 sorts after 1.9 as it should, where plain decimals would reverse
            // them.
            version = version.Substring(0, first + 1) + Regex.Replace(version.Substring(first + 1), "[0-9]+", m => m.Value.PadLeft(3, '0'));
            // The search starts after the first dot, so only the dot between the second and third
            // parts is removed. For example, "2.15" has no second dot and stays 2.015.
            int second = version.IndexOf('.', first + 1);
            if(second!=-1)
                version = version.Remove(second, 1);

            string letter;
            // A "T" suffix is stripped, keeping the digits after it, e.g. "1.2T5" gives 1.002005. A
            // trailing "T" with nothing after it returns -1.
            if(version.Contains("T"))
            {
                // The text after the T is only tested for being empty; its digits stay in the
                // string once the T is removed.
                letter = version.Substring(version.IndexOf('T') + 1, version.Length - 1 - version.IndexOf('T'));
                if (letter.Length == 0)
                    return -1;
                // Only the first T is removed, so a second T makes the parse below fail and give
                // -1.
                version = version.Remove(version.IndexOf('T'), 1);
            }

            double number = 0;
            try
            {
                NumberFormatInfo MyNumberFormat = null;
                System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.InstalledUICulture;
                // The culture's format is cloned to get a writable copy. Setting "." as the
                // decimal separator makes parsing independent of a culture that writes decimals
                // with a comma.
                MyNumberFormat = (NumberFormatInfo)currentCulture.NumberFormat.Clone();
                MyNumberFormat.NumberDecimalSeparator = ".";
                number = double.Parse(version, MyNumberFormat);
            }
            catch
            {
                // Any parse failure gives -1, the same value as a bare trailing T. The filters
                // treat -1 as no usable version.
                number = -1;
            }
            return number;
        }
        /// <summary>
        /// Ignores the id and takes every primary or secondary file. It puts each one in the
        /// warehouse, working or other group, sorts each group by version number and appends the
        /// groups to filtered_files in that order.
        /// </summary>
        void FilterAllFilesForAllIDs(bool is_secondary)
        {
            filtered_files.Clear();
            ArrayList warehouse = new ArrayList();
            ArrayList also_files = new ArrayList();
            ArrayList working_files = new ArrayList();
            foreach (string filename in files)
            {
                if (is_secondary)
                {
                    // "Base" and "IC" are matched case-sensitively anywhere in the path, including
                    // directory names.
                    if(filename.Contains("Base") || filename.Contains("IC"))
                    {                        
                        // The warehouse test runs before the working-directory test, so a
                        // warehouse folder inside the working directory still lands in the
                        // warehouse group.
                        if (filename.Contains("data\\warehouse"))
                        {
                            warehouse.Add(filename);
                        }
                        else if (filename.Contains(working_directory))
                        {
                            working_files.Add(filename);
                        }
                        else
                        {
                            also_files.Add(filename);
                        }                        
                    }
                }
                else
                {
                    // Primary files have neither "Base" nor "IC" in the path.
                    if (!filename.Contains("Base") && !filename.Contains("IC"))
                    {
                        if (filename.Contains("data\\warehouse"))
                        {
                            warehouse.Add(filename);
                        }
                        else if (filename.Contains(working_directory))
                        {
                            working_files.Add(filename);
                        }
                        else
                        {
                            also_files.Add(filename);
                        }

                    }
                }
            }
            // Warehouse numbers are not screened for -1, so unparseable warehouse versions stay
            // and sort to the front. The working and other groups drop them below.
            ArrayList warehouse_numbers = new ArrayList();
            foreach (string filename in warehouse)
            {
                string version = VersionStringFromFile(filename);
                double number = VersionStringToNumber(version);
                warehouse_numbers.Add(number);
            }
            warehouse_numbers.Sort();
            ArrayList warehouse_sorted = new ArrayList();
            foreach (double number in warehouse_numbers)
            {
                // Sorting maps each sorted number back to its files. When two files share a
                // version, say both 1.0, the number appears twice. The first pass adds both files,
                // and the Contains check makes the second pass add nothing. Files with equal
                // versions keep their order from the group.
                foreach(string filename in warehouse)
                {
                    if (VersionStringToNumber(VersionStringFromFile(filename)) == number && !warehouse_sorted.Contains(filename))
                        warehouse_sorted.Add(filename);
                }
            }

            ArrayList working_numbers = new ArrayList();
            foreach (string filename in working_files)
            {
                string version = VersionStringFromFile(filename);
                double number = VersionStringToNumber(version);
                if(number != -1)
                    working_numbers.Add(number);
            }
            working_numbers.Sort();
            ArrayList working_sorted = new ArrayList();
            foreach (double number in working_numbers)
            {
                foreach (string filename in working_files)
                {
                    if (VersionStringToNumber(VersionStringFromFile(filename)) == number && !working_sorted.Contains(filename))
                        working_sorted.Add(filename);
                }
            }
            ArrayList also_numbers = new ArrayList();
            foreach (string filename in also_files)
            {
                string version = VersionStringFromFile(filename);
                double number = VersionStringToNumber(version);
                if (number != -1)
                    also_numbers.Add(number);
            }
            also_numbers.Sort();
            ArrayList also_sorted = new ArrayList();
            foreach (double number in also_numbers)
            {
                foreach (string filename in also_files)
                {
                    if (VersionStringToNumber(VersionStringFromFile(filename)) == number && !also_sorted.Contains(filename))
                        also_sorted.Add(filename);
                }
            }
            // Filtered order is all warehouse files, then working files, then the rest, each
            // ascending by version.
            foreach (string filename in warehouse_sorted)
            {
                filtered_files.Add(filename);
            }
            foreach (string filename in working_sorted)
            {
                filtered_files.Add(filename);
            }
            foreach (string filename in also_sorted)
            {
                filtered_files.Add(filename);
            }
        }

       

        /// <summary>
        /// Same grouping and ordering as FilterAllFilesForAllIDs, limited to the id's files.
        /// </summary>
        void FilterAll(int id, bool is_secondary)
        {
            filtered_files.Clear();
            ArrayList warehouse = new ArrayList();
            ArrayList also_files = new ArrayList();
            ArrayList working_files = new ArrayList();
            foreach (string filename in files)
            {
                // The id test runs before the grouping, so other units' files never enter any
                // group.
                if (HoldsID(filename, id))
                {
                    if (is_secondary)
                    {
                        if (filename.Contains("Base") || filename.Contains("IC"))
                        {
                            if (filename.Contains("data\\warehouse"))
                            {
                                warehouse.Add(filename);
                            }
                            else if (filename.Contains(working_directory))
                            {
                                working_files.Add(filename);
                            }
                            else
                            {
                                also_files.Add(filename);
                            }
                        }
                    }
                    else
                    {
                        if (!filename.Contains("Base") && !filename.Contains("IC"))
                        {
                            if (filename.Contains("data\\warehouse"))
                            {
                                warehouse.Add(filename);
                            }
                            else if (filename.Contains(working_directory))
                            {
                                working_files.Add(filename);
                            }
                            else
                            {
                                also_files.Add(filename);
                            }
                        }
                    }
                }
            }
            // From here the steps match FilterAllFilesForAllIDs exactly, so a change to grouping
            // or sorting needs making in both.
            ArrayList warehouse_numbers = new ArrayList();
            foreach (string filename in warehouse)
            {
                string version = VersionStringFromFile(filename);
                double number = VersionStringToNumber(version);
                warehouse_numbers.Add(number);
            }
            warehouse_numbers.Sort();
            ArrayList warehouse_sorted = new ArrayList();
            foreach (double number in warehouse_numbers)
            {
                foreach(string filename in warehouse)
                {
                    if (VersionStringToNumber(VersionStringFromFile(filename)) == number && !warehouse_sorted.Contains(filename))
                        warehouse_sorted.Add(filename);
                }
            }

            ArrayList working_numbers = new ArrayList();
            foreach (string filename in working_files)
            {
                string version = VersionStringFromFile(filename);
                double number = VersionStringToNumber(version);
                if(number != -1)
                    working_numbers.Add(number);
            }
            working_numbers.Sort();
            ArrayList working_sorted = new ArrayList();
            foreach (double number in working_numbers)
            {
                foreach (string filename in working_files)
                {
                    if (VersionStringToNumber(VersionStringFromFile(filename)) == number && !working_sorted.Contains(filename))
                        working_sorted.Add(filename);
                }
            }
            ArrayList also_numbers = new ArrayList();
            foreach (string filename in also_files)
            {
                string version = VersionStringFromFile(filename);
                double number = VersionStringToNumber(version);
                if (number != -1)
                    also_numbers.Add(number);
            }
            also_numbers.Sort();
            ArrayList also_sorted = new ArrayList();
            foreach (double number in also_numbers)
            {
                foreach (string filename in also_files)
                {
                    if (VersionStringToNumber(VersionStringFromFile(filename)) == number && !also_sorted.Contains(filename))
                        also_sorted.Add(filename);
                }
            }
            foreach (string filename in warehouse_sorted)
            {
                filtered_files.Add(filename);
            }
            foreach (string filename in working_sorted)
            {
                filtered_files.Add(filename);
            }
            foreach (string filename in also_sorted)
            {
                filtered_files.Add(filename);
            }
        }

        /// <summary>
        /// Keeps, in the order of files, each matching file whose version number is strictly
        /// greater than the given one. There is no grouping or sorting. For example, with "1.2"
        /// (1.002), "[V1.10]" (1.010) is kept and "[V1.2]" is not. If the given version fails to
        /// parse, ver is -1 and every parseable version passes.
        /// </summary>
        void FilterNewer(int id, string version, bool is_secondary)
        {
            filtered_files.Clear();
            double ver = VersionStringToNumber(version);
            foreach (string filename in files)
            {
                if (HoldsID(filename, id))
                {
                    if (is_secondary)
                    {
                        if (filename.Contains("Base") || filename.Contains("IC"))
                        {
                            string new_version = VersionStringFromFile(filename);
                            double num = VersionStringToNumber(new_version);
                            if (num > ver)
                            {
                                filtered_files.Add(filename);
                            }
                        }
                    }
                    else
                    {
                        if (!filename.Contains("Base") && !filename.Contains("IC"))
                        {
                            string new_version = VersionStringFromFile(filename);
                            double num = VersionStringToNumber(new_version);
                            if (num > ver)
                            {
                                filtered_files.Add(filename);
                            }
                        }
                    }
                    
                }
            }
        }
        /// <summary>
        /// Keeps at most one file, the highest-versioned match. Because ver starts at 0, files
        /// whose number is 0 or -1 are never chosen, and filtered_files stays empty when nothing
        /// exceeds 0.
        /// </summary>
        void FilterLatest(int id, bool is_secondary)
        {
            filtered_files.Clear();
            double ver = 0;
            foreach (string filename in files)
            {
                if (HoldsID(filename, id))
                {
                    if (is_secondary)
                    {
                        if (filename.Contains("Base") || filename.Contains("IC"))
                        {
                            string new_version = VersionStringFromFile(filename);
                            double num = VersionStringToNumber(new_version);
                            // The test is strictly greater, so among equal top versions the first
                            // one found in files wins.
                            if (num > ver)
                            {                                
                                // Clearing before adding replaces the previous best, so the list
                                // never holds more than one entry.
                                filtered_files.Clear();
                                filtered_files.Add(filename);
                                ver = num;
                            }
                        }
                    }
                    else
                    {
                        if (!filename.Contains("Base") && !filename.Contains("IC"))
                        {
                            string new_version = VersionStringFromFile(filename);
                            double num = VersionStringToNumber(new_version);
                            if (num > ver)
                            {
                                filtered_files.Clear();
                                filtered_files.Add(filename);
                                ver = num;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no files found, filtered_files is cleared. The newer filter falls to FilterAll here
        /// because no version is given.
        /// </summary>
        public void FilterFiles(file_filter filter, int id, bool is_secondary)
        {
            filtered_files.Clear();
            if(files.Count != 0)
            {
                switch(filter)
                {
                    case file_filter.all:
                        FilterAll(id, is_secondary);
                        break;
                    case file_filter.latest:
                        FilterLatest(id, is_secondary);
                        break;
                    case file_filter.every:
                        // The every filter passes no id along, so the id argument is ignored for
                        // it.
                        FilterAllFilesForAllIDs(is_secondary);
                        break;
                    default:
                        FilterAll(id, is_secondary);
                        break;
                }
            }
        }

        /// <summary>
        /// There is no check for an empty files list here. Each filter clears filtered_files
        /// itself, so an empty list still gives an empty result. The every filter has no case here
        /// and takes the default.
        /// </summary>
        public void FilterFiles(file_filter filter, int id, string version, bool is_secondary)
        {
            switch (filter)
            {
                case file_filter.all:
                    FilterAll(id, is_secondary);
                    break;
                case file_filter.newer:
                    FilterNewer(id, version, is_secondary);
                    break;
                case file_filter.latest:
                    FilterLatest(id, is_secondary);
                    break;
                default:
                    FilterAll(id, is_secondary);
                    break;
            }
        }        

        /// <summary>
        /// Adds matches to files without clearing it. A missing directory or one with no matching
        /// files adds nothing.
        /// </summary>
        public void FindFiles(string path, string extension, System.IO.SearchOption search_option)
        {
            
            if (Directory.Exists(path))
            {
                string[] file_entries = Directory.GetFiles(path, "*" + extension, search_option);
                if(file_entries.Length!=0)
                {                
                    foreach (string filename in file_entries)
                    {
                        // Both markers are required so that VersionStringFromFile can find a tag.
                        // The Contains check keeps a path single when the searched directories
                        // overlap, as a recursive search can reach a folder already searched.
                        if (filename.Contains("[V") && filename.Contains("]" + extension))
                            if (!files.Contains(filename))
                                files.Add(filename);
                    }
                }
            }
        }

        public void FindFiles(string path1, string path2, string extension)
        {            
            // Starts from an empty list, then searches path1 only at its top level and path2 with
            // all its subdirectories.
            files.Clear();
            FindFiles(path1, extension, SearchOption.TopDirectoryOnly);
            FindFiles(path2, extension, SearchOption.AllDirectories);
        }

        public void FindFiles(string path1, string path2, string path3, string extension)
        {
            // Starts from an empty list. path1 and path3 are searched only at their top level, and
            // path2 recursively.
            files.Clear();
            FindFiles(path1, extension, SearchOption.TopDirectoryOnly);
            FindFiles(path2, extension, SearchOption.AllDirectories);
            FindFiles(path3, extension, SearchOption.TopDirectoryOnly);
        }
    }
}
