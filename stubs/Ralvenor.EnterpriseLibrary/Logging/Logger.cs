// Stand-in for the maker's Ralvenor.EnterpriseLibrary (Logger): the central log under its other name.
namespace Ralvenor.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        public static LogCentral Current
        {
            get { return LogCentral.Current; }
        }
    }
}
