/*
 * Packages an exception report and shows it in a report dialog. The exception's trace message and
 * the collected logging environment text are zipped into a payload, which a callback hands to the
 * form. The form is then shown modally over the currently active form.
 */
using System;
using Ralvenor.VoyagerLibrary.Common.IO.Compression;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBase.App;
using NorvoFen.Upgrading.MainConverter.ErrorHandling;
using NorvoFen.Upgrading.MainConverter.ZetaUploader;

namespace NorvoFen.Upgrading.MainConverter.App
{
	internal static class LogFileManager
	{
		public static void ReportExceptionToElteVan(Exception exception)
		{
			// The form gets a factory delegate rather than a finished payload. Building happens
			// whenever the form calls it, and the using block disposes the form once the modal
			// dialog returns.
			using (var errorForm = new ReportItemsForm(() =>
			                                           	{
			                                           		var transferInformation = new ZetaUploaderCommunicationClientTransferInformation2
			                                           		                          	{
			                                           		                          		EMailSubject = String.Format("NorvoFen {0} - Fehlerbericht", ProducerAssemblyInformation.ApplicationBuildVersionShort),
			                                           		                          		FileName = "norvofen-error.zip",
			                                           		                          		EMailReceiverAddresses = new[]
			                                           		                          		                         	{
			                                           		                          		                         		"report-error@vendor.example",
			                                           		                          		                         		"passwordMode-DoNotSend@configuration.uploader.example"
			                                           		                          		                         	}
			                                           		                          	};

			                                           		var compressInfo = new CompressStringsInfo();
			                                           		// The archive holds two text entries: the
			                                           		// exception's trace message and the full logging
			                                           		// environment dump, each under its own entry name.
			                                           		compressInfo.AddString(Logger.MakeTraceMessage(exception), "error-message.txt");
			                                           		compressInfo.AddString(LoggingInformation.All, "system-environment.txt");
			                                           		transferInformation.FileContent = CompressionHelper.CompressStrings(compressInfo);

			                                           		return transferInformation;
			                                           	}))
			{
				// The owner comes from Form.ActiveForm through MainHost, so it is null when no
				// form of this application is active.
				errorForm.ShowDialog(MainHost.GetIntelligentActiveForm());
			}
		}
	}
}
