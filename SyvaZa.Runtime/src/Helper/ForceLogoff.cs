/*
 * Internal enumerations for network resource kind, resource scope, resource display kind, profile
 * loading and login kind. Every member has an explicit numeric value. None is marked [Flags], so
 * each value stands alone rather than being combined.
 */
using JetBrains.Annotations;

namespace SyvaZa.Runtime.Helper {
  #region Public Enumerators

  internal enum ResourceType {
    Any = 0x00000000,
    Disk = 0x00000001,
    Print = 0x00000002,
    Reserved = 0x00000008
  }

  internal enum ResourceScope {
    Connected = 0x00000001,
    GlobalNetwork = 0x00000002,
    Remembered = 0x00000003,
    Recent = 0x00000004,
    Context = 0x00000005
  }

  internal enum ResourceDisplaytype {
    Generic = 0x00000000,
    Domain = 0x00000001,
    Server = 0x00000002,
    Share = 0x00000003,
    File = 0x00000004,
    Group = 0x00000005,
    Network = 0x00000006,
    Root = 0x00000007,
    Shareadmin = 0x00000008,
    Directory = 0x00000009,
    Tree = 0x0000000a,
    Ndscontainer = 0x0000000b
  }

  internal enum ProfileBehaviour {
    DontLoad = 0,
    Load = 1
  }

  internal enum LoginType {
    /// <summary>
    /// [UsedImplicitly] keeps the JetBrains analyzer from reporting these members as unused; Unlock
    /// lacks it.
    /// </summary>
    [UsedImplicitly] NetworkClearText = 8,
    [UsedImplicitly] Interactive = 2,
    [UsedImplicitly] Network = 3,
    [UsedImplicitly] Batch = 4,
    [UsedImplicitly] Service = 5,
    Unlock = 7,
    [UsedImplicitly] NewCredentials = 9
  }

  #endregion
}
