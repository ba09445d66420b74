namespace NORVOLOR.Extender.Service
{
    partial class DebugDialog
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
            this.traceTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // traceTextBox
            // 
            this.traceTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.traceTextBox.Multiline = true;
            this.traceTextBox.Name = "traceTextBox";
            this.traceTextBox.ReadOnly = true;
            this.traceTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.traceTextBox.WordWrap = false;
            this.traceTextBox.HandleCreated += new System.EventHandler(this.OnTraceTextBoxHandleCreated);
            // 
            // DebugDialog
            // 
            this.ClientSize = new System.Drawing.Size(640, 400);
            this.Controls.Add(this.traceTextBox);
            this.Name = "DebugDialog";
            this.Text = "Extender Service (debug) - close to stop the service";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnDebugDialogFormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox traceTextBox;
    }
}
