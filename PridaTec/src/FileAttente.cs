namespace PridaTec
{
  /// <summary>
  /// Setters raise no PropertyChanged, and both strings stay null until assigned.
  /// </summary>
  public class FileAttente : BaseModel
  {
    private string _nomFA;
    private string _referenceProjetFA;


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



  }
}
