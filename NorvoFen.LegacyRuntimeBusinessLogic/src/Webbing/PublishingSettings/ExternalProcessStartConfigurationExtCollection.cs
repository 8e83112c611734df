using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
    /// <summary>
    /// Clone copies every item through its own Clone, so changing a cloned item leaves the original
    /// list unchanged.
    /// </summary>
    public class ExternalProcessStartConfigurationExtCollection
        : List<ExternalProcessStartConfigurationExt>, System.ICloneable
    {
        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of this ExternalProcessStartConfigurationExt collection,
        /// and all contained ExternalProcessStartConfigurationExt instances.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public object Clone()
        {
            ExternalProcessStartConfigurationExtCollection collectionClone
                = new ExternalProcessStartConfigurationExtCollection();

            foreach (ExternalProcessStartConfigurationExt externalProcessStartConfigurationExt in this)
            {
                collectionClone.Add(
                    (ExternalProcessStartConfigurationExt)externalProcessStartConfigurationExt.Clone());
            }

            return collectionClone;
        }
        #endregion
    }
}
