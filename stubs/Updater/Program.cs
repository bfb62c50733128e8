// Stand-in for the updater program that flashes firmware into an instrument (it can't be had here).
// Command line: -com<n> [-nv] [-baud:<rate>] <file>, the file name being the rest of the line.
// Exit codes: 0 flashed, 1 COM<n> cannot be opened, 2 no such file, 3 the instrument does not
// answer "ID?", 4 an option it does not know. Nothing is written to the instrument but "ID?".
using System;
using System.IO;
using System.IO.Ports;

class Program
{
    static int Main(string[] args)
    {
        SerialPort port = new SerialPort();
        port.NewLine = "\r\n";
        port.ReadTimeout = 1000;
        int first = 0;
        for (; first < args.Length && args[first].StartsWith("-"); first++)
        {
            if (args[first].StartsWith("-com"))
                port.PortName = "COM" + args[first].Substring(4);
            else if (args[first].StartsWith("-baud:"))
                port.BaudRate = Convert.ToInt32(args[first].Substring(6));
            else if (args[first] != "-nv")
                return 4;
        }
        string filename = string.Join(" ", args, first, args.Length - first);
        if (!File.Exists(filename))
            return 2;
        try
        {
            port.Open();
        }
        catch (Exception)
        {
            return 1;
        }
        try
        {
            port.WriteLine("ID?");
            port.ReadLine();
        }
        catch (TimeoutException)
        {
            return 3;
        }
        Console.WriteLine("Flashed " + filename + " into the instrument on " + port.PortName + " at " + port.BaudRate);
        return 0;
    }
}
