namespace VelroRen
{
    partial class F_Main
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(F_Main));
            this.PANEL_MAIN = new System.Windows.Forms.Panel();
            this.IMG_MAC = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.IMG_DIRRIGHTS = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.IMG_DATABASE = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.IMG_CPU = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.IMG_INTERNET = new System.Windows.Forms.PictureBox();
            this.IMG_FTP = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.LBL_FTP = new System.Windows.Forms.Label();
            this.B_RUN = new System.Windows.Forms.Button();
            this.TB_RESULT = new System.Windows.Forms.TextBox();
            this.PANEL_MAIN.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_MAC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_DIRRIGHTS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_DATABASE)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_CPU)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_INTERNET)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_FTP)).BeginInit();
            this.SuspendLayout();
            // 
            // PANEL_MAIN
            // 
            this.PANEL_MAIN.BackColor = System.Drawing.Color.White;
            this.PANEL_MAIN.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PANEL_MAIN.Controls.Add(this.IMG_MAC);
            this.PANEL_MAIN.Controls.Add(this.label5);
            this.PANEL_MAIN.Controls.Add(this.IMG_DIRRIGHTS);
            this.PANEL_MAIN.Controls.Add(this.label4);
            this.PANEL_MAIN.Controls.Add(this.IMG_DATABASE);
            this.PANEL_MAIN.Controls.Add(this.label3);
            this.PANEL_MAIN.Controls.Add(this.IMG_CPU);
            this.PANEL_MAIN.Controls.Add(this.label1);
            this.PANEL_MAIN.Controls.Add(this.IMG_INTERNET);
            this.PANEL_MAIN.Controls.Add(this.IMG_FTP);
            this.PANEL_MAIN.Controls.Add(this.label2);
            this.PANEL_MAIN.Controls.Add(this.LBL_FTP);
            this.PANEL_MAIN.Location = new System.Drawing.Point(12, 12);
            this.PANEL_MAIN.Name = "PANEL_MAIN";
            this.PANEL_MAIN.Size = new System.Drawing.Size(343, 208);
            this.PANEL_MAIN.TabIndex = 0;
            // 
            // IMG_MAC
            // 
            this.IMG_MAC.Image = ((System.Drawing.Image)(resources.GetObject("IMG_MAC.Image")));
            this.IMG_MAC.Location = new System.Drawing.Point(302, 105);
            this.IMG_MAC.Name = "IMG_MAC";
            this.IMG_MAC.Size = new System.Drawing.Size(25, 25);
            this.IMG_MAC.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.IMG_MAC.TabIndex = 15;
            this.IMG_MAC.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 110);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(225, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "4) Test MAC (récupération des adresses MAC)";
            // 
            // IMG_DIRRIGHTS
            // 
            this.IMG_DIRRIGHTS.Image = ((System.Drawing.Image)(resources.GetObject("IMG_DIRRIGHTS.Image")));
            this.IMG_DIRRIGHTS.Location = new System.Drawing.Point(302, 167);
            this.IMG_DIRRIGHTS.Name = "IMG_DIRRIGHTS";
            this.IMG_DIRRIGHTS.Size = new System.Drawing.Size(25, 25);
            this.IMG_DIRRIGHTS.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.IMG_DIRRIGHTS.TabIndex = 13;
            this.IMG_DIRRIGHTS.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 172);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(223, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "6) Test des droits sur les répertoires applicatifs";
            // 
            // IMG_DATABASE
            // 
            this.IMG_DATABASE.Image = ((System.Drawing.Image)(resources.GetObject("IMG_DATABASE.Image")));
            this.IMG_DATABASE.Location = new System.Drawing.Point(302, 136);
            this.IMG_DATABASE.Name = "IMG_DATABASE";
            this.IMG_DATABASE.Size = new System.Drawing.Size(25, 25);
            this.IMG_DATABASE.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.IMG_DATABASE.TabIndex = 11;
            this.IMG_DATABASE.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 141);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(196, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "5) Test de l'accès à la base de données";
            // 
            // IMG_CPU
            // 
            this.IMG_CPU.Image = ((System.Drawing.Image)(resources.GetObject("IMG_CPU.Image")));
            this.IMG_CPU.Location = new System.Drawing.Point(302, 73);
            this.IMG_CPU.Name = "IMG_CPU";
            this.IMG_CPU.Size = new System.Drawing.Size(25, 25);
            this.IMG_CPU.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.IMG_CPU.TabIndex = 9;
            this.IMG_CPU.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 78);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(221, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "3) Test du CPU (récupération des identifiants)";
            // 
            // IMG_INTERNET
            // 
            this.IMG_INTERNET.Image = ((System.Drawing.Image)(resources.GetObject("IMG_INTERNET.Image")));
            this.IMG_INTERNET.Location = new System.Drawing.Point(302, 9);
            this.IMG_INTERNET.Name = "IMG_INTERNET";
            this.IMG_INTERNET.Size = new System.Drawing.Size(25, 25);
            this.IMG_INTERNET.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.IMG_INTERNET.TabIndex = 5;
            this.IMG_INTERNET.TabStop = false;
            // 
            // IMG_FTP
            // 
            this.IMG_FTP.Image = ((System.Drawing.Image)(resources.GetObject("IMG_FTP.Image")));
            this.IMG_FTP.Location = new System.Drawing.Point(302, 41);
            this.IMG_FTP.Name = "IMG_FTP";
            this.IMG_FTP.Size = new System.Drawing.Size(25, 25);
            this.IMG_FTP.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.IMG_FTP.TabIndex = 6;
            this.IMG_FTP.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(237, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "1) Test de la l'accès aux services Web VELMETRA";
            // 
            // LBL_FTP
            // 
            this.LBL_FTP.AutoSize = true;
            this.LBL_FTP.Location = new System.Drawing.Point(12, 46);
            this.LBL_FTP.Name = "LBL_FTP";
            this.LBL_FTP.Size = new System.Drawing.Size(254, 13);
            this.LBL_FTP.TabIndex = 1;
            this.LBL_FTP.Text = "2) Test du FTP (ouverture du port 21 sur vendor-host.example)";
            // 
            // B_RUN
            // 
            this.B_RUN.Location = new System.Drawing.Point(121, 425);
            this.B_RUN.Name = "B_RUN";
            this.B_RUN.Size = new System.Drawing.Size(141, 30);
            this.B_RUN.TabIndex = 2;
            this.B_RUN.Text = "Lancer le diagnostic";
            this.B_RUN.UseVisualStyleBackColor = true;
            this.B_RUN.Click += new System.EventHandler(this.B_RUN_Click);
            // 
            // TB_RESULT
            // 
            this.TB_RESULT.AcceptsReturn = true;
            this.TB_RESULT.AcceptsTab = true;
            this.TB_RESULT.Location = new System.Drawing.Point(12, 226);
            this.TB_RESULT.Multiline = true;
            this.TB_RESULT.Name = "TB_RESULT";
            this.TB_RESULT.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TB_RESULT.Size = new System.Drawing.Size(343, 184);
            this.TB_RESULT.TabIndex = 3;
            // 
            // F_Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(367, 469);
            this.Controls.Add(this.TB_RESULT);
            this.Controls.Add(this.B_RUN);
            this.Controls.Add(this.PANEL_MAIN);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "F_Main";
            this.Text = "VELMETRA - Diagnostics";
            this.PANEL_MAIN.ResumeLayout(false);
            this.PANEL_MAIN.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_MAC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_DIRRIGHTS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_DATABASE)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_CPU)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_INTERNET)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IMG_FTP)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel PANEL_MAIN;
        private System.Windows.Forms.PictureBox IMG_FTP;
        private System.Windows.Forms.PictureBox IMG_INTERNET;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label LBL_FTP;
        private System.Windows.Forms.Button B_RUN;
        private System.Windows.Forms.TextBox TB_RESULT;
        private System.Windows.Forms.PictureBox IMG_DIRRIGHTS;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox IMG_DATABASE;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox IMG_CPU;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox IMG_MAC;
        private System.Windows.Forms.Label label5;
    }
}
