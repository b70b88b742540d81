/*
 * Declares showing an event identified by its alarm id string.
 */
namespace MelleRio.Core
{
	public interface IEventViewModelDispatcherService
	{
		void ShowEventWithAlarmId(string alarmId);
	}
}
