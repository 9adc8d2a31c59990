namespace OACTHtmlEditor
{
    /// <summary>
    /// Éditeur HTML des transcriptions, tenu par le Context
    /// </summary>
    public class OACTHtmlEditor
    {
    }
}
