// Stand-in for the robot controller's HMI, not the real one: the window that plays the HMI's part.
// It creates the plug-in with the modes of its PlugInPlacement attribute, connects it to the model,
// shows it with the start arguments, shows its seven soft keys and runs their commands, and offers
// the user level, the operating mode and the language.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCRobotInterface;
using BelneVel.PlugIn;
using ListMonitor = BelneVel.KRCListMonitor.KRCListMonitor;

namespace BelneVel.Start
{
    public class HmiForm : Form
    {
        private readonly Model model;
        private readonly object[] arguments;
        private readonly Button[] softKeys = new Button[7];
        private readonly ListBox messageList = new ListBox();

        public HmiForm(Model model, object[] arguments)
        {
            this.model = model;
            this.arguments = arguments;

            PlugInPlacementAttribute placement = PlacementOf(typeof(ListMonitor));
            PlugIn = new ListMonitor(placement.DisplayMode, placement.CommandBarMode);
            PlugIn.Dock = DockStyle.Fill;
            PlugIn.Connect(model);
            PlugIn.SoftKeyBarChanged += delegate { ShowSoftKeys(); };
            PlugIn.PreferedSizeChanged += delegate { ClientSize = new Size(PlugIn.PreferedSize.Width, ClientSize.Height - PlugIn.Height + PlugIn.PreferedSize.Height); };
            PlugIn.TextChanged += delegate { Text = PlugIn.Text; };
            PlugIn.PlugInClosed += delegate { BeginInvoke(new MethodInvoker(Close)); };
            model.Language.LanguageChanged += delegate { ShowSoftKeys(); };
            model.Messages.Added += message => messageList.Items.Insert(0, message);
            model.LogBook.Added += log => Console.WriteLine(log);

            TableLayoutPanel keyRow = new TableLayoutPanel { Dock = DockStyle.Bottom, Height = 40, ColumnCount = softKeys.Length };
            for (int i = 0; i < softKeys.Length; i++)
            {
                int index = i;
                softKeys[i] = new SoftKey { Dock = DockStyle.Fill };
                softKeys[i].Click += delegate { PressSoftKey(index); };
                keyRow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / softKeys.Length));
                keyRow.Controls.Add(softKeys[i], i, 0);
            }
            messageList.Dock = DockStyle.Bottom;
            messageList.Height = 80;

            Controls.Add(PlugIn);
            Controls.Add(messageList);
            Controls.Add(keyRow);
            Controls.Add(Selectors());
        }

        public ListMonitor PlugIn { get; private set; }

        /// <summary>
        /// Reads the variables and texts of the configuration's folder and the plug-in's texts
        /// beside this program into a new model, with the user level 20.
        /// </summary>
        public static Model CreateModel(string folder)
        {
            Model model = new Model();
            if (File.Exists(Path.Combine(folder, "Variables.txt")))
                model.Robot.KRLVariables.Load(Path.Combine(folder, "Variables.txt"));
            foreach (string dir in new string[] { AppDomain.CurrentDomain.BaseDirectory, folder })
            {
                foreach (string file in Directory.GetFiles(dir, "*.texts"))
                    model.Language.Load(file);
            }
            model.UserMode = 20;
            return model;
        }

        /// <summary>
        /// A soft key of the plug-in's module runs its command; Close of the HMI closes the plug-in.
        /// </summary>
        public void PressSoftKey(int index)
        {
            SoftKeyButton key = PlugIn.SoftKeyBar.Buttons[index];
            if (key.Module == "HMI" && key.Command == 5002)
            {
                Close();
                return;
            }
            if (key.Module == PlugIn.ModuleName)
                PlugIn.RunCommand(key.Command, new object[] { key.Parameter });
            // Windows Forms on Windows moves the focus on from a control that a command hid, such
            // as the grid of the tab that Tab + left, to the next tab stop; Mono does not.
            if (PlugIn.ActiveControl != null && !(PlugIn.ActiveControl.Visible && PlugIn.ActiveControl.TabStop))
                PlugIn.SelectNextControl(PlugIn.ActiveControl, true, true, true, true);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PlugIn.Show(arguments);
            Text = PlugIn.Text;
            // The HMI hands the keys to the plug-in it shows: its first visible tab stop.
            PlugIn.SelectNextControl(null, true, true, true, false);
        }

        private static PlugInPlacementAttribute PlacementOf(Type plugInType)
        {
            return (PlugInPlacementAttribute)Attribute.GetCustomAttribute(plugInType, typeof(PlugInPlacementAttribute));
        }

        private void ShowSoftKeys()
        {
            for (int i = 0; i < softKeys.Length; i++)
            {
                SoftKeyButton key = PlugIn.SoftKeyBar.Buttons[i];
                softKeys[i].Text = (key.Module == null) ? key.ButtonText : model.Language.GetLanguageString(key.Module, key.ButtonText);
            }
        }

        private Control Selectors()
        {
            NumericUpDown userLevel = new NumericUpDown { Maximum = 100, Increment = 10, Value = model.UserMode, Width = 50 };
            userLevel.ValueChanged += delegate { model.UserMode = (short)userLevel.Value; };
            ComboBox mode = Selector(new string[] { "T1", "T2", "AUT", "EXT" }, (int)model.Robot.ModeOperation,
                index => model.Robot.ModeOperation = (Robot.OperationModes)index);
            string[] languages = { "en", "de" };
            ComboBox language = Selector(new string[] { "English", "German" }, Array.IndexOf(languages, model.Language.Current),
                index => model.Language.Current = languages[index]);

            FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            row.Controls.AddRange(new Control[] { new Label { Text = "User level", AutoSize = true }, userLevel,
                new Label { Text = "Mode", AutoSize = true }, mode, new Label { Text = "Language", AutoSize = true }, language });
            return row;
        }

        private static ComboBox Selector(string[] names, int selected, Action<int> select)
        {
            ComboBox comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 70 };
            comboBox.Items.AddRange(names);
            comboBox.SelectedIndex = selected;
            comboBox.SelectedIndexChanged += delegate { select(comboBox.SelectedIndex); };
            return comboBox;
        }

        /// <summary>
        /// A soft key takes no keyboard focus, as the pendant's keys don't.
        /// </summary>
        private class SoftKey : Button
        {
            public SoftKey()
            {
                SetStyle(ControlStyles.Selectable, false);
            }
        }
    }
}
