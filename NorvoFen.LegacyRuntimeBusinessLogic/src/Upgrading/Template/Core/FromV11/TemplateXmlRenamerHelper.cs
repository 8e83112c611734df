/*
 * Detects the template.xml file at the top of a template project folder and renames it. The static
 * check only reports whether that file exists. The renamer records the file's path once when it is
 * constructed. It later moves the file to a .zptpl file beside it, or to a .old name when the
 * .zptpl file already exists.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV11
{
    internal sealed class TemplateXmlRenamerHelper
    {
        /// <summary>
        /// A missing folder gives false rather than an exception.
        /// </summary>
        public static bool IsLegacyTemplateXmlFile( ZlpDirectoryInfo templateFolderPath )
        {
            if ( templateFolderPath.Exists == true )
            {
                string xmlFilePath = ZlpPathHelper.Combine( templateFolderPath.FullName, "template.xml" );
                return ZlpIOHelper.FileExists( xmlFilePath );
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Konverterar:
    /// F:\temp\TestTemplateProject\template.xml
    /// Till:
    /// F:\temp\TestTemplateProject\template.zptpl
    /// </summary>
    public class TemplateXmlRenamer
    {
        private readonly bool _somethingToConvert;
        private readonly string _templateXmlFilePathCurrent;

        /// <summary>
        /// Throws when the folder is missing. Otherwise it looks only for an exact top-level
        /// template.xml, and when none exists, later calls to Convert do nothing.
        /// </summary>
        public TemplateXmlRenamer( ZlpDirectoryInfo templateFolder )
        {
            if ( templateFolder.Exists == true )
            {
                ZlpFileInfo[] files = templateFolder.GetFiles( "template.xml", System.IO.SearchOption.TopDirectoryOnly );
                foreach ( ZlpFileInfo file in files )
                {
                    _somethingToConvert = true;
                    _templateXmlFilePathCurrent = file.FullName;
                }
            }
            else
            {
                throw new Exception( String.Format( TemplateUpgradingResources.DirectoryDoesNotExist, templateFolder ) );
            }
        }

        /// <summary>Kontrollerar om en template.xml finns kvar i projektmappen för mallprojektet.</summary>
        /// <returns>True om en template.xml finns kvar i projektmappen för mallprojektet.</returns>
        public bool HasLegacyTemplateXmlFile
        {
            // Checks the disk on each read, so it turns false once Convert has moved the file.
            get { return _templateXmlFilePathCurrent != null && ZlpIOHelper.FileExists( _templateXmlFilePathCurrent ); }
        }

        /// <summary>Byter namn på template.xml till template.zptpl, eller till template.xml.old om template.zptpl redan finns.</summary>
        /// <exception cref="UnauthorizedAccessException">Om du inte har läs/skrivbehörighet till filen.</exception>
        public void Convert( Cancelable progress )
        {
            if ( _somethingToConvert == true )
            {
                string zptplFilePath = ZlpPathHelper.ChangeExtension( _templateXmlFilePathCurrent, ".zptpl" );
                // An existing template.zptpl is kept: the XML file instead gets .old appended, so
                // template.xml becomes template.xml.old.
                if ( ZlpIOHelper.FileExists( zptplFilePath ) == true )
                {
                    ZlpSafeFileOperations.SafeMoveFile( _templateXmlFilePathCurrent, _templateXmlFilePathCurrent + ".old" );
                }
                else
                {
                    ZlpIOHelper.MoveFile( _templateXmlFilePathCurrent, zptplFilePath );
                }
            }
        }
    }
}
