using System.IO;
using System.Windows.Forms;

namespace Valmebex.Tests.CommonLib
{
    /// <summary>
    /// The library reads some files from the program's folder: under the test host that is the host's folder
    /// </summary>
    static class BesideTheProgram
    {
        public static void Place(string fileName)
        {
            string target = Path.Combine(Application.StartupPath, fileName);
            if (!File.Exists(target))
            {
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(BesideTheProgram).Assembly.Location), fileName), target);
            }
        }
    }
}
