using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss;
using NorvoFen.RuntimeBase.Code.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros
{
	/// <summary>
	/// This class is responsible for rendering webmacros
	/// </summary>
	public class RenderWebMacros : RenderMacrosBase
	{
		/// <summary>
		/// Text of the searchpattern
		/// </summary>
		private const string _SEARCHPATTERN = @"#web\(\s*\'?(\w+)\'?\s*\)";
		/// <summary>
		/// Regex with text of <see cref="_SEARCHPATTERN"/>
		/// </summary>
		private static readonly Regex _rx =
			new Regex( _SEARCHPATTERN, RegexOptions.Compiled );
		
		private string _rssFeedUrl;
		private string _rssFeedName;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dispatcher"><see cref="RenderDispatcher"/></param>
		/// <param name="context"><see cref="RenderingContext"/></param>
		public RenderWebMacros( RenderDispatcher dispatcher,
			RenderingContext context )
			: base( dispatcher, context )
		{
		}

		protected override string DoProcess( string textToProcess )
		{
			// The pattern always starts with the literal "#web(", so text without it cannot match
			// and skips the regex.
			if (textToProcess.Contains( "#web(" ))
			{
				// Checks for a stop request before matching.
				Engine.Gui.CheckAsyncStopProcessing( );
				MatchCollection mc = _rx.Matches( textToProcess );
				// Matches come from the text as it was before any replacement; each Replace swaps
				// every copy of that macro text, so a repeated macro is expanded on its first
				// match.
				foreach (Match m in mc)
				{
					List<Group> ngroups = 
						ProducerStringHelper.GetEffectiveMatchGroups( m );
					// For "#web( 'address' )" this is "address".
					string macro = ngroups[1].Value; // 1 is the no-macro-name contents

					string replaceValue = Macros[macro];
					// put possible macros into replacevalue : recursive!
					new RenderDispatcher( Dispatcher, Context, ref replaceValue );
					// recursive call completed replacevalue
					textToProcess = textToProcess.Replace( m.Value, replaceValue );
				}
			}
			return textToProcess;
		}

		/// <summary>
		/// Initializes all macros
		/// </summary>
		protected override void DoInitialize()
		{
			// Must run first, because the "rss_url" and "rss_name" entries below read the fields
			// it fills.
			calculateRssMacros();

			Macros["address"       ] = WebProject.Settings.WwwAddress;
			Macros["address_url"   ] = WebProject.Settings.WwwAddressWithProtocol;
			Macros["name"          ] = WebProject.Settings.Title;
			Macros["rss_url"       ] = _rssFeedUrl;
			Macros["rss_name"      ] = _rssFeedName;
		}

		/// <summary>
		/// Calculates all Rss-macros and ensures existence of Rss-classes.
		/// </summary>
		private void calculateRssMacros()
		{
			RssGenerator rss = new RssGenerator( WebProject, 
				Dispatcher.Page.WebPage, VersioningVersion, TemplateProject,
				Engine.Gui, Engine, Context );
			_rssFeedUrl  = rss.GetRssFeedUrl ( Dispatcher.Page.WebPage );
			_rssFeedName = rss.GetRssFeedName( );
		}
	}
}
