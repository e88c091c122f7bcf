namespace RAPTDesktopRSSPlugin {
    partial class FormRAPTDesktopRSSReader {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.textBoxFeed = new System.Windows.Forms.TextBox();
            this.listViewNews = new System.Windows.Forms.ListView();
            this.columnHeaderTitle = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLink = new System.Windows.Forms.ColumnHeader();
            this.labelNews = new System.Windows.Forms.Label();
            this.labelMessage = new System.Windows.Forms.Label();
            this.buttonReload = new System.Windows.Forms.Button();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelLanguage = new System.Windows.Forms.Label();
            this.labelLink = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxFeed
            // 
            this.textBoxFeed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFeed.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.textBoxFeed.Location = new System.Drawing.Point(7, 68);
            this.textBoxFeed.Multiline = true;
            this.textBoxFeed.Name = "textBoxFeed";
            this.textBoxFeed.ReadOnly = true;
            this.textBoxFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxFeed.Size = new System.Drawing.Size(654, 150);
            this.textBoxFeed.TabIndex = 0;
            this.textBoxFeed.TabStop = false;
            // 
            // listViewNews
            // 
            this.listViewNews.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewNews.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTitle,
            this.columnHeaderLink});
            this.listViewNews.FullRowSelect = true;
            this.listViewNews.GridLines = true;
            this.listViewNews.Location = new System.Drawing.Point(7, 240);
            this.listViewNews.MultiSelect = false;
            this.listViewNews.Name = "listViewNews";
            this.listViewNews.Size = new System.Drawing.Size(654, 251);
            this.listViewNews.TabIndex = 1;
            this.listViewNews.UseCompatibleStateImageBehavior = false;
            this.listViewNews.View = System.Windows.Forms.View.Details;
            this.listViewNews.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listViewNews_MouseClick);
            // 
            // columnHeaderTitle
            // 
            this.columnHeaderTitle.Text = "Title";
            this.columnHeaderTitle.Width = 330;
            // 
            // columnHeaderLink
            // 
            this.columnHeaderLink.Text = "Link";
            this.columnHeaderLink.Width = 300;
            // 
            // labelNews
            // 
            this.labelNews.AutoSize = true;
            this.labelNews.Location = new System.Drawing.Point(4, 224);
            this.labelNews.Name = "labelNews";
            this.labelNews.Size = new System.Drawing.Size(56, 13);
            this.labelNews.TabIndex = 2;
            this.labelNews.Text = "labelNews";
            // 
            // labelMessage
            // 
            this.labelMessage.AutoSize = true;
            this.labelMessage.Location = new System.Drawing.Point(4, 52);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(72, 13);
            this.labelMessage.TabIndex = 3;
            this.labelMessage.Text = "labelMessage";
            // 
            // buttonReload
            // 
            this.buttonReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReload.Location = new System.Drawing.Point(552, 497);
            this.buttonReload.Name = "buttonReload";
            this.buttonReload.Size = new System.Drawing.Size(109, 24);
            this.buttonReload.TabIndex = 4;
            this.buttonReload.Text = "buttonReload";
            this.buttonReload.UseVisualStyleBackColor = true;
            this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new System.Drawing.Point(4, 9);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(49, 13);
            this.labelTitle.TabIndex = 5;
            this.labelTitle.Text = "labelTitle";
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(4, 26);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(82, 13);
            this.labelDescription.TabIndex = 6;
            this.labelDescription.Text = "labelDescription";
            // 
            // labelLanguage
            // 
            this.labelLanguage.AutoSize = true;
            this.labelLanguage.Location = new System.Drawing.Point(252, 9);
            this.labelLanguage.Name = "labelLanguage";
            this.labelLanguage.Size = new System.Drawing.Size(77, 13);
            this.labelLanguage.TabIndex = 7;
            this.labelLanguage.Text = "labelLanguage";
            // 
            // labelLink
            // 
            this.labelLink.AutoSize = true;
            this.labelLink.Location = new System.Drawing.Point(416, 9);
            this.labelLink.Name = "labelLink";
            this.labelLink.Size = new System.Drawing.Size(49, 13);
            this.labelLink.TabIndex = 8;
            this.labelLink.Text = "labelLink";
            // 
            // FormRAPTDesktopRSSReader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(673, 530);
            this.Controls.Add(this.labelLink);
            this.Controls.Add(this.labelLanguage);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.buttonReload);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.labelNews);
            this.Controls.Add(this.listViewNews);
            this.Controls.Add(this.textBoxFeed);
            this.Name = "FormRAPTDesktopRSSReader";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FormRAPTDesktopRSSReader";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Shown += new System.EventHandler(this.FormRAPTDesktopRSSReader_Shown);
            this.Resize += new System.EventHandler(this.FormRAPTDesktopRSSReader_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxFeed;
        private System.Windows.Forms.ListView listViewNews;
        private System.Windows.Forms.Label labelNews;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.Button buttonReload;
        private System.Windows.Forms.ColumnHeader columnHeaderTitle;
        private System.Windows.Forms.ColumnHeader columnHeaderLink;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelLanguage;
        private System.Windows.Forms.Label labelLink;
    }
}
