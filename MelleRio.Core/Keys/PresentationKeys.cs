/*
 * Holds one presentation key constant whose value equals its own name.
 */
namespace MelleRio.Core
{
	public static class PresentationKeys
	{
		public const string ChangeTabPresentationKey = "ChangeTabPresentationKey";
	}
}
