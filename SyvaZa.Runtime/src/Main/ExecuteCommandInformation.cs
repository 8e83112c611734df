using System.Collections.Generic;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to excute a few commands, you can use this object.
    /// </summary>
    public class ExecuteCommandInformation : BaseInformation
    {
        /// <summary>
        /// The commands
        /// </summary>
        public IList<string> Commands { get { return _commands; } }
        /// <summary>
        /// The list is created once and never replaced, so Commands is never null; callers add
        /// commands to it rather than assigning a new list.
        /// </summary>
        private readonly List<string> _commands = new List<string>();
    }
}
