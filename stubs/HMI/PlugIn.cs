// Stand-in for the maker's HMI plug-in framework (BelneVel.PlugIn), not the real one: it holds
// only what the plug-in and the start program call. The host (here the start program) connects
// a plug-in to the model, shows it and presents the soft keys and the size that it asks for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;

namespace BelneVel.PlugIn
{
    public enum PlugInRole { FullPlugIn }

    public enum PlugInLoadingType { AutoLoad }

    public enum DispPlacement { BelowBar }

    public enum DispMode { ContinuouslyShown }

    public enum CmdBarMode { RobotListMonitor }

    [AttributeUsage(AttributeTargets.Class)]
    public class PlugInQualityAttribute : Attribute
    {
        public PlugInQualityAttribute(PlugInRole role)
        {
        }

        public PlugInLoadingType LoadingType { get; set; }

        public bool CanUnLoad { get; set; }
    }

    /// <summary>
    /// The host creates a plug-in with the display and command bar modes named here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PlugInPlacementAttribute : Attribute
    {
        public PlugInPlacementAttribute(DispPlacement placement)
        {
        }

        public DispMode DisplayMode { get; set; }

        public CmdBarMode CommandBarMode { get; set; }
    }

    public interface IPlugIn
    {
        string ModuleName { get; }
    }

    /// <summary>
    /// Base of every plug-in: a UserControl that the host connects to the model and shows.
    /// </summary>
    public class PlugInBase : UserControl, IPlugIn
    {
        protected IKRCModel krcModel;

        private readonly Dictionary<short, CommandItem.CommandDelegate> commandMap = new Dictionary<short, CommandItem.CommandDelegate>();

        public PlugInBase(DispMode dispMode, CmdBarMode cmdBarMode)
        {
        }

        /// <summary>
        /// The plug-in's name, which is also the module of its texts and soft keys.
        /// </summary>
        public string ModuleName
        {
            get { return Name; }
        }

        /// <summary>
        /// The soft key bar and the size the plug-in asked for last; the host shows them.
        /// </summary>
        public SoftKeyBar SoftKeyBar { get; private set; }

        public Size PreferedSize { get; private set; }

        public event EventHandler SoftKeyBarChanged;

        public event EventHandler PreferedSizeChanged;

        /// <summary>
        /// Raised when the plug-in closes itself (OnCancel of the base).
        /// </summary>
        public event EventHandler PlugInClosed;

        /// <summary>
        /// Hands the plug-in the model; a language switch of the model then reaches OnNewLanguage.
        /// </summary>
        public void Connect(IKRCModel model)
        {
            krcModel = model;
            model.Language.LanguageChanged += OnLanguageChanged;
            OnConnection();
        }

        /// <summary>
        /// Runs the command item mapped to command, as a soft key of the plug-in's module does.
        /// </summary>
        public bool RunCommand(short command, object[] args)
        {
            CommandItem.CommandDelegate commandDelegate;
            if (!commandMap.TryGetValue(command, out commandDelegate))
                return false;
            commandDelegate(args);
            return true;
        }

        protected virtual void OnConnection()
        {
        }

        public virtual void Show(object[] parameter)
        {
            Show();
        }

        protected virtual void OnNewLanguage()
        {
        }

        protected virtual void OnAccept()
        {
        }

        /// <summary>
        /// The pendant's ESC key; the base closes the plug-in.
        /// </summary>
        protected virtual void OnCancel()
        {
            if (PlugInClosed != null)
                PlugInClosed(this, EventArgs.Empty);
        }

        protected void SetPreferedSize(Size size, bool fixedSize)
        {
            PreferedSize = size;
            if (PreferedSizeChanged != null)
                PreferedSizeChanged(this, EventArgs.Empty);
        }

        protected void SetSoftKeyBar(SoftKeyBar softKeyBar)
        {
            SoftKeyBar = softKeyBar;
            if (SoftKeyBarChanged != null)
                SoftKeyBarChanged(this, EventArgs.Empty);
        }

        protected void SetCommandMap(CommandItem[] commandItems)
        {
            foreach (CommandItem item in commandItems)
                commandMap[item.Command] = item.Delegate;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                OnCancel();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && krcModel != null)
                krcModel.Language.LanguageChanged -= OnLanguageChanged;
            base.Dispose(disposing);
        }

        private void OnLanguageChanged(object sender, EventArgs ea)
        {
            OnNewLanguage();
        }
    }
}
