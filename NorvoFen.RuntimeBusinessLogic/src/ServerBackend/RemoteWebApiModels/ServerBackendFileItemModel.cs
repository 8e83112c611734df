/*
 * One file entry as exchanged as JSON. Each property maps to a lower-case JSON name such as "path"
 * or "isCompressed". Size is a 64-bit count, and Modified is a DateTime. DebuggerDisplay shows
 * path, size, date and hash in the debugger.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	[DebuggerDisplay("Path = {Path}, size = {Size}, modified at = {Modified}, hash = {Hash}")]
	public sealed class ServerBackendFileItemModel
	{
		[JsonProperty(PropertyName = "path")]
		public string Path
		{
			get; set;
		}

		[JsonProperty(PropertyName = "hash")]
		public string Hash
		{
			get; set;
		}

		[JsonProperty(PropertyName = "size")]
		public long Size
		{
			get; set;
		}

		[JsonProperty(PropertyName = "modified")]
		public DateTime Modified
		{
			get; set;
		}

		[JsonProperty(PropertyName = "isCompressed")]
		public bool IsCompressed
		{
			get; set;
		}
	}
}
