/*
 * A Windows Forms dialog that installs a K660 printer when no valid K660 printer is found.
 * Clicking the install button checks the installed printers first and only reports if a match
 * exists. Otherwise it runs two printui.dll commands through a hidden cmd.exe: one adds the
 * printer on lpt1 from K660.inf, and the next sets it as the default. It then checks again to
 * choose the success or failure message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Installation
{
    public class PrinterHelper : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ComboBox CBox_PrinterModel;
        private Button Btn_Install;

        public PrinterHelper()
        {
            InitializeComponent();
        }

        private void PrinterHelper_Load(object sender, EventArgs e)
        {
            // This is the only entry, and index 0 is selected so the drop-down list never shows
            // blank.
            CBox_PrinterModel.Items.Add ("K660");
            CBox_PrinterModel.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns true if any installed printer name contains "K660", for example "K660 (Copy 1)",
        /// and PrinterSettings reports that name valid. Any exception is shown in a message box and
        /// the method returns false.
        /// </summary>
        private bool CheckPrinter()
        {
            bool result=false;
            try
            {
                int i;

                foreach (string strPrinterName in PrinterSettings.InstalledPrinters)
                {
                    i = strPrinterName.IndexOf ("K660");
                    if (i >= 0)
                    {
                        PrinterSettings settings = new PrinterSettings(); 
                        settings.PrinterName = strPrinterName; 
                        if (settings.IsValid)
                        {
                            result = true; 
                        }
                    }
                 };
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            
            return result;
        }
        private void Btn_Install_Click(object sender, EventArgs e)
        {
            if (CheckPrinter())
            {
                MessageBox.Show(Properties.Resources.CMSG_PRINTER_EXIST,
                                    "", MessageBoxButtons.OK);
            }
            else
            {
                // The commands below block the UI thread until cmd exits, so the wait cursor
                // signals the pause.
                this.Cursor = Cursors.WaitCursor;

                //添加打印机
                string command = "rundll32 printui.dll,PrintUIEntry /if /b \"K660\" /f .\\K660.inf /r \"lpt1:\" /m \"K660\"";
                // The .inf path is relative: cmd runs in the program's own folder, which holds K660.inf.
                Process pRecord = new Process();
                 
                pRecord.StartInfo.FileName = "cmd.exe";
                pRecord.StartInfo.UseShellExecute = false;
                pRecord.StartInfo.RedirectStandardInput = true;
                pRecord.StartInfo.RedirectStandardOutput = true;
                pRecord.StartInfo.RedirectStandardError = true;
                pRecord.StartInfo.CreateNoWindow = true;
                pRecord.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                 
                pRecord.Start();
                // Appending "&exit" makes cmd quit after the command runs; without it cmd waits
                // for more input and WaitForExit never returns.
                pRecord.StandardInput.WriteLine(command + "&exit");
                pRecord.StandardInput.AutoFlush = true;
                pRecord.WaitForExit();
                pRecord.StandardOutput.ReadToEnd();

                //设为默认打印机
                command =
                    "rundll32 printui.dll,PrintUIEntry /y /n \"K660\"" ;
                // This reuses the same StartInfo, so a second hidden cmd.exe starts in the program
                // folder.
                pRecord.Start();
                pRecord.StandardInput.WriteLine(command + "&exit");
                pRecord.WaitForExit();

                pRecord.Close();
    
                // Success is judged only by this recheck, not by any exit code or output from the
                // commands.
                bool result=CheckPrinter();
                
                if (result)
                {   
                    this.Cursor = Cursors.Default;

                     MessageBox.Show(Properties.Resources.CMSG_PRINTER_ADD,
                                    "", MessageBoxButtons.OK);
                }
                else
                {
                    this.Cursor = Cursors.Default;

                    MessageBox.Show(Properties.Resources.CMSG_PRINTER_ADD_FAILED,
                                    "", MessageBoxButtons.OK);
                }
            }
        }

        private void CBox_PrinterModel_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the Load and Click handlers; DropDownList stops typed
        /// entries in the combo box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterHelper));
            this.label1 = new System.Windows.Forms.Label();
            this.CBox_PrinterModel = new System.Windows.Forms.ComboBox();
            this.Btn_Install = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(23, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "打印机型号";
            // 
            // CBox_PrinterModel
            // 
            this.CBox_PrinterModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBox_PrinterModel.FormattingEnabled = true;
            this.CBox_PrinterModel.Location = new System.Drawing.Point(40, 48);
            this.CBox_PrinterModel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.CBox_PrinterModel.Name = "CBox_PrinterModel";
            this.CBox_PrinterModel.Size = new System.Drawing.Size(170, 28);
            this.CBox_PrinterModel.TabIndex = 1;
            // 
            // Btn_Install
            // 
            this.Btn_Install.Location = new System.Drawing.Point(53, 103);
            this.Btn_Install.Name = "Btn_Install";
            this.Btn_Install.Size = new System.Drawing.Size(136, 36);
            this.Btn_Install.TabIndex = 3;
            this.Btn_Install.Text = "安装驱动";
            this.Btn_Install.UseVisualStyleBackColor = true;
            this.Btn_Install.Click += new System.EventHandler(this.Btn_Install_Click);
            // 
            // PrinterHelper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(253, 165);
            this.Controls.Add(this.Btn_Install);
            this.Controls.Add(this.CBox_PrinterModel);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("微软雅黑", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.Name = "PrinterHelper";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "K660";
            this.Load += new System.EventHandler(this.PrinterHelper_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        
    }
}
