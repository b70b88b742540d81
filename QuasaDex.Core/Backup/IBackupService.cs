/*
 * Marks a file as excluded from, or included in, backup.
 */
namespace QuasaDex.Core.Backup
{
	public interface IBackupService
	{
		void SetSkipBackupAttribute(string filename, bool skipBackup);
	}
}
