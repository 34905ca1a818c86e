/*
 * Shows a dialog with a property grid over the UserOptions it is given, plus OK and Cancel buttons
 * anchored to the bottom right. The constructor lays out the form and translates its title and
 * buttons, then hands the options to the grid, whose edits change that same object at once. OK and
 * Cancel only set the DialogResult, and Enter and Escape press them.
 */
namespace Calc
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog that edits the given UserOptions in place through a property grid; the caller keeps
    /// a clone to restore on Cancel.
    /// </summary>
    public class Options : Form
    {
        #region Fields
        /// <summary>
        /// The grid's toolbar is hidden, and its four anchors make it grow with the form.
        /// </summary>
        private PropertyGrid propertyGrid;
        private Button pb_ok;
        private Button pb_cancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructors
        public Options(UserOptions options)
        {
            InitializeComponent();
            // Translate sets texts on controls that InitializeComponent creates, so it must come
            // after it.
            Translate();
            // UserOptions describes itself through MyPropertyDescriptor, so the grid shows the
            // translated categories, names and descriptions.
            propertyGrid.SelectedObject = options;
        }
        #endregion

        #region Translate
        private void Translate()
        {
            this.Text       = Strings.Get("options.title");
            pb_ok.Text      = Strings.Get("form.ok");
            pb_cancel.Text  = Strings.Get("form.cancel");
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
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.pb_ok = new System.Windows.Forms.Button();
            this.pb_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid.Location = new System.Drawing.Point(8, 8);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(376, 352);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // pb_ok
            // 
            this.pb_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pb_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.pb_ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pb_ok.Location = new System.Drawing.Point(232, 368);
            this.pb_ok.Name = "pb_ok";
            this.pb_ok.Size = new System.Drawing.Size(72, 24);
            this.pb_ok.TabIndex = 1;
            // 
            // pb_cancel
            // 
            this.pb_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pb_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.pb_cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pb_cancel.Location = new System.Drawing.Point(312, 368);
            this.pb_cancel.Name = "pb_cancel";
            this.pb_cancel.Size = new System.Drawing.Size(72, 24);
            this.pb_cancel.TabIndex = 2;
            // 
            // Options
            // 
            this.AcceptButton = this.pb_ok;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.pb_cancel;
            this.ClientSize = new System.Drawing.Size(392, 400);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.pb_cancel,
                                                                          this.pb_ok,
                                                                          this.propertyGrid});
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
