/// <summary>
/// Pairs a speaker name string with a phrase's start and end values.
/// </summary>
public struct LocuteurParPhraseXml
{
    public string nomLocuteur;
    public double debutPhrase;
    public double finPhrase;
}
