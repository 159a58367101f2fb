// Stand-in for the host program that loads the plug-in, which can't be had here: a window with the
// checks of a DataSet XML file, the plug-in's commands in its menu, toolbar and grid, and
// TransmitUpdates standing in for the server by writing the data back to that file.
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Com.CalvaZa.RemotePayment.ManualExportPlugin;
using Com.CalvaZa.RemotePayment.PluginInterface;

namespace Com.CalvaZa.RemotePayment.ExampleHost
{
    /// <summary>
    /// Serves the plug-in's host calls from a DataSet read from one XML file and shown in a
    /// read-only grid; the plug-in's edits reach the grid through GetOriginalRowById and reach the
    /// file through TransmitUpdates.
    /// </summary>
    public class HostForm : Form, IPluginHost
    {
        private string path;
        private DataSet data = new DataSet();
        private DataGridView grid = new DataGridView();
        private ToolStripComboBox week = new ToolStripComboBox();
        private Plugin plugin = new Plugin();

        [STAThread]
        public static void Main(string[] args)
        {
            // args[0] must be the path of the XML file; starting with no argument throws
            // IndexOutOfRangeException.
            Application.Run(new HostForm(args[0]));
        }

        public HostForm(string path)
        {
            this.path = path;
            // The file must carry a schema with a primary key on the first table and a CheckDetail
            // relation to the second, as Rows.Find and GetChildRows below need.
            data.ReadXml(path);
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem pluginMenu = new ToolStripMenuItem(plugin.Name);
            menu.Items.Add(pluginMenu);
            ToolStrip toolbar = new ToolStrip();
            grid.ContextMenuStrip = new ContextMenuStrip();
            plugin.Host = this;
            foreach (Command c in plugin.Commands)
            {
                Image image = plugin.IconList.Images[c.ImageIndex];
                if (c.InMainMenu)
                {
                    pluginMenu.DropDownItems.Add(c.Name, image, c.Handler);
                }
                if (c.InToolbar)
                {
                    toolbar.Items.Add(c.Name, image, c.Handler);
                }
                if (c.InContextMenu)
                {
                    grid.ContextMenuStrip.Items.Add(c.Name, image, c.Handler);
                }
            }
            for (int i = 1; i <= 53; i++)
            {
                week.Items.Add(i);
            }
            week.DropDownStyle = ComboBoxStyle.DropDownList;
            // With FirstDay and Sunday, week 1 starts on January 1 and each Sunday starts the next
            // week: if January 1 is a Saturday, January 2 is in week 2. The value is a boxed int,
            // matching the items added above and the cast in GetSelectedWeek.
            week.SelectedItem = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(DateTime.Today, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
            toolbar.Items.Add(new ToolStripLabel("Week:"));
            toolbar.Items.Add(week);
            grid.Dock = DockStyle.Fill;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.DataSource = data.Tables[0];
            // Docking lays out the last added control first, so the menu takes the top edge, the
            // toolbar goes below it and the grid fills what is left.
            Controls.Add(grid);
            Controls.Add(toolbar);
            Controls.Add(menu);
            MainMenuStrip = menu;
            Size = new Size(900, 400);
            Text = "Example host - " + path;
        }

        public int GetSelectedWeek()
        {
            return (int)week.SelectedItem;
        }

        public DataSet GetAllChecks()
        {
            return data.Copy();
        }

        public DataSet GetSelectedChecks()
        {
            // Clone copies only the schema; each selected check and its detail rows are then
            // imported, so the plug-in gets rows that leave the grid untouched.
            DataSet selected = data.Clone();
            foreach (DataGridViewRow row in grid.SelectedRows)
            {
                DataRow check = ((DataRowView)row.DataBoundItem).Row;
                selected.Tables[0].ImportRow(check);
                foreach (DataRow detail in check.GetChildRows("CheckDetail"))
                {
                    selected.Tables[1].ImportRow(detail);
                }
            }
            return selected;
        }

        public DataRow GetOriginalRowById(int id)
        {
            return data.Tables[0].Rows.Find(id);
        }

        /// <summary>
        /// The flag is ignored: the whole DataSet is written with its schema, so the file can be
        /// read back the same way, and only then are the changes accepted.
        /// </summary>
        public void TransmitUpdates(bool transmit)
        {
            data.WriteXml(path, XmlWriteMode.WriteSchema);
            data.AcceptChanges();
        }

        public void ShowInfoMessage(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void ShowWarningMessage(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void LogInfo(string message, Exception ex)
        {
            Console.WriteLine(message);
        }
    }
}
