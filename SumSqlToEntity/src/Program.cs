/*
 * Starts the Windows Forms app: enables visual styles, sets GDI text rendering before any window
 * exists, then runs FrmMain until closed.
 */
using System;
using System.Windows.Forms;

namespace SumSqlToEntity
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
