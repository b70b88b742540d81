/*
 * Declares the read-only Font set for titles, subtitles, paragraphs, hints, grids, grouped-list
 * headers, list details, switches and event counts. Titles and subtitles also have navigation-bar
 * variants.
 */
namespace MelleRio.Core
{
	public interface IFontAppearanceService
	{
		#region Public properties

		Font TitleFont { get; }
		Font TitleBoldFont { get; }
		Font TitleNavigationBarFont { get; }
		Font SubtitleFont { get; }
		Font SubtitleNavigationBarFont { get; }
		Font ParagraphFont { get; }
		Font HintFont { get; }
		Font GridTitleFont { get; }
		Font GridSubtitleFont { get; }
		Font GroupedListHeaderFont { get; }
		Font ListItemDetailFont { get; }
		Font SwitchFont { get; }
		Font EventCountFont { get; }
		#endregion
	}
}
