/*
 * A named setting with a string value, a display name and a category, ready for binding. Both
 * constructors go through _Init, so Category always starts as System. Value and DisplayName raise
 * PropertyChanged when set, but Key and Category do not. The nested enums list the known setting
 * names, application settings and categories.
 */
using System.ComponentModel;

namespace PridaTec
{
  public class Parameter : BaseModel
  {
    private string _Value;
    private string _DisplayName;

    public Parameter()
    {
      _Init(null, null);
    }

    public Parameter(string KeyName, string ValueAssigned)
    {
      _Init(KeyName, ValueAssigned);
    }

    /// <summary>
    /// Key and Value may both be null here, as with the parameterless constructor. Assigning Value
    /// runs its setter, but no listener can be attached yet during construction.
    /// </summary>
    private void _Init(string KeyName, string ValueAssigned)
    {
      Key = KeyName;
      Value = ValueAssigned;
      Category = ParameterCategories.System;
    }

    public enum ParameterNames
    {
      ScoreCorrect,
      ScoreIncorrect,
      ActiverPauseAuto,
      ActiverSecuriteAuto,
      MinWidth,
      MinHeight,
      AdresseMailPrincipale,
      AdresseMailSecondaire,
      NbSeconceAvanceRapide,
      NbSeconceRetourRapide,
      DbVersion,
      HighScoreColor,
      MediumScoreColor,
      LowScoreColor,
      ReadTextForeColor,
      ReadTextBackgroundColor,
      AddedTextForeColor,
      AddedTextBackgroundColor,
      OnMouseOverColor,
      CorrectedTextColor,
      NbSecondeAvantLectureBoucle,
      NbSecondeApresLectureBoucle,
      TimerSaves,
      LoopingBackgroundColor,
      SecurityPassword
    }

    public enum ApplicationParameters
    {
      ApplicationFilesPath,
      URLServerUpdate,
      URLServiceLicence,
      Cle_Licence
    }

    /// <summary>
    /// Category is not given through either constructor, so any category other than System must be
    /// set after construction.
    /// </summary>
    public enum ParameterCategories
    {
      System,
      ValueParameters,
      BooleanParameters,
      Shortcut,
      Color,
      Editor
    }

    public string Key { get; set; }

    public string Value
    {
      get { return _Value; }
      set { _Value = value; OnPropertyChanged("Value"); }
    }

    public string DisplayName
    {
      get { return _DisplayName; }
      set { _DisplayName = value; OnPropertyChanged("DisplayName"); }
    }

    public ParameterCategories Category { get; set; }


  }
}
