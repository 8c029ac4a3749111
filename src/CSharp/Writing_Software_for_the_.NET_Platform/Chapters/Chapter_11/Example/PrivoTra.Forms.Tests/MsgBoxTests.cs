/*
 * Drives real MsgBox dialogs by starting a Windows Forms timer before the blocking ShowDialog
 * call. The timer clicks a named button on whatever form is open and records that form's caption,
 * owner and focused button in shared fields, which the asserts read after the call returns. Tests
 * that check logging first point Mono's event log at an empty temporary folder, so only entries
 * from that test are found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;


namespace PrivoTra.Forms.Tests
{
  /// <summary>
  /// Tests of MsgBox. They stay in one class, so no two boxes are open at once.
  /// </summary>
  public class MsgBoxTests
  {
    /// <summary>
    /// Set by the timer tick just before the click and checked after answer returns; they keep
    /// values from the previous call until the next tick overwrites them.
    /// </summary>
    string seenCaption;
    Form seenOwner;
    string seenDefaultButton;

    /// <summary>
    /// Runs show, and clicks the button labelled button on the box it opens.
    /// </summary>
    DialogResult answer(string button, Func<DialogResult> show)
    {
      // This timer ticks through the message loop that the modal ShowDialog runs, so the tick
      // fires while show() is still blocked.
      using (Timer timer = new Timer())
      {
        timer.Interval = 100;
        timer.Tick += delegate
        {
          // The owner form is also in OpenForms, but it has no buttons, so the first match is a
          // button on the box.
          foreach (Form form in Application.OpenForms)
            foreach (Control control in form.Controls)
              if (control is Button && control.Text == button)
              {
                // Stopped before the click so that a later tick cannot click a second time.
                timer.Stop();
                seenCaption = form.Text;
                seenOwner = form.Owner;
                // The focused control is the default button, so its label shows which one
                // DefaultButton picked.
                seenDefaultButton = form.ActiveControl.Text;
                ((Button)control).PerformClick();
                return;
              }
        };
        timer.Start();
        return show();
      }
    }

    /// <summary>
    /// Points Mono's event log at a new folder, which holds no log yet.
    /// </summary>
    static void newEventLog()
    {
      // A new GUID folder on each call keeps entries written by earlier tests out of view.
      string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
    }

    /// <summary>
    /// German culture uses a comma as the decimal separator, so 1.5 formatted with N1 gives "1,5".
    /// </summary>
    static readonly IFormatProvider german = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>
    /// The index matches the first InlineData value: odd entries pass the owner and even ones do
    /// not; 0 and 1 pass no arguments, 2 and 3 pass "x", and 4 and 5 pass German culture with 1.5.
    /// </summary>
    static readonly Func<MsgBox, IWin32Window, DialogResult>[] overloads =
    {
      (msgBox, owner) => msgBox.ShowDialog(),
      (msgBox, owner) => msgBox.ShowDialog(owner),
      (msgBox, owner) => msgBox.ShowDialog("x"),
      (msgBox, owner) => msgBox.ShowDialog(owner, "x"),
      (msgBox, owner) => msgBox.ShowDialog(german, 1.5),
      (msgBox, owner) => msgBox.ShowDialog(owner, german, 1.5)
    };

    /// <summary>
    /// With no arguments the caption stays unformatted as "Sum {0:N1}", while overload 4 turns it
    /// into "Sum 1,5".
    /// </summary>
    [Theory]
    [InlineData(0, false, "Sum {0:N1}")]
    [InlineData(1, true, "Sum {0:N1}")]
    [InlineData(2, false, "Sum x")]
    [InlineData(3, true, "Sum x")]
    [InlineData(4, false, "Sum 1,5")]
    [InlineData(5, true, "Sum 1,5")]
    public void ShowDialogShowsTheFormattedBoxAndReturnsTheAnswer(int overload, bool owned,
                                                                  string expectedCaption)
    {
      using (Form owner = new Form())
      {
        // Shown so that it is an open window that can own the dialog.
        owner.Show();
        MsgBox msgBox = new MsgBox();
        msgBox.Caption = "Sum {0:N1}";
        msgBox.Buttons = MessageBoxButtons.OKCancel;
        // In OKCancel the second button is Cancel, which is what seenDefaultButton must read.
        msgBox.DefaultButton = MessageBoxDefaultButton.Button2;
        Assert.Equal(DialogResult.Cancel, answer("Cancel", () => overloads[overload](msgBox, owner)));
        Assert.Equal(expectedCaption, seenCaption);
        Assert.Equal(owned ? owner : null, seenOwner);
        Assert.Equal("Cancel", seenDefaultButton);
      }
    }

    [Theory]
    [InlineData(MessageBoxButtons.OK, DialogResult.OK)]
    [InlineData(MessageBoxButtons.OKCancel, DialogResult.Cancel)]
    [InlineData(MessageBoxButtons.AbortRetryIgnore, DialogResult.Abort)]
    [InlineData(MessageBoxButtons.AbortRetryIgnore, DialogResult.Retry)]
    [InlineData(MessageBoxButtons.AbortRetryIgnore, DialogResult.Ignore)]
    [InlineData(MessageBoxButtons.YesNo, DialogResult.Yes)]
    [InlineData(MessageBoxButtons.YesNo, DialogResult.No)]
    public void AnswerRaisesItsOwnEventOnly(MessageBoxButtons buttons, DialogResult expected)
    {
      MsgBox msgBox = new MsgBox();
      msgBox.Buttons = buttons;
      List<string> raised = new List<string>();
      msgBox.OKClick += delegate { raised.Add("OK"); };
      msgBox.AbortClick += delegate { raised.Add("Abort"); };
      msgBox.CancelClick += delegate { raised.Add("Cancel"); };
      msgBox.IgnoreClick += delegate { raised.Add("Ignore"); };
      msgBox.NoClick += delegate { raised.Add("No"); };
      msgBox.RetryClick += delegate { raised.Add("Retry"); };
      msgBox.YesClick += delegate { raised.Add("Yes"); };
      // The buttons are labelled with the names of their answers.
      Assert.Equal(expected, answer(expected.ToString(), () => msgBox.ShowDialog()));
      // Exactly one handler fires, and it is the one for the clicked answer.
      Assert.Equal(new[] { expected.ToString() }, raised);
    }

    [Theory]
    [InlineData(MsgBoxIcon.Stop, EventLogEntryType.Error)]
    [InlineData(MsgBoxIcon.Exclamation, EventLogEntryType.Warning)]
    [InlineData(MsgBoxIcon.Question, EventLogEntryType.Information)]
    public void AnswerIsLoggedWithTheIconsEntryType(MsgBoxIcon icon, EventLogEntryType expected)
    {
      newEventLog();
      MsgBox msgBox = new MsgBox();
      msgBox.Text = "Save {0}?";
      msgBox.Icon = icon;
      msgBox.Buttons = MessageBoxButtons.YesNo;
      msgBox.LogSourceName = "MsgBoxTests";
      answer("No", () => msgBox.ShowDialog("a.txt"));
      EventLogEntry entry = Assert.Single(new EventLog("Application").Entries.Cast<EventLogEntry>());
      // The logged message is the formatted text, a space, and the answer name.
      Assert.Equal("Save a.txt? No", entry.Message);
      Assert.Equal(expected, entry.EntryType);
      Assert.Equal("MsgBoxTests", entry.Source);
    }

    [Fact]
    public void NothingIsLoggedWithoutLogSourceName()
    {
      newEventLog();
      answer("OK", () => new MsgBox().ShowDialog());
      // With no source name, not even the Application log is created in the new folder.
      Assert.False(EventLog.Exists("Application"));
    }

    [Fact]
    public void LinesShowAndSetTextLineByLine()
    {
      MsgBox msgBox = new MsgBox();
      msgBox.Lines = new[] { "one", "two" };
      // Lines are joined with "\n", not with Environment.NewLine.
      Assert.Equal("one\ntwo", msgBox.Text);
      msgBox.Text = "three\nfour";
      Assert.Equal(new[] { "three", "four" }, msgBox.Lines);
    }

    static readonly string[] optionNames =
      { "DefaultDesktopOnly", "RightAlign", "RtlReading", "ServiceNotification" };

    [Theory]
    [InlineData("DefaultDesktopOnly")]
    [InlineData("RightAlign")]
    [InlineData("RtlReading")]
    [InlineData("ServiceNotification")]
    public void OptionSetsAndClearsItsOwnFlagOnly(string name)
    {
      MsgBox msgBox = new MsgBox();
      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(msgBox);
      // Starting from all flags cleared, setting one flag must leave the other three false;
      // clearing one from all set must leave the others true.
      properties[name].SetValue(msgBox, true);
      foreach (string other in optionNames)
        Assert.Equal(other == name, properties[other].GetValue(msgBox));
      foreach (string other in optionNames)
        properties[other].SetValue(msgBox, true);
      properties[name].SetValue(msgBox, false);
      foreach (string other in optionNames)
        Assert.Equal(other != name, properties[other].GetValue(msgBox));
    }

    [Fact]
    public void DesignerVerbShowsTheBoxWithoutLogging()
    {
      newEventLog();
      using (DesignSurface surface = new DesignSurface())
      {
        // Loading a Form as the root lets CreateComponent site the MsgBox, so it gets a designer.
        surface.BeginLoad(typeof(Form));
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        MsgBox msgBox = (MsgBox)host.CreateComponent(typeof(MsgBox));
        msgBox.LogSourceName = "MsgBoxTests";
        bool raised = false;
        msgBox.OKClick += delegate { raised = true; };
        DesignerVerbCollection verbs = host.GetDesigner(msgBox).Verbs;
        Assert.Equal("&Show message box", verbs[0].Text);
        // Invoke blocks while the box is open; the lambda returns OK only to fit Func.
        answer("OK", () => { verbs[0].Invoke(); return DialogResult.OK; });
        Assert.True(raised);
        // The verb shows the box and raises OKClick but logs nothing, even though LogSourceName is
        // set.
        Assert.False(EventLog.Exists("Application"));
      }
    }
  }
}
