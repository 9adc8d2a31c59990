namespace VELMETRA_Launcher.Classes
{
    /// <summary>
    /// Protection de l'application, construite une fois au lancement
    /// </summary>
    public class COM_Protect
    {
        /// <summary>
        /// The constructor does no work, so building an instance has no side effect.
        /// </summary>
        public COM_Protect()
        {
        }
    }
}
