/*
 * Adapts a WantCancelDelegate to IAsynchronousCancel through an explicit implementation; a null
 * delegate means cancellation is never requested.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
namespace NorvoFen.RuntimeBase.ThreadPooling
{
    public class AsynchronousCancelWrapper : IAsynchronousCancel
    {
        public AsynchronousCancelWrapper(WantCancelDelegate cd)
        {
            df = cd;
        }
        private WantCancelDelegate df;
        bool IAsynchronousCancel.WantCancel
        {
            get
            {
                return df != null && df();
            }
        }
    }
}
