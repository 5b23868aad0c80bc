/*
 * Runs the EditShapeFile form as the application's main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace SampleApps
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new EditShapeFile());
        }
    }
}
