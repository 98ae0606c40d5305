using System;
using System.Collections.Generic;

namespace TrackIt.Deployment.Component.BackupRestores
{
    /// <summary>
    /// The backup option of each component that has one.
    /// </summary>
    public class ComponentBackupOptions : Dictionary<DeployableComponent, Enum>
    {
    }
}
