/*
 * Supplies the app's text fonts. Each property builds a Font from a per-role size constant and the
 * shared HelveticaNeue face, or its bold variant for TitleBoldFont. Changing a constant resizes
 * every view that reads that property.
 */
using Cirrious.CrossCore.UI;

namespace MelleRio.Core
{
    public class FontAppearanceService : IFontAppearanceService
    {
        private const string FontFace = "HelveticaNeue";
        /// <summary>
        /// Face names are passed as plain strings to Font; only TitleBoldFont uses the bold one.
        /// </summary>
        private const string FontFaceBold = "HelveticaNeue-Bold";

        /// <summary>
        /// Several roles share a size but keep separate constants, so one role can be resized
        /// alone. For example, title, subtitle and list detail are all 16.
        /// </summary>
        private const float TitleFontSize = 16;
        private const float TitleNavigationBarFontSize = 16;
        private const float SubtitleFontSize = 16;
        /// <summary>
        /// Subtitles are 16 in content but 13 in the navigation bar, while titles stay 16 in both
        /// places.
        /// </summary>
        private const float SubtitleNavigationBarFontSize = 13;
        private const float ParagraphFontSize = 13;
        private const float HintFontSize = 13;
        private const float GridTitleFontSize = 18;
        private const float GridSubtitleFontSize = 12;
        private const float GroupedListHeaderFontSize = 13;
        private const float ListItemDetailFontSize = 16;
        private const float SwitchFontSize = 18;
        private const float EventCountFontSize = 13;

        public FontAppearanceService()
        {
        }

        /// <summary>
        /// A new Font instance is created on each access rather than cached.
        /// </summary>
        public Font TitleFont
        {
            get { return new Font(TitleFontSize, FontFace); }
        }

        public Font TitleBoldFont
        {
            get { return new Font(TitleFontSize, FontFaceBold); }
        }

        public Font TitleNavigationBarFont
        {
            get { return new Font(TitleNavigationBarFontSize, FontFace); }
        }

        public Font SubtitleFont
        {
            get { return new Font(SubtitleFontSize, FontFace); }          
        }

        public Font SubtitleNavigationBarFont
        {
            get { return new Font(SubtitleNavigationBarFontSize, FontFace); }          
        }

        public Font ParagraphFont
        {
            get { return new Font(ParagraphFontSize, FontFace); }
        }

        public Font HintFont
        {
            get { return new Font(HintFontSize, FontFace); }
        }

        public Font GridTitleFont
        {
            get { return new Font(GridTitleFontSize, FontFace); }
        }

        public Font GridSubtitleFont
        {
            get { return new Font(GridSubtitleFontSize, FontFace); }
        }

        public Font GroupedListHeaderFont
        {
            get { return new Font(GroupedListHeaderFontSize, FontFace); }
        }

        public Font ListItemDetailFont
        {
            get { return new Font(ListItemDetailFontSize, FontFace); }
        }
			
        public Font SwitchFont
        {
            get { return new Font(SwitchFontSize, FontFace); }
        }

        public Font EventCountFont
        {
            get { return new Font(EventCountFontSize, FontFace); }
        }
    }
}
