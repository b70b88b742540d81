namespace MelleRio.Core
{
    /// <summary>
    /// The info screen shown by the login screen's info button where the info list is not a side menu.
    /// </summary>
    public class InfoViewModel : MelleRioViewModel
    {
        /// <summary>
        /// Navigation parameter. The login screen's info button passes true so this screen can
        /// close itself.
        /// </summary>
        public void Init(bool closeableSelf = false)
        {
            CloseableSelf = closeableSelf;
        }

        public bool CloseableSelf { get; private set; }
    }
}
