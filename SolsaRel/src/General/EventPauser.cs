namespace SolsaRel.General
{
  public sealed class EventPauser : System.IDisposable
  {
    private readonly IEventPausable _pausable;
    private readonly bool _mustUnpause;

    /// <summary>
    /// Creates an instance which will pause the given object 'pausable'
    /// Instance variable must be disposed. Ignores calls on null object and
    /// handles when user forgets to request unpausing of event.
    /// </summary>
    public EventPauser(IEventPausable pausable, bool pause = true)
    {
      // With pause false, or a null object, disposing changes nothing.
      if (pause)
      {
        _pausable = pausable;
        if (Pausable != null)
        {
          // Only a pauser that found events running turns them back on, so an inner pauser leaves
          // an outer pause in place.
          _mustUnpause = !Pausable.EventsPaused;
          Pausable.EventsPaused = true;
        }
        else
        {
          _mustUnpause = false;
        }
      }
    }

    ~EventPauser()
    {
      System.GC.SuppressFinalize(this);
      doDispose();
    }

    void System.IDisposable.Dispose()
    {
      doDispose();
      System.GC.SuppressFinalize(this);
    }

    private void doDispose()
    {
      if (Pausable != null && _mustUnpause)
      {
        Pausable.EventsPaused = false;
      }
    }

    public IEventPausable Pausable
    {
      get { return _pausable; }
    }
  }
}
