// Missing class of this part, written from its callers: a failure of one stage of UpgradeEverything.
using System;
using System.Runtime.Serialization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core
{
	[Serializable]
	public class UpgradeException : Exception
	{
		public UpgradeException(string message, Exception inner) : base(message, inner) { }

		protected UpgradeException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public UpgradeStage Stage { get; set; }

		public enum UpgradeStage
		{
			Unknown = 0,
			Upgrading = 1,
			Validating = 2,
		}
	}
}
