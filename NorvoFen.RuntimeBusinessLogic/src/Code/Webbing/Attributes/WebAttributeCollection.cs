/*
 * Holds WebAttribute items in an ArrayList and lets callers reach them by position or by attribute
 * name. A name is turned into a position by a linear, case-insensitive scan, which both Has and
 * GetItem rely on.
 */
using System;
using System.Collections;
using Zeta.EnterpriseLibrary.Common;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes
{
	[ComVisible(true)]
	public class WebAttributeCollection: ArrayList
	{

		#region ctor
		public WebAttributeCollection()
		{
		}
	
		public WebAttributeCollection(ICollection collection): base (collection)
		{
		}

		public WebAttributeCollection(int capacity): base (capacity)
		{
		}
		#endregion ctor


		#region Methods
		public bool Has(object nameOrIndex)
		{
			if(ConvertHelper.IsInteger(nameOrIndex))
			{
                int index = ConvertHelper.ToInt32(nameOrIndex);
				return (index >= 0) && (index < this.Count);
			}
			// The position found for the name goes back through Has, so a missing name (-1) fails
			// the range check and gives false.
			return Has(IndexFromName(nameOrIndex as string));
		}

		public WebAttribute GetItem(object nameOrIndex)
		{
			if(ConvertHelper.IsInteger(nameOrIndex))
			{
				return this[ConvertHelper.ToInt32(nameOrIndex)];
			}			
			// An unmatched name gives -1, and the ArrayList indexer throws
			// ArgumentOutOfRangeException for it.
			return this[IndexFromName(nameOrIndex as string)];
		}
		#endregion Methods


		#region Properties
		public new WebAttribute this [int index] 
		{
			get { return base[index] as WebAttribute; } 
			set { base[index] = value; }
		}
		#endregion Properties

		public int IndexFromName(string name)
		{
			int i = 0;
			foreach(WebAttribute attribute in this)
			{
				// string.Compare with ignoreCase true, so "Width" matches "width"; a null name
				// matches only an attribute whose Name is null.
				if(string.Compare(name, attribute.Name, true) == 0)
				{
					return i;
				}
				i++;
			}
			return -1;
		}
	}
}
