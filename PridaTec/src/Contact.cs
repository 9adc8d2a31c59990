namespace PridaTec
{
  /// <summary>
  /// Its auto-properties raise no PropertyChanged, so bound views see no edits.
  /// </summary>
  public class Contact : BaseModel
  {

    public Contact()
      : base()
    {
    }

    /// <summary>
    /// Gets or sets CodeContact.
    /// </summary>
    public string CodeContact
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets La <see cref="Nom"/>.
    /// </summary>
    public string Nom
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets La <see cref="Prenom"/>.
    /// </summary>
    public string Prenom
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets La <see cref="PosteTravail"/>.
    /// </summary>
    public string PosteTravail
    {
      get;
      set;
    }


  }
}
