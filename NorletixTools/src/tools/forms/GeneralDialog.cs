/*
 * Show builds a GeneralDialog, puts the given texts and size over the designer defaults, and
 * blocks in ShowDialog until a button sets DialogResult. A Load handler then moves the form beside
 * the cursor. The form is disposed before its result is returned.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Norletix.Tools.tools.forms
{
    /// <summary>
    /// Modal, topmost message box with OK and an optional Cancel button.
    /// </summary>
    public class GeneralDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Button button_cancel;
        private Panel panel_dummy;
        private SmartAlignLabel label;

        public GeneralDialog()
        {
            InitializeComponent();
            this.Font = SystemFonts.DefaultFont;
            this.AutoScaleDimensions = CurrentAutoScaleDimensions;
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Null arguments keep the designer text. A null cancelButton hides Cancel. The result is
        /// OK or Cancel.
        /// </summary>
        public static DialogResult Show ( string message=null, string title = null, string submitButton=null, string cancelButton = null, int width = 280, int height = 180)
        {
            GeneralDialog form = new GeneralDialog();
            form.Load += delegate ( object s, System.EventArgs e ) {
                // Focus goes to the zero-size panel so neither button starts focused.
                form.ActiveControl = form.panel_dummy;

                Point p = Cursor.Position;
                // Runs in Load, so it overrides CenterParent. For example, a cursor at (500, 400)
                // with height 180 places the form at (560, 310).
                form.Location = new Point(p.X + 60, p.Y - form.Height/2);
            };
            form.Text = title ?? form.Text;
            form.label.Text = message ?? form.label.Text;
            form.button_ok.Text = submitButton??form.button_ok.Text;
            form.button_cancel.Text = cancelButton ?? form.button_cancel.Text;
            // Width and height set the outer size of the form and replace the designer's
            // ClientSize. The buttons are anchored bottom-right, so they follow the new edges.
            form.Width = width;
            form.Height = height;
            form.button_ok.Padding = new Padding(0);

            // Only null hides Cancel. An empty string still shows the button, with no text.
            if (cancelButton == null)
            {
                form.button_cancel.Visible = false;
            }

            // ControlBox is false, so the dialog has no close box and ends only through the two
            // buttons.
            DialogResult result = form.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            form.Dispose();
            return result;
        }

        private void button_ok_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_cancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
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
        /// The bottom padding of 44 keeps the Fill-docked label clear of the 36-pixel-high buttons
        /// anchored to the lower right.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_ok = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.panel_dummy = new System.Windows.Forms.Panel();
            this.label = new Norletix.Tools.tools.forms.SmartAlignLabel();
            this.SuspendLayout();
            // 
            // button_ok
            // 
            this.button_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ok.Location = new System.Drawing.Point(193, 114);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(100, 36);
            this.button_ok.TabIndex = 1;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(87, 114);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(100, 36);
            this.button_cancel.TabIndex = 2;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // panel_dummy
            // 
            this.panel_dummy.Location = new System.Drawing.Point(0, 0);
            this.panel_dummy.Name = "panel_dummy";
            this.panel_dummy.Size = new System.Drawing.Size(0, 0);
            this.panel_dummy.TabIndex = 3;
            this.panel_dummy.TabStop = true;
            // 
            // label
            // 
            this.label.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label.Location = new System.Drawing.Point(8, 8);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(288, 109);
            this.label.TabIndex = 4;
            this.label.Text = "_(:3」∠)_";
            // 
            // GeneralDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(304, 161);
            this.ControlBox = false;
            this.Controls.Add(this.panel_dummy);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.label);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GeneralDialog";
            this.Padding = new System.Windows.Forms.Padding(8, 8, 8, 44);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = " ";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
    }
}
