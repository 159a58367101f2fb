/*
 * Exercises the plug-in's three commands against a recording host that reads sample checks from
 * checks.xml, picks selected checks by id, and records messages and transmission instead of
 * showing or sending them. xUnit builds a new PluginTests for each test, so every test starts with
 * fresh data, a fresh plug-in and its own temporary .xls path. Export fills the dialog from an
 * Application.Idle handler, which runs inside the dialog's message loop while the command's
 * handler waits on it. The written workbook is then read back with NPOI's HSSF.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Com.CalvaZa.RemotePayment.ManualExportPlugin;
using Com.CalvaZa.RemotePayment.PluginInterface;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Com.CalvaZa.RemotePayment.ManualExportPlugin.Tests
{
    /// <summary>
    /// The host's part: the sample checks (101, 102 and 104 unpaid, 103 completed, 104 without
    /// detail lines), the checks selected in its grid, and what the plug-in shows and transmits.
    /// </summary>
    public class RecordingHost : IPluginHost
    {
        /// <summary>
        /// Rows returned by GetOriginalRowById live here, so the plug-in's edits show up in State;
        /// GetAllChecks and GetSelectedChecks hand out copies.
        /// </summary>
        public DataSet Data = new DataSet();
        public int[] Selected = new int[0];
        public ArrayList Messages = new ArrayList();
        public bool Transmitted;

        public RecordingHost()
        {
            Data.ReadXml("checks.xml");
        }

        public int GetSelectedWeek() { return 51; }
        public DataSet GetAllChecks() { return Data.Copy(); }
        public DataRow GetOriginalRowById(int id) { return Data.Tables[0].Rows.Find(id); }
        public void TransmitUpdates(bool transmit) { Transmitted = true; }
        /// <summary>
        /// Both kinds are recorded as caption, colon, text, so tests match on the caption, as in
        /// "No data: ".
        /// </summary>
        public void ShowInfoMessage(string text, string caption) { Messages.Add(caption + ": " + text); }
        public void ShowWarningMessage(string text, string caption) { Messages.Add(caption + ": " + text); }
        public void LogInfo(string message, Exception ex) { }

        public DataSet GetSelectedChecks()
        {
            DataSet selected = Data.Clone();
            foreach (int id in Selected)
            {
                DataRow check = GetOriginalRowById(id);
                selected.Tables[0].ImportRow(check);
                foreach (DataRow detail in check.GetChildRows("CheckDetail"))
                {
                    selected.Tables[1].ImportRow(detail);
                }
            }
            return selected;
        }

        public string State(int id)
        {
            DataRow row = GetOriginalRowById(id);
            // A DBNull reason prints as nothing, so a check with pay state 1 and no reason gives
            // "1/".
            return row["commissionPayStateID"] + "/" + row["stateChangeReasonID"];
        }
    }

    public class PluginTests
    {
        private RecordingHost host = new RecordingHost();
        private Plugin plugin = new Plugin();
        private string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");

        public PluginTests()
        {
            plugin.Host = host;
        }

        /// <summary>
        /// Runs Manual Export, filling the dialog as a user would and pressing OK; returns whether
        /// the dialog was still open after OK (then it is cancelled).
        /// </summary>
        private bool Export(string fileName, bool all, bool unpaidOnly)
        {
            bool stayedOpen = false;
            // Assigned null first so that the anonymous method can refer to itself and
            // unsubscribe.
            EventHandler fill = null;
            fill = delegate
            {
                // The dialog cannot be reached from here, so it is found among the open forms once
                // it is visible.
                foreach (Form form in Application.OpenForms)
                {
                    if (form is ExportForm && form.Visible)
                    {
                        // Removed first so that later idle events, including those of the next
                        // Export, do not fill the form again.
                        Application.Idle -= fill;
                        form.Controls["txtFileName"].Text = fileName;
                        ((RadioButton)form.Controls["rbSelected"]).Checked = !all;
                        ((CheckBox)form.Controls["chkUnpaidOnly"]).Checked = unpaidOnly;
                        ((Button)form.Controls["btnOK"]).PerformClick();
                        // Still None after OK means the dialog refused to close; Cancel then
                        // closes it so that the command's handler can return.
                        stayedOpen = form.DialogResult == DialogResult.None;
                        if (stayedOpen)
                        {
                            ((Button)form.Controls["btnCancel"]).PerformClick();
                        }
                        return;
                    }
                }
            };
            Application.Idle += fill;
            ((Command)plugin.Commands[0]).Handler(plugin, EventArgs.Empty);
            return stayedOpen;
        }

        /// <summary>
        /// Rows and columns count from 0 here, unlike the 1-based stub; a missing cell gives "",
        /// and a missing row throws NullReferenceException.
        /// </summary>
        private static string Text(ISheet sheet, int row, int column)
        {
            ICell cell = sheet.GetRow(row).GetCell(column);
            return cell == null ? "" : cell.ToString();
        }

        private static string Link(ISheet sheet, int row, int column)
        {
            IHyperlink link = sheet.GetRow(row).GetCell(column).Hyperlink;
            return link == null ? null : link.Address;
        }

        [Fact]
        public void Loading_offers_name_commands_and_their_icons()
        {
            Assert.Equal("Manual Export Plugin", plugin.Name);
            string[] names = { "Manual Export", "Mark as  Completed", "About" };
            for (int i = 0; i < names.Length; i++)
            {
                Command command = (Command)plugin.Commands[i];
                Assert.Equal(names[i], command.Name);
                Assert.NotNull(plugin.IconList.Images[command.ImageIndex]);
            }
        }

        [Fact]
        public void ManualExport_writes_linked_sheets_and_completes_the_unpaid_checks()
        {
            // A save that fails leaves the checks unpaid and transmits nothing.
            Assert.ThrowsAny<IOException>(delegate { Export(Path.Combine(file, "x.xls"), true, true); });
            Assert.Equal("1/", host.State(101));
            Assert.False(host.Transmitted);

            Assert.False(Export(file, true, true));

            HSSFWorkbook book = new HSSFWorkbook(File.OpenRead(file));
            ISheet commissions = book.GetSheet("Commissions");
            ISheet details = book.GetSheet("Details");
            // Column index 31 is AF, the last of 32 columns, as the links' A2:AF2 ranges show.
            Assert.Equal("AmtWordsNative", Text(commissions, 0, 31));
            // LastRowNum counts from 0: 3 means a header and three data rows, checks 101, 102 and
            // 104, with completed 103 left out.
            Assert.Equal(3, commissions.LastRowNum);
            Assert.Equal("101", Text(commissions, 1, 0));
            // Details row 1 is a header: 101's two detail lines fill rows 2 and 3, and 102's one
            // line fills row 4.
            Assert.Equal("Details!A2:D3", Link(commissions, 1, 0));
            Assert.Equal("Details!A4:D4", Link(commissions, 2, 0));
            // 104 has no detail lines: no id and no link in column A.
            Assert.Equal("T-5003", Text(commissions, 3, 2));
            Assert.Equal("", Text(commissions, 3, 0));
            Assert.Equal("Retail sales", Text(details, 2, 2));
            // NPOI row 2 is sheet row 3, the second detail line of 101, so it links back to 101 on
            // Commissions row 2.
            Assert.Equal("Commissions!A2:AF2", Link(details, 2, 0));
            Assert.Equal("Commissions!A3:AF3", Link(details, 3, 0));

            // Exported unpaid checks take 6/7 even without detail lines; 103 keeps its state.
            Assert.Equal("6/7", host.State(104));
            Assert.Equal("6/", host.State(103));
            Assert.True(host.Transmitted);
            Assert.Contains("Export completed: Successfully created an Excel file with 3 records.", host.Messages.ToArray());
        }

        [Fact]
        public void ManualExport_takes_paid_checks_without_unpaid_only_and_selected_checks_alone()
        {
            Assert.False(Export(file, true, false));
            Assert.Equal(4, new HSSFWorkbook(File.OpenRead(file)).GetSheet("Commissions").LastRowNum);
            Assert.Equal("6/", host.State(103));

            // A new host undoes the states the first export changed; the plug-in must be pointed
            // at it.
            host = new RecordingHost();
            host.Selected = new int[] { 102 };
            plugin.Host = host;
            Assert.False(Export(file, false, true));
            Assert.Equal(1, new HSSFWorkbook(File.OpenRead(file)).GetSheet("Commissions").LastRowNum);
            Assert.Equal("6/7", host.State(102));
            Assert.Equal("1/", host.State(101));
        }

        [Fact]
        public void ManualExport_warns_of_no_file_name_no_data_and_no_unpaid_records()
        {
            // An empty name keeps the dialog open after OK, so Export returns true.
            Assert.True(Export("", true, true));
            Assert.Equal("Invalid file name: Invalid file name. Please select a file name first.", host.Messages[0]);

            // No checks are selected, so the selected export finds no rows; the message index
            // follows the warning above.
            Assert.False(Export(file, false, true));
            Assert.StartsWith("No data: ", (string)host.Messages[1]);

            host.Selected = new int[] { 103 };
            Assert.False(Export(file, false, true));
            Assert.StartsWith("No Unpaid Records: ", (string)host.Messages[2]);
            Assert.False(File.Exists(file));
            Assert.False(host.Transmitted);
        }

        [Fact]
        public void MarkCompleted_completes_the_selected_unpaid_checks()
        {
            // Of the two, only 101 is unpaid, so only it changes and no warning is shown.
            host.Selected = new int[] { 101, 103 };
            ((Command)plugin.Commands[1]).Handler(plugin, EventArgs.Empty);
            Assert.Equal("6/7", host.State(101));
            Assert.Equal("6/", host.State(103));
            Assert.Equal("1/", host.State(102));
            Assert.True(host.Transmitted);
            Assert.Empty(host.Messages);
        }

        [Fact]
        public void MarkCompleted_warns_when_none_is_unpaid_and_notes_when_none_is_selected()
        {
            host.Selected = new int[] { 103 };
            ((Command)plugin.Commands[1]).Handler(plugin, EventArgs.Empty);
            Assert.StartsWith("Invalid status: ", (string)host.Messages[0]);

            host.Selected = new int[0];
            ((Command)plugin.Commands[1]).Handler(plugin, EventArgs.Empty);
            Assert.StartsWith("No commissions selected: ", (string)host.Messages[1]);
        }

        [Fact]
        public void About_shows_the_version()
        {
            ((Command)plugin.Commands[2]).Handler(plugin, EventArgs.Empty);
            Assert.Contains("Version:" + typeof(Plugin).Assembly.GetName().Version, (string)host.Messages[0]);
        }
    }
}
