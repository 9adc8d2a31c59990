using PridaTec;

namespace VELMETRA_Launcher.ViewModels
{
    /// <summary>
    /// Écran de chargement : le message de l'étape en cours
    /// </summary>
    public class SplashScreenViewModel : BaseModel
    {
        private string _chargement;

        public string Chargement
        {
            get { return _chargement; }
            // Raised on every set, so the screen refreshes even for repeated text.
            set { _chargement = value; OnPropertyChanged("Chargement"); }
        }
    }
}
