using QuasaDex.Core.Backup;

namespace MelleRio.UI.Droid
{
    /// <summary>
    /// Backup service that does nothing.
    /// </summary>
    public class NoOpBackupService : IBackupService
    {
        /// <summary>
        /// Ignores both arguments, so no file's backup flag is ever changed.
        /// </summary>
        public void SetSkipBackupAttribute(string filename, bool skipBackup)
        {
            ;
        }
    }
}
