/*
 * Starts the program by running the PrinterHelper window until it closes.
 */
using System;
using System.Windows.Forms;

namespace Installation
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new PrinterHelper());
        }
    }
}
