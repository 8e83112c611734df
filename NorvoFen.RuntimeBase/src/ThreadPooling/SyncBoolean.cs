/*
 * Thread-safe boolean held as a long of 0 or 1 and touched only through Interlocked, so reads and
 * writes stay atomic even in 32-bit processes; the default is false.
 */
using System.Threading;
namespace NorvoFen.RuntimeBase.ThreadPooling
{
    public class SyncBoolean
    {
        public SyncBoolean()
        {
        }
        public SyncBoolean(bool initialValue)
        {
            SetValue(initialValue);
        }
        public void SetValue(bool value)
        {
            Interlocked.Exchange(ref _value, value ? 1 : 0);
        }
        public bool GetValue()
        {
            return Interlocked.Read(ref _value) != 0;
        }
        private long _value;
    }
}
