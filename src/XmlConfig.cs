/*
 * Holds the configuration read from one XML file as a single shared instance, created when the
 * type is first used. SetNewConfig loads the file, keeps its root element and reads the header
 * key, plug-in width, log source and Tab count from it. The tab control and pages then read their
 * Tab nodes from MainNode. CleanUp and the constructor reset every value to empty, null or zero.
 */
using System;
using System.Xml;
using System.IO;
using BelneVel.KLMInterfaces;

namespace BelneVel.KRCListMonitor
{
    /// <summary>
    /// Read Xml file with configuration data of table
    /// </summary>
    internal sealed class XmlConfig
    {
        /// <summary>
        /// Path of the loaded file; it is set before loading, so it stays set even when
        /// SetNewConfig fails.
        /// </summary>
        private string xmlFile;

        private XmlNode mainNode;

        /// <summary>
        /// Language key from the root's Name attribute, empty when the attribute is absent.
        /// </summary>
        private string headerKey;

        private int plugInWidth;

        private string logSource;

        private int tabCount;

        #region instance
        private XmlConfig()
        {
            ClearAll();
        }

        /// <summary>
        /// Created by the static initializer, so every caller shares one instance and its state.
        /// </summary>
        private static readonly XmlConfig instance = new XmlConfig();

        // create the property that will expose the single instance
        internal static XmlConfig Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        #region Internal

        internal string XmlFile
        {
            get
            {
                return xmlFile;
            }
        }

        internal XmlNode MainNode
        {
            get
            {
                return mainNode;
            }
        }

        internal string HeaderText
        {
            get
            {
                // With a non-empty key this gives the translated text followed by the plug-in name
                // in parentheses; with an empty key, only the parenthesised name.
                if ((headerKey != null) && (headerKey.Length > 0))
                    return Language.GetString(headerKey) + " (" + KRCListMonitor.thisName + ")";
                else
                    return "(" + KRCListMonitor.thisName + ")";
            }
        }

        internal int PlugInWidth
        {
            get
            {
                return plugInWidth;
            }
        }

        internal string LogSource
        {
            get
            {
                return logSource;
            }
        }

        internal int TabCount
        {
            get
            {
                return tabCount;
            }
        }

        /// <summary>
        /// The steps run in order and stop at the first exception, which is reported and gives
        /// false; values already read by then stay set.
        /// </summary>
        internal bool SetNewConfig(string xmlFile)
        {
            this.xmlFile = xmlFile;

            try
            {
                LoadXmlFile();

                ReadHeaderKey();

                ReadPlugInWidth();

                ReadLogSource();

                ReadTabCount();
            }
            catch (Exception ex)
            {
                MessageHelper.AddMessage(ex.Message);
                return false;
            }

            return true;
        }

        internal void CleanUp()
        {
            ClearAll();
        }
        #endregion

        #region Private
        private void ClearAll()
        {
            xmlFile = string.Empty;
            headerKey = string.Empty;
            logSource = string.Empty;
            mainNode = null;
            plugInWidth = 0;
            tabCount = 0;
        }

        private void LoadXmlFile()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Without a resolver, external entities and DTDs referenced by the file are not
            // fetched.
            xmlDoc.XmlResolver = null;
            // The reader is closed once the document has loaded.
            using (StreamReader streamReader = new StreamReader(this.xmlFile))
            {
                xmlDoc.Load(streamReader);
            }

            // The document element, so an XML declaration or a leading comment is passed over.
            mainNode = xmlDoc.DocumentElement;
        }

        private void ReadHeaderKey()
        {
            // An empty Name attribute is kept as an empty key, which HeaderText treats like a
            // missing one.
            XmlAttribute attr = mainNode.Attributes["Name"];
            if (attr != null)
            {
                headerKey = attr.Value;
            }
            else
            {
                headerKey = "";
            }
        }

        private void ReadPlugInWidth()
        {
            // A missing or non-integer Width gives 200.
            XmlAttribute attr = mainNode.Attributes["Width"];
            if (attr != null)
            {
                try
                {
                    plugInWidth = Int32.Parse(attr.Value);
                }
                catch
                {
                    plugInWidth = 200; //$Standardvalue
                }
            }
            else
            {
                plugInWidth = 200; //$Standardvalue
            }
        }

        private void ReadLogSource()
        {
            // A missing LogSource attribute gives KLM.
            XmlAttribute attr = mainNode.Attributes["LogSource"];
            if (attr != null)
            {
                logSource = attr.Value;
            }
            else
            {
                logSource = "KLM"; //$Standardvalue
            }
        }

        private void ReadTabCount()
        {
            // Only direct Tab children are counted, as the tab control builds a page from each.
            tabCount = mainNode.SelectNodes("Tab").Count;
        }
        #endregion
    }
}
