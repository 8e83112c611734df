/*
 * Exception for a refused project load, carrying the JSON text stored alongside the disabled flag.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Loading;

[Serializable]
public class ProjectLoadForbiddenException : Exception
{
	public string AdditionalJson { get; }

	public ProjectLoadForbiddenException(string message, string additionalJson)
		: base(message)
	{
		AdditionalJson = additionalJson;
	}
}
