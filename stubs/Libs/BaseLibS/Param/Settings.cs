// Stand-in for the outside library BaseLibS.Param: program-wide settings handed to activities.
using System;

namespace BaseLibS.Param {
    /// <summary>
    /// No settings are needed by the stand-ins; the class is kept in the session.
    /// </summary>
    [Serializable]
    public class Settings {
    }
}
