/*
 * Audio file list that adds a lookup by name: Contains(string) returns true at the first item
 * whose NomFA equals the given name exactly, case-sensitively.
 */
using System.Collections.Generic;

namespace PridaTec
{
  public class AudioFiles : List<FichierAudio>
  {
    public bool Contains(string AudioFilename)
    {
      bool retVal = false;
      foreach (FichierAudio currentAudioFile in this)
        if (currentAudioFile.NomFA == AudioFilename)
        {
          retVal = true;
          break;
        }
      return retVal;
    }
  }
}
