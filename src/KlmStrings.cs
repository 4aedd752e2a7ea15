/*
 * Declares string constants used as menu, column and message keys, and a static-only Language
 * helper. Language asks the language service of KRCListMonitor.thisKRCModel for the text of a key,
 * passing KRCListMonitor.thisName along with it.
 */
using System.Resources;
using BelneVel.KRCListMonitor;

namespace BelneVel.KRCListMonitor
{
	/// <summary>
	///    Strings
	/// </summary>
	sealed class KlmStrings
	{
#region Menu Strings
		public const string HMI              = "HMI";
		public const string SimOnOff         = "SimOnOff";
		public const string TabPlus          = "Tab +";
		public const string SHOWICON         = "SHOWICON";
		public const string TOGGLE           = "TOGGLE";
		public const string Dll              = "Dll";
		public const string Cancel           = "Cancel";
		public const string Close            = "Close";
		public const string OK               = "OK";
#endregion Menu strings
		public const string skMain           = "skMain";
		public const string Value            = "Value";
		public const string Column           = "Column";

		public const string NoXmlFileInParameterList			    = "NoXmlFileInParameterList";
	}

  //////////////////
  sealed class Language
  {
    /// <summary>
    /// The private constructor means Language is never created; its members are used statically.
    /// </summary>
    private Language() { }

    internal static string GetString(string key)
    {
      // The key is passed through unchanged; whatever the language service returns for it is the
      // result.
      return KRCListMonitor.thisKRCModel.Language.GetLanguageString (KRCListMonitor.thisName, key);
    }
  }
}
