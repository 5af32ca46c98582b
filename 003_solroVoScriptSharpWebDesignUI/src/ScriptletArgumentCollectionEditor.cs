#region Using Directives

using System;
using System.ComponentModel.Design;

#endregion

namespace solroVo.ScriptSharp.Web.Design.UI {

    /// <summary>
    /// The collection editor for a scriptlet's arguments.
    /// </summary>
    internal sealed class ScriptletArgumentCollectionEditor : CollectionEditor {

        public ScriptletArgumentCollectionEditor(Type type)
            : base(type) {
        }
    }
}
