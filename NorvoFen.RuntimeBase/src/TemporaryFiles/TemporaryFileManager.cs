/*
 * A lazily created, process-wide single instance that keeps a list of temporary files and calls
 * Delete on each of them in Clear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBase.TemporaryFiles;

public class TemporaryFileManager
{
	private static readonly Lazy<TemporaryFileManager> InternalInstance = new (() => { return new TemporaryFileManager (); });
	private readonly List<ITemporaryFile> _temporaryFiles = new List<ITemporaryFile> ();

	private TemporaryFileManager ()
	{
	}

	public static TemporaryFileManager Instance
	{
		get { return InternalInstance.Value; }
	}

	/// <summary>
	/// Returns a new TemporaryFile wrapper. This overload does not add anything to the list itself;
	/// only the internal overload does.
	/// </summary>
	public ITemporaryFile Remember (FileInfo file)
	{
		return new TemporaryFile (file);
	}

	internal void Remember (ITemporaryFile file)
	{
		this._temporaryFiles.Add (file);
	}

	public void Clear ()
	{
		// Entries stay in the list after Delete is called on them.
		foreach (var file in this._temporaryFiles)
		{
			file.Delete ();
		}
	}
}
