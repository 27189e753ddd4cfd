namespace BatteryGadget
{
    partial class BatteryStatus
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_connect = new TransparentLabel();
            this.pictureBox_icon = new TransparentPicturebox();
            this.pictureBox_dark = new TransparentPicturebox();
            this.pictureBox_bar = new TransparentPicturebox();
            this.pictureBox_battery = new TransparentPicturebox();
            this.pictureBox_transparent = new TransparentPicturebox();
            this.label_vol = new TransparentLabel();
            this.label_name = new TransparentLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_icon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_dark)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_bar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_battery)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_transparent)).BeginInit();
            this.SuspendLayout();
            // 
            // label_connect
            // 
            this.label_connect.BackColor = System.Drawing.Color.Transparent;
            this.label_connect.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label_connect.ForeColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.label_connect.Location = new System.Drawing.Point(40, 17);
            this.label_connect.Name = "label_connect";
            this.label_connect.Size = new System.Drawing.Size(80, 17);
            this.label_connect.TabIndex = 7;
            this.label_connect.Text = "disconnected";
            this.label_connect.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox_icon
            // 
            this.pictureBox_icon.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pictureBox_icon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureBox_icon.Image = BatteryGadget.Properties.Resources.bluetooth32;
            this.pictureBox_icon.Location = new System.Drawing.Point(6, 6);
            this.pictureBox_icon.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox_icon.Name = "pictureBox_icon";
            this.pictureBox_icon.Size = new System.Drawing.Size(20, 20);
            this.pictureBox_icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox_icon.TabIndex = 0;
            this.pictureBox_icon.TabStop = false;
            // 
            // pictureBox_dark
            // 
            this.pictureBox_dark.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pictureBox_dark.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureBox_dark.Location = new System.Drawing.Point(0, 0);
            this.pictureBox_dark.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox_dark.Name = "pictureBox_dark";
            this.pictureBox_dark.Size = new System.Drawing.Size(32, 32);
            this.pictureBox_dark.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox_dark.TabIndex = 6;
            this.pictureBox_dark.TabStop = false;
            // 
            // pictureBox_bar
            // 
            this.pictureBox_bar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_bar.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.pictureBox_bar.Location = new System.Drawing.Point(241, 12);
            this.pictureBox_bar.Name = "pictureBox_bar";
            this.pictureBox_bar.Size = new System.Drawing.Size(16, 8);
            this.pictureBox_bar.TabIndex = 4;
            this.pictureBox_bar.TabStop = false;
            // 
            // pictureBox_battery
            // 
            this.pictureBox_battery.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_battery.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureBox_battery.Image = BatteryGadget.Properties.Resources.battery32;
            this.pictureBox_battery.Location = new System.Drawing.Point(237, 3);
            this.pictureBox_battery.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox_battery.Name = "pictureBox_battery";
            this.pictureBox_battery.Size = new System.Drawing.Size(26, 26);
            this.pictureBox_battery.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox_battery.TabIndex = 3;
            this.pictureBox_battery.TabStop = false;
            // 
            // pictureBox_transparent
            // 
            this.pictureBox_transparent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_transparent.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox_transparent.Location = new System.Drawing.Point(230, 0);
            this.pictureBox_transparent.Name = "pictureBox_transparent";
            this.pictureBox_transparent.Size = new System.Drawing.Size(38, 32);
            this.pictureBox_transparent.TabIndex = 5;
            this.pictureBox_transparent.TabStop = false;
            // 
            // label_vol
            // 
            this.label_vol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_vol.BackColor = System.Drawing.Color.Transparent;
            this.label_vol.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label_vol.ForeColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.label_vol.Location = new System.Drawing.Point(192, 17);
            this.label_vol.Name = "label_vol";
            this.label_vol.Size = new System.Drawing.Size(40, 17);
            this.label_vol.TabIndex = 2;
            this.label_vol.Text = "100%";
            this.label_vol.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label_name
            // 
            this.label_name.AutoSize = true;
            this.label_name.BackColor = System.Drawing.Color.Transparent;
            this.label_name.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label_name.ForeColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.label_name.Location = new System.Drawing.Point(38, 1);
            this.label_name.Name = "label_name";
            this.label_name.Size = new System.Drawing.Size(164, 20);
            this.label_name.TabIndex = 1;
            this.label_name.Text = "Bluetooth_device_name";
            // 
            // BatteryStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.label_connect);
            this.Controls.Add(this.pictureBox_icon);
            this.Controls.Add(this.pictureBox_dark);
            this.Controls.Add(this.pictureBox_bar);
            this.Controls.Add(this.pictureBox_battery);
            this.Controls.Add(this.pictureBox_transparent);
            this.Controls.Add(this.label_vol);
            this.Controls.Add(this.label_name);
            this.Name = "BatteryStatus";
            this.Size = new System.Drawing.Size(268, 32);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.BleDeviceBatteryStatus_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_icon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_dark)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_bar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_battery)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_transparent)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TransparentPicturebox pictureBox_icon;
        private TransparentLabel label_name;
        private TransparentLabel label_vol;
        private TransparentPicturebox pictureBox_battery;
        private TransparentPicturebox pictureBox_bar;
        private TransparentPicturebox pictureBox_transparent;
        private TransparentPicturebox pictureBox_dark;
        private TransparentLabel label_connect;
    }
}
