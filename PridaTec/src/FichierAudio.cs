namespace PridaTec
{
  /// <summary>
  /// Liste des avancements possibles dans le traitement d'un fichier audio.
  /// </summary>
  public enum AvancementFichierAudio
  {
    /// <summary>
    /// The explicit 0 fixes the numbering, and each later member takes the next integer. Inserting
    /// or reordering members changes the number of every stage after that point, so any stage
    /// already stored as a number would read back as a different stage.
    /// </summary>
    TransferFTPEnAttente = 0,
    TransfertFTPEnCours,
    TransfertFTPEnPause,
    TransfertFTPTerminé,
    TranscriptionEnCours,
    TranscriptionTerminee,
    CreationFusion,
    TransfertFTPAnnulé,
    Maintenance,
    EnIdentification
  }

  /// <summary>
  /// One audio track of a project. A track whose NumeroPiste equals PISTE_VIRTUELLE is the one that
  /// Projet.FusionFile returns.
  /// </summary>
  public class FichierAudio : BaseModel
  {
    private string _referenceFA;
    private string _referenceProjetFA;
    private string _nomFA;
    private AvancementFichierAudio _avancementFA;
    private string _idJobFA;
    private float _niveauVolumeFA;
    private bool _traitementAnnuleFA;
    private bool _traitementEnErreurFA;
    private bool _hautParleurFA;
    private bool _soloFA;
    /// <summary>
    /// This defaults to 0, not PISTE_VIRTUELLE, so a new file is never taken as the fusion file
    /// until this is set to -1.
    /// </summary>
    private int _numeroPiste;

    private bool _inclureBondeSon;

    
    private string _fichierOriginal;
    /// <summary>
    /// Constructeur par défaut de FichierAudio.
    /// </summary>
    public FichierAudio()
    {
      SoloFA = false;
      // The speaker flag starts on and solo starts off. Code that builds tracks without this
      // constructor gets false for both.
      HautParleurFA = true; //Par défaut on permet de mettre à l'image.
    }

    /// <summary>
    /// Gets or sets ReferenceFA.
    /// </summary>
    public string ReferenceFA
    {
      get { return _referenceFA; }
      set { _referenceFA = value; }
    }

    /// <summary>
    /// Gets or sets La Nom.
    /// </summary>
    public string NomFA
    {
      get { return _nomFA; }
      set { _nomFA = value; }
    }


    /// <summary>
    /// Gets or sets ReferenceProjetFA.
    /// </summary>
    public string ReferenceProjetFA
    {
      get { return _referenceProjetFA; }
      set { _referenceProjetFA = value; }
    }

    public string FichierOriginal
    {
        get { return _fichierOriginal; }
        set { _fichierOriginal = value; }
    }

    /// <summary>
    /// Gets or sets L'état d'avancement du fichier.
    /// </summary>
    public AvancementFichierAudio AvancementFA
    {
      get { return _avancementFA; }
      set { _avancementFA = value; }
    }

    /// <summary>
    /// Gets or sets IdJob.
    /// </summary>
    public string IdJobFA
    {
      get { return _idJobFA; }
      set { _idJobFA = value; }
    }

    /// <summary>
    /// Gets or sets NiveauVolume.
    /// </summary>
    public float NiveauVolumeFA
    {
      get { return _niveauVolumeFA; }
      set { _niveauVolumeFA = value; }
    }

    /// <summary>
    /// Gets or sets TraitementEnErreur.
    /// </summary>
    public bool TraitementEnErreur
    {
      get { return _traitementEnErreurFA; }
      set { _traitementEnErreurFA = value; }
    }

    /// <summary>
    /// Gets or sets TraitementAnnule.
    /// </summary>
    public bool TraitementAnnule
    {
      get { return _traitementAnnuleFA; }
      set { _traitementAnnuleFA = value; }
    }

    /// <summary>
    /// Gets or sets HautParleur.
    /// </summary>
    public bool HautParleurFA
    {
      get { return _hautParleurFA; }
      set { _hautParleurFA = value; }
    }

    /// <summary>
    /// Gets or sets NumeroPiste.
    /// </summary>
    public int NumeroPiste
    {
      get { return _numeroPiste; }
      set { _numeroPiste = value; }
    }



    /// <summary>
    /// Gets or sets InclureBondeSon.
    /// </summary>
    public bool InclureBondeSon
    {
      get { return _inclureBondeSon; }
      set { _inclureBondeSon = value; }
    }

    /// <summary>
    /// Gets or sets SoloFA.
    /// </summary>
    public bool SoloFA
    {
      get { return _soloFA; }
      set { _soloFA = value; }
    }

    /// <summary>
    /// -1 can never be a real track number. Projet.FusionFile returns the first file carrying it,
    /// so a second file with -1 is never seen there.
    /// </summary>
    public static int PISTE_VIRTUELLE = -1;
  }
}
