/*
 * Hosts the monitor's tab pages at the bottom of its parent and lets at most one of them refresh
 * data. On a selection change it stops refresh on all pages, starts it on the selected one,
 * cancels pending cell edits, rebuilds the soft key bar and stores a non-negative index in the
 * current configuration. InitializeFirstTabAndGrid must run before AddTabPages. AddTabPages fills
 * that existing first page from the first Tab node and adds one page for each further node.
 * ClearTabPages and CleanUp bring the control back to that first page, and noSetInfoStart keeps
 * the selection changes made while pages are removed from starting refresh. Key and soft key input
 * from outside is passed on to the selected page and its grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelneVel.KRCModel;

namespace BelneVel.KRCListMonitor
{
    /// <summary>
    /// Handles KlmTabPages and switch from one KlmTabPage to another KlmTabPage
    /// </summary>
    internal class KlmTabControl : TabControl
    {
        //  - Attributes

        public bool noSetInfoStart;

        /// <summary>
        /// Tabs sit below the page, the control fills its parent and is skipped by Tab-key focus;
        /// noSetInfoStart starts false, so selection changes do start data refresh.
        /// </summary>
        public KlmTabControl()
            : base()
        {
            this.Alignment = TabAlignment.Bottom;
            this.Dock = DockStyle.Fill;
            this.TabStop = false;
            
            noSetInfoStart = false;
        }

        /// <summary>
        /// Adds one empty page that AddTabPages later fills from the first Tab node, so this must
        /// run first.
        /// </summary>
        internal void InitializeFirstTabAndGrid()
        {
            KlmTabPage klmTabPage = new KlmTabPage();
            TabPages.Add(klmTabPage);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            // Skipped while ClearTabPages removes pages, so no refresh starts on a page about to
            // be disposed; otherwise refresh is stopped on every page and started on the selected
            // one.
            if (noSetInfoStart == false)
                StartDataRefresh();

            // Pending edits are cancelled on every page, not only the new one, so an edit left
            // open on the page just left does not stay open.
            UndoEditMode();

            // A failure while building the bar is reported as a message, and the remaining steps
            // still run.
            try
            {
                if (this.SelectedTab != null)
                    ((KlmTabPage)SelectedTab).SetStandardSKBar();
            }
            catch (Exception ex)
            {
                MessageHelper.AddMessage(ex.Message);
            }

            // switch back to tab which you visited during prior programm run           
            if (SelectedIndex >= 0) // for management tab it is -1
                CurrentConfig.Instance.LastTabIndex = SelectedIndex;

            // Restores the cell stored in the current configuration, or the first data cell when a
            // header cell was stored.
            if (SelectedTab != null)
                ((KlmTabPage)SelectedTab).SelectLastCurrentCell();
        }

        /// <summary>
        /// Removes every page but the first, always taking index 1 after selecting index 0, so the
        /// removed page is never the selected one; with three pages this takes two passes. Needs at
        /// least one page, because the first page's grid gets focus afterwards.
        /// </summary>
        public void ClearTabPages()
        {
            noSetInfoStart = true;

            while (TabPages.Count > 1)
            {
                SelectedIndex = 0; //like this tabs can be deleted
                TabPage removed = TabPages[1];
                TabPages.Remove(removed);
                removed.Dispose();
            }
            noSetInfoStart = false;

            ((KlmTabPage)TabPages[0]).Grid.Select();
        }
       
        #region Edit Mode
        private void UndoEditMode()
        {
            try
            {
                // The loop ends at the first page whose grid throws, so later pages keep their
                // edits.
                for (int i = 0; i < TabCount; i++)
                {
                    ((KlmTabPage)TabPages[i]).Grid.UndoEdit();
                }
            }
            catch(Exception ex)
            {
                MessageHelper.AddMessage(ex.Message);
            }
        }

        /// <summary>
        /// necessary if user switch desktop and change to KLM
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if ((SelectedTab != null) && (((KlmTabPage)SelectedTab).Grid != null))
                ((KlmTabPage)SelectedTab).Grid.Select();
        }
        #endregion

        #region DataRefresh
        /// <summary>
        /// Stopping every page first means at most one page refreshes at a time.
        /// </summary>
        public void StartDataRefresh()
        {           
            StopDataRefresh();

            if(SelectedTab != null)
                ((KlmTabPage)SelectedTab).StartDataRefresh();
        }

        /// <summary>
        /// Each page also detaches its grid and column handlers here.
        /// </summary>
        public void StopDataRefresh()
        {
            for(int i=0; i< TabCount; i++)
            {
                ((KlmTabPage)TabPages[i]).StopDataRefresh();
            }
        }
        #endregion

        #region DataEdit
        // called by plugin
        public void SelectNextTab()
        {
            // Wraps to the first page after the last: with three pages, index 2 gives 0, and no
            // selection (-1) also gives 0. Needs at least one page.
            int index = (SelectedIndex + 1) % TabCount;

            // Setting SelectedTab raises OnSelectedIndexChanged, which restarts refresh, cancels
            // edits and rebuilds the soft key bar.
            SelectedTab = TabPages[index];          
            CurrentConfig.Instance.LastTabIndex = index;
        }

        /// <summary>
        /// Cancels the current cell's edit when its column may not be edited under the present mode
        /// and user level, then rebuilds the normal soft key bar unless the grid still has an edit
        /// open.
        /// </summary>
        internal void CheckEditablePropertyOfColumns()
        {
            if (SelectedTab != null)
            {
                ((KlmTabPage)SelectedTab).UndoEdit(); //cannot use from Dispatcher thread, therefore it is here

                if (!((KlmTabPage)SelectedTab).Grid.isEditActive)
                    ((KlmTabPage)SelectedTab).SetStandardSKBar();
            }
        }

        /// <summary>
        /// Both key handlers pass the key to the selected grid and return its result; they need a
        /// selected page.
        /// </summary>
        internal bool OnEnterKeyPressed()
        {
            return ((KlmTabPage)SelectedTab).Grid.OnKeyEnterPressed();
        }

        internal bool OnEscapeKeyPressed()
        {
            return ((KlmTabPage)SelectedTab).Grid.OnKeyEscapePressed();
        }
        #endregion

        internal void CleanUp()
        {
            try
            {
                // Refresh is stopped before pages are removed. A model exception is added to the
                // model's messages with its own message data, and any other exception goes to the
                // message list.
                StopDataRefresh();
                ClearTabPages();
            }
            catch (BelneVel.KRCModel.KRCException ex)
            {
                KRCListMonitor.thisKRCModel.Messages.Add(ex.MessageData);
            }
            catch (Exception ex)
            {
                MessageHelper.AddMessage(ex.Message);
            }          
        }

        internal void SwitchSimulation()
        {
            try
            {
                // Toggles $IOSIM_OPT: a value equal to TRUE in any case becomes false, and any
                // other value becomes true.
                string simIO = KRCListMonitor.robot.KRLVariables["$IOSIM_OPT"].RawValue.ToString();
                 
                if (simIO.ToUpper() == "TRUE")
                {
                    KRCListMonitor.robot.KRLVariables["$IOSIM_OPT"].RawValue = "false"; 
                }
                else
                {
                    KRCListMonitor.robot.KRLVariables["$IOSIM_OPT"].RawValue = "true"; 
                }

                // Rebuilds the soft key bar and cancels an edit that is no longer allowed after
                // the change.
                CheckEditablePropertyOfColumns();
            }
            catch (Exception ex)
            {
                MessageHelper.AddMessage(ex.Message);
            }
        }

        internal void StartEdit(int button)
        {
            ((KlmTabPage)SelectedTab).StartEdit(button);
        }

        internal void OnNewLanguage()
        {
            foreach (KlmTabPage page in TabPages)
            {
               page.OnNewLanguage();
            }

            // The column soft keys carry the header texts, so the bar is rebuilt in the new
            // language unless an edit keeps its OK/Cancel bar.
            CheckEditablePropertyOfColumns();
        }

        /// <summary>
        /// Expects at least one Tab node and an existing first page. The first page keeps its
        /// earlier grid, so its cell models are reset before columns are added, while each new page
        /// starts with a fresh grid.
        /// </summary>
        internal void AddTabPages()
        {
            System.Xml.XmlNodeList tabNodes = XmlConfig.Instance.MainNode.SelectNodes("Tab");
            ((KlmTabPage)TabPages[0]).ReadXml(tabNodes[0]);
            ((KlmTabPage)TabPages[0]).Grid.ResetCellModels();
            ((KlmTabPage)TabPages[0]).AddColumns();
            ((KlmTabPage)TabPages[0]).Grid.ResizeToFitLastColumn();

            // One page is built per Tab node of the main node, starting at index 1 because node 0
            // filled the first page.
            for (int i = 1; i < tabNodes.Count; i++)
            {
                KlmTabPage page = new KlmTabPage();
                page.ReadXml(tabNodes[i]);
                page.AddColumns();
                page.Grid.ResizeToFitLastColumn();
                TabPages.Add(page);
            }
        }
    }
}
