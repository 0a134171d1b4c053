namespace MIRENO_UI
{
    partial class hybrisTabs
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblProject = new System.Windows.Forms.Label();
            this.lblQuote = new System.Windows.Forms.Label();
            this.lstTags = new System.Windows.Forms.CheckedListBox();
            this.grpSearch = new System.Windows.Forms.GroupBox();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.cmbProjects = new System.Windows.Forms.ComboBox();
            this.cmbQuotes = new System.Windows.Forms.ComboBox();
            this.txtDetail = new System.Windows.Forms.TextBox();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.grpSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblProject
            // 
            this.lblProject.AutoSize = true;
            this.lblProject.Location = new System.Drawing.Point(12, 9);
            this.lblProject.Name = "lblProject";
            // 
            // lblQuote
            // 
            this.lblQuote.AutoSize = true;
            this.lblQuote.Location = new System.Drawing.Point(12, 29);
            this.lblQuote.Name = "lblQuote";
            // 
            // lstTags
            // 
            this.lstTags.CheckOnClick = true;
            this.lstTags.Location = new System.Drawing.Point(12, 52);
            this.lstTags.Name = "lstTags";
            this.lstTags.Size = new System.Drawing.Size(260, 304);
            // 
            // grpSearch
            // 
            this.grpSearch.Controls.Add(this.txtSearch);
            this.grpSearch.Controls.Add(this.btnSearch);
            this.grpSearch.Controls.Add(this.cmbProjects);
            this.grpSearch.Controls.Add(this.cmbQuotes);
            this.grpSearch.Location = new System.Drawing.Point(284, 52);
            this.grpSearch.Name = "grpSearch";
            this.grpSearch.Size = new System.Drawing.Size(300, 130);
            this.grpSearch.Text = "Quote";
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(8, 20);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(200, 20);
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(214, 18);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(75, 23);
            this.btnSearch.Text = "Search";
            // 
            // cmbProjects
            // 
            this.cmbProjects.DisplayMember = "name";
            this.cmbProjects.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProjects.Location = new System.Drawing.Point(8, 55);
            this.cmbProjects.Name = "cmbProjects";
            this.cmbProjects.Size = new System.Drawing.Size(281, 21);
            // 
            // cmbQuotes
            // 
            this.cmbQuotes.DisplayMember = "name";
            this.cmbQuotes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbQuotes.Location = new System.Drawing.Point(8, 92);
            this.cmbQuotes.Name = "cmbQuotes";
            this.cmbQuotes.Size = new System.Drawing.Size(281, 21);
            // 
            // txtDetail
            // 
            this.txtDetail.Location = new System.Drawing.Point(284, 52);
            this.txtDetail.Multiline = true;
            this.txtDetail.Name = "txtDetail";
            this.txtDetail.ReadOnly = true;
            this.txtDetail.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtDetail.Size = new System.Drawing.Size(300, 304);
            // 
            // btnSubmit
            // 
            this.btnSubmit.Location = new System.Drawing.Point(347, 370);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(75, 23);
            this.btnSubmit.Text = "Submit";
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(428, 370);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.Text = "Remove Link";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(509, 370);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.Text = "Close";
            // 
            // hybrisTabs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 405);
            this.Controls.Add(this.lblProject);
            this.Controls.Add(this.lblQuote);
            this.Controls.Add(this.lstTags);
            this.Controls.Add(this.grpSearch);
            this.Controls.Add(this.txtDetail);
            this.Controls.Add(this.btnSubmit);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnClose);
            this.Name = "hybrisTabs";
            this.Text = "Quote Module Interface";
            this.grpSearch.ResumeLayout(false);
            this.grpSearch.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.Label lblProject;
        internal System.Windows.Forms.Label lblQuote;
        internal System.Windows.Forms.CheckedListBox lstTags;
        internal System.Windows.Forms.GroupBox grpSearch;
        internal System.Windows.Forms.TextBox txtSearch;
        internal System.Windows.Forms.Button btnSearch;
        internal System.Windows.Forms.ComboBox cmbProjects;
        internal System.Windows.Forms.ComboBox cmbQuotes;
        internal System.Windows.Forms.TextBox txtDetail;
        internal System.Windows.Forms.Button btnSubmit;
        internal System.Windows.Forms.Button btnRemove;
        internal System.Windows.Forms.Button btnClose;
    }
}
