using System;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Gui
{
    /// <summary>
    /// Abstractor to gui part
    /// </summary>
    public sealed class GuiAbstractor
    {
        #region Constructors

        /// <summary>
        /// Hide constructor due to singleton
        /// </summary>
        private GuiAbstractor()
        {
        }

        #endregion
        #region Singleton design pattern

        /// <summary>
        /// Lazy creates the instance on first access and, in its default mode, creates it only once
        /// across threads.
        /// </summary>
        private static readonly Lazy<GuiAbstractor> CurrentInstance = new Lazy<GuiAbstractor>(() => new GuiAbstractor());

        /// <summary>
        /// Current singleton instance of <see cref="GuiAbstractor"/>
        /// </summary>
        public static GuiAbstractor Current
        {
            get
            {
                return CurrentInstance.Value;
            }
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// The gui services
        /// </summary>
        public IGuiServices Services { get; set; }

        /// <summary>
        /// Starts as null, like Services, until the host sets it.
        /// </summary>
        public ILogTarget LogTarget { get; set; }

        #endregion
    }
}
