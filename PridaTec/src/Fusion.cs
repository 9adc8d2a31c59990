namespace PridaTec
{
  /// <summary>
  /// Setters raise no PropertyChanged; OrdreF defaults to 0 and the strings to null until assigned.
  /// </summary>
  public class Fusion : BaseModel
  {
    private string _referenceProjetF;
    private string _idJobF;
    private int _ordreF;
    private string _idJobFusion;

    /// <summary>
    /// Gets or sets ReferenceProjetF.
    /// </summary>
    public string ReferenceProjetF
    {
      get { return _referenceProjetF; }
      set { _referenceProjetF = value; }
    }

    /// <summary>
    /// Gets or sets IdJob.
    /// </summary>
    public string IdJob
    {
      get { return _idJobF; }
      set { _idJobF = value; }
    }

    /// <summary>
    /// Gets or sets OrdreF.
    /// </summary>
    public int OrdreF
    {
      get { return _ordreF; }
      set { _ordreF = value; }
    }

    /// <summary>
    /// Gets or sets IdJobFusion.
    /// </summary>
    public string IdJobFusion
    {
      get { return _idJobFusion; }
      set { _idJobFusion = value; }
    }

  }
}
