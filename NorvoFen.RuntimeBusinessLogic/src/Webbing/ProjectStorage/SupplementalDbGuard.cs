/*
 * Owns a LiteDatabase and disposes it once through the explicitly implemented IDisposable, after
 * which Database is null and further Dispose calls do nothing. Callers dispose it with a using
 * statement or a cast to IDisposable.
 */
using System;
using LiteDB;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

public sealed class SupplementalDbGuard : IDisposable
{
    private bool _disposedValue;

    internal SupplementalDbGuard(LiteDatabase database)
    {
        Database = database;
    }

    public LiteDatabase? Database { get; private set; }

    private void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                Database?.Dispose();
                Database = null;
            }

            _disposedValue = true;
        }
    }

    void IDisposable.Dispose()
    {
        Dispose(true);
    }
}
