namespace _UnitUpdater
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tab_control = new System.Windows.Forms.TabControl();
            this.production_page = new System.Windows.Forms.TabPage();
            this.production_grid = new System.Windows.Forms.DataGridView();
            this.service_page = new System.Windows.Forms.TabPage();
            this.service_grid = new System.Windows.Forms.DataGridView();
            this.filter_box = new System.Windows.Forms.ComboBox();
            this.refresh_button = new System.Windows.Forms.Button();
            this.update_selected_button = new System.Windows.Forms.Button();
            this.tab_control.SuspendLayout();
            this.production_page.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.production_grid)).BeginInit();
            this.service_page.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.service_grid)).BeginInit();
            this.SuspendLayout();
            // 
            // tab_control
            // 
            this.tab_control.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tab_control.Controls.Add(this.production_page);
            this.tab_control.Controls.Add(this.service_page);
            this.tab_control.Location = new System.Drawing.Point(12, 41);
            this.tab_control.Name = "tab_control";
            this.tab_control.SelectedIndex = 0;
            this.tab_control.Size = new System.Drawing.Size(860, 408);
            this.tab_control.TabIndex = 3;
            // 
            // production_page
            // 
            this.production_page.Controls.Add(this.production_grid);
            this.production_page.Name = "production_page";
            this.production_page.Text = "Production";
            // 
            // production_grid
            // 
            this.production_grid.AllowUserToAddRows = false;
            this.production_grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.production_grid.Name = "production_grid";
            this.production_grid.RowHeadersVisible = false;
            this.production_grid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellContentClick);
            // 
            // service_page
            // 
            this.service_page.Controls.Add(this.service_grid);
            this.service_page.Name = "service_page";
            this.service_page.Text = "Service";
            // 
            // service_grid
            // 
            this.service_grid.AllowUserToAddRows = false;
            this.service_grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.service_grid.Name = "service_grid";
            this.service_grid.RowHeadersVisible = false;
            this.service_grid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellContentClick);
            // 
            // filter_box
            // 
            this.filter_box.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.filter_box.Location = new System.Drawing.Point(12, 12);
            this.filter_box.Name = "filter_box";
            this.filter_box.Size = new System.Drawing.Size(121, 21);
            this.filter_box.TabIndex = 0;
            this.filter_box.SelectedIndexChanged += new System.EventHandler(this.filter_box_SelectedIndexChanged);
            // 
            // refresh_button
            // 
            this.refresh_button.Location = new System.Drawing.Point(139, 10);
            this.refresh_button.Name = "refresh_button";
            this.refresh_button.Size = new System.Drawing.Size(100, 23);
            this.refresh_button.TabIndex = 1;
            this.refresh_button.Text = "Refresh";
            this.refresh_button.Click += new System.EventHandler(this.refresh_button_Click);
            // 
            // update_selected_button
            // 
            this.update_selected_button.Location = new System.Drawing.Point(245, 10);
            this.update_selected_button.Name = "update_selected_button";
            this.update_selected_button.Size = new System.Drawing.Size(100, 23);
            this.update_selected_button.TabIndex = 2;
            this.update_selected_button.Text = "Update Selected";
            this.update_selected_button.Click += new System.EventHandler(this.update_selected_button_Click);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(884, 461);
            this.Controls.Add(this.tab_control);
            this.Controls.Add(this.filter_box);
            this.Controls.Add(this.refresh_button);
            this.Controls.Add(this.update_selected_button);
            this.Name = "Form1";
            this.Text = "Unit Updater";
            this.Shown += new System.EventHandler(this.refresh_button_Click);
            this.tab_control.ResumeLayout(false);
            this.production_page.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.production_grid)).EndInit();
            this.service_page.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.service_grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tab_control;
        private System.Windows.Forms.TabPage production_page;
        private System.Windows.Forms.DataGridView production_grid;
        private System.Windows.Forms.TabPage service_page;
        private System.Windows.Forms.DataGridView service_grid;
        private System.Windows.Forms.ComboBox filter_box;
        private System.Windows.Forms.Button refresh_button;
        private System.Windows.Forms.Button update_selected_button;
    }
}
