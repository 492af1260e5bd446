/*
 * Shows a modal dialog that loads, edits and saves free-text notes for one machine, kept as a
 * one-line script file under the website folder. The caller sets GUID and usually NotesTitle
 * before ShowDialog. Load fills the text box through GetNotes, and OK saves through WriteNotes,
 * whose encoding GetNotes reverses. Both methods build the same path from the GUID, so a change to
 * the path or line format must be made in both.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace shConsole
{
    /// <summary>
    /// Summary description for NotesForm.
    /// </summary>
    public class NotesForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public NotesForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.White;
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.ForeColor = System.Drawing.Color.DarkGray;
            this.groupBox1.Location = new System.Drawing.Point(13, 34);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(375, 146);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Notes ";
            // 
            // textBox1
            // 
            this.textBox1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.Location = new System.Drawing.Point(10, 20);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(355, 115);
            this.textBox1.TabIndex = 0;
            this.textBox1.Text = "<type notes here>";
            // 
            // button2
            // 
            this.button2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button2.Location = new System.Drawing.Point(203, 187);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(100, 27);
            this.button2.TabIndex = 15;
            this.button2.Text = "Cancel";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(97, 187);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 27);
            this.button1.TabIndex = 14;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // NotesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::shConsole.Properties.Resources.Blank_Dialog;
            this.ClientSize = new System.Drawing.Size(400, 222);
            this.ControlBox = false;
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "NotesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Notes";
            this.Load += new System.EventHandler(this.NotesForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
        public string NotesTitle
        {
            get
            {
                return groupBox1.Text;
            }
            set
            {
                groupBox1.Text = value;
            }
        }
        private shLib shared = new shLib();
        /// <summary>
        /// Must be set before the form loads, since both Load and OK use it to find the notes file;
        /// it needs at least two characters for the folder part of the path.
        /// </summary>
        public string GUID;
        public string MachineName;

        /// <summary>
        /// Saves, then closes whether or not the write succeeded; a failure is only logged.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            WriteNotes(GUID, textBox1.Text);
            Close();
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// If no notes are found the placeholder text remains and is selected, so the first
        /// keystroke replaces it.
        /// </summary>
        private void NotesForm_Load(object sender, System.EventArgs e)
        {
            string NotesBuffer = "";
            if (GetNotes(GUID, out NotesBuffer))
            {
                textBox1.Text = NotesBuffer;
                textBox1.Focus();
            }
            else
            {
                textBox1.SelectAll();
            }            
        }


        /// <summary>
        /// Returns true only when the file exists, reads without error and has a line containing
        /// notes=; otherwise NotesBuffer keeps the placeholder.
        /// </summary>
        private bool GetNotes(string GUID, out string NotesBuffer)
        {
            string FilenameToRead;
            NotesBuffer = "<type notes here>";
            // Files sit in a subfolder named after the GUID's last two characters: GUID ABCD12
            // gives Site\Hardware\12\ABCD12_notes.js under the website folder.
            FilenameToRead = shared.GetSystemHoundWebsiteFolder()+"\\Site\\Hardware\\"+
                GUID.Substring(GUID.Length-2)+"\\"+GUID+"_notes.js";
            if (!System.IO.File.Exists(FilenameToRead))
            {
                return false;
            }
            string[] Lines;
            try
            {
                Lines=System.IO.File.ReadAllLines(FilenameToRead);
            }
            catch (Exception e)
            {
                shared.LogError("Failed to read the systemhound machine notes file \""+FilenameToRead+"\"", e.Message, "systemhound machine notes failure");
                return false;
            }
            foreach (string Line in Lines)
            {
                if (Line.IndexOf("notes=")!=-1)
                {
                    // Skips the six characters of notes= plus the opening quote; the next line
                    // drops the closing quote.
                    NotesBuffer = Line.Substring(Line.IndexOf("notes=")+7);
                    NotesBuffer = NotesBuffer.Substring(0, NotesBuffer.Length-1);
                    // Drops every backslash and keeps the character after it, so a\"b becomes a"b
                    // and a\\b becomes a\b.
                    NotesBuffer = System.Text.RegularExpressions.Regex.Replace(NotesBuffer, "\\\\(.)", "$1");
                    NotesBuffer = NotesBuffer.Replace("<BR>", "\r\n");
                    return true;
                }
            }
            return false;
        }


        private bool WriteNotes(string GUID, string NotesBuffer)
        {
            string FilenameToWrite;
            FilenameToWrite = shared.GetSystemHoundWebsiteFolder()+"\\Site\\Hardware\\"+
                GUID.Substring(GUID.Length-2)+"\\"+GUID+"_notes.js";
            // Builds the whole file as the single line notes="...", with the text script-escaped
            // and each CR-LF replaced by <BR>, so lines a and b become notes="a<BR>b".
            NotesBuffer = "notes=\""+shared.EscapeScriptString(NotesBuffer).Replace("\r\n", "<BR>")+"\"";
            try
            {
                System.IO.File.WriteAllText(FilenameToWrite, NotesBuffer);
            }
            catch (Exception e)
            {
                shared.LogError("Failed to write the systemhound machine notes file \""+FilenameToWrite+"\"", e.Message, "systemhound machine notes failure");
                return false;
            }
            return true;
        }


    }
}
