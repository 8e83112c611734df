/*
 * Adds a command type to the external process start settings of a publishing server, and reads and
 * writes all of these settings as XML attributes. Load and Store use the same five attribute
 * names, storing enums as their integer values and strings as given. Both methods log before and
 * after the work, keyed by the hash code. Clone builds a new instance and fills it through
 * CopyFrom, which copies the base settings and also the command type when the source is this
 * extended type.
 */
using System;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using SyvaZa.Runtime.Protocols.ExternalProtocol;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
    /// <summary>
    /// Provides an extented version of <c>ExternalProcessStartConfiguration</c>.
    /// </summary>
    public class ExternalProcessStartConfigurationExt
        : ExternalProcessStartConfiguration, ICloneable
    {
        /// <summary>
        /// Defaults to the enum's zero value until it is set or loaded.
        /// </summary>
        private ExternalProcessCommandType _commandType = default(ExternalProcessCommandType);

        /// <summary>
        /// The type of external command.
        /// </summary>
        public ExternalProcessCommandType CommandType
        {
            get
            {
                return _commandType;
            }
            set
            {
                _commandType = value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of this ExternalProcessStartConfigurationExt.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public object Clone()
        {
            // CopyFrom returns the instance it was called on, so this returns the newly filled
            // copy.
            return new ExternalProcessStartConfigurationExt().CopyFrom(this);
        }
        #endregion

        #region ISerializableXml Members

        /// <summary>
        /// Loads the state of the object from XML.
        /// </summary>
        /// <param name="node">The XmlNode from whose we can load the state.</param>
        public void Load(XmlNode node)
        {
            LogCentral.Current.LogInfo(
                string.Format(
                    "[HC {0}]. Loading a ExternalProcessStartConfiguration for publishing server.",
                    GetHashCode()));

            // With no attribute collection nothing is read and every property keeps its current
            // value; only the log lines run.
            if (node.Attributes != null)
            {
                int commandTypeAsInt;
                XmlHelper.ReadAttribute(out commandTypeAsInt, node.Attributes["commandType"]);
                // The integer is cast without a range check, so an unknown number becomes an enum
                // value with no named member.
                CommandType = (ExternalProcessCommandType)commandTypeAsInt;

                int initialWindowStateAsInt;
                XmlHelper.ReadAttribute(out initialWindowStateAsInt, node.Attributes["initialWindowState"]);
                // The same rule applies to the window state: the stored integer is cast straight
                // to WindowState.
                InitialWindowState = (WindowState)initialWindowStateAsInt;

                string programFilePath;
                XmlHelper.ReadAttribute(out programFilePath, node.Attributes["programFilePath"]);
                ProgramFilePath = programFilePath;

                string programArguments;
                XmlHelper.ReadAttribute(out programArguments, node.Attributes["programArguments"]);
                ProgramArguments = programArguments;

                string programStartFolder;
                XmlHelper.ReadAttribute(out programStartFolder, node.Attributes["programStartFolder"]);
                ProgramStartFolder = programStartFolder;
            }

            LogCentral.Current.LogInfo(
                string.Format(
                    "[HC {0}]. Finished loading a ExternalProcessStartConfiguration.",
                    GetHashCode()));
        }

        /// <summary>
        /// Stores the state of the object to XML.
        /// </summary>
        /// <param name="element">The XmlElement representing the current object.</param>
        public void Store(XmlElement element)
        {
            LogCentral.Current.LogInfo(
                string.Format(
                    "[HC {0}]. Storing ExternalProcessStartConfiguration for current publishing server.",
                    GetHashCode()));

            // Enums are written as decimal integers; for example, an enum value 3 becomes the
            // attribute text "3", which Load reads back through the int cast.
            element.SetAttribute("commandType", Convert.ToString((int)CommandType));
            element.SetAttribute("initialWindowState", Convert.ToString((int)InitialWindowState));

            element.SetAttribute("programFilePath", ProgramFilePath);
            element.SetAttribute("programArguments", ProgramArguments);
            element.SetAttribute("programStartFolder", ProgramStartFolder);

            // The logged text is the full element with all five attributes, including the program
            // path, arguments and start folder.
            LogCentral.Current.LogInfo(
                string.Format(
                    "[HC {0}]. About to store ExternalProcessStartConfiguration-XML:\\r\\n{1}.",
                    GetHashCode(),
                    element.OuterXml));
        }
        #endregion

        /// <summary>
        /// Clones all extended properties from the specified source.
        /// </summary>
        /// <param name="source">The source ExternalProcessStartConfigurationExt.</param>
        /// <returns>The current instance with copied properties.</returns>
        private ExternalProcessStartConfigurationExt CopyFrom(ExternalProcessStartConfiguration source)
        {
            base.CopyFrom(source);

            ExternalProcessStartConfigurationExt extendedSource = source as ExternalProcessStartConfigurationExt;

            // A plain base-class source leaves CommandType as it was, which for a new instance is
            // the default value.
            if (extendedSource != null)
            {
                CommandType = extendedSource.CommandType;
            }

            return this;
        }
    }
}
