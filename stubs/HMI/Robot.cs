// Stand-in for the maker's robot interface and controller variables (BelneVel.KRCModel.Robot,
// BelneVel.KRCRobotInterface, BelneVel.KRLDom), not the real ones: the variables live in memory,
// filled from a plain data file, and the operating mode is set by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.Variables;
using BelneVel.KRLDom;

namespace BelneVel.KRCModel.Robot
{
    public interface IRobot
    {
        KRLVariableCollection KRLVariables { get; }

        KRCRobotInterface.Robot.OperationModes ModeOperation { get; }

        event ModeOperationChangedEventHandler ModeOperationChanged;
    }

    public class ModeOperationChangedEventArgs : EventArgs
    {
    }

    public delegate void ModeOperationChangedEventHandler(object sender, ModeOperationChangedEventArgs ea);
}

namespace BelneVel.KRCRobotInterface
{
    public class Robot : IRobot
    {
        /// <summary>
        /// T1, T2 and the automatic modes.
        /// </summary>
        public enum OperationModes { Test1, Test2, Automatic, External }

        private OperationModes modeOperation;

        internal Robot(MessageList messages)
        {
            KRLVariables = new KRLVariableCollection(messages);
        }

        public KRLVariableCollection KRLVariables { get; private set; }

        public OperationModes ModeOperation
        {
            get { return modeOperation; }
            set
            {
                modeOperation = value;
                if (ModeOperationChanged != null)
                    ModeOperationChanged(this, new ModeOperationChangedEventArgs());
            }
        }

        public event ModeOperationChangedEventHandler ModeOperationChanged;
    }
}

namespace BelneVel.KRCModel.Robot.Variables
{
    /// <summary>
    /// A controller variable: a scalar, or an array whose elements count from 1.
    /// </summary>
    internal class Variable
    {
        internal string Type;
        internal bool IsArray;
        internal object[] Values;
        internal readonly List<VariableInfo> Infos = new List<VariableInfo>();

        /// <summary>
        /// The place in Values of a scalar (index 0) or of element index.
        /// </summary>
        internal static int Slot(int index)
        {
            return Math.Max(index, 1) - 1;
        }
    }

    /// <summary>
    /// The controller's variables by name: "X" is a scalar, "X[]" a whole array, "X[n]" one element.
    /// Types are REAL, INT, BOOL, STRING and BIT (a bit array such as $OUT, given as a BitArray).
    /// </summary>
    public class KRLVariableCollection
    {
        private readonly MessageList messages;
        private readonly Dictionary<string, Variable> variables = new Dictionary<string, Variable>();
        private readonly Dictionary<string, VariableInfo> infos = new Dictionary<string, VariableInfo>();

        internal KRLVariableCollection(MessageList messages)
        {
            this.messages = messages;
        }

        public VariableInfo this[string name]
        {
            get
            {
                string key = name.Trim().ToUpperInvariant();
                VariableInfo info;
                if (infos.TryGetValue(key, out info))
                    return info;

                int open = key.IndexOf('[');
                string baseName = open < 0 ? key : key.Substring(0, open);
                int index = 0;
                Variable variable;
                if (!variables.TryGetValue(baseName, out variable) || variable.IsArray != (open >= 0)
                    || (open >= 0 && !TryReadIndex(key.Substring(open), variable, out index)))
                    throw Error("UnknownVariable", name);

                info = new VariableInfo(this, variable, index, name);
                variable.Infos.Add(info);
                infos[key] = info;
                return info;
            }
        }

        /// <summary>
        /// Reads lines "name type values": an array's name ends with [] and its values give its
        /// size; a STRING takes the rest of the line. Lines starting with ';' are comments.
        /// </summary>
        public void Load(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith(";"))
                    continue;
                string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                Variable variable = new Variable();
                variable.Type = parts[1].ToUpperInvariant();
                variable.IsArray = parts[0].EndsWith("[]");
                string rest = parts.Length > 2 ? parts[2] : string.Empty;
                string[] values = variable.IsArray || variable.Type != "STRING"
                    ? rest.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    : new string[] { rest };
                variable.Values = new object[values.Length];
                for (int i = 0; i < values.Length; i++)
                    variable.Values[i] = Convert(variable.Type, values[i], parts[0]);
                variables[parts[0].Replace("[]", string.Empty).ToUpperInvariant()] = variable;
            }
        }

        /// <summary>
        /// Stores a value converted to the variable's type and tells the element and the whole
        /// array of it.
        /// </summary>
        internal void Write(Variable variable, int index, object value, string name)
        {
            if (index < 0)
                throw Error("WrongValue", name, value.ToString());
            variable.Values[Variable.Slot(index)] = Convert(variable.Type, value, name);
            foreach (VariableInfo info in variable.Infos.ToArray())
            {
                if (info.Index == index || info.Index < 0)
                    info.RaiseChanged();
            }
        }

        private bool TryReadIndex(string brackets, Variable variable, out int index)
        {
            index = -1;
            if (brackets == "[]")
                return true;
            return brackets.EndsWith("]")
                && int.TryParse(brackets.Substring(1, brackets.Length - 2), NumberStyles.None, CultureInfo.InvariantCulture, out index)
                && index >= 1 && index <= variable.Values.Length;
        }

        private object Convert(string type, object value, string name)
        {
            string text = System.Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            try
            {
                switch (type)
                {
                    case "REAL":
                        return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case "INT":
                        return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    case "BOOL":
                    case "BIT":
                        return text == "1" || (text != "0" && bool.Parse(text));
                    default:
                        return value.ToString();
                }
            }
            catch (Exception)
            {
                throw Error("WrongValue", name, text);
            }
        }

        private KRCException Error(string key, params string[] parameter)
        {
            return new KRCException(messages.CreateMessage(MessageData.MessageTypes.Wait, "KRC", 1, "KRC", key, parameter));
        }
    }

    /// <summary>
    /// A view of a variable, of one of its elements or of a whole array.
    /// </summary>
    public class VariableInfo
    {
        private readonly KRLVariableCollection owner;
        private readonly Variable variable;
        private readonly string name;
        private EventHandler changed;

        internal VariableInfo(KRLVariableCollection owner, Variable variable, int index, string name)
        {
            this.owner = owner;
            this.variable = variable;
            this.name = name;
            Index = index;
        }

        /// <summary>
        /// 0 for a scalar, -1 for a whole array, else the element's number.
        /// </summary>
        internal int Index { get; private set; }

        public object RawValue
        {
            get { return Index < 0 ? ADSValue.Value : variable.Values[Variable.Slot(Index)]; }
            set { owner.Write(variable, Index, value, name); }
        }

        /// <summary>
        /// A whole array gives a BitArray (BIT) or an ArrayList of element values.
        /// </summary>
        public ADSValue ADSValue
        {
            get
            {
                if (Index >= 0)
                    return ToADSValue(variable.Values[Variable.Slot(Index)]);
                if (variable.Type == "BIT")
                    return new ADSValue(new BitArray(Array.ConvertAll(variable.Values, v => (bool)v)));
                return new ADSValue(new ArrayList(Array.ConvertAll(variable.Values, ToADSValue)));
            }
        }

        /// <summary>
        /// As the controller's variable monitor does, a new subscriber is told the current value
        /// at once.
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                changed += value;
                value(this, EventArgs.Empty);
            }
            remove
            {
                changed -= value;
            }
        }

        internal void RaiseChanged()
        {
            if (changed != null)
                changed(this, EventArgs.Empty);
        }

        private ADSValue ToADSValue(object value)
        {
            if (value is double)
                return new RealValue((double)value);
            if (value is int)
                return new IntegerValue((int)value);
            if (value is bool)
                return new BoolValue((bool)value);
            return new ADSValue(value);
        }
    }
}

namespace BelneVel.KRLDom
{
    public class ADSValue
    {
        public ADSValue(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class RealValue : ADSValue
    {
        public RealValue(double value) : base(value) { }
    }

    public class IntegerValue : ADSValue
    {
        public IntegerValue(int value) : base(value) { }
    }

    public class BoolValue : ADSValue
    {
        public BoolValue(bool value) : base(value) { }
    }
}
