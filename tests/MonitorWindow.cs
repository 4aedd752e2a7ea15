/*
 * Writes a list configuration, a variables file and a texts file into a fresh folder per test,
 * builds a model on that folder and opens the start program's form on it. Tests read tabs, grid
 * cells, soft keys, messages and robot variables through properties that search the form's
 * controls anew on each read. Tests drive the form through Press, SoftKey and Edit, which run
 * queued window events before returning so the test reads the result. Open must come before any
 * control property, since Form stays null until then; Dispose deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCRobotInterface;
using BelneVel.Start;
using Microsoft.Win32;
using Syncfusion.Windows.Forms.Grid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The list monitor in the start program's window, on a configuration and variables that a test
/// writes into a folder of its own; keys reach it as the window system delivers them.
/// </summary>
internal sealed class MonitorWindow : IDisposable
{
    /// <summary>
    /// The GUID makes the path unique per process, so the registry values SetOfficeLite writes land
    /// in a location of this run's own.
    /// </summary>
    private static readonly string registry = Path.Combine(Path.GetTempPath(), "klm-registry-" + Guid.NewGuid());

    static MonitorWindow()
    {
        // Registry.LocalMachine under Mono: set before the plug-in first asks for OfficeLite.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
    }

    /// <summary>
    /// {folder} in the tabs stands for the test's folder.
    /// </summary>
    public MonitorWindow(string tabs, string variables = "", string rootAttributes = "Name=\"Head\" Width=\"400\"")
    {
        Folder = Path.Combine(Path.GetTempPath(), "klm-" + Guid.NewGuid());
        Directory.CreateDirectory(Folder);
        // The default root attributes name the header "Head", which the texts file maps to "List"
        // and "Liste".
        ConfigFile = Write("List.xml", "<?xml version=\"1.0\"?>\n<ListMonitor " + rootAttributes + ">" + tabs.Replace("{folder}", Folder) + "</ListMonitor>");
        Write("Variables.txt", variables);
        // Tab-separated rows of module, key, English and German text; the first row is the header.
        Write("Test.texts", "Module\tKey\ten\tde\nKRCListMonitor\tHead\tList\tListe\nKRCListMonitor\tOne\tFirst\tErste\nKRCListMonitor\tSpeed\tSpeed %\tTempo %\n");
        // The model is built only after all three files exist in the folder it is given.
        Model = HmiForm.CreateModel(Folder);
    }

    public string Folder { get; private set; }

    public string ConfigFile { get; private set; }

    public Model Model { get; private set; }

    public HmiForm Form { get; private set; }

    public TabControl Tabs
    {
        get { return Find<TabControl>(Form, c => true); }
    }

    /// <summary>
    /// The grid of the selected tab.
    /// </summary>
    public GridControl Grid
    {
        // Follows the selected tab, so switching tabs changes which grid Cell, MoveTo and Press
        // use.
        get { return Find<GridControl>(Tabs.SelectedTab, c => true); }
    }

    public TextBox Editor
    {
        // Null while no cell editor is open inside the grid.
        get { return Find<TextBox>(Grid, c => true); }
    }

    public string[] SoftKeys
    {
        get { return Form.PlugIn.SoftKeyBar.Buttons.Select(b => b.ButtonText).ToArray(); }
    }

    public string[] MessageKeys
    {
        get { return Model.Messages.Entries.Select(m => m.Key).ToArray(); }
    }

    public static void SetOfficeLite(bool on)
    {
        // CreateSubKey opens the key if it exists and creates it otherwise.
        RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\LANDALIA Roboter GmbH\\Version");
        key.SetValue("OfficeLite", on ? 1 : 0);
        key.Close();
    }

    public string Write(string name, string text)
    {
        File.WriteAllText(Path.Combine(Folder, name), text);
        return Path.Combine(Folder, name);
    }

    /// <summary>
    /// Shows the start program's window, which calls Show with these parameters.
    /// </summary>
    public MonitorWindow Open(params object[] parameter)
    {
        Form = new HmiForm(Model, parameter);
        Form.Show();
        // The 50 ms pump gives the newly shown form time to handle its queued events.
        Pump(50);
        return this;
    }

    public MonitorWindow Open()
    {
        return Open(ConfigFile);
    }

    public string Cell(int row, int col)
    {
        return Grid[row, col].Text;
    }

    public object Variable(string name)
    {
        return Model.Robot.KRLVariables[name].RawValue;
    }

    public void Press(Keys key)
    {
        // With no focused control, keys go to the selected tab's grid.
        Control target = Find<Control>(Form, c => c.Focused) ?? Grid;
        Message message = Message.Create(target.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
        // The message first goes through PreProcessMessage, as keyboard dispatch does; only if
        // that does not consume it is the protected WndProc invoked through reflection.
        if (!target.PreProcessMessage(ref message))
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { message });
        Pump(0);
    }

    public void SoftKey(string text)
    {
        // The soft key's index is the position of its text in SoftKeys.
        Form.PressSoftKey(Array.IndexOf(SoftKeys, text));
        Pump(0);
    }

    public void MoveTo(int row, int col)
    {
        Grid.CurrentCell.MoveTo(row, col);
    }

    /// <summary>
    /// Enter on the current cell, the text typed into its editor, Enter again.
    /// </summary>
    public void Edit(string text)
    {
        Press(Keys.Return);
        Editor.Text = text;
        Press(Keys.Return);
    }

    public void Pump(int milliseconds)
    {
        DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
        // The do-while runs DoEvents at least once, so Pump(0) still processes pending events.
        do
        {
            Application.DoEvents();
            Thread.Sleep(5);
        }
        while (DateTime.Now < end);
    }

    public void Dispose()
    {
        if (Form != null)
            Form.Dispose();
        Directory.Delete(Folder, true);
    }

    private static T Find<T>(Control control, Func<T, bool> match) where T : Control
    {
        // A control is checked before its children, so the outermost match wins and a search from
        // Form returns the first TabControl found depth-first.
        if (control is T && match((T)control))
            return (T)control;
        foreach (Control child in control.Controls)
        {
            T found = Find(child, match);
            if (found != null)
                return found;
        }
        return null;
    }
}
