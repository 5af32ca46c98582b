#region Using Directives

using System;
using System.Collections.ObjectModel;

#endregion

namespace solroVo.ScriptSharp.Web.UI {

    /// <summary>
    /// The arguments of a scriptlet. Its typed indexer tells the collection editor which items to
    /// create.
    /// </summary>
    public sealed class ScriptletArgumentCollection : Collection<ScriptletArgument> {
    }
}
