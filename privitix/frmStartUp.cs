using System;
using System.Windows.Forms;

namespace privitix
{
    /// <summary>
    /// Start form: shows the progress of the start; Program sets lblLoading and pbLoad.
    /// </summary>
    public partial class frmStartUp : Form
    {
        public frmStartUp()
        {
            InitializeComponent();
        }
    }
}
