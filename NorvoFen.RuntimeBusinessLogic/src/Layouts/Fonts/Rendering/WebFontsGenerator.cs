/*
 * Decides whether a project's web fonts must be rebuilt for one output flavor and, when so, has
 * WebFontsRenderJobCreationController create the files and the copy and delete jobs. The decision
 * compares two timestamps kept in the project's dynamic settings, "WebFonts.LastChanged" and
 * "WebFonts.LastBuilt.<flavor>", and each write is flushed at once. The generate methods do not
 * write the build time themselves. MarkAsBuilt must be called for that flavor afterwards, or the
 * stored build time stays older than the last change.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering
{
	public sealed class WebFontsGenerator
	{
		private readonly IRenderingCentral _central;
		private readonly RenderEngineParameterInfo _parameterInfo;
		private readonly WebProject _project;
		private readonly WebPage _page;
		private readonly StoreInformation _storeInformation;
		private readonly Cancelable _cancelable;
		private readonly Layout _layout;

		public DateTime LastWebFontsChanged
		{
			get => ConvertHelper.ToDateTime(_project?.SettingsDynamic["WebFonts.LastChanged"]);
			set => SetLastWebFontsChanged(_project, value);
		}

		/// <summary>
		/// Store information must hold a single output flavor, since the build time is tracked per
		/// flavor. The project and the cancel handle come from the rendering context and may be
		/// null.
		/// </summary>
		public WebFontsGenerator([NotNull] WebPage page, [NotNull] IRenderingCentral central, StoreInformation storeInformation, RenderEngineParameterInfo parameterInfo, Layout layout)
		{
			storeInformation?.OutputFlavor.AssertSingle();
			_project = central.RenderEngineContext?.WebProject;
			_page = page;
			_central = central;
			_parameterInfo = parameterInfo;
			_storeInformation = storeInformation;
			_layout = layout;
			_cancelable = central.RenderEngineContext?.Gui?.Cancelable;
		}

		/// <summary>
		/// Checks cancellation first. The force and rebuild flags skip the timestamp test, and a
		/// null store information is tested as the Output flavor.
		/// </summary>
		public FileInfo[] CheckGenerate()
		{
			CancelHelper.CheckThrowCancel(_cancelable);

			// ReSharper disable once MergeSequentialChecks
			if ((_parameterInfo?.ForceWebFontsGeneration == true || _parameterInfo?.IsRebuild == true) || NeedBuildWebFonts(_storeInformation?.OutputFlavor ?? OutputFlavor.Output))
			{
				var b = new WebFontsRenderJobCreationController(_project, _storeInformation, _layout);
				var result = b.GenerateJobsAndFiles(_cancelable);
				// The jobs are appended to the parameter info for later processing; without
				// parameter info only the files are returned.
				if (_parameterInfo != null)
				{
					_parameterInfo.WantProcessCopyJobs = true;
					_parameterInfo.JobsToDelete.AddRange(result.JobsToDelete);
					_parameterInfo.JobsToCopy.AddRange(result.JobsToCopy);
				}
				return result.Files?.ToArray() ?? System.Array.Empty<FileInfo>();
			}

			return System.Array.Empty<FileInfo>();
		}

		/// <summary>
		/// Follows the same test and flow as CheckGenerate, but awaits the controller and honors
		/// both the token and the cancel handle.
		/// </summary>
		public async Task<FileInfo[]> CheckGenerateAsync(CancellationToken cancellationToken = default)
		{
			cancellationToken.ThrowIfCancellationRequested();
			CancelHelper.CheckThrowCancel(_cancelable);

			// ReSharper disable once MergeSequentialChecks
			if ((_parameterInfo?.ForceWebFontsGeneration == true || _parameterInfo?.IsRebuild == true) || NeedBuildWebFonts(_storeInformation?.OutputFlavor ?? OutputFlavor.Output))
			{
				var b = new WebFontsRenderJobCreationController(_project, _storeInformation, _layout);
				var result = await b.GenerateJobsAndFilesAsync(_cancelable, cancellationToken).ConfigureAwait(false);
				if (_parameterInfo != null)
				{
					_parameterInfo.WantProcessCopyJobs = true;
					_parameterInfo.JobsToDelete.AddRange(result.JobsToDelete);
					_parameterInfo.JobsToCopy.AddRange(result.JobsToCopy);
				}
				return result.Files?.ToArray() ?? System.Array.Empty<FileInfo>();
			}

			return System.Array.Empty<FileInfo>();
		}

		public void MarkAsBuilt(OutputFlavor outputFlavor)
		{
			if (_project == null)
			{
				return;
			}

			_project.SettingsDynamic["WebFonts.LastBuilt." + outputFlavor] = System.DateTime.Now;
			_project.SettingsDynamic.Flush();
		}

		/// <summary>
		/// An invalid build time counts as never built, so a build is needed. Otherwise a build is
		/// needed only when the change came after the build by more than
		/// DateTimeHelper.ToleranceSeconds. For example, a change at 10:00:30 and a build at
		/// 10:00:00 give 30 seconds, while a build after the change gives a negative difference and
		/// no build.
		/// </summary>
		private bool NeedBuildWebFonts(OutputFlavor outputFlavor)
		{
			var lastBuilt = GetLastWebFontsBuilt(outputFlavor);
			if (DateTimeHelper.IsDateValid(lastBuilt) == false)
			{
				return true;
			}

			var diff = LastWebFontsChanged - lastBuilt;
			return diff.Ticks >= 0 && diff.TotalSeconds > DateTimeHelper.ToleranceSeconds;
		}

		public static void SetLastWebFontsChanged(WebProject project, DateTime value)
		{
			if (project == null)
			{
				return;
			}

			project.SettingsDynamic["WebFonts.LastChanged"] = value;
			project.SettingsDynamic.Flush();
		}

		public System.DateTime GetLastWebFontsBuilt(OutputFlavor outputFlavor) => ConvertHelper.ToDateTime(_project?.SettingsDynamic["WebFonts.LastBuilt." + outputFlavor]);
	}
}
