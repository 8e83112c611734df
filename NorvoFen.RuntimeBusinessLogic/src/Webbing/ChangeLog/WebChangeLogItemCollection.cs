/*
 * A plain list of change-log items, returned by WebChangeLogManager when it reads the log.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ChangeLog
{
    public class WebChangeLogItemCollection : List<WebChangeLogItem>
    {
        public WebChangeLogItemCollection() { }
        public WebChangeLogItemCollection(int capacity) : base(capacity) { }
    }
}
