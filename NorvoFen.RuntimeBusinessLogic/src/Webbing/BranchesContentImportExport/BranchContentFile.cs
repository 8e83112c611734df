/*
 * Reads the name, description and list image of one branch content XML file, and orders such files
 * by name.
 */
using System;
using System.Drawing;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Images;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport
{
	public class BranchContentFile : IComparable, IComparable<BranchContentFile>
	{
		public BranchContentFile()
		{
		}

		/// <summary>
		/// Loads at once; if the path is null or the file does not exist, Name, Description and
		/// ListImage stay null.
		/// </summary>
		public BranchContentFile(
			string filePath
			)
		{
			this.FilePath = filePath;
			this.Load();
		}

		public string FilePath { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public Image ListImage { get; set; }

		public int CompareTo(
			object obj
			)
		{
			// The cast throws InvalidCastException when obj is of another type.
			return this.CompareTo(( BranchContentFile ) obj);
		}

		public int CompareTo(
			BranchContentFile other
			)
		{
			// A null Name compares lower than any string in CompareOrdinal, so unloaded files sort
			// first.
			return string.CompareOrdinal( this.Name, other.Name );
		}

		public void Load()
		{
			if ( this.FilePath != null )
			{
				if ( ZlpIOHelper.FileExists( this.FilePath ) )
				{
					var doc = new System.Xml.XmlDocument();
					// With no resolver, loading does not fetch external DTDs or entities.
					doc.XmlResolver = null;
					doc.Load( this.FilePath );

					{
						var node = doc.SelectSingleNode( "/branch/@name" );
						// A missing attribute or element gives an empty string rather than null.
						this.Name = node == null ? string.Empty : node.Value;
					}


					{
						var node = doc.SelectSingleNode( "/branch/description" );
						this.Description = node == null ? string.Empty : node.InnerText;
					}


					{
						var node = doc.SelectSingleNode( "/branch/branchImage" );
						// The image is stored as base64 text in branchImage; a missing element or
						// blank text leaves ListImage null.
						this.ListImage = node == null || string.IsNullOrWhiteSpace( node.InnerText )
						                 	? null
						                 	: Convert.FromBase64String( node.InnerText ).LoadFromBytes();
					}
				}
			}
		}
	}
}
