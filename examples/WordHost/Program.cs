// Word's part, as far as the add-in needs it: create Word, load the add-in (ThisAddIn), raise its
// Startup, press the ribbon's settings button and run until the dialog closes.
using System;
using System.Threading;
using System.Windows.Forms;
using CalriTix;
using Word = Microsoft.Office.Interop.Word;

static class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        ThisAddIn addIn = new ThisAddIn();
        addIn.Application = new Word.Application();
        addIn.OnStartup();
        Globals.Ribbons.Ribbon1.button_Settings.PerformClick();
        while (Application.OpenForms.Count > 0)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }
}
