using System;
using System.Drawing;
using System.Security.Permissions;
using NorvoFen.RuntimeGui.Code;
using File=System.IO.File;

namespace NorvoFen.RuntimeGui.UI.ExtendedWebBrowser
{
    /// <summary>
    /// Raised when the browser is about to show a context menu; handlers read the click details and
    /// decide through ShowContextMenu.
    /// </summary>
    public class NeedShowContextMenuEventArgs : EventArgs
    {
        private readonly NativeMethods.ContextMenuKind _contextMenuKind;
        private readonly Point _position;
        /// <summary>
        /// Kept as a raw COM interface; a handler must query it for the status command interface
        /// before using it.
        /// </summary>
        private readonly stdole.IUnknown _queryForStatus;
        /// <summary>
        /// The element under the cursor comes as a late-bound COM object, so its type must be
        /// checked at run time.
        /// </summary>
        private readonly stdole.IDispatch _objectAtScreenCoordinates;

        /// <summary>
        /// Starts as false, so no menu is shown unless a handler sets it to true.
        /// </summary>
        private bool _showContextMenu;

        /// <summary>
        /// Initializes a new instance of the NeedShowContextMenuEventArgs class.
        /// </summary>
        public NeedShowContextMenuEventArgs(NativeMethods.ContextMenuKind contextMenuKind,
                                            Point position,
                                            stdole.IUnknown queryForStatus,
                                            stdole.IDispatch objectAtScreenCoordinates)
        {
            _contextMenuKind = contextMenuKind;
            _position = position;
            // All four values are stored without null checks, so handlers must allow for missing
            // COM objects.
            _queryForStatus = queryForStatus;
            _objectAtScreenCoordinates = objectAtScreenCoordinates;
        }

        /// <summary>
        /// Получить или установить флаг необходимости показывать контекстное меню.
        /// </summary>
        /// <value>
        /// Если <see langword="true"/>, то в случае,
        /// когда пользователь вызывает контекстное меню,
        /// будет показываться стандартное меню.
        /// Если <see langword="false"/>, то меню показыть не удастся.
        /// </value>
        public bool ShowContextMenu
        {
            get
            {
                return this._showContextMenu;
            }
            set
            {
                this._showContextMenu = value;
            }
        }

        /// <summary>
        /// Получить тип ситуации когда пользователь вызывает контекстное меню.
        /// </summary>
        public NativeMethods.ContextMenuKind ContextMenuKind
        {
            get
            {
                return this._contextMenuKind;
            }
        }

        /// <summary>
        /// Получить координаты мыши в момент появления контекстного меню.
        /// </summary>
        public Point Position
        {
            get
            {
                return this._position;
            }
        }


        /// <summary>
        /// Получить команду,
        /// с помощью которой можно узнать состояние идущей загрузки
        /// страницы и состояние навигации по страницам.
        /// </summary>
        public stdole.IUnknown QueryForStatus
        {
            get
            {
                return this._queryForStatus;
            }
        }

        /// <summary>
        /// Получить объект,
        /// расположенный под координатами <see cref="Position"/>
        /// </summary>
        public stdole.IDispatch ObjectAtScreenCoordinates
        {
            get
            {
                return this._objectAtScreenCoordinates;
            }
        }
    }
}
