using System;
using System.IO;
using System.Windows.Forms;

namespace Baseline.Classes
{
  /// <summary>
  /// Locates the help file under settings\ beside the executable and opens it at the index or at a
  /// topic.
  /// </summary>
  internal class HelpSystem
  {
    /// <summary>
    /// The name of chm file
    /// </summary>
    public string mHelpFile = "";

    /// <summary>
    /// The table of contents of your mHelpFile
    /// </summary>
    public string mHelpTopic = "";

    public HelpSystem()
    {
      // mHelpFile variable contains the compiled MS Help file name,
      // located in the settings folder below the application directory.
          mHelpFile = GetAppPath();
          // The path is made to end in a backslash before the file name is appended, so a missing
          // separator cannot join the names.
          if (!mHelpFile.EndsWith(@"\")) { mHelpFile += @"\"; }
          mHelpFile += @"settings\DigDeep.chm";
    }

    private string GetAppPath()
    {
        // Get the path of the executing application
        try
        {
            // Get the Application pathname
            string sPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            if (!sPath.EndsWith(@"\")) { sPath += @"\"; }
            return (sPath);
        }
        catch (Exception theException)
        {
            // On failure this returns an empty path, so the help file resolves relative to the
            // current directory.
            MessageBox.Show(theException.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return ("");
        }
    }

    /// <summary>
    /// An empty section opens the index; any other value is passed to Help.ShowHelp as a topic.
    /// </summary>
    public void ShowHelp(System.Windows.Forms.Control parent, string sSection)
    {
        try
        {
            // check the existance of our help file
            if (!File.Exists(mHelpFile))
            {
                MessageBox.Show("Help file not found!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            else
            {
                //
                // If sSection empty, it shows the index
                // Otherwise, open the sSection page from mHelpFile.
                //
                if (sSection == "")
                {
                    Help.ShowHelpIndex(parent, mHelpFile);
                }
                else
                {
                    Help.ShowHelp(parent, mHelpFile, sSection);
                }
            }
        }
        catch (Exception theException)
        {
            MessageBox.Show(theException.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }
    }
  }
}
