/*
 * Holds a VersioningVersion value and a version number as a mutable struct, and the constructor
 * that takes only a number selects VersioningVersion.DiscreteVersion.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
	public struct WorkflowContext : ICloneable
	{
		private VersioningVersion _versioningVersion;
		private int _versionNumber;

		public WorkflowContext(VersioningVersion versioningVersion)
		{
			_versioningVersion = versioningVersion;
			// The version number defaults to 0 when none is given.
			_versionNumber = 0;
		}

		public WorkflowContext(VersioningVersion versioningVersion, int versionNumber)
		{
			_versioningVersion = versioningVersion;
			_versionNumber = versionNumber;
		}

		public WorkflowContext(int versionNumber)
		{
			_versioningVersion = VersioningVersion.DiscreteVersion;
			_versionNumber = versionNumber;
		}

		#region Properties
		public VersioningVersion VersioningVersion 
		{
			get 
			{
				return _versioningVersion;
			}
			set 
			{
				_versioningVersion=value;
			}
		}
		public int VersionNumber 
		{
			get 
			{
				return _versionNumber;
			}
			set 
			{
				_versionNumber=value;
			}
		}
		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// Returns a boxed copy with the same two values; because this is a struct, a plain
			// assignment copies them as well.
			return new WorkflowContext(_versioningVersion, _versionNumber);
		}

		#endregion
	}
}
