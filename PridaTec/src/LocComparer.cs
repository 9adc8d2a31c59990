/*
 * Orders speakers by display name for the sorted speaker lists. When both NomPrenomL values
 * contain "S" followed by digits, the first such numbers are compared, so "S2" sorts before "S10".
 * Otherwise, or when a name is null (read as empty), a culture-aware string comparison decides.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PridaTec
{
    public class LocComparer : IComparer<Locuteur>
    {
        public int Compare(Locuteur x, Locuteur y)
        {
            String XStr = x.NomPrenomL ?? "";
            String YStr = y.NomPrenomL ?? "";

            Match theMatchX = Regex.Match(XStr, @"S([0-9]+)");
            Match theMatchY = Regex.Match(YStr, @"S([0-9]+)");
            if (theMatchX.Success && theMatchY.Success)
            {
                int numberX = Int32.Parse(theMatchX.Groups[1].Value);
                int numberY = Int32.Parse(theMatchY.Groups[1].Value);
                return numberX.CompareTo(numberY);
            }
            // Also used when only one of the two names has an "S" number, so numbered and plain
            // names are then compared as text.
            return XStr.CompareTo(YStr);
        }

    }

}
