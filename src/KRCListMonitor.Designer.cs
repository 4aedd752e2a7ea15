using System;

using BelneVel.PlugIn;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Commands;

namespace BelneVel.KRCListMonitor
{
    partial class KRCListMonitor
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private KlmTabControl tabControl;

        private static KRCListMonitor thisRef;

        internal static IRobot robot = null;
        internal static IKRCModel thisKRCModel = null;
        internal static string thisName;

        private bool areGlobalSetInfosStarted = false;

        /// <summary>
        /// constructor
        /// </summary>
        public KRCListMonitor(DispMode DispMode, CmdBarMode CommandBarMode)
           : base (DispMode, CommandBarMode)
        {
            InitializeComponent();

            InitializePanel();
            InitializeTabControl();

            base.TabStop = false;
            panel1.BringToFront();

            InitializeSoftKeyBarMap();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // KRCListMonitor
            // 
            this.SuspendLayout();
            this.Name = "KRCListMonitor";
            this.Size = new System.Drawing.Size(208, 336);
            this.ResumeLayout(false);
        }

        private void InitializePanel()
        {
            panel1 = new System.Windows.Forms.Panel();
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.DockPadding.All = 3;
            panel1.TabStop = false;
            Controls.Add(panel1);
        }

        private void InitializeTabControl()
        {
            tabControl = new KlmTabControl();
            panel1.Controls.Add(tabControl);
        }


        #endregion

        //
        // IPlugin implementation
        //

        protected override void  OnConnection()
        {
            base.OnConnection();

            thisRef = this;
            thisName = ((BelneVel.PlugIn.IPlugIn)this).ModuleName;
            thisKRCModel = krcModel;
            robot = (IRobot)((IServiceProvider)krcModel).GetService(typeof(IRobot));
            tabControl.InitializeFirstTabAndGrid();
        }

        public override void Show(object[] parameter)
        {
            base.Show(parameter);

            // after select ListMonitor plug in from Menu this is needed
            if (XmlConfig.Instance.XmlFile.Length != 0)
            {
                tabControl.CleanUp();
            }

            // one paramter is mandatory (= xml file name)
            if (parameter.Length == 0)
            {
                MessageHelper.AddMessage("NoXmlFileInParameterList");
                return;
            }

            // read XML file - if not succeeded exit ...
            if (!XmlConfig.Instance.SetNewConfig((string)parameter[0]))
            {
                return;
            }
            this.Text = XmlConfig.Instance.HeaderText;
            SetPreferedSize(new System.Drawing.Size(XmlConfig.Instance.PlugInWidth, this.DefaultSize.Height), true);
            try
            {
                // create every tabpage and within it its Datagrid
                tabControl.AddTabPages();

                // start global set info events
                StartGlobalSetInfos();

                // when a second parameter is existing that's the TabPage to show when startung the plugin
                if (parameter.Length == 2)
                {
                    for (int i = 0; i < tabControl.TabCount; i++)
                    {
                        if (((KlmTabPage)tabControl.TabPages[i]).TabName.ToUpper() == parameter[1].ToString().ToUpper())
                        {
                            tabControl.SelectedIndex = i;
                            CurrentConfig.Instance.LastTabIndex = i;
                        }
                    }
                }
                else
                {
                    // else select the first tab in tabcontrol
                    CurrentConfig.Instance.LastTabIndex = 0; // take always first Tab
                }

                ((KlmTabPage)tabControl.SelectedTab).SelectLastCurrentCell();
                ((KlmTabPage)tabControl.SelectedTab).SetStandardSKBar();
                tabControl.StartDataRefresh();
            }
            catch (BelneVel.KRCModel.KRCException ep)
            {
                thisKRCModel.Messages.Add(ep.MessageData);
                CleanUp();
            }
            catch (Exception ep)
            {
                MessageHelper.AddMessage(ep.Message);
                CleanUp();
            }
        }

        /// <summary>
        /// subscribe to user mode and operation mode changes
        /// </summary>
        private void StartGlobalSetInfos()
        {
            if (!areGlobalSetInfosStarted)
            {
                thisKRCModel.UserModeChanged += new EventHandler(OnUserModeChanged);
                robot.ModeOperationChanged += new ModeOperationChangedEventHandler(OnModeOpChanged);
                areGlobalSetInfosStarted = true;
            }
        }

        private void StopGlobalSetInfos()
        {
            if (areGlobalSetInfosStarted)
            {
                thisKRCModel.UserModeChanged -= new EventHandler(OnUserModeChanged);
                robot.ModeOperationChanged -= new ModeOperationChangedEventHandler(OnModeOpChanged);
                areGlobalSetInfosStarted = false;
            }
        }

        private void OnUserModeChanged(Object sender, EventArgs ea)
        {
            tabControl.CheckEditablePropertyOfColumns();
        }

        private void OnModeOpChanged(Object sender, ModeOperationChangedEventArgs ea)
        {
            tabControl.CheckEditablePropertyOfColumns();
        }

        //
        // Event handler
        //

        protected override void OnNewLanguage()
        {
            base.OnNewLanguage();

            this.Text = XmlConfig.Instance.HeaderText;
            tabControl.OnNewLanguage();
        }

        #region SoftKeyBar

        internal static void SetSoftKeyBarEx(SoftKeyBar skb)
        {
            thisRef.SetSoftKeyBar(skb);
        }

        #region SoftKeyBar

        private void InitializeSoftKeyBarMap()
        {
            SetCommandMap(new CommandItem[] {
                new CommandItem(10, new CommandItem.CommandDelegate( OnSKTab )),
                new CommandItem(11, new CommandItem.CommandDelegate( OnSimOnOff )),
                new CommandItem(12, new CommandItem.CommandDelegate( OnSK2 )),
                new CommandItem(13, new CommandItem.CommandDelegate( OnSK3 )),
                new CommandItem(14, new CommandItem.CommandDelegate( OnSK4 )),
                new CommandItem(15, new CommandItem.CommandDelegate( OnSK5 )),
                new CommandItem(20, new CommandItem.CommandDelegate( OnSKEditOK )),
                new CommandItem(21, new CommandItem.CommandDelegate( OnSKEditCancel )) });
        }

        private void OnSKTab(object[] args)
        {
            tabControl.SelectNextTab();
        }

        private void OnSimOnOff(object[] args)
        {
            tabControl.SwitchSimulation();
        }

        private void OnSK2(object[] args)
        {
            tabControl.StartEdit(2);
        }
        private void OnSK3(object[] args)
        {
            tabControl.StartEdit(3);
        }
        private void OnSK4(object[] args)
        {
            tabControl.StartEdit(4);
        }
        private void OnSK5(object[] args)
        {
            tabControl.StartEdit(5);
        }
        private void OnSKEditOK(object[] args)
        {
            OnAccept();
        }
        private void OnSKEditCancel(object[] args)
        {
            OnCancel();
        }

        #endregion

        protected override void OnAccept()
        {
                tabControl.OnEnterKeyPressed();
        }

        protected override void OnCancel()
        {
                // if not edit cancel input so close whole ListMonitor
                if (tabControl.TabPages.Count == 0)
                {
                    base.OnCancel();
                    return;
                }
                if (!tabControl.OnEscapeKeyPressed())
                {
                    CleanUp();
                    // closes ListMonitor - special handling for ESC when in edit mode see above...
                    base.OnCancel();
                }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanUp();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Cleanup
        private void CleanUp()
        {
            // remove XML file settings
            XmlConfig.Instance.CleanUp();

            // cleaup tabpages and datagrids
            tabControl.CleanUp();

            // stop global set infos
            StopGlobalSetInfos();
        }

        #endregion

    }
}
