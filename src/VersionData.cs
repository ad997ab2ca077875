using System;

namespace VersionChecker
{
    /// <summary>
    /// One entry of API_getVersions.json.
    /// </summary>
    [Serializable]
    public class VersionData
    {
    }
}
