/*
 * Wraps MessageBox.Show in a component whose properties (text, caption, buttons, icon, default
 * button and option flags) can be set in a designer. Every ShowDialog overload forwards to the
 * private show method. That method formats the text and caption with any caller arguments, shows
 * the box and logs the answer to an event log when a source name is set outside design mode. It
 * then raises the click event that matches the returned DialogResult. A nested designer adds a
 * verb that shows the box at design time, and MsgBoxIcon supplies icon values that show casts
 * straight to MessageBoxIcon.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;


namespace PrivoTra.Forms
{
  /// <summary>
  /// Component that shows a configurable message box.
  /// </summary>
  [DesignerAttribute(typeof(MyDesigner))]
  public class MsgBox : Component
  {
    #region properties

    /// <summary>
    /// Starts empty, matching the DefaultValue("") below, so the designer treats an untouched Text
    /// as default and does not serialize it.
    /// </summary>
    private string text = "";

    [
    Bindable(true),
    DefaultValue(""),
    Category("Appearance"),
    Description("The text to display in the message box. It can contain format parameters like {0}.")
    ]
    public string Text
    {
      get
      {
        return text;
      }
      set
      {
        text = value;
      }
    }

    /// <summary>
    /// A view over Text rather than separate storage, so it is hidden from designer serialization
    /// to avoid persisting the same content twice. Text "a\nb" reads back as ["a","b"], and setting
    /// ["x","y"] stores "x\ny". Splitting only on '\n' leaves a trailing '\r' on lines from "\r\n"
    /// text. A null array makes string.Join throw ArgumentNullException.
    /// </summary>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    Category("Appearance"),
    Description("The text to display in the message box. It can contain format parameters like {0}.")
    ]
    public string[] Lines
    {
      get
      {
        return Text.Split('\n');
      }
      set
      {
        Text = string.Join("\n", value);
      }
    }

    private string caption = "";

    [
    Bindable(true),
    DefaultValue(""),
    Category("Appearance"),
    Description("The text to display in the title bar of the message box. It can contain format parameters like {0}.")
    ]
    public string Caption
    {
      get
      {
        return caption;
      }
      set
      {
        caption = value;
      }
    }

    private MessageBoxButtons buttons = MessageBoxButtons.OK;

    [
    DefaultValue(MessageBoxButtons.OK),
    Category("Behavior"),
    Description("Specifies which buttons to display in the message box.")
    ]
    public MessageBoxButtons Buttons
    {
      get
      {
        return buttons;
      }
      set
      {
        buttons = value;
      }
    }

    /// <summary>
    /// Besides picking the displayed icon, this also picks the event log entry type in
    /// writeEventLog.
    /// </summary>
    private MsgBoxIcon icon = MsgBoxIcon.None;

    [
    DefaultValue(MsgBoxIcon.None),
    Category("Appearance"),
    Description("Specifies which icon to display in the message box.")
    ]
    public MsgBoxIcon Icon
    {
      get
      {
        return icon;
      }
      set
      {
        icon = value;
      }
    }

    private MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1;

    [
    DefaultValue(MessageBoxDefaultButton.Button1),
    Category("Behavior"),
    Description("Specifies the default button for the message box.")
    ]
    public MessageBoxDefaultButton DefaultButton
    {
      get
      {
        return defaultButton;
      }
      set
      {
        defaultButton = value;
      }
    }

    /// <summary>
    /// Holds every MessageBoxOptions bit as one value; 0 means no options. The four bool properties
    /// below each read or toggle a single bit, and the combined value goes to MessageBox.Show
    /// unchanged.
    /// </summary>
    private MessageBoxOptions options = 0;

    [
    DefaultValue(false),
    Category("Behavior"),
    Description("The message box is displayed on the active desktop.")
    ]
    public bool DefaultDesktopOnly
    {
      get
      {
        return ((options & MessageBoxOptions.DefaultDesktopOnly) != 0);
      }
      set
      {
        // OR sets the bit and AND with its complement clears it, so the other option bits set
        // through the sibling properties are kept.
        if (value)
          options |= MessageBoxOptions.DefaultDesktopOnly;
        else
          options &= ~MessageBoxOptions.DefaultDesktopOnly;
      }
    }

    [
    DefaultValue(false),
    Category("Appearance"),
    Description("The message box text is right-aligned.")
    ]
    public bool RightAlign
    {
      get
      {
        return ((options & MessageBoxOptions.RightAlign) != 0);
      }
      set
      {
        if (value)
          options |= MessageBoxOptions.RightAlign;
        else
          options &= ~MessageBoxOptions.RightAlign;
      }
    }

    [
    DefaultValue(false),
    Category("Appearance"),
    Description("Specifies that the message box text is displayed with right to left reading order.")
    ]
    public bool RtlReading
    {
      get
      {
        return ((options & MessageBoxOptions.RtlReading) != 0);
      }
      set
      {
        if (value)
          options |= MessageBoxOptions.RtlReading;
        else
          options &= ~MessageBoxOptions.RtlReading;
      }
    }

    [
    DefaultValue(false),
    Category("Behavior"),
    Description("The message box is displayed on the active desktop.")
    ]
    public bool ServiceNotification
    {
      get
      {
        return ((options & MessageBoxOptions.ServiceNotification) != 0);
      }
      set
      {
        if (value)
          options |= MessageBoxOptions.ServiceNotification;
        else
          options &= ~MessageBoxOptions.ServiceNotification;
      }
    }

    private string logSourceName = "";

    [
    DefaultValue(""),
    Category("Behavior"),
    Description("Name of an event log source, the messages about answers gien will be written to.")
    ]
    public string LogSourceName
    {
      get
      {
        return logSourceName;
      }
      set
      {
        logSourceName = value;
      }
    }


    /// <summary>
    /// Writes through an EventLog opened on the local machine (".") with LogSourceName as the
    /// source. Stop maps to Error, Exclamation to Warning, and every other icon to Information. The
    /// entry is the shown message, a space, then the result name, e.g. "Save changes? Yes". Any
    /// exception is swallowed, so a logging failure cannot stop show from raising its event or
    /// returning the result.
    /// </summary>
    private void writeEventLog(string msg, DialogResult result)
    {
      try
      {
        using (EventLog el = new EventLog("", ".", LogSourceName))
        {
          EventLogEntryType type = EventLogEntryType.Information;
          switch (Icon)
          {
            case MsgBoxIcon.Stop: type = EventLogEntryType.Error; break;
            case MsgBoxIcon.Exclamation: type = EventLogEntryType.Warning; break;
          }
          el.WriteEntry(msg + " " + result, type);
        }
      }
      catch
      { }
    }

    #endregion


    #region interface to mimic class methods MessageBox.Show()

    /// <summary>
    /// Shared zero-length argument list for the overloads that take no arguments; its length of 0
    /// makes show skip formatting, so braces in Text and Caption appear literally.
    /// </summary>
    static readonly object[] EmptyArray = new object[0];

    public DialogResult ShowDialog()
    {
      return show(null, null, EmptyArray);
    }

    public DialogResult ShowDialog(IWin32Window owner)
    {
      return show(owner, null, EmptyArray);
    }

    public DialogResult ShowDialog(params object[] args)
    {
      return show(null, null, args);
    }

    public DialogResult ShowDialog(IWin32Window owner, params object[] args)
    {
      return show(owner, null, args);
    }

    /// <summary>
    /// Passing a provider controls how arguments such as numbers and dates are formatted; the
    /// overloads without one pass null, which makes string.Format use the current culture.
    /// </summary>
    public DialogResult ShowDialog(IFormatProvider provider, params object[] args)
    {
      return show(null, provider, args);
    }

    public DialogResult ShowDialog(IWin32Window owner, IFormatProvider provider,
                                   params object[] args)
    {
      return show(owner, provider, args);
    }

    #endregion


    #region Events

    /// <summary>
    /// Static identity-only keys, one per event; each instance keeps its own handlers in its Events
    /// list, so sharing the keys across instances mixes nothing.
    /// </summary>
    static readonly object keyOK = new object();
    static readonly object keyAbort = new object();
    static readonly object keyCancel = new object();
    static readonly object keyIgnore = new object();
    static readonly object keyNo = new object();
    static readonly object keyRetry = new object();
    static readonly object keyYes = new object();

    [
    Category("Action"),
    Description("Event called when an OK button on a message box is pressed.")
    ]
    public event EventHandler OKClick 
    {
      // Handlers are stored in the Component's EventHandlerList under the matching key, so no
      // delegate field is needed per event.
      add    { Events.AddHandler(keyOK, value); }
      remove { Events.RemoveHandler(keyOK, value); }
    }

    [
    Category("Action"),
    Description("Event called when an ABORT button on a message box is pressed.")
    ]
    public event EventHandler AbortClick 
    {
      add    { Events.AddHandler(keyAbort, value); }
      remove { Events.RemoveHandler(keyAbort, value); }
    }

    [
    Category("Action"),
    Description("Event called when an CANCEL button on a message box is pressed.")
    ]
    public event EventHandler CancelClick 
    {
      add    { Events.AddHandler(keyCancel, value); }
      remove { Events.RemoveHandler(keyCancel, value); }
    }

    [
    Category("Action"),
    Description("Event called when an IGNoRE button on a message box is pressed.")
    ]
    public event EventHandler IgnoreClick 
    {
      add    { Events.AddHandler(keyIgnore, value); }
      remove { Events.RemoveHandler(keyIgnore, value); }
    }

    [
    Category("Action"),
    Description("Event called when an NO button on a message box is pressed.")
    ]
    public event EventHandler NoClick 
    {
      add    { Events.AddHandler(keyNo, value); }
      remove { Events.RemoveHandler(keyNo, value); }
    }

    [
    Category("Action"),
    Description("Event called when an RETRY button on a message box is pressed.")
    ]
    public event EventHandler RetryClick 
    {
      add    { Events.AddHandler(keyRetry, value); }
      remove { Events.RemoveHandler(keyRetry, value); }
    }

    [
    Category("Action"),
    Description("Event called when an YES button on a message box is pressed.")
    ]
    public event EventHandler YesClick 
    {
      add    { Events.AddHandler(keyYes, value); }
      remove { Events.RemoveHandler(keyYes, value); }
    }

    #endregion

    /// <summary>
    /// Shared implementation of the ShowDialog() variants.
    /// </summary>
    private DialogResult show(IWin32Window owner, IFormatProvider provider,
                                   params object[] args)
    {
      string message = Text;
      string title = Caption;
      // Formatting happens only when arguments are supplied, and the same arguments apply to both
      // strings. Text "Delete {0}?" with "a.txt" becomes "Delete a.txt?". A placeholder index
      // beyond the argument count makes string.Format throw FormatException, which propagates to
      // the caller before any box is shown.
      if (args.Length > 0)
      {
        message = string.Format(provider, message, args);
        title = string.Format(provider, title, args);
      }
      // The cast works because MsgBoxIcon uses the same numbers as MessageBoxIcon, e.g. Stop = 16
      // matches MessageBoxIcon.Stop.
      DialogResult result = MessageBox.Show(owner, message, title,
                                            Buttons, (MessageBoxIcon)Icon, DefaultButton, options);
      
      // Null and empty source names both skip logging, and so does design mode, so showing the box
      // from the designer verb writes nothing. The logged text is the formatted message, not the
      // raw Text.
      if (LogSourceName != null && LogSourceName != "" && !DesignMode)
        writeEventLog(message, result);
 

      // Raise the appropriate event.
      object key = null;
      // Results not listed, such as DialogResult.None, leave key null, so no event is raised and
      // the result is still returned.
      switch (result)
      {
        case DialogResult.OK:     key = keyOK; break;
        case DialogResult.Abort:  key = keyAbort; break;
        case DialogResult.Cancel: key = keyCancel; break;
        case DialogResult.Ignore: key = keyIgnore; break;
        case DialogResult.No:     key = keyNo; break;
        case DialogResult.Retry:  key = keyRetry; break;
        case DialogResult.Yes:    key = keyYes; break;
      }
      if (key != null)
      {
        // The indexer returns the combined delegate for the key, or null when nobody subscribed,
        // hence the check before invoking.
        EventHandler handler = (EventHandler)Events[key];
        if (handler != null)
        {
          handler(this, EventArgs.Empty);
        }
      }
      return result;
    }


    #region The designer class

    /// <summary>
    /// Lets the designer show the box on demand. Initialize stores the component that the Component
    /// property and the verb handler use later; Verbs builds a new one-item collection on each
    /// read.
    /// </summary>
    internal class MyDesigner : IDesigner
    {
      IComponent component;

      #region IDesigner Members

      public IComponent Component
      {
        get
        {
          return component;
        }
      }

      public void Initialize(IComponent component)
      {
        this.component = component;
      }


      public DesignerVerbCollection Verbs
      {
        get
        {
          return new DesignerVerbCollection(new DesignerVerb[]
                 {
                   new DesignerVerb("&Show message box", new EventHandler(showMessageBox))
                 });
        }
      }

      /// <summary>
      /// The call passes no arguments, so placeholders show unformatted; subscribed click handlers
      /// still run, but logging is skipped because DesignMode is true.
      /// </summary>
      void showMessageBox(object sender, EventArgs args)
      {
        MsgBox msgBox = Component as MsgBox;
        if (msgBox != null)
          msgBox.ShowDialog();
      }

      public void DoDefaultAction()
      {
      }

      #endregion


      #region IDisposable Members

      public void Dispose()
      {
      }

      #endregion
    }

    #endregion
  }


  
  /// <summary>
  /// Specifies the message box icon.
  /// </summary>
  public enum MsgBoxIcon
  {
    /// <summary>
    /// Each value equals the MessageBoxIcon member of the same meaning, which is what lets show
    /// cast this enum directly.
    /// </summary>
    None = 0,
    Stop = 16,
    Question = 32,
    Exclamation = 48,
    Asterisk = 64
  }
}
