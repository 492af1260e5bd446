using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace shConsole
{
    /// <summary>
    /// Puts an application into a software group: one of the owner's groups, a new one or &lt;none&gt;.
    /// </summary>
    public class AddToGroupForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Supplies the group list on load and receives the choice on OK, so it must be non-null
        /// before Show.
        /// </summary>
        private shConsole owner;

        public AddToGroupForm(shConsole owner)
        {
            this.owner = owner;
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(13, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(375, 20);
            // 
            // comboBox1
            // 
            this.comboBox1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox1.Location = new System.Drawing.Point(13, 60);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(375, 21);
            this.comboBox1.Sorted = true;
            this.comboBox1.TabIndex = 0;
            // 
            // button2
            // 
            this.button2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button2.Location = new System.Drawing.Point(203, 95);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(100, 27);
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(97, 95);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 27);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // AddToGroupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::shConsole.Properties.Resources.Blank_Dialog;
            this.ClientSize = new System.Drawing.Size(400, 130);
            this.ControlBox = false;
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AddToGroupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Software group";
            this.Load += new System.EventHandler(this.AddToGroupForm_Load);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// The name lives only in the label's text, so the getter returns whatever was last set or
        /// typed there.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return label1.Text;
            }
            set
            {
                label1.Text = value;
            }
        }
        /// <summary>
        /// Read once in Load, so it must be set before Show; later changes don't move the
        /// selection.
        /// </summary>
        public string StartGroup;

        private void AddToGroupForm_Load(object sender, System.EventArgs e)
        {
            // RemoveEmptyEntries drops the empty piece after a trailing newline, so
            // "Tools\nOffice\n" gives two items.
            comboBox1.Items.AddRange(owner.AddToFormGroupList.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries));
            comboBox1.Items.Add("<none>");
            comboBox1.Text = StartGroup;
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            owner.DoSetNewGroup(Int32.Parse((string)Tag), comboBox1.Text);
            Close();
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
