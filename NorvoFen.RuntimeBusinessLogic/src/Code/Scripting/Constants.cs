namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
  /// <summary>
  ///  Flags that are used to specify which components of a named item are to be retrieved through the GetItemInfo method.
  /// </summary>
  [System.FlagsAttribute()]
  public enum SCRIPTINFOFLAGS : uint
  {
    /// <summary>
    /// These are bit flags. Each one selects one component to be returned, and they can be
    /// combined.
    /// </summary>
    SCRIPTINFO_IUNKNOWN = 1,
    SCRIPTINFO_ITYPEINFO = 2,
    /// <summary>
    /// This equals IUNKNOWN | ITYPEINFO (1 | 2 = 3), so it asks for both components. Keep it equal
    /// to the union if another flag is added.
    /// </summary>
    SCRIPTINFO_ALL_FLAGS = 3,
  }

  /// <summary>
  /// Flags that hosts use to specify options for scripting and define behavior that affects other scriptlets.
  /// These flags but the last two are used in conjunction with AddNamedItem and AddTypeLib.
  /// Often, scripting engines are maintained outside of process (in dlls). Because engines can also be used
  /// to maintain code about the current item (when a script is editing itself), scripting engines are commonly
  /// designed to run in multiple threads. When a scripting engine is in a child thread but needs to perform a
  /// synchronous task, for example to interact with the user through displaying a MessageBox a dialog box, then that
  /// engine is liable to deadlock if the host is still processing its own thread (for example, waiting
  /// synchronously for compilation to complete). By specifying the SCRIPTITEM_NOCODE flag, the host informs
  /// the scripting engine that it will not be running its own code until the thread is ready for the
  /// engine to return. This flag eliminates the need for a scripting engine to make a secondary
  /// nested call to ensure that the host is idle and avoids the danger of the host deadlocking
  /// when it is waiting for synchronous execution to complete. Scripting engines that run as threads
  /// within the host can generally ignore this flag.
  /// </summary>
  [System.FlagsAttribute()]
  public enum SCRIPTITEMFLAGS : uint
  {
    /// <summary>
    /// If this flag is present, the item name will be added to the script global name space.
    /// </summary>
    SCRIPTITEM_ISVISIBLE = 0x00000002,
    /// <summary>
    /// If this flag is present, the item will be scanned for connection points. 
    /// An implicit :: qualifier will trigger the connection to a source and automatically subscribe
    /// to the default source event interface and sink those events. Event subscription is supported
    /// only on connection points defined in COM type information. Connection points defined using 
    /// IProvideClassInfo2 are not processed at this time.
    /// </summary>
    SCRIPTITEM_ISSOURCE = 0x00000004,
    /// <summary>
    /// This flag adds the IDispatch of the item to the chain of objects searched when the engine must
    /// resolve a name at global scope. The global scope normally consists of the Global object
    /// (which implements ECMA 262 methods) and the object for the host. If objects are marked with
    /// SCRIPTITEM_GLOBALMEMBERS, they will also be part of the global scope and, if not marked with
    /// SCRIPTITEM_ISVISIBLE, they will not be named any other way in the script namespace.
    /// </summary>
    SCRIPTITEM_GLOBALMEMBERS = 0x00000008,
    /// <summary>
    /// Identifies code items added through ParseScriptText that must be kept (for example, added to the global
    /// scope) after the call is finished.
    /// </summary>
    SCRIPTITEM_ISPERSISTENT = 0x00000040,
    /// <summary>
    /// Instructs language engines to compile the specified item source code. You should specify this flag only
    /// for item names that correspond to source code, not object names.
    /// </summary>
    SCRIPTITEM_CODEONLY = 0x00000200,
    /// <summary>
    /// Instructs engines that the script source will not execute or request information about its items
    /// (IDispatch::Invoke, GetItemInfo, etc.) until the current thread is not busy and the handler returns.
    /// When this flag is not present, scripting engines make a secondary thread request to make sure the
    /// thread is not busy before performing synchronous activities about that item or using that item's
    /// name on program callbacks.
    /// </summary>
    SCRIPTITEM_NOCODE = 0x00000400,
    /// <summary>
    /// This is the union of every flag above: 0x2 | 0x4 | 0x8 | 0x40 | 0x200 | 0x400 = 0x64E. Any
    /// flag added to the enum must also be added here, or masks built from ALL_FLAGS will silently
    /// strip it. Bit 0x1 is never used.
    /// </summary>
    SCRIPTITEM_ALL_FLAGS = SCRIPTITEM_ISVISIBLE | SCRIPTITEM_ISSOURCE | SCRIPTITEM_GLOBALMEMBERS | SCRIPTITEM_ISPERSISTENT | SCRIPTITEM_CODEONLY | SCRIPTITEM_NOCODE,
  }

  /// <summary>
  /// SCRIPTSTATE_UNINITIALIZED The scripting engine is newly instantiated, no operations are defined.
  /// SCRIPTSTATE_INITIALIZED The scripting engine transitions to the initialized state only from the uninitialized state, using the InitNew or SetScriptSite method. The engine is ready to process ParseScriptText calls but it cannot run scripts.
  /// SCRIPTSTATE_STARTED In the started state, the engine is able to atomically run scripts. The script site can call ParseScriptText to add code and if the SCRIPTTEXT_ISPERSISTENT flag is set, the code will contribute to the overall script namespace. If the SCRIPTITEM_GLOBALMEMBERS or SCRIPTITEM_ISSOURCE flag is set, the engine queries the internal code for any supported interfaces and enumerates connection points, respectively. Finally, the engine makes the parsed script text active, evaluating statements at global scope and calling functions marked as "automation entry points" if they are defined as properties or methods of an unnamed item. The application queries for SCRIPT_E_BLOCKFINISHED to determine whether the statements were evaluated to completion.
  /// SCRIPTSTATE_CONNECTED The engine is attached to the host through the IActiveScriptSite interface and is known to be in a valid state. The application can query GetScriptDispatch to interact with the scripting engine, calling methods and properties named at global scope within the language. Debug implementations of engines will respond to the SetScriptState method to stop the running script, which transitions the state from connected to initialized.
  /// SCRIPTSTATE_DISCONNECTED The engine has encountered an unrecoverable error and can no longer perform useful work until it is closed. If the application wants to continue scripting, it can reinitialize the engine using InitNew. The site is no longer attached (there is no outstanding reference count from the engine to the IActiveScriptSite interface) so the engine cannot access any properties or methods outside of the script engine.
  /// SCRIPTSTATE_CLOSED The engine has completely finished execution and can no longer accept ParseScriptText or SetScriptState calls. The engine releases all references to the script site. The application releases the engine. The engine can still be reinitialized using InitNew if desired.
  /// When all defined members are processed in a document script (JScript), the engine transitions to connected state if the document is still busy (because other script threads are running). If no threads are running, the engine goes to the closed state.
  /// </summary>
  public enum SCRIPTSTATE : uint
  {
    /// <summary>
    /// Values follow the Windows Active Scripting definitions, not the order of the lifecycle:
    /// INITIALIZED is 5 even though an engine reaches it before STARTED (1). Never renumber these
    /// to look sequential, and never compare states with &lt; or &gt; to ask whether an engine is
    /// "further along", because the numbers are passed to and returned from the engine as raw
    /// uints.
    /// </summary>
    SCRIPTSTATE_UNINITIALIZED = 0,
    SCRIPTSTATE_INITIALIZED = 5,
    SCRIPTSTATE_STARTED = 1,
    SCRIPTSTATE_CONNECTED = 2,
    SCRIPTSTATE_DISCONNECTED = 3,
    SCRIPTSTATE_CLOSED = 4,
  }

  /// <summary>
  /// The underlying type is uint to match the unsigned DWORD used by the engine interfaces. With a
  /// signed type these three values would not fit as positive constants.
  /// </summary>
  public enum SCRIPTTHREADID : uint
  {
    /// <summary>
    /// These are reserved sentinel values at the top of the uint range, so they cannot collide with
    /// real thread ids. CURRENT is 0xFFFFFFFD, which is uint.MaxValue - 2. A real thread id can be
    /// passed in their place, and such an id is not a member of this enum.
    /// </summary>
    SCRIPTTHREADID_CURRENT = 0xFFFFFFFD,
    SCRIPTTHREADID_BASE = 0xFFFFFFFE,
    SCRIPTTHREADID_ALL = 0xFFFFFFFF,
  }

  /// <summary>
  /// SCRIPTTHREADSTATE_NOTINSCRIPT: The thread is not running the engine.
  /// SCRIPTTHREADSTATE_RUNNING: The thread is running the engine.
  /// </summary>
  public enum SCRIPTTHREADSTATE : uint
  {
    /// <summary>
    /// The engine reports these values, so they must stay 0 and 1 to match what it returns.
    /// </summary>
    SCRIPTTHREADSTATE_NOTINSCRIPT = 0,
    SCRIPTTHREADSTATE_RUNNING = 1,
  }
}
