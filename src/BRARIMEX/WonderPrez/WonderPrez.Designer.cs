using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRARIMEX.WonderPrez.Classes;

namespace BRARIMEX.WonderPrez
{
    public partial class WonderPrez
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private Timer tmrRcCounter;

        private NotifyIcon notifyPresenter;

        private PictureBox picFront;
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
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(WonderPrez));
            this.tmrRcCounter = new Timer(this.components);
            this.notifyPresenter = new NotifyIcon(this.components);
            this.picFront = new PictureBox();
            ((ISupportInitialize)(this.picFront)).BeginInit();
            this.SuspendLayout();
            // 
            // tmrRcCounter
            // 
            this.tmrRcCounter.Tick += new EventHandler(this.tmrRcCounter_Tick);
            // 
            // notifyPresenter
            // 
            this.notifyPresenter.ContextMenuStrip = contextMenu;
            this.notifyPresenter.Icon = ((Icon)(resources.GetObject("notifyPresenter.Icon")));
            this.notifyPresenter.Visible = true;
            // 
            // picFront
            // 
            this.picFront.Image = Properties.Resources.WonderPrez_LandingPage;
            this.picFront.Location = new Point(0, 0);
            this.picFront.Name = "picFront";
            this.picFront.Size = new Size(374, 369);
            this.picFront.TabIndex = 10;
            this.picFront.TabStop = false;
            // 
            // WonderPrez
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(310, 321);
            this.Controls.Add(this.picFront);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WonderPrez";
            this.Text = "WonderPrez";
            ((ISupportInitialize)(this.picFront)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
