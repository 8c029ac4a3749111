/*
 * Builds a Yes/No/Cancel question box and fills its text and caption from the command-line
 * arguments. It writes each button's event to the console, then prints the answer that ShowDialog
 * returns.
 */
using System;
using System.Windows.Forms;
using PrivoTra.Forms;


namespace MsgBoxExample
{
  /// <summary>
  /// Shows a MsgBox filled from the command-line arguments, and prints its answer.
  /// </summary>
  class Program
  {
    [STAThread]
    static void Main(string[] args)
    {
      MsgBox msgBox = new MsgBox();
      // ShowDialog(args) formats {0} here with the first argument and {1} on the caption with the
      // second.
      msgBox.Text = "Save changes to {0}?";
      msgBox.Caption = "{1}";
      msgBox.Buttons = MessageBoxButtons.YesNoCancel;
      msgBox.Icon = MsgBoxIcon.Question;
      msgBox.LogSourceName = "MsgBoxExample";
      msgBox.YesClick += delegate { Console.WriteLine("YesClick"); };
      msgBox.NoClick += delegate { Console.WriteLine("NoClick"); };
      msgBox.CancelClick += delegate { Console.WriteLine("CancelClick"); };
      Console.WriteLine("Answer: " + msgBox.ShowDialog(args));
    }
  }
}
