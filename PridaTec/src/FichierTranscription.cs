namespace PridaTec
{
  /// <summary>
  /// TranscriptionEnCours is 0, so a new FichierTranscription starts in that state by default.
  /// </summary>
  public enum AvancementFichierTranscription
  {
    TranscriptionEnCours = 0,
    TranscriptionTerminee,
  }


  /// <summary>
  /// Setters raise no PropertyChanged despite the BaseModel base, so bindings are not refreshed on
  /// change.
  /// </summary>
  public class FichierTranscription : BaseModel
  {
    private string _referenceProjetFT;
    private string _nomFT;
    private string _idJobFT;
    private bool _finalFT;
    private AvancementFichierTranscription _avancementFT;

    /// <summary>
    /// Gets or sets ReferenceProjetFT.
    /// </summary>
    public string ReferenceProjetFT
    {
      get { return _referenceProjetFT; }
      set { _referenceProjetFT = value; }
    }

    public string NomFT
    {
      get { return _nomFT; }
      set { _nomFT = value; }
    }

    /// <summary>
    /// Gets or sets IdJob.
    /// </summary>
    public string IdJob
    {
      get { return _idJobFT; }
      set { _idJobFT = value; }
    }

    /// <summary>
    /// Gets or sets FinalFT.
    /// </summary>
    public bool FinalFT
    {
      get { return _finalFT; }
      set { _finalFT = value; }
    }

    /// <summary>
    /// Gets or sets AvancementFT.
    /// </summary>
    public AvancementFichierTranscription AvancementFT
    {
      get { return _avancementFT; }
      set { _avancementFT = value; }
    }



  }
}
