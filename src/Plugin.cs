/*
 * Adds three commands to a remote payment host: export checks to an Excel workbook, change the pay
 * state of selected checks, and show version information. The export command opens an ExportForm
 * dialog, and when that dialog closes with OK its Closing handler pulls checks from the host,
 * optionally keeps only pay state 1, writes a Commissions sheet and a cross-linked Details sheet
 * with Syncfusion XlsIO, and saves the file. After the save it rewrites the pay state on the
 * host's original rows and calls TransmitUpdates. MarkCompleted applies the same state change
 * without writing a file. Host must be assigned before any command runs, since every handler calls
 * it.
 */
using Com.CalvaZa.RemotePayment.PluginInterface;
using System;
using System.Collections;
using System.Windows.Forms;
using Syncfusion.XlsIO;
using System.Data;
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;

namespace Com.CalvaZa.RemotePayment.ManualExportPlugin
{
    /// <summary>
    /// Plugin entry point seen by the host through IPlugin; it keeps no data of its own between
    /// commands beyond the export dialog currently open.
    /// </summary>
    public class Plugin : IPlugin
    {

        /// <summary>
        /// Command objects built once in the constructor and handed to the host unchanged through
        /// Commands.
        /// </summary>
        private ArrayList commands;
        /// <summary>
        /// Set by the host through the Host property; the handlers dereference it without a null
        /// check, so it must be set before a command fires.
        /// </summary>
        private IPluginHost host;
        private IconHolder iconHolder;

        /// <summary>
        /// Holds the dialog while it is shown, so that expForm_Closing, which only receives sender
        /// and event args, can read the user's choices from it.
        /// </summary>
        private ExportForm expForm;


        /// <summary>
        /// Builds the command list in a fixed order, with the trailing numbers 0, 1 and 2 matching
        /// the list positions; the icon holder is created here, so IconList is not null unless it
        /// is cleared later.
        /// </summary>
        public Plugin()
        {
            commands = new ArrayList();


            // Wires the menu text to the export handler; the boolean flags are passed through to
            // Command as given.
            Command c = new Command("Manual Export", new EventHandler(ExcelExport), true, true, false,0);
            commands.Add(c);
            c = new Command("Mark as  Completed", new EventHandler(MarkCompleted), false, false, true, 1); 
            commands.Add(c);
            c = new Command("About", new EventHandler(About), true, false, false, 2); 
            commands.Add(c);
            iconHolder = new IconHolder();
        }

        public String Name
        {
            get
            {
                return "Manual Export Plugin";
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that adds or removes items changes
        /// what this plugin exposes.
        /// </summary>
        public ArrayList Commands
        {
            get
            {

                return commands;
            }
        }

        public IPluginHost Host
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
            }
        }

        /// <summary>
        /// Exposes the image list of the icon holder, returning null only when no holder exists.
        /// </summary>
        public ImageList IconList
        {
            get
            {
                if (iconHolder != null)
                {
                    return iconHolder.imageList;
                }
                return null;
            }
        }




        /// <summary>
        /// Shows the export dialog modally; the real work runs in expForm_Closing while ShowDialog
        /// is still on the stack.
        /// </summary>
        public void ExcelExport(object sender, EventArgs e)
        {
            expForm = new ExportForm();
            expForm.FileFilter = "Excel (*.xls)|*.xls";
            // Proposes a default file name from the host's selected week, for example "comexport
            // us " followed by whatever GetSelectedWeek returns.
            expForm.FileName = "comexport us "+Host.GetSelectedWeek();
            // The handler is attached only for the life of this dialog and detached after
            // ShowDialog returns, so a new form on the next export never carries a stale
            // subscription.
            expForm.Closing += new CancelEventHandler(expForm_Closing);
            expForm.ShowDialog();
            expForm.Closing -=new CancelEventHandler(expForm_Closing);
            expForm.Dispose();
            
        }

        /// <summary>
        /// Reads the version from the assembly metadata at run time, so the dialog always shows the
        /// version of the loaded plugin build.
        /// </summary>
        public void About(object sender, EventArgs e)
        {
            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName name = thisExe.GetName();
            host.ShowInfoMessage("Manual Export for Remote Payment." 
                                + "Version:" + name.Version.ToString() + "\r\n" 
                                + "Copyright (c) Northwind Labs 2010", "About Manual Export Plugin");

        }

        /// <summary>
        /// Runs as the dialog closes; if the user did not press OK it does nothing and the dialog
        /// closes.
        /// </summary>
        private void expForm_Closing(object sender, CancelEventArgs e)
        {
            if (expForm.DialogResult == DialogResult.OK)
            {
                // An empty or missing file name cancels the close further down, keeping the dialog
                // open so the user can pick a name.
                if (expForm.FileName != null && expForm.FileName.Length > 0)
                {
                    // Hides the dialog before the slow export so it does not sit on screen; the
                    // form is still alive and its properties are read later.
                    expForm.Hide();
                    DataSet ds;
                    // ExportAll chooses between every check the host holds and only the rows
                    // selected in its grid.
                    if (expForm.ExportAll)
                    {
                        ds = host.GetAllChecks();

                    }
                    else
                    {
                        ds = host.GetSelectedChecks();

                    }
                  

                    // Only the first table is exported; its child rows are reached through the
                    // relation named "CheckDetail".
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        //check if  we have to show only unpaid commissions
                        if (expForm.ExportUnpaidOnly){
                            // Filters the default view in place, so both the writing loop and the
                            // later state update see only rows whose CommissionPayStateID is 1.
                            ds.Tables[0].DefaultView.RowFilter = "CommissionPayStateID=1";
                        }
                        
                        // Counts the filtered view, not the table: a data set with rows but none
                        // in state 1 reaches the "no unpaid records" warning instead of producing
                        // an empty file.
                        if (ds.Tables[0].DefaultView.Count > 0)
                        {
                            ExcelEngine excelEngine = new ExcelEngine();
                            IApplication application = excelEngine.Excel;
                            // The workbook starts with one sheet, which becomes Commissions;
                            // Details is added as the second sheet.
                            IWorkbook workbook = application.Workbooks.Create(1);
                            IWorksheet workSheet = workbook.Worksheets[0];
                            IWorksheet details = workbook.Worksheets.Create("Details");
                            workSheet.Range[1, 1].Text = "commission";
                            workSheet.Range[1, 2].Text = "checkdate";
                            workSheet.Range[1, 3].Text = "checknum";
                            workSheet.Range[1, 4].Text = "agentID";
                            workSheet.Range[1, 5].Text = "agentname";
                            workSheet.Range[1, 6].Text = "addr1";
                            workSheet.Range[1, 7].Text = "addr2";
                            workSheet.Range[1, 8].Text = "addr3";
                            workSheet.Range[1, 9].Text = "city";
                            workSheet.Range[1, 10].Text = "region";
                            workSheet.Range[1, 11].Text = "postalcode";
                            workSheet.Range[1, 12].Text = "country";
                            workSheet.Range[1, 13].Text = "amount";
                            workSheet.Range[1, 14].Text = "isFirstCheck";
                            workSheet.Range[1, 15].Text = "isFirstCycle";
                            workSheet.Range[1, 16].Text = "company";
                            workSheet.Range[1, 17].Text = "companyTaxID";
                            workSheet.Range[1, 18].Text = "Bank1";
                            workSheet.Range[1, 19].Text = "Bank2";
                            workSheet.Range[1, 20].Text = "Bank3";
                            workSheet.Range[1, 21].Text = "Bank4";
                            workSheet.Range[1, 22].Text = "Bank5";
                            workSheet.Range[1, 23].Text = "Bank6";
                            workSheet.Range[1, 24].Text = "phone";
                            workSheet.Range[1, 25].Text = "phone2";
                            workSheet.Range[1, 26].Text = "fax";
                            workSheet.Range[1, 27].Text = "mobile";
                            workSheet.Range[1, 28].Text = "addressModified";
                            workSheet.Range[1, 29].Text = "AmountWords";
                            workSheet.Range[1, 30].Text = "exhgRate";
                            workSheet.Range[1, 31].Text = "AmtNative";
                            workSheet.Range[1, 32].Text = "AmtWordsNative";
                            // Header row 1 of Commissions spans columns 1 to 32, that is A to AF,
                            // which the hyperlink and filter ranges below rely on.
                            workSheet.Name = "Commissions";

                            details.Range[1, 1].Text = "Commission";
                            details.Range[1, 2].Text = "Quantity";
                            details.Range[1, 3].Text = "Description";
                            details.Range[1, 4].Text = "Amount";

                            // lineNum counts commission rows and detLineNum counts detail rows;
                            // each data row goes at counter plus 2 because row 1 holds the
                            // headers.
                            int lineNum = 0;
                            int detLineNum = 0;
                            // Walks the filtered view in its current order, writing one
                            // Commissions row per check and appending that check's detail rows to
                            // Details.
                            foreach (DataRowView dv in ds.Tables[0].DefaultView)
                            {
                                // Value2 keeps the source type, such as dates and numbers, while
                                // the .Text assignments below store the column's string form.
                                workSheet.Range[lineNum + 2, 2].Value2 = dv["PayDate"];
                                workSheet.Range[lineNum + 2, 3].Value2 = dv["TransactionId"];
                                workSheet.Range[lineNum + 2, 4].Value2 = dv["agentID"];
                                workSheet.Range[lineNum + 2, 5].Text = dv["agentname"].ToString();
                                workSheet.Range[lineNum + 2, 6].Text = dv["address1"].ToString();
                                workSheet.Range[lineNum + 2, 7].Text = dv["address2"].ToString();
                                workSheet.Range[lineNum + 2, 8].Text = dv["addr3"].ToString();
                                workSheet.Range[lineNum + 2, 9].Text = dv["city"].ToString();
                                workSheet.Range[lineNum + 2, 10].Text = dv["region"].ToString();
                                workSheet.Range[lineNum + 2, 11].Text = dv["postalcode"].ToString();
                                workSheet.Range[lineNum + 2, 12].Text = dv["country"].ToString();
                                workSheet.Range[lineNum + 2, 13].Value2 = dv["Amount"];
                                // Positive amounts show as dollars, negative ones red in
                                // parentheses.
                                workSheet.Range[lineNum + 2, 13].NumberFormat = "$#,##0.00;[Red]($#,##0.00)";
                                workSheet.Range[lineNum + 2, 14].Value2 = dv["isFirstCheck"];
                                workSheet.Range[lineNum + 2, 15].Value2 = dv["isFirstCycle"];
                                workSheet.Range[lineNum + 2, 16].Text = dv["company"].ToString();
                                workSheet.Range[lineNum + 2, 17].Text = dv["companyTaxID"].ToString();
                                workSheet.Range[lineNum + 2, 18].Text = dv["bank1"].ToString();
                                workSheet.Range[lineNum + 2, 19].Text = dv["bank2"].ToString();
                                workSheet.Range[lineNum + 2, 20].Text = dv["bank3"].ToString();
                                workSheet.Range[lineNum + 2, 21].Text = dv["bank4"].ToString();
                                workSheet.Range[lineNum + 2, 22].Text = dv["bank5"].ToString();
                                workSheet.Range[lineNum + 2, 23].Text = dv["bank6"].ToString();
                                workSheet.Range[lineNum + 2, 24].Text = dv["phone"].ToString();
                                workSheet.Range[lineNum + 2, 25].Text = dv["phone2"].ToString();
                                workSheet.Range[lineNum + 2, 26].Text = dv["fax"].ToString();
                                workSheet.Range[lineNum + 2, 27].Text = dv["mobile"].ToString();
                                workSheet.Range[lineNum + 2, 28].Value2 = dv["addressModified"];
                                workSheet.Range[lineNum+2,29].Text = dv["AmountWords"].ToString();
                                workSheet.Range[lineNum + 2, 30].Value2 = dv["exhgRate"];
                                workSheet.Range[lineNum + 2, 31].Value2 = dv["AmtNative"];
                                workSheet.Range[lineNum + 2, 32].Text = dv["AmtWordsNative"].ToString();
                                // Child rows come from the data set relation "CheckDetail"; a
                                // check with none gets no Details rows, no hyperlinks and no value
                                // in its column A.
                                DataRow[] details_rows = dv.Row.GetChildRows("CheckDetail");
                                if (details_rows != null && details_rows.Length > 0)
                                {
                                    for (int i = 0; i < details_rows.Length; i++)
                                    {
                                        details.Range[detLineNum + 2, 2].Value2 = details_rows[i]["lineQty"];
                                        details.Range[detLineNum + 2, 3].Text = details_rows[i]["lineDesc"].ToString();
                                        details.Range[detLineNum + 2, 4].Value2 = details_rows[i]["lineAmount"];
                                        details.Range[detLineNum + 2, 4].NumberFormat = "$#,##0.00;[Red]($#,##0.00)";
                                        // Each detail row's column A links back to its parent's
                                        // full row on Commissions, for example the first
                                        // commission links to Commissions!A2:AF2, and shows the
                                        // detail's COMSTATUSID as the link text.
                                        IHyperLink hl1 = details.HyperLinks.Add(details.Range["A" + (detLineNum + 2).ToString()]);
                                        hl1.Type = ExcelHyperLinkType.Workbook;
                                        hl1.Address = "Commissions!A" + (lineNum + 2).ToString() + ":AF" + (lineNum + 2).ToString();
                                        hl1.ScreenTip = "Click here to see commission";
                                        hl1.TextToDisplay = details_rows[i]["COMSTATUSID"].ToString();
                                        details.Range[detLineNum + 2, 1].Value2 = details_rows[i]["COMSTATUSID"];
                                        detLineNum++;


                                    }
                                    // detLineNum + 1 is the last detail row just written, so the
                                    // dashed sky blue bottom border separates this check's group
                                    // from the next one.
                                    details.Range["A" + (detLineNum + 1).ToString() + ":D" + (detLineNum + 1).ToString()].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Medium_dashed;
                                    details.Range["A" + (detLineNum + 1).ToString() + ":D" + (detLineNum + 1).ToString()].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].Color = ExcelKnownColors.Sky_blue;
                                    // The commission's column A links to its whole block on
                                    // Details, starting at the first row of the group.
                                    IHyperLink hl = workSheet.HyperLinks.Add(workSheet.Range["A" + (lineNum + 2).ToString()]);
                                    hl.Type = ExcelHyperLinkType.Workbook;
                                    // Worked example: for the first commission with 3 details,
                                    // detLineNum runs from 0 to 3, the rows written are 2 to 4,
                                    // and the address becomes Details!A2:D4, since 3 + 2 - 3 = 2
                                    // and 3 + 1 = 4.
                                    hl.Address = "Details!A" + (detLineNum + 2 - details_rows.Length).ToString() + ":D" + (detLineNum + 1).ToString();
                                    hl.ScreenTip = "Click here to see commission details";
                                    hl.TextToDisplay = dv["COMSTATUSID"].ToString();
                                    // Value2 is set after the hyperlink so the cell also holds the
                                    // raw COMSTATUSID value.
                                    workSheet.Range[lineNum + 2, 1].Value2 = dv["COMSTATUSID"];


                                }

                                // lineNum is raised for each written commission, so the final count
                                // shown in the message is the number of exported commissions.
                                lineNum++;

                            }
                            // Columns 1 to 32 of Commissions and 1 to 4 of Details are sized to
                            // their content after all rows are written.
                            workSheet.AutofitColumn(1);		    workSheet.AutofitColumn(2);
                            workSheet.AutofitColumn(3);		    workSheet.AutofitColumn(4);
                            workSheet.AutofitColumn(5);		    workSheet.AutofitColumn(6);
                            workSheet.AutofitColumn(7);		    workSheet.AutofitColumn(8);
                            workSheet.AutofitColumn(9);		    workSheet.AutofitColumn(10);
                            workSheet.AutofitColumn(11);		workSheet.AutofitColumn(12);
                            workSheet.AutofitColumn(13);		workSheet.AutofitColumn(14);
                            workSheet.AutofitColumn(15);		workSheet.AutofitColumn(16);
                            workSheet.AutofitColumn(17);		workSheet.AutofitColumn(18);
                            workSheet.AutofitColumn(19);		workSheet.AutofitColumn(20);
                            workSheet.AutofitColumn(21);		workSheet.AutofitColumn(22);
                            workSheet.AutofitColumn(23);		workSheet.AutofitColumn(24);
                            workSheet.AutofitColumn(25);		workSheet.AutofitColumn(26);
                            workSheet.AutofitColumn(27);		workSheet.AutofitColumn(28);
                            workSheet.AutofitColumn(29);        workSheet.AutofitColumn(30);
                            workSheet.AutofitColumn(31);        workSheet.AutofitColumn(32);
                            details.AutofitColumn(1);
                            details.AutofitColumn(2);
                            details.AutofitColumn(3);
                            details.AutofitColumn(4);
                            // Filter ranges cover headers plus every written row; with 5
                            // commissions the range is A1:AF6.
                            workSheet.AutoFilters.FilterRange = workSheet.Range["A1:AF" + (lineNum + 1).ToString()];
                            details.AutoFilters.FilterRange = details.Range["A1:D" + (detLineNum + 1).ToString()];
                            // The dialog's FileName is the target path; if SaveAs throws, the code
                            // below does not run.
                            workbook.SaveAs(expForm.FileName);
                            workbook.Close();
                            // Clears the not-saved check before Dispose, so disposing the engine
                            // does not throw over the closed workbook.
                            excelEngine.ThrowNotSavedOnDestroy = false;
                            excelEngine.Dispose();
                            // The checks are marked and sent only once the file is saved, so a failed save
                            // leaves them unpaid.
                            foreach (DataRowView dv in ds.Tables[0].DefaultView)
                            {
                                //Mark as completed paid in excel
                                DataRow cur_row = host.GetOriginalRowById((int)dv["COMSTATUSID"]);
                                if (cur_row != null)
                                {
                                    // Unboxing requires the column to hold a byte exactly, and the
                                    // COMSTATUSID cast above needs an int; any other stored type
                                    // throws InvalidCastException.
                                    byte curState = (byte)cur_row["commissionPayStateID"];
                                    if (curState == 1)
                                    {
                                        // Only rows still in state 1 change, to state 6 with
                                        // reason 7, so exporting the same checks again leaves
                                        // earlier exported rows as they are.
                                        cur_row["commissionPayStateID"] = 6;
                                        cur_row["stateChangeReasonID"] = 7;
                                    } 
                                }
                            }
                            //update all commissions with new state
                            host.TransmitUpdates(true);
                            // lineNum equals the rows written, which matches the filtered view
                            // count.
                            host.ShowInfoMessage("Successfully created an Excel file with " + lineNum.ToString() + " records.", "Export completed");
                            host.LogInfo("Successfully created Excel file - " + expForm.FileName, null);
                           
                            // Process.Start with a file path opens the file in the program the
                            // shell associates with its type.
                            if (expForm.OpenFileAfterExport)
                            {
                                Process.Start(expForm.FileName);
                            }
                            
                       }
                       else
                        {
                            // Reached only when the pay state filter removed every row, since the
                            // unfiltered table was checked to be non-empty.
                            host.ShowWarningMessage("There are no \"Created\" records please uncheck the \"Export only Unpaid commissions\" and try again.", "No Unpaid Records");
                        }

                    }
                    else
                    {
                        // The dialog still closes here, since Cancel is not set; return only ends
                        // the handler early.
                        host.ShowWarningMessage("There is no data to export.Please get the data first","No data");
                        return;
                    }
                }
                else
                {
                    // Setting Cancel keeps the dialog open so the user can correct the name and
                    // press OK again.
                    host.ShowWarningMessage("Invalid file name. Please select a file name first.", "Invalid file name");
                    e.Cancel = true;
                }
            }
        }



        /// <summary>
        /// Applies the export's state change to the host's selected checks without writing a file,
        /// counting how many rows qualified.
        /// </summary>
        public void MarkCompleted(object sender, EventArgs e)
        {
            // Uses only the selection, ignoring the dialog's ExportAll choice.
            DataSet ds = host.GetSelectedChecks();
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                int printed = 0;
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow curRow = ds.Tables[0].Rows[i];
                    // Reads the state from the selected copy but writes to the row the host
                    // returns for that id, so the host's own table holds the change before
                    // TransmitUpdates.
                    if ((byte)curRow["commissionPayStateID"] == 1)
                    {
                        DataRow original_row = host.GetOriginalRowById((int)curRow["comstatusId"]);
                        original_row["commissionPayStateID"] = 6;
                        original_row["stateChangeReasonID"] = 7;
                        printed++;
                    }
                }
                //update all commissions with new state
                host.TransmitUpdates(true);
                // TransmitUpdates has already run at this point even when no row qualified; the
                // warning only explains why nothing changed.
                if (printed == 0)
                {
                    host.ShowWarningMessage("In order to mark commissions \"Completed\" they have to be in \"Created\" status.Please void and reset the ones you would like to mark \"Completed\".", "Invalid status");
                }
            }
            else
            {
                // Shown when the selection is null, has no tables, or has no rows in its first
                // table.
                host.ShowInfoMessage("There are no commissions selected. Please selects at least one commissions by clicking on a row or hit 'Ctrl-A' to select all.", "No commissions selected");
            }
        }
    }
}
