/*
 * Picks the header adjuster for a project's built-in layout and runs it. Adjust acts only for
 * local layouts: it looks up the native layout name in a fixed table and hands the matching
 * adjuster the converter-scope storage, the cancelable and the project. Layouts not in the table
 * are left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
  internal sealed class LocalLayoutDefaultHtmlAdjuster
  {
    #region fields

    private readonly IRuntimeBusinessLogicHost _host;
    private readonly WebProject _project;
    private readonly Cancelable _cancelable;
    /// <summary>
    /// Passed through unchanged to the chosen adjuster's Adjust call.
    /// </summary>
    private readonly IPersistentPairStorage _converterScopeStorage;

    #endregion

    #region constructors

    [DebuggerStepThrough]
    public LocalLayoutDefaultHtmlAdjuster( IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable, IPersistentPairStorage converterScopeStorage )
    {
      _host = host;
      _project = project;
      _cancelable = cancelable;
      _converterScopeStorage = converterScopeStorage;
    }

    #endregion

    #region Publics

    public void Adjust()
    {
      if( LocalLayoutHelper.IsLocalLayout( _project ) )
      {
        string layoutName = NativeLayoutNameHelper.GetNativeLayoutName( _project );
        // Matching ignores case, so a native name of "travel stylish" still selects the Travel
        // Stylish entry. FirstOrDefault yields null when no entry matches.
        MyTuple<string, DiscreteItemAdjusterBase> tuple = LayoutNames.FirstOrDefault( ( ln ) =>
        {
          return string.Equals( ln.Item1, layoutName, StringComparison.InvariantCultureIgnoreCase );
        } );

        if( tuple != null )
        {
          // Cancellation is checked once, after the lookup and before the adjuster starts its
          // work.
          CancelHelper.CheckThrowCancel( _cancelable );

          tuple.Item2.Adjust( _converterScopeStorage, _cancelable, _project );
        }
      }
    }

    #endregion

    #region Privates


    /// <summary>
    /// Builds a new array and new adjuster instances on every read. Info Blue and Info Green share
    /// one adjuster class, as do Travel Neutral and Travel Stylish, so each pair gets identical
    /// rewrites.
    /// </summary>
    private static IEnumerable<MyTuple<string, DiscreteItemAdjusterBase>> LayoutNames
    {
      get
      {
        return new MyTuple<string, DiscreteItemAdjusterBase>[]
        {
          new MyTuple<string, DiscreteItemAdjusterBase>("Clean Style", new DiscreteItemAdjusterCleanStyle()),
          new MyTuple<string, DiscreteItemAdjusterBase>("Info Blue", new DiscreteItemAdjusterInfoBlueAndGreen()),
          new MyTuple<string, DiscreteItemAdjusterBase>("Info Green", new DiscreteItemAdjusterInfoBlueAndGreen()),
          new MyTuple<string, DiscreteItemAdjusterBase>("Travel Neutral", new DiscreteItemAdjusterTravelNeutralAndStylish()),
          new MyTuple<string, DiscreteItemAdjusterBase>("Travel Stylish", new DiscreteItemAdjusterTravelNeutralAndStylish()),
        };
      }
    }

    #endregion
  }
}
