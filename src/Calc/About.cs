/*
 * Builds a fixed-size About dialog. InitializeComponent lays out four labels and two buttons. The
 * constructor then fills their texts from Strings and from Parent's static homepage and mail, and
 * picks the licence line by comparing the options' key with Parent.LicenseKey. A registered copy
 * hides the buy button and shows the licence name. Any other copy shows an image on the buy
 * button, whose click passes Parent.BuyProgram to Process.Start. OK returns DialogResult.OK and
 * also answers both Enter and Escape.
 */
namespace Calc
{
    using System;
    using System.Drawing;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the program name, homepage, mail address and the licence state; an unregistered copy
    /// gets a button that opens the buy page.
    /// </summary>
    public class About : Form
    {
        #region Fields
        private Label lb_program;
        private Label lb_homepage;
        private Label lb_mail;
        private Label lb_license;
        private Button pb_buy;
        private Button pb_ok;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructors
        public About(string programName, Parent parent)
        {
            // InitializeComponent must run first, because it creates the labels and buttons set
            // below; the designer's "About" title is then replaced by the translated one.
            InitializeComponent();
            this.Text           = Strings.Get("about.title");
            lb_program.Text     = programName;
            lb_homepage.Text    = Strings.Get("about.homepage") + " : " + Calc.Parent.ProgramHomepage;
            lb_mail.Text        = Strings.Get("about.mail") + " : " + Calc.Parent.ProgramMail;
            pb_ok.Text          = Strings.Get("form.ok");

            // The same check as Child.Calculate: only the matching key counts as registered.
            if (parent.Options.LicenseKey == Calc.Parent.LicenseKey)
            {
                lb_license.Text = Strings.Get("about.registered") + " : " + parent.Options.LicenseName;
                pb_buy.Visible = false;
            }
            else
            {
                lb_license.Text = Strings.Get("about.label3");
                // Image.FromFile reads the file when the dialog is built, so a missing or
                // unreadable file makes the constructor throw and the dialog never appears.
                pb_buy.Image = Image.FromFile(Paths.RegNow);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        ///Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lb_program = new System.Windows.Forms.Label();
            this.lb_homepage = new System.Windows.Forms.Label();
            this.lb_mail = new System.Windows.Forms.Label();
            this.lb_license = new System.Windows.Forms.Label();
            this.pb_buy = new System.Windows.Forms.Button();
            this.pb_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_program
            // 
            this.lb_program.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lb_program.Location = new System.Drawing.Point(16, 8);
            this.lb_program.Name = "lb_program";
            this.lb_program.Size = new System.Drawing.Size(304, 24);
            this.lb_program.TabIndex = 0;
            // 
            // lb_homepage
            // 
            this.lb_homepage.Location = new System.Drawing.Point(16, 40);
            this.lb_homepage.Name = "lb_homepage";
            this.lb_homepage.Size = new System.Drawing.Size(304, 20);
            this.lb_homepage.TabIndex = 1;
            // 
            // lb_mail
            // 
            this.lb_mail.Location = new System.Drawing.Point(16, 64);
            this.lb_mail.Name = "lb_mail";
            this.lb_mail.Size = new System.Drawing.Size(304, 20);
            this.lb_mail.TabIndex = 2;
            // 
            // lb_license
            // 
            this.lb_license.Location = new System.Drawing.Point(16, 96);
            this.lb_license.Name = "lb_license";
            this.lb_license.Size = new System.Drawing.Size(304, 32);
            this.lb_license.TabIndex = 3;
            // 
            // pb_buy
            // 
            this.pb_buy.Location = new System.Drawing.Point(16, 136);
            this.pb_buy.Name = "pb_buy";
            this.pb_buy.Size = new System.Drawing.Size(96, 40);
            this.pb_buy.TabIndex = 4;
            this.pb_buy.Click += new System.EventHandler(this.pb_buy_Click);
            // 
            // pb_ok
            // 
            this.pb_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.pb_ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pb_ok.Location = new System.Drawing.Point(248, 152);
            this.pb_ok.Name = "pb_ok";
            this.pb_ok.Size = new System.Drawing.Size(72, 24);
            this.pb_ok.TabIndex = 5;
            // 
            // About
            // 
            this.AcceptButton = this.pb_ok;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.pb_ok;
            this.ClientSize = new System.Drawing.Size(336, 184);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.pb_ok,
                                                                          this.pb_buy,
                                                                          this.lb_license,
                                                                          this.lb_mail,
                                                                          this.lb_homepage,
                                                                          this.lb_program});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
        }
        #endregion

        #region Button events
        private void pb_buy_Click(object sender, EventArgs e)
        {
            // Process.Start with a single string leaves it to the shell to open what BuyProgram
            // names; the dialog stays open.
            Process.Start(Calc.Parent.BuyProgram);
        }
        #endregion
    }
}
