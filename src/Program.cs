namespace Buildistic
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Recorded at startup because Global builds the converter, game and image paths from
            // it.
            Global.WorkingDir = Environment.CurrentDirectory;
            Application.EnableVisualStyles();
            Application.Run(new frmEditor());
        }
    }
}
