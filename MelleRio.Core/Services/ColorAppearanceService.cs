/*
 * Exposes the app's named colors as MvxColor properties. Each getter looks its color up by a
 * dotted resource key through NMResources on every access. Nothing is cached, so a changed
 * resource is picked up at the next read. Property names mostly follow the key path, with a few
 * exceptions noted below.
 */
using Cirrious.CrossCore.UI;

using QuasaDex.Resources.Core;

namespace MelleRio.Core
{
    public class ColorAppearanceService : IColorAppearanceService
    {
        /// <summary>
        /// Holds no state; every property goes straight to the static NMResources lookup.
        /// </summary>
        public ColorAppearanceService()
        {
        }

        public MvxColor BackgroundColor
        {
            get { return NMResources.GetColor("BackgroundColor"); }
        }

        /// <summary>
        /// Paired with LoginBackgroundGradientEndColor as the two ends of the login background
        /// gradient, each read from its own key.
        /// </summary>
        public MvxColor LoginBackgroundGradientStartColor
        {
            get { return NMResources.GetColor("Login.BackgroundGradient.StartColor"); }
        }

        public MvxColor LoginBackgroundGradientEndColor
        {
            get { return NMResources.GetColor("Login.BackgroundGradient.EndColor"); }
        }

        public MvxColor ButtonTextColor
        {
            get { return NMResources.GetColor("Button.TextColor"); }
        }
			
        /// <summary>
        /// The key nests three levels: the camera live image view, its default image, then the
        /// background color.
        /// </summary>
        public MvxColor CameraLiveImageViewDefaultImageBackgroundColor
        {
            get { return NMResources.GetColor("CameraLiveImageView.DefaultImage.BackgroundColor"); }
        }

        public MvxColor DividerBackgroundColor
        {
            get { return NMResources.GetColor("Divider.BackgroundColor"); }
        }

        /// <summary>
        /// Uses a separate key with a .White suffix under the divider key, looked up independently
        /// of DividerBackgroundColor.
        /// </summary>
        public MvxColor DividerBackgroundColorWhite
        {
            get { return NMResources.GetColor("Divider.BackgroundColor.White"); }
        }

        public MvxColor BadgeBackgroundColor
        {
            get { return NMResources.GetColor("Badge.BackgroundColor"); }
        }

        /// <summary>
        /// Reads the same Text.TextColor.White key as TextTextColorWhite, so changing that resource
        /// recolors badge text too.
        /// </summary>
        public MvxColor BadgeTextColor
        {
            get { return NMResources.GetColor("Text.TextColor.White"); }
        }

        public MvxColor FullscreenBackgroundColor
        {
            get { return NMResources.GetColor("Fullscreen.BackgroundColor"); }
        }
			
        public MvxColor GroupedListBackgroundColor
        {
            get { return NMResources.GetColor("GroupedList.BackgroundColor"); }
        }

        public MvxColor GroupedListHeaderBackgroundColor
        {
            get { return NMResources.GetColor("GroupedList.Header.BackgroundColor"); }
        }

        public MvxColor GroupedListHeaderTextColor
        {
            get { return NMResources.GetColor("GroupedList.Header.TextColor"); }
        }

        public MvxColor ListItemBackgroundColor
        {
            get { return NMResources.GetColor("ListItem.BackgroundColor"); }
        }

        /// <summary>
        /// The .Selected keys here and below hold the highlighted-state counterpart of each list
        /// item color. They are read separately from the normal-state key.
        /// </summary>
        public MvxColor ListItemBackgroundColorSelected
        {
            get { return NMResources.GetColor("ListItem.BackgroundColor.Selected"); }
        }

        /// <summary>
        /// Filter color applied over list item icons, with its selected-state variant in the next
        /// property.
        /// </summary>
        public MvxColor ListItemIconFilterColor
        {
            get { return NMResources.GetColor("ListItem.Icon.FilterColor"); }
        }

        public MvxColor ListItemIconFilterColorSelected
        {
            get { return NMResources.GetColor("ListItem.Icon.FilterColor.Selected"); }
        }

        public MvxColor ListItemDetailTextTextColor
        {
            get { return NMResources.GetColor("ListItem.DetailText.TextColor"); }
        }

        public MvxColor ListItemDetailTextTextColorSelected
        {
            get { return NMResources.GetColor("ListItem.DetailText.TextColor.Selected"); }
        }
        public MvxColor OverlayBackgroundColor
        {
            get { return NMResources.GetColor("Overlay.BackgroundColor"); }
        }
        public MvxColor SwitchTextColor
        {
            get { return NMResources.GetColor("Switch.TextColor"); }
        }
			
        public MvxColor TextTextColor
        {
            get { return NMResources.GetColor("Text.TextColor"); }
        }

        public MvxColor TextTextColorBlue
        {
            get { return NMResources.GetColor("Text.TextColor.Blue"); }
        }

        public MvxColor TextTextColorGray
        {
            get { return NMResources.GetColor("Text.TextColor.Gray"); }
        }

        /// <summary>
        /// Shares its key with BadgeTextColor.
        /// </summary>
        public MvxColor TextTextColorWhite
        {
            get { return NMResources.GetColor("Text.TextColor.White"); }
        }

        public MvxColor TextHintBackgroundColorGray
        {
            get { return NMResources.GetColor("Text.Hint.BackgroundColor.Gray"); }
        }

        public MvxColor TextTitleTextColor
        {
            get { return NMResources.GetColor("Text.Title.TextColor"); }
        }

        /// <summary>
        /// Selected-state title color, from its own .Selected key.
        /// </summary>
        public MvxColor TextTitleTextColorSelected
        {
            get { return NMResources.GetColor("Text.Title.TextColor.Selected"); }
        }

        public MvxColor VideoPlayerBackgroundColor
        {
            get { return NMResources.GetColor("VideoPlayer.BackgroundColor"); }
        }
    }
}
