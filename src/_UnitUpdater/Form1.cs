using System;
using System.Collections;
using System.Windows.Forms;
using Unit_Updater;

namespace _UnitUpdater
{
    public partial class Form1 : Form
    {
        private string working_directory = Application.StartupPath;
        private ArrayList instruments = new ArrayList();
        private FileFinder file_finder;

        public Form1()
        {
            InitializeComponent();
            file_finder = new FileFinder(working_directory);
            AddColumns(production_grid, typeof(production_columns), "available_files instrument_id instrument_baud instrument_version instrument_connection instrument_serial status");
            AddColumns(service_grid, typeof(service_columns), "available_files instrument_id instrument_baud");
            filter_box.DataSource = Enum.GetValues(typeof(file_filter));
        }

        /// <summary>
        /// One column for each member of the enum, in its order, so the members index the columns.
        /// </summary>
        private void AddColumns(DataGridView grid, Type columns, string hidden)
        {
            foreach (string name in Enum.GetNames(columns))
            {
                DataGridViewColumn column;
                if (name == "versions_col" || name == "available_versions")
                    column = new DataGridViewComboBoxColumn();
                else if (name == "update")
                    column = new DataGridViewButtonColumn { Text = "Update", UseColumnTextForButtonValue = true };
                else if (name == "selected")
                    column = new DataGridViewCheckBoxColumn();
                else
                    column = new DataGridViewTextBoxColumn();
                column.Name = name;
                column.HeaderText = name.Replace('_', ' ');
                column.Visible = Array.IndexOf(hidden.Split(' '), name) == -1;
                grid.Columns.Add(column);
            }
        }

        private void refresh_button_Click(object sender, EventArgs e)
        {
            InstrumentFinder finder = new InstrumentFinder(working_directory);
            finder.FindInstruments();
            instruments = finder.RetreiveInstrumentInfo();
            production_grid.Rows.Clear();
            service_grid.Rows.Clear();
            foreach (instrument_data instrument in instruments)
            {
                production_grid.Rows.Add(instrument.is_secondary ? "Secondary" : "Primary", instrument.instrument_name, null, "COM" + instrument.instrument_port, null, "Found", null, null,
                    instrument.instrument_id, instrument.instrument_baud, instrument.instrument_version, instrument.instrument_connection, instrument.instrument_serial, false, null);
                service_grid.Rows.Add(instrument.instrument_port, instrument.instrument_connection, instrument.instrument_name, instrument.instrument_version, instrument.instrument_serial, null, false, "Found", null, null,
                    instrument.instrument_baud, instrument.instrument_id, null);
            }
            file_finder.FindFiles(working_directory, working_directory + "\\data\\warehouse", ".bin");
            FillFiles();
        }

        private void filter_box_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillFiles();
        }

        private void FillFiles()
        {
            file_filter filter = (file_filter)filter_box.SelectedItem;
            for (int row = 0; row < instruments.Count; row++)
            {
                instrument_data instrument = (instrument_data)instruments[row];
                if (filter == file_filter.newer)
                    file_finder.FilterFiles(filter, instrument.instrument_id, instrument.instrument_version, instrument.is_secondary);
                else
                    file_finder.FilterFiles(filter, instrument.instrument_id, instrument.is_secondary);
                ArrayList files = new ArrayList(file_finder.filtered_files);
                FillFiles(production_grid.Rows[row], (int)production_columns.versions_col, (int)production_columns.available_files, files);
                FillFiles(service_grid.Rows[row], (int)service_columns.available_versions, (int)service_columns.available_files, files);
            }
        }

        /// <summary>
        /// The versions combo offers the version of each file, the last one chosen.
        /// </summary>
        private void FillFiles(DataGridViewRow row, int versions_col, int files_col, ArrayList files)
        {
            DataGridViewComboBoxCell versions = (DataGridViewComboBoxCell)row.Cells[versions_col];
            versions.Value = null;
            versions.Items.Clear();
            foreach (string filename in files)
                versions.Items.Add(file_finder.VersionStringFromFile(filename));
            if (versions.Items.Count > 0)
                versions.Value = versions.Items[versions.Items.Count - 1];
            row.Cells[files_col].Value = files;
        }

        private void grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            if (e.RowIndex >= 0 && grid.Columns[e.ColumnIndex].Name == "update")
                UpdateRow(grid, e.RowIndex);
        }

        private void update_selected_button_Click(object sender, EventArgs e)
        {
            DataGridView grid = tab_control.SelectedTab == production_page ? production_grid : service_grid;
            for (int row = 0; row < grid.Rows.Count; row++)
            {
                if (true.Equals(grid.Rows[row].Cells["selected"].Value))
                    UpdateRow(grid, row);
            }
        }

        /// <summary>
        /// Updates the row's instrument with the file of the version chosen in that grid, and shows
        /// the result in both grids.
        /// </summary>
        private void UpdateRow(DataGridView grid, int row)
        {
            DataGridViewComboBoxCell versions = (DataGridViewComboBoxCell)grid.Rows[row].Cells[grid == production_grid ? (int)production_columns.versions_col : (int)service_columns.available_versions];
            ArrayList files = (ArrayList)grid.Rows[row].Cells["available_files"].Value;
            string status = "No file";
            object error = null;
            if (files != null && files.Count > 0)
            {
                instrument_data instrument = (instrument_data)instruments[row];
                BaseInstrument instrument_interface = InstrumentFinder.CreateInstrument(new Database(working_directory).GetType(instrument.instrument_id));
                update_errors result = instrument_interface.Update(instrument.instrument_port.ToString(), instrument.instrument_baud, (string)files[versions.Items.IndexOf(versions.Value)], working_directory);
                status = result == update_errors.None ? "Updated" : "Update failed";
                error = result;
            }
            production_grid.Rows[row].Cells[(int)production_columns.instrument_status].Value = status;
            production_grid.Rows[row].Cells[(int)production_columns.update_error].Value = error;
            service_grid.Rows[row].Cells[(int)service_columns.instrument_status].Value = status;
            service_grid.Rows[row].Cells[(int)service_columns.update_error].Value = error;
        }
    }
}
