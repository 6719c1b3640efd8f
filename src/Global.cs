namespace Buildistic
{
    using System.Windows.Forms;
    using System.Drawing.Design;
    using System.IO;
    using System.Windows.Forms.Design;
    using Buildistic.R_Tree;

    static class Global
    {
        public static string WorkingDir = "";
        /// <summary>
        /// Tool paths are built from WorkingDir as captured at startup, not from the current
        /// directory at call time.
        /// </summary>
        public static string _3DMAXLINES_EXE()
        {
            return Path.Combine(WorkingDir, "3dmaxlines.exe");
        }

        public static string BALLISTIC_EXE()
        {
            return Path.Combine(WorkingDir, "ballistic.exe");
        }

        /// <summary>
        /// Images are looked for two levels above the working directory.
        /// </summary>
        private static string IMG_PREFIX = "..\\..\\images\\";
        public static string getImagePath(string imgName)
        {
            return Path.Combine(Path.Combine(WorkingDir, IMG_PREFIX), imgName);
        }

        /// Status bar text
        static public ToolStripStatusLabel statusBar = null;
        /// <summary>
        /// Write-only, so callers can set the status text but never read it.
        /// </summary>
        public static string Status
        {
            set
            {
                // Setting Status before the status bar is assigned is silently ignored.
                if (statusBar != null)
                    statusBar.Text = ":.  " + value;
            }
        }

        /// The property grid on the left edge of the window.
        public static PropertyGrid propertyGrid = null;

        /// The object strip at the top of the window.
        public static ObjectsToolStrip objectsStrip = null;

        /// The level editor control itself.
        public static LevelEditor levelEditor = null;

        // The toolbox, which tells each control when to consider a left button click meaning something, as well as receiving changes of tools.
        public static ToolGroup toolGroup = null;

        // A quick shortcut to the canvas's control object.
        public static CanvasControl canvas = null;
    }
}
