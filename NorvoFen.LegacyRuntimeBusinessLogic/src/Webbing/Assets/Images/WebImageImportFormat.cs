/*
 * Holds image import settings: a destination format plus an optional maximum width and height,
 * each with a flag. It persists these settings as XML attributes and derives the destination file
 * name for an imported image. LoadValues and StoreValues use the same five attribute names, so
 * renaming an attribute on one side breaks reading stored settings. The name is computed by a
 * private static switch shared by two callers: the instance overload, which applies the stored
 * format, and the static path overload, which takes the format as an argument and keeps the source
 * folder.
 */
using System;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Imaging;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
    public class WebImageImportFormat
    {
        #region fields

        /// <summary>
        /// Defaults to LeaveIt, so a fresh instance keeps file names unchanged; the limits start at
        /// 0 and their flags start at false.
        /// </summary>
        private ImageImportDestinationFormat _dstType = ImageImportDestinationFormat.LeaveIt;

        private int _maxHeight;
        private int _maxWidth;
        private bool _setMaxHeight;
        private bool _setMaxWidth;
        
        #endregion // fields

        #region properties

        public ImageImportDestinationFormat DstType
        {
            get
            {
                return _dstType;
            }
            set
            {
                _dstType = value;
            }
        } // DstType

        public bool SetMaxWidth
        {
            get
            {
                return _setMaxWidth;
            }
            set
            {
                _setMaxWidth = value;
            }
        } // SetMaxWidth

        public bool SetMaxHeight
        {
            get
            {
                return _setMaxHeight;
            }
            set
            {
                _setMaxHeight = value;
            }
        } // SetMaxHeight

        public int MaxWidth
        {
            get
            {
                return _maxWidth;
            }
            set
            {
                _maxWidth = value;
            }
        } // MaxWidth

        public int MaxHeight
        {
            get
            {
                return _maxHeight;
            }
            set
            {
                _maxHeight = value;
            }
        } // MaxHeight

        #endregion // properties

        #region public static methods

        /// <summary>
        /// For every format except LeaveIt, the result is the stem plus a new extension:
        /// "photo.bmp" gives "photo.png" with Png and "photo.jpg" with Jpeg. LeaveIt returns the
        /// input as given. BestConversion appends the value ProducerImageHelper returns for the
        /// original extension directly to the stem. A value outside the named cases throws.
        /// </summary>
        private static string CalculateDestinationFileName(string sourceFileName, ImageImportDestinationFormat dstType)
        {
            string ext = ZlpPathHelper.GetExtension(sourceFileName);
            string fileNameWithoutExt = ZlpPathHelper.GetFileNameWithoutExtension(sourceFileName);

            switch (dstType)
            {
                case ImageImportDestinationFormat.LeaveIt:
                    return sourceFileName;
                case ImageImportDestinationFormat.BestConversion:
                    return fileNameWithoutExt + ProducerImageHelper.GetBestWebTypeForFileType(ext);
                case ImageImportDestinationFormat.Gif:
                    return fileNameWithoutExt + ".gif";
                case ImageImportDestinationFormat.Jpeg:
                    return fileNameWithoutExt + ".jpg";
                case ImageImportDestinationFormat.Png:
                    return fileNameWithoutExt + ".png";
                default:
                    throw new Exception(String.Format("Unknown destination type '{0}'.", dstType));
            }
        } // CalculateDestinationFileName

        /// <summary>
        /// Uses the format held in DstType at the time of the call.
        /// </summary>
        public string CalculateDestinationFileName(string sourceFileName)
        {
            return CalculateDestinationFileName(sourceFileName, _dstType);
        }

        /// <summary>
        /// Being static, it ignores any instance's DstType. It returns null when the file has no
        /// parent directory; otherwise it returns the computed name in the same folder, so "a.bmp"
        /// in folder F with Gif gives "a.gif" in F.
        /// </summary>
        public static ZlpFileInfo CalculateDestinationFilePath(ZlpFileInfo sourceFilePath, ImageImportDestinationFormat dstType)
        {
            if (sourceFilePath.Directory == null)
            {
                return null;
            }
            
            string folderPath = sourceFilePath.Directory.FullName;
            string fileName = sourceFilePath.Name;

            return new ZlpFileInfo(ZlpPathHelper.Combine(folderPath, CalculateDestinationFileName(fileName, dstType)));
        } // CalculateDestinationFilePath

        #endregion // public static methods

        #region methods

        /// <summary>
        /// Reads nothing when root has no attribute collection, as with non-element nodes, and then
        /// the current values stay. dstType is read as an integer and cast without a range check,
        /// so an unnamed value is kept and makes CalculateDestinationFileName throw later.
        /// </summary>
        public void LoadValues(XmlNode root)
        {
            if(root.Attributes != null)
            {
                int x;
                XmlHelper.ReadAttribute(out x, root.Attributes["dstType"]);
                _dstType = (ImageImportDestinationFormat)x;

                XmlHelper.ReadAttribute(out _setMaxWidth, root.Attributes["setMaxWidth"]);
                XmlHelper.ReadAttribute(out _setMaxHeight, root.Attributes["setMaxHeight"]);
                XmlHelper.ReadAttribute(out _maxWidth, root.Attributes["maxWidth"]);
                XmlHelper.ReadAttribute(out _maxHeight, root.Attributes["maxHeight"]);
            }
        } // LoadValues

        /// <summary>
        /// Writes the enum as its integer and the booleans through Convert.ToString, which gives
        /// "True" or "False"; the attribute names must match those that LoadValues reads.
        /// </summary>
        public void StoreValues(XmlElement root)
        {
            root.SetAttribute("dstType", Convert.ToString((int)_dstType));
            root.SetAttribute("setMaxWidth", Convert.ToString(_setMaxWidth));
            root.SetAttribute("setMaxHeight", Convert.ToString(_setMaxHeight));
            root.SetAttribute("maxWidth", Convert.ToString(_maxWidth));
            root.SetAttribute("maxHeight", Convert.ToString(_maxHeight));
        } // StoreValues

        #endregion // methods
    }
}
