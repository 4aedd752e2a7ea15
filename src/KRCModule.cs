/*
 * Turns a text key and its parameters into host messages and log book entries, taking the model
 * and module name from the plugin's static fields, which are set when the plugin connects. It also
 * declares the delegate used for cell value changes.
 */
using System;

namespace BelneVel.KRCListMonitor
{
    /// <summary>
    /// Helper utilities for adding messages and log book entries.
    /// </summary>
    internal sealed class MessageHelper
    {
        /// <summary>
        /// Builds a Wait-type message tagged with the configured log source, number 200 and the
        /// module name, then posts it to the model's message list.
        /// </summary>
        internal static void AddMessage(string key, params string[] parameter)
        {
            BelneVel.KRCModel.Messages.MessageData message = KRCListMonitor.thisKRCModel.Messages.CreateMessage(
                BelneVel.KRCModel.Messages.MessageData.MessageTypes.Wait,
                XmlConfig.Instance.LogSource, 200,
                KRCListMonitor.thisName,
                key,
                parameter);
            KRCListMonitor.thisKRCModel.Messages.Add(message);
        }

        /// <summary>
        /// Builds a user-class info log entry with number 201 and adds it to the model's log book.
        /// </summary>
        internal static void AddLog(string key, params string[] parameter)
        {
            BelneVel.KRCModel.LogBook.LogData log = KRCListMonitor.thisKRCModel.LogBook.CreateLog(
                BelneVel.KRCModel.LogBook.LogData.LogClasses.UserLog,
                BelneVel.KRCModel.LogBook.LogData.LogTypes.Info,
                XmlConfig.Instance.LogSource, 201, 
                KRCListMonitor.thisName,
                key,
                parameter);
            KRCListMonitor.thisKRCModel.LogBook.Add(log);
        }
    }

    /// <summary>
    /// Delegate used when cell value changed.
    /// </summary>
    public delegate void CellValueChangedEventHandler(Object sender, CellValueChangedEventArgs ea);
}
