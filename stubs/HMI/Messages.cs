// Stand-in for the maker's message window and log book (BelneVel.KRCModel.Messages and
// BelneVel.KRCModel.LogBook), not the real ones: entries are kept in a list and handed to the host.
using System;
using System.Collections.Generic;

namespace BelneVel.KRCModel
{
    /// <summary>
    /// An entry of the message window or of the log book; its text is the key's text in the
    /// language of the moment it was made, parameters filled in.
    /// </summary>
    public class Entry
    {
        internal Entry(string source, int id, string key, string text)
        {
            Source = source;
            Id = id;
            Key = key;
            Text = text;
        }

        public string Source { get; private set; }

        public int Id { get; private set; }

        public string Key { get; private set; }

        public string Text { get; private set; }

        /// <summary>
        /// The entry as the host shows it: source, id and text.
        /// </summary>
        public override string ToString()
        {
            return Source + " " + Id + ": " + Text;
        }
    }

    /// <summary>
    /// Keeps every entry added and tells the host of it.
    /// </summary>
    public class EntryList<T> where T : Entry
    {
        internal EntryList(LanguageTexts language)
        {
            Language = language;
            Entries = new List<T>();
        }

        public List<T> Entries { get; private set; }

        public event Action<T> Added;

        internal LanguageTexts Language { get; private set; }

        public void Add(T entry)
        {
            Entries.Add(entry);
            if (Added != null)
                Added(entry);
        }
    }
}

namespace BelneVel.KRCModel.Messages
{
    public class MessageData : Entry
    {
        public enum MessageTypes { Wait }

        internal MessageData(string source, int id, string key, string text) : base(source, id, key, text) { }
    }

    public class MessageList : EntryList<MessageData>
    {
        internal MessageList(LanguageTexts language) : base(language) { }

        public MessageData CreateMessage(MessageData.MessageTypes type, string source, int id, string module, string key, params string[] parameter)
        {
            return new MessageData(source, id, key, Language.Format(module, key, parameter));
        }
    }
}

namespace BelneVel.KRCModel.LogBook
{
    public class LogData : Entry
    {
        public enum LogClasses { UserLog }

        public enum LogTypes { Info }

        internal LogData(string source, int id, string key, string text) : base(source, id, key, text) { }
    }

    public class LogList : EntryList<LogData>
    {
        internal LogList(LanguageTexts language) : base(language) { }

        public LogData CreateLog(LogData.LogClasses logClass, LogData.LogTypes type, string source, int id, string module, string key, params string[] parameter)
        {
            return new LogData(source, id, key, Language.Format(module, key, parameter));
        }
    }
}
