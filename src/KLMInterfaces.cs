using System;
using System.Xml;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;

namespace BelneVel.KLMInterfaces
{
    /// <summary>
    /// Delegate used when the values of a column changed.
    /// </summary>
    public delegate void KLMDataChangedEventHandler(object sender, KLMDataChangedEventArgs ea);

    /// <summary>
    /// Event argument for changed column values.
    /// </summary>
    public class KLMDataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Zero-based column index and the values of the column's rows.
        /// </summary>
        public readonly int col;
        public readonly object[] values;

        public KLMDataChangedEventArgs(int col, object[] values)
        {
            this.col = col;
            this.values = values;
        }
    }

    /// <summary>
    /// Data provider of one grid column: the built-in Text, Variable and DB columns and the classes
    /// of outside assemblies that a Dll column names.
    /// </summary>
    public interface IKLMColumnData
    {
        event KLMDataChangedEventHandler KLMDataChanged;
        event EventHandler KLMEditableChanged;

        int Col { set; }

        int LowerBound { get; set; }

        int UpperBound { get; set; }

        bool IsEditable { get; }

        bool IsEditableInAutomaticMode { get; }

        IRobot Robot { set; }

        IKRCModel KrcModel { set; }

        /// <summary>
        /// The column's XML node; the provider reads its settings from it.
        /// </summary>
        XmlNode Node { set; }

        /// <summary>
        /// Value of grid row gridRow (1 = record LowerBound).
        /// </summary>
        object GetValue(int gridRow);

        /// <summary>
        /// Writes the value of grid row gridRow; true when it was written.
        /// </summary>
        bool SetValue(int gridRow, object val);

        void StartDataRefresh();

        void StopDataRefresh();
    }
}
