// Stand-in for the maker's soft key bar and command map (BelneVel.KRCModel.Commands), not the
// real one: a bar of seven keys whose command the host runs when a key is pressed.
namespace BelneVel.KRCModel.Commands
{
    /// <summary>
    /// One key of a soft key bar: its text, the command it runs, a parameter and the command's module.
    /// </summary>
    public class SoftKeyButton
    {
        public string ButtonText { get; internal set; }

        public short Command { get; internal set; }

        public string Parameter { get; internal set; }

        public string Module { get; internal set; }
    }

    /// <summary>
    /// The seven soft keys (0 to 6) below the plug-in.
    /// </summary>
    public class SoftKeyBar
    {
        public SoftKeyBar(string module, string name)
        {
            Buttons = new SoftKeyButton[7];
            for (int i = 0; i < Buttons.Length; i++)
                Buttons[i] = new SoftKeyButton { ButtonText = string.Empty };
        }

        public SoftKeyButton[] Buttons { get; private set; }

        public void SetButton(int index, string text, short command, string parameter, string module)
        {
            Buttons[index] = new SoftKeyButton { ButtonText = text, Command = command, Parameter = parameter, Module = module };
        }
    }

    /// <summary>
    /// Pairs a command with the plug-in's method that runs it.
    /// </summary>
    public class CommandItem
    {
        public delegate void CommandDelegate(object[] args);

        public CommandItem(short command, CommandDelegate commandDelegate)
        {
            Command = command;
            Delegate = commandDelegate;
        }

        internal short Command { get; private set; }

        internal CommandDelegate Delegate { get; private set; }
    }
}
