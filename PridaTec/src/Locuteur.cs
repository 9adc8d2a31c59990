/*
 * A speaker of a project. It holds a name, first name, civility and function, plus flags and names
 * that link it to the SRAP and the XML. NomPrenomL builds the display name from these fields, and
 * isNamed uses it to filter, which Projet.NamedLocuteurs relies on. The nested Convert class maps
 * Civilites to text and back. Unknown text maps to Monsieur, so that conversion never fails.
 */
using System;

namespace PridaTec
{
  public class Locuteur : BaseModel
  {
    public const string NEW = "Nouveau";

    private string _nomL;
    private string _prenomL;
    private Civilites _civiliteL;
    private string _fonctionL;
    private int _nombreIntervention;
    private string _referenceProjetL;
    private bool _estLocuteurSrap;
    private string _nomOriginelSrap;
    private string _nomAffecteSrap;

    private bool _estDansXML; //Utilisé pour le saptranscriber

    /// <summary>
    /// Name fields start as "" rather than null, because isNamed and NomPrenomL test against "" to
    /// tell an unnamed speaker apart.
    /// </summary>
    public Locuteur()
      : base()
    {
      CiviliteL = Civilites.Monsieur;
      FonctionL = ""; // Fonction laiisée vide
      NomL = "";
      PrenomL = "";

      ReferenceProjetL = "-1"; //inutile

      NombreIntervention = 0;
      EstLocuteurSrap = false;
      _estDansXML = false;
    }

    public enum Civilites
    {
      Madame,
      Mademoiselle,
      Monsieur
    }

    /// <summary>
    /// True unless the speaker comes from the XML with both NomL and PrenomL empty. For example,
    /// EstDansXML true with both names "" gives false, while any speaker not from the XML counts as
    /// named.
    /// </summary>
    public bool isNamed { // isole les locuteurs qui ne sont pas SRAP, mais non nommés

      get
      {
        return (EstDansXML == false || _nomL != "" || _prenomL != ""); 
      }
    }

    public string NomL
    {
      get { return _nomL; }
      // Raises the change for NomPrenomL, not NomL, since bindings show the combined name that
      // depends on this field. PrenomL does the same.
      set { _nomL = value; OnPropertyChanged("NomPrenomL"); }
    }

    public string PrenomL
    {
      get { return _prenomL; }
      set { _prenomL = value; OnPropertyChanged("NomPrenomL"); }
    }

    public Civilites CiviliteL
    {
      get { return _civiliteL; }
      set { _civiliteL = value; }
    }

    public string FonctionL
    {
      get { return _fonctionL; }
      set { _fonctionL = value; }
    }

    public int NombreIntervention
    {
      get { return _nombreIntervention; }
      set { _nombreIntervention = value; }
    }

    public string ReferenceProjetL
    {
      get { return _referenceProjetL; }
      set { _referenceProjetL = value; }
    }

    //ATTETNION, PAS SEUELMENT DES PRORPIETES
    public string NomPrenomL
    {
      // Precedence: a non-empty FonctionL wins; if both names are empty, NomAffecteSrap is shown;
      // otherwise the result is the name, then a space, then the first name. For example, NomL
      // "Dupont" and PrenomL "Jean" give "Dupont Jean".
      get
      {
        if (FonctionL != "")
        {
          return FonctionL;
        }
        else if (_nomL == "" && _prenomL == "")
          return _nomAffecteSrap;
        else
          return _nomL + " " + _prenomL;
      }
    }



    public bool EstLocuteurSrap
    {
      get { return _estLocuteurSrap; }
      set { _estLocuteurSrap = value; }
    }

    public bool EstDansXML
    {
        get { return _estDansXML; }
        set { _estDansXML = value; }
    }

    public string NomOriginelSrap
    {
      get { return _nomOriginelSrap; }
      set { _nomOriginelSrap = value; }
    }

    //Nom utilisé dans le SRAP. Il peut être différent du nom d'origine après certaines manip sur les labels d'un transcriptionlabels
    // Exemple Supprimer le X pour' M_Name' ou 'Mme_Name'
    public string NomAffecteSrap
    {
      get { return _nomAffecteSrap; }
      set { _nomAffecteSrap = value; }
    }

    /// <summary>
    /// Inside Locuteur this nested class hides System.Convert, so calls there to Convert resolve to
    /// these two methods.
    /// </summary>
    public static class Convert
    {
      public static string ToString(Civilites Civilite)
      {
        switch (Civilite)
        {
          case Civilites.Madame:
            return Civilites.Madame.ToString();
          case Civilites.Mademoiselle:
            return Civilites.Mademoiselle.ToString();
          case Civilites.Monsieur:
            return Civilites.Monsieur.ToString();
          default:
            // Only reached for a value cast from an integer outside the three defined civilities.
            throw new Exception("Civilité non gérée par le système");
        }
      }

      /// <summary>
      /// Exact, case-sensitive match against the enum member names. Any other text, including null,
      /// falls back to Monsieur, which is also the constructor's default.
      /// </summary>
      public static Civilites ToCivilite(string Civilite)
      {
        if (Civilite == Civilites.Madame.ToString())
        {
          return Civilites.Madame;
        }
        else if (Civilite == Civilites.Mademoiselle.ToString())
        {
          return Civilites.Mademoiselle;
        }
        else if (Civilite == Civilites.Monsieur.ToString())
        {
          return Civilites.Monsieur;
        }
        else
        {
          return Civilites.Monsieur;
        }
      }

    }

  }
}
