using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Help;
using ElbeRix.Framework.Configuration;
using ElbeRix.Framework.DotNet.Configuration;

namespace ElbeRix.Flow.Designer
{
	/// <summary>
	/// Flow desginer helpprovider.
	/// </summary>
	/// <remarks>
	/// 	Will try to find a help url by using the corresponding help topic type as a search key.
	/// 	
	/// 	For a user control/form to be able to register a help topic url ensure that
	/// 		a) Topic type is defined as a class that:
	///				 *	is internal/private/public... it doesn't matter!
	///				 *	inherits from System.Attribute
	///				 *	the class itself is decorated with a help keyword attribute
	///				 
	///     b) Help type is assigned to the user control/form -> <code>this.helpProvider.SetHelpKeyword(this, GetHelpKeyForType(typeof({topic type**})));</code>
	///     
	/// 	* An example of a topic type: <code>class SomeFormHelpAttribute : System.Attribute { }</code>
	///     ** An example of GetHelpKeyForType usage: <code>GetHelpKeyForType(typeof(SomeFormHelpAttribute));</code>
	/// </remarks>
	public class FlowHelpProvider : HelpProvider
	{
		private const string SETTINGS_KEY_HELP_LINK_BASE = "helpLinkBase";
		private const string FALLBACK_KEY_FLOW_STUDIO = "flow-studio";

		private readonly IConfigurationManager configurationManager;
		private readonly IHelpProviderView helpProviderView;

		public FlowHelpProvider() : this(new DotNetConfigurationManager(new ExeConfigurationProvider()), new DesignerHelpProviderView())
		{}

		public FlowHelpProvider(IConfigurationManager configurationManager, IHelpProviderView helpProviderView)
		{
			this.configurationManager = configurationManager;
			this.helpProviderView = helpProviderView;
		}

		/// <summary>
		/// Asking for the navigator is what opens the help page in the browser. This is skipped in
		/// design mode, and the base result is still returned.
		/// </summary>
		public override HelpNavigator GetHelpNavigator(Control ctl)
		{
		    if (!DesignMode)
		    {
		        // The search walks up the parent chain, and the general studio page is the
		        // fallback when no control has a keyword.
		        string helpParentKey = GetHelpKeywordRecursive(ctl);

		        if (helpParentKey == null)
		        {
		            helpParentKey = FALLBACK_KEY_FLOW_STUDIO;
		        }

		        OpenHelpPage(helpParentKey);
		    }

		    return base.GetHelpNavigator(ctl);
		}

	    /// <summary>
	    /// The navigator value is discarded; the call is made only for its side effect of opening
	    /// the page.
	    /// </summary>
	    public void ShowHelp(Control ctl)
		{
			GetHelpNavigator(ctl);
		}

		public string GetHelpKeyForType(Type target)
		{
			// With inherit set to true, an attribute declared on a base class is also found.
			var helpKeywordAttribute = target.GetCustomAttributes(true).OfType<HelpKeywordAttribute>().FirstOrDefault();
			
			if (helpKeywordAttribute == null)
			{
				throw new ArgumentException("Invalid help type, type is missing help keyword attribute.");
			}
			
			return helpKeywordAttribute.HelpKeyword;
		}

		private void OpenHelpPage(string key)
		{
			// A base that isn't an absolute URI throws here, uncaught. Relative resolution
			// replaces the last path segment unless the base ends with a slash: "docs/" gives
			// "docs/flow-studio", but "docs" gives just "flow-studio".
			Uri baseUrl = new Uri(this.configurationManager.GetStringSetting(SETTINGS_KEY_HELP_LINK_BASE));
			Uri helpUrl = new Uri(baseUrl, key);

			try
			{
				this.helpProviderView.ShowHelpUrl(string.Format("{0}", helpUrl));
			}
			catch (Win32Exception)
			{
				this.helpProviderView.ShowHelpErrorMessage(string.Format("Default browser could not be opened by system. Navigate to {0} for help.", helpUrl));
			}
		}

		/// <summary>
		/// Returns null when no control in the chain has a keyword.
		/// </summary>
		private string GetHelpKeywordRecursive(Control ctl)
		{
			if (ctl == null)
			{
				return null;
			}

			return GetHelpKeyword(ctl) ?? GetHelpKeywordRecursive(ctl.Parent);
		}
	}
}
