/*
 * Keeps one shared GSService for the process. It is built with an empty-string argument on first
 * read, unless a caller assigns one through the setter first.
 */
using GSClientSecurityCommon.GSSecureService;

namespace Syvetix.StandAloneFiler
{
    internal static class GSSubmitterUtils
    {
        private static GSService _gsService;
        public static GSService GSService
        {
            get
            {
                if (_gsService == null)
                {
                     _gsService = new GSService("");
                }
                return _gsService;
            }
            set
            {
                _gsService = value;
            }
        }
    }
}
