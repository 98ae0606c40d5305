using System;

namespace TrackIt.Utility.Console
{
    /// <summary>
    /// Leaves a console command out of the application's usage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HiddenAttribute : Attribute
    {
    }
}
