// Stand-in for the maker's Ralvenor.VoyagerLibrary: shows the wait cursor until disposed.
namespace Ralvenor.VoyagerLibrary.WinForms.Common
{
    using System;
    using System.Windows.Forms;

    public sealed class WaitCursor : IDisposable
    {
        private static readonly TimeSpan MinimalDelay = TimeSpan.FromMilliseconds(300);
        private readonly Control _owner;
        private readonly Cursor _previous;
        private readonly Timer _delay;
        private bool _shown;

        public WaitCursor()
            : this(null, WaitCursorOption.None)
        {
        }

        public WaitCursor(Control owner)
            : this(owner, WaitCursorOption.ForOwningForm)
        {
        }

        public WaitCursor(Control owner, WaitCursorOption option)
        {
            _owner = (option & WaitCursorOption.ForOwningForm) != 0 ? owner?.FindForm() ?? owner : null;
            _previous = _owner != null ? _owner.Cursor : Cursor.Current;
            if ((option & WaitCursorOption.WithMinimalDelay) != 0)
            {
                _delay = new Timer { Interval = (int)MinimalDelay.TotalMilliseconds };
                _delay.Tick += (s, e) => show();
                _delay.Start();
            }
            else
            {
                show();
            }
        }

        private void show()
        {
            _delay?.Stop();
            _shown = true;
            if (_owner != null) _owner.Cursor = Cursors.WaitCursor;
            else Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            _delay?.Dispose();
            if (!_shown) return;
            if (_owner != null) _owner.Cursor = _previous;
            else Cursor.Current = _previous;
        }
    }
}
