using System.Collections.Generic;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// A list of strings.
    /// </summary>
    public class StringList : List<string>
    {
    }
}
