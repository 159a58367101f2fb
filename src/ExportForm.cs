/*
 * Collects the export file name, the choice of all or selected checks, and the unpaid-only and
 * open-after-export options in a fixed-size dialog. Its properties read the controls' state
 * directly, and Browse passes the typed name into the save dialog and back.
 */
using System;
using System.Windows.Forms;

namespace Com.CalvaZa.RemotePayment.ManualExportPlugin
{
    /// <summary>
    /// The Manual Export dialog: the file, which checks, and what to do with them.
    /// </summary>
    public class ExportForm : Form
    {
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.TextBox txtFileName;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.RadioButton rbAll;
        private System.Windows.Forms.RadioButton rbSelected;
        private System.Windows.Forms.CheckBox chkUnpaidOnly;
        private System.Windows.Forms.CheckBox chkOpenAfterExport;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;

        public ExportForm()
        {
            InitializeComponent();
        }

        public String FileFilter
        {
            get
            {
                return saveFileDialog.Filter;
            }
            set
            {
                saveFileDialog.Filter = value;
            }
        }

        public String FileName
        {
            get
            {
                return txtFileName.Text;
            }
            set
            {
                txtFileName.Text = value;
            }
        }

        /// <summary>
        /// The two radio buttons share the form as container, so they exclude each other, and false
        /// here means selected checks.
        /// </summary>
        public bool ExportAll
        {
            get
            {
                return rbAll.Checked;
            }
        }

        public bool ExportUnpaidOnly
        {
            get
            {
                return chkUnpaidOnly.Checked;
            }
        }

        public bool OpenFileAfterExport
        {
            get
            {
                return chkOpenAfterExport.Checked;
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Seeding the dialog with the typed name opens it there; on Cancel the text box keeps
            // its value.
            saveFileDialog.FileName = txtFileName.Text;
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                txtFileName.Text = saveFileDialog.FileName;
            }
        }

        /// <summary>
        /// The tests look up controls by these Name values through Controls[name], so renaming one
        /// breaks them; rbAll and chkUnpaidOnly start checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblFileName = new System.Windows.Forms.Label();
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.rbAll = new System.Windows.Forms.RadioButton();
            this.rbSelected = new System.Windows.Forms.RadioButton();
            this.chkUnpaidOnly = new System.Windows.Forms.CheckBox();
            this.chkOpenAfterExport = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(12, 15);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Text = "File name:";
            this.txtFileName.Location = new System.Drawing.Point(80, 12);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new System.Drawing.Size(230, 20);
            this.btnBrowse.Location = new System.Drawing.Point(316, 10);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            this.rbAll.AutoSize = true;
            this.rbAll.Checked = true;
            this.rbAll.Location = new System.Drawing.Point(15, 45);
            this.rbAll.Name = "rbAll";
            this.rbAll.Text = "All checks";
            this.rbSelected.AutoSize = true;
            this.rbSelected.Location = new System.Drawing.Point(160, 45);
            this.rbSelected.Name = "rbSelected";
            this.rbSelected.Text = "Selected checks";
            this.chkUnpaidOnly.AutoSize = true;
            this.chkUnpaidOnly.Checked = true;
            this.chkUnpaidOnly.Location = new System.Drawing.Point(15, 75);
            this.chkUnpaidOnly.Name = "chkUnpaidOnly";
            this.chkUnpaidOnly.Text = "Export only Unpaid commissions";
            this.chkOpenAfterExport.AutoSize = true;
            this.chkOpenAfterExport.Location = new System.Drawing.Point(15, 100);
            this.chkOpenAfterExport.Name = "chkOpenAfterExport";
            this.chkOpenAfterExport.Text = "Open file after export";
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(235, 130);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(316, 130);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(403, 165);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.txtFileName);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.rbAll);
            this.Controls.Add(this.rbSelected);
            this.Controls.Add(this.chkUnpaidOnly);
            this.Controls.Add(this.chkOpenAfterExport);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manual Export";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
