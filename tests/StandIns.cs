using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The instrument stand-ins on socat pty pairs whose COM links sit in the test folder, the
/// program's working directory: COM3 TELVERA UI with a slave over USB, COM4 VDAS2 CoPro over
/// serial, COM5 an id that instruments.csv does not list, COM6 with nobody behind it and COM7
/// TELVERA IC with no slave over USB.
/// </summary>
public class StandIns : IDisposable
{
    public static readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
    string ends = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    List<Process> processes = new List<Process>();

    public StandIns()
    {
        Environment.CurrentDirectory = folder;
        Instrument("COM3", "USB", "1009", "2.0.1", "000123", "1.4.0");
        Instrument("COM4", "serial", "1010", "1.1.0", "000456");
        Instrument("COM5", "USB", "4321", "1.0.0", "000789");
        Pair("COM6");
        Instrument("COM7", "USB", "1008", "1.5.0", "000789");
    }

    string Pair(string name)
    {
        string end = Path.Combine(ends, name);
        processes.Add(Process.Start("socat", "pty,raw,echo=0,link=" + name + " pty,raw,echo=0,link=" + end));
        while (!File.Exists(end))
            Thread.Sleep(100);
        return end;
    }

    void Instrument(string name, params string[] details)
    {
        ProcessStartInfo start_info = new ProcessStartInfo("mono", "Instrument.exe " + Pair(name) + " " + name + " " + string.Join(" ", details));
        start_info.UseShellExecute = false;
        start_info.RedirectStandardOutput = true;
        Process instrument = Process.Start(start_info);
        processes.Add(instrument);
        instrument.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        foreach (Process process in processes)
            process.Kill();
        foreach (string name in new[] { "COM3", "COM4", "COM5", "COM6", "COM7" })
            File.Delete(name);
        Registry.LocalMachine.DeleteSubKeyTree("HARDWARE");
        Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE");
    }
}

[CollectionDefinition("stand-ins")]
public class StandInsCollection : ICollectionFixture<StandIns>
{
}
