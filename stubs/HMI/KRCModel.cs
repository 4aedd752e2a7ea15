// Stand-in for the maker's controller model (BelneVel.KRCModel), not the real one: messages, log
// book, language texts, user texts, the user level and the robot, kept in memory and filled from
// plain files by the start program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BelneVel.KRCModel.Robot;

namespace BelneVel.KRCModel
{
    public interface IKRCModel
    {
        Messages.MessageList Messages { get; }

        LogBook.LogList LogBook { get; }

        LanguageTexts Language { get; }

        UserTexts UserText { get; }

        /// <summary>
        /// The user level; a higher number may do more.
        /// </summary>
        short UserMode { get; }

        event EventHandler UserModeChanged;
    }

    /// <summary>
    /// The model the host hands to its plug-ins; GetService(typeof(IRobot)) gives the robot.
    /// </summary>
    public class Model : IKRCModel, IServiceProvider
    {
        private short userMode;

        public Model()
        {
            Language = new LanguageTexts();
            Messages = new Messages.MessageList(Language);
            LogBook = new LogBook.LogList(Language);
            UserText = new UserTexts();
            Robot = new KRCRobotInterface.Robot(Messages);
        }

        public Messages.MessageList Messages { get; private set; }

        public LogBook.LogList LogBook { get; private set; }

        public LanguageTexts Language { get; private set; }

        public UserTexts UserText { get; private set; }

        public KRCRobotInterface.Robot Robot { get; private set; }

        public short UserMode
        {
            get { return userMode; }
            set
            {
                userMode = value;
                if (UserModeChanged != null)
                    UserModeChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler UserModeChanged;

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IRobot) ? Robot : null;
        }
    }

    /// <summary>
    /// An error of the controller, carrying the message that tells of it.
    /// </summary>
    public class KRCException : Exception
    {
        public KRCException(Messages.MessageData messageData)
            : base(messageData.Text)
        {
            MessageData = messageData;
        }

        public Messages.MessageData MessageData { get; private set; }
    }

    /// <summary>
    /// Texts per module, key and language, read from tab-separated tables whose first line names
    /// the languages: "Module, Key, en, de".
    /// </summary>
    public class LanguageTexts
    {
        private readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();
        private string current = "en";

        public event EventHandler LanguageChanged;

        public string Current
        {
            get { return current; }
            set
            {
                current = value;
                if (LanguageChanged != null)
                    LanguageChanged(this, EventArgs.Empty);
            }
        }

        public void Load(string file)
        {
            string[] lines = File.ReadAllLines(file, Encoding.UTF8);
            string[] languages = lines[0].Split('\t');
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split('\t');
                for (int l = 2; l < cells.Length && l < languages.Length; l++)
                {
                    if (!texts.ContainsKey(languages[l]))
                        texts[languages[l]] = new Dictionary<string, string>();
                    texts[languages[l]][cells[0] + "\t" + cells[1]] = cells[l];
                }
            }
        }

        /// <summary>
        /// The key's text in the current language; a key without a text gives the key itself.
        /// </summary>
        public string GetLanguageString(string module, string key)
        {
            Dictionary<string, string> table;
            string text;
            if (texts.TryGetValue(current, out table) && table.TryGetValue(module + "\t" + key, out text))
                return text;
            return key;
        }

        /// <summary>
        /// The key's text with the parameters filled in at {0}, {1}...; a key without a text is
        /// followed by the parameters.
        /// </summary>
        internal string Format(string module, string key, string[] parameter)
        {
            string text = GetLanguageString(module, key);
            if (text == key && parameter.Length > 0)
                return key + " " + string.Join(" ", parameter);
            return string.Format(text, parameter);
        }
    }

    /// <summary>
    /// The user text configuration strings, by module and name.
    /// </summary>
    public class UserTexts
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public string GetConfigString(string module, string name)
        {
            string value;
            return strings.TryGetValue(module + "\t" + name, out value) ? value : string.Empty;
        }

        public bool SetConfigString(string value, string module, string name)
        {
            strings[module + "\t" + name] = value;
            return true;
        }
    }
}
