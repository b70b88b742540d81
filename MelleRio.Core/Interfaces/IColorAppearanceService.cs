/*
 * Declares the read-only palette of MvxColor values the core exposes to platform views. It is
 * grouped by element: general and fullscreen backgrounds, the login gradient, buttons, dividers,
 * badges, grouped lists, list items, overlays, switches, text, hints and the video player.
 */
using Cirrious.CrossCore.UI;

namespace MelleRio.Core
{
	public interface IColorAppearanceService
	{
		#region Public properties

		MvxColor BackgroundColor { get; }

		/// <summary>
		/// The start and end colors are separate properties and together describe one gradient.
		/// </summary>
		MvxColor LoginBackgroundGradientStartColor { get; }
		MvxColor LoginBackgroundGradientEndColor { get; }

		MvxColor ButtonTextColor { get; }

		MvxColor CameraLiveImageViewDefaultImageBackgroundColor { get; }

		MvxColor DividerBackgroundColor { get; }
		MvxColor DividerBackgroundColorWhite { get; }

		MvxColor BadgeBackgroundColor { get; }
		MvxColor BadgeTextColor { get; }

		MvxColor FullscreenBackgroundColor { get; }
		MvxColor GroupedListBackgroundColor { get; }
		MvxColor GroupedListHeaderBackgroundColor { get; }
		MvxColor GroupedListHeaderTextColor { get; }

		MvxColor ListItemBackgroundColor { get; }
		/// <summary>
		/// List-item background, icon filter and detail text colors each come in a plain and a
		/// Selected variant.
		/// </summary>
		MvxColor ListItemBackgroundColorSelected { get; }

		MvxColor ListItemIconFilterColor { get; }
		MvxColor ListItemIconFilterColorSelected { get; }

		MvxColor ListItemDetailTextTextColor { get; }
		MvxColor ListItemDetailTextTextColorSelected { get; }

		MvxColor OverlayBackgroundColor { get; }

		MvxColor SwitchTextColor { get; }

		/// <summary>
		/// Text color has a default plus fixed blue, gray and white variants.
		/// </summary>
		MvxColor TextTextColor { get; }
		MvxColor TextTextColorBlue { get; }
		MvxColor TextTextColorGray { get; }
		MvxColor TextTextColorWhite { get; }

		MvxColor TextHintBackgroundColorGray { get; }

		MvxColor TextTitleTextColor { get; }
		MvxColor TextTitleTextColorSelected { get; }

		MvxColor VideoPlayerBackgroundColor { get; }
		#endregion
	}
}
