using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Unit_Updater;
using Xunit;

[Collection("stand-ins")]
public class JobTests
{
    static string Firmware(string name)
    {
        string path = Path.Combine(StandIns.folder, name);
        File.WriteAllText(path, "firmware");
        return path;
    }

    [Fact]
    public void Scan_finds_the_listed_instruments_and_the_secondary()
    {
        InstrumentFinder finder = new InstrumentFinder(StandIns.folder);

        finder.FindInstruments();

        string[] found = finder.RetreiveInstrumentInfo().Cast<instrument_data>().Select(i => string.Join(" ", i.instrument_name, i.instrument_port, i.instrument_baud,
            i.instrument_connection, i.instrument_version, i.instrument_serial, i.is_secondary)).OrderBy(i => i).ToArray();
        Assert.Equal(new[] { "TELVERA IC 3 115200 USB 1.4.0 000123 True", "TELVERA IC 7 115200 USB 1.5.0 000789 False", "TELVERA UI 3 115200 USB 2.0.1 000123 False", "VDAS2 CoPro 4 9600 Serial 1.1.0 000456 False" }, found);
    }

    [Fact]
    public void Update_runs_the_updater_and_reports_its_result()
    {
        string file = Firmware("TELVERA UI 1009[V2.1.0].bin");

        Assert.Equal(update_errors.None, new TELVERA_UI().Update("3", 115200, file, StandIns.folder));
        Assert.Equal(update_errors.None, new VDAS2().Update("4", 9600, file, StandIns.folder));
        Assert.Equal(update_errors.None, new UVDAS().Update("3", 115200, file, StandIns.folder));
        Assert.Equal(update_errors.File_Unavailable, new UVDAS().Update("3", 115200, file + ".missing", StandIns.folder));
        Assert.Equal(update_errors.Port_Unavailable, new UVDAS().Update("9", 115200, file, StandIns.folder));
        Assert.Equal(update_errors.Unit_Not_Responding, new UVDAS().Update("6", 115200, file, StandIns.folder));
        Assert.Equal(update_errors.Unknown_Error, new UVDAS().Update("3", 115200, file, Path.GetTempPath()));
    }

    [Fact]
    public void Window_lists_instruments_offers_files_and_updates_selected_rows()
    {
        Firmware("TELVERA UI 1009[V2.0.0].bin");
        Firmware("TELVERA UI 1009[V2.1.0].bin");
        Firmware("TELVERA IC 1009[V1.5.0].bin");
        using (_UnitUpdater.Form1 form = new _UnitUpdater.Form1())
        {
            // Under the test host Application.StartupPath is the host's folder, not the program's.
            typeof(_UnitUpdater.Form1).GetField("working_directory", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, StandIns.folder);
            form.Show();
            Application.DoEvents();
            DataGridView production = (DataGridView)form.Controls.Find("production_grid", true)[0];
            DataGridView service = (DataGridView)form.Controls.Find("service_grid", true)[0];
            ComboBox filter = (ComboBox)form.Controls.Find("filter_box", true)[0];
            string[] names = service.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[(int)service_columns.instrument_name].Value).ToArray();
            int ui = System.Array.IndexOf(names, "TELVERA UI"), ic = ui + 1, vdas = System.Array.IndexOf(names, "VDAS2 CoPro");

            Assert.Equal(4, production.Rows.Count);
            Assert.Equal(new[] { "Primary", "Secondary", "Primary" }, new[] { ui, ic, vdas }.Select(r => production.Rows[r].Cells[(int)production_columns.type_col].Value));
            DataGridViewComboBoxCell versions = (DataGridViewComboBoxCell)production.Rows[ui].Cells[(int)production_columns.versions_col];
            Assert.Equal(new object[] { "2.0.0", "2.1.0" }, versions.Items.Cast<object>());
            filter.SelectedItem = file_filter.newer;
            Assert.Equal(new object[] { "2.1.0" }, versions.Items.Cast<object>());

            production.Rows[ui].Cells[(int)production_columns.selected].Value = true;
            production.Rows[vdas].Cells[(int)production_columns.selected].Value = true;
            ((Button)form.Controls.Find("update_selected_button", true)[0]).PerformClick();

            Assert.Equal(update_errors.None, service.Rows[ui].Cells[(int)service_columns.update_error].Value);
            Assert.Equal("Updated", production.Rows[ui].Cells[(int)production_columns.instrument_status].Value);
            Assert.Equal("No file", production.Rows[vdas].Cells[(int)production_columns.instrument_status].Value);
            Assert.Equal("Found", production.Rows[ic].Cells[(int)production_columns.instrument_status].Value);
        }
    }
}
