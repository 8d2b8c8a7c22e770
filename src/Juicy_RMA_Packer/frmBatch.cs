/*
 * Runs the packer over many folders at once: the user picks a root folder, then each immediate
 * subfolder goes to Class_Code.LoadFolder with the three name search strings from the text boxes.
 * btnOpenDirectory_Click stores the chosen path in the shared static Class_Code.SelectedFilePath
 * and sizes the progress bar. btnStartBatching_Click reads that same path, so a directory must be
 * opened first, or GetDirectories fails on the empty path and the catch shows an error. All work
 * runs on the UI thread, with Refresh calls repainting the progress controls between folders.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;

namespace MivoTra
{
    public class frmBatch : Form
    {
        string StatusText;


        // GUI

        private FolderBrowserDialog fbdDialogue;
        private Button btnOpenDirectory;
        private Button btnStartBatching;
        private TextBox txtRFileName;
        private GroupBox groupBox6;
        private TextBox txtAFileName;
        private GroupBox groupBox5;
        private TextBox txtMFileName;
        private GroupBox groupBox7;
        private TextBox txtDirectory;
        public Label lblProgress;
        private ProgressBar barProgress;
        private Label lblProgressPercent;
        private System.ComponentModel.IContainer components = null;

        public frmBatch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Splits seconds into whole minutes and the remainder, padding each to two digits; 130
        /// gives "02 minutes and 10 seconds", while 5 gives "05 seconds" because a minutes value of
        /// "00" drops the minutes part.
        /// </summary>
        public string timeformat(int time)
        {
            string newmins;
            string newsecs = Convert.ToString(time % 60);
            newmins = Convert.ToString(time / 60);
            if (newmins.Length == 1) newmins = "0" + newmins;
            if (newsecs.Length == 1) newsecs = "0" + newsecs;
            if (newmins == "00") return newsecs + " seconds";
            else return newmins + " minutes and " + newsecs + " seconds";
        }

        private void btnStartBatching_Click(object sender, EventArgs e)
        {
            try {
                string[] folderList = Directory.GetDirectories(Class_Code.SelectedFilePath);

                // Estimates 4 seconds per subfolder, so 15 folders give 60 seconds, shown as "01
                // minutes and 00 seconds".
                string estTime = timeformat(folderList.Length * 4); // Takes roughly 3-3.3 (i mulitply by 4 in case you have weaker hardware per thread) seconds to do a proc 4k texture. I haven't tested on 8k yet; we'll see
                    
                MessageBox.Show("This will take about " + estTime + ", the program will look like it's frozen but has not!", "Hold up!",
                       MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    
                float percent = 0;
                // The 1-based i is shown directly as the number of folders done and used as the
                // bar value, while i - 1 indexes the array.
                for (int i = 1; i < folderList.Length + 1; i++) // This loop calls the 'LoadFolder' function, which basically does everything in gui mode
                {                                               // Gets the folders directory, then works from there
                    Class_Code.LoadFolder(folderList[i - 1], folderList, txtRFileName.Text, txtMFileName.Text, txtAFileName.Text);
                    lblProgress.Text = "Processing folder: " + i + "/" + folderList.Length;
                    // The cast comes before the division, since integer division would give 0
                    // until the last folder; 1 of 3 gives 33.33333%.
                    percent = (float)i / folderList.Length;
                    percent *= 100;
                    lblProgressPercent.Text = percent + "%"; // Updates the progress bars, so the user knows something is actually happening in the program instead of it just freezing (because parallel.for builds threads amazingly quick)
                    barProgress.Value = i;
                    // The loop blocks the message loop, so these calls force the repaint right
                    // away.
                    lblProgress.Refresh();
                    barProgress.Refresh();
                    lblProgressPercent.Refresh();
                }
                MessageBox.Show("Batch export complete!"); 
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: File location isn't selected! Error: " + ex);
            }
        }
        

        private void btnOpenDirectory_Click(object sender, EventArgs e)
        {
            // This is all GUI stuff. Just sets the directory to be used in the batch process. Then the batch process starts grabbing all files from there
            // Only pre-confition is that it needs atleast 1 R,M,O texture to work, all others are omited from the batching process
            if (fbdDialogue.ShowDialog() != DialogResult.OK) return; // Cancelled: keeps the folder that was set before
            Class_Code.SelectedFilePath = fbdDialogue.SelectedPath;
            txtDirectory.Text = Class_Code.SelectedFilePath;
            string[] folderList = Directory.GetDirectories(Class_Code.SelectedFilePath);
            // With the maximum equal to the subfolder count, the last barProgress.Value = i fills
            // the bar.
            barProgress.Maximum = folderList.Length;
            lblProgress.Text = "Folder count: " + folderList.Length;
            lblProgress.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls, wires both button handlers and fills the search boxes
        /// with default name suffixes.
        /// </summary>
        private void InitializeComponent()
        {
            this.fbdDialogue = new System.Windows.Forms.FolderBrowserDialog();
            this.btnOpenDirectory = new System.Windows.Forms.Button();
            this.btnStartBatching = new System.Windows.Forms.Button();
            this.txtRFileName = new System.Windows.Forms.TextBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.txtAFileName = new System.Windows.Forms.TextBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.txtMFileName = new System.Windows.Forms.TextBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.txtDirectory = new System.Windows.Forms.TextBox();
            this.lblProgress = new System.Windows.Forms.Label();
            this.barProgress = new System.Windows.Forms.ProgressBar();
            this.lblProgressPercent = new System.Windows.Forms.Label();
            this.groupBox6.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            this.fbdDialogue.SelectedPath = "H:\\Users\\Alex\\Downloads\\SampleProject\\TestTextures";
            this.btnOpenDirectory.Location = new System.Drawing.Point(256, 20);
            this.btnOpenDirectory.Name = "btnOpenDirectory";
            this.btnOpenDirectory.Size = new System.Drawing.Size(141, 40);
            this.btnOpenDirectory.TabIndex = 0;
            this.btnOpenDirectory.Text = "Open directory";
            this.btnOpenDirectory.UseVisualStyleBackColor = true;
            this.btnOpenDirectory.Click += new System.EventHandler(this.btnOpenDirectory_Click);
            this.btnStartBatching.Location = new System.Drawing.Point(256, 153);
            this.btnStartBatching.Name = "btnStartBatching";
            this.btnStartBatching.Size = new System.Drawing.Size(141, 42);
            this.btnStartBatching.TabIndex = 1;
            this.btnStartBatching.Text = "Start batching";
            this.btnStartBatching.UseVisualStyleBackColor = true;
            this.btnStartBatching.Click += new System.EventHandler(this.btnStartBatching_Click);
            this.txtRFileName.Location = new System.Drawing.Point(7, 19);
            this.txtRFileName.Name = "txtRFileName";
            this.txtRFileName.Size = new System.Drawing.Size(173, 20);
            this.txtRFileName.TabIndex = 5;
            this.txtRFileName.Text = "_Roughness";
            this.groupBox6.Controls.Add(this.txtRFileName);
            this.groupBox6.Location = new System.Drawing.Point(12, 12);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(227, 57);
            this.groupBox6.TabIndex = 14;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Roughness search";
            this.txtAFileName.Location = new System.Drawing.Point(6, 19);
            this.txtAFileName.Name = "txtAFileName";
            this.txtAFileName.Size = new System.Drawing.Size(173, 20);
            this.txtAFileName.TabIndex = 7;
            this.txtAFileName.Text = "_AO";
            this.groupBox5.Controls.Add(this.txtAFileName);
            this.groupBox5.Location = new System.Drawing.Point(12, 138);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(227, 57);
            this.groupBox5.TabIndex = 15;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "AO search";
            this.txtMFileName.Location = new System.Drawing.Point(7, 19);
            this.txtMFileName.Name = "txtMFileName";
            this.txtMFileName.Size = new System.Drawing.Size(173, 20);
            this.txtMFileName.TabIndex = 6;
            this.txtMFileName.Text = "_Displacement";
            this.groupBox7.Controls.Add(this.txtMFileName);
            this.groupBox7.Location = new System.Drawing.Point(12, 75);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(227, 57);
            this.groupBox7.TabIndex = 16;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Metallic serach";
            this.txtDirectory.Location = new System.Drawing.Point(12, 201);
            this.txtDirectory.Name = "txtDirectory";
            this.txtDirectory.Size = new System.Drawing.Size(385, 20);
            this.txtDirectory.TabIndex = 6;
            this.txtDirectory.Text = "No directory selected!";
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new System.Drawing.Point(268, 97);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(117, 13);
            this.lblProgress.TabIndex = 17;
            this.lblProgress.Text = "Please load a directory!";
            this.barProgress.Location = new System.Drawing.Point(256, 113);
            this.barProgress.Name = "barProgress";
            this.barProgress.Size = new System.Drawing.Size(141, 26);
            this.barProgress.TabIndex = 18;
            this.lblProgressPercent.AutoSize = true;
            this.lblProgressPercent.BackColor = System.Drawing.Color.Transparent;
            this.lblProgressPercent.Location = new System.Drawing.Point(310, 119);
            this.lblProgressPercent.Name = "lblProgressPercent";
            this.lblProgressPercent.Size = new System.Drawing.Size(21, 13);
            this.lblProgressPercent.TabIndex = 19;
            this.lblProgressPercent.Text = "0%";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(409, 230);
            this.Controls.Add(this.lblProgressPercent);
            this.Controls.Add(this.barProgress);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.txtDirectory);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.btnStartBatching);
            this.Controls.Add(this.btnOpenDirectory);
            this.Name = "frmBatch";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Elnetec RMA Texture Packer - Batch Operations";
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
