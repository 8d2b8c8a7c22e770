/*
 * Starts the application by running the frmBatch form on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace MivoTra
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmBatch());
        }
    }
}
