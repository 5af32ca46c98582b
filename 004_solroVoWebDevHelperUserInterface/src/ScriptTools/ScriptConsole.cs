using System;

namespace solroVo.WebDevHelper.UserInterface.ScriptTools
{
    /// <summary>
    /// Implements the script console.
    /// </summary>
    internal sealed class ScriptConsole : BHOConsole
    {
        public ScriptConsole() :
            base("Script", "Script Console", BHOResources.ScriptConsole, BHOConsoleMode.Text, OptionsGroup.ScriptTools)
        {
        }

        public override bool Enabled
        {
            get { return false; }
            set { }
        }

        public override void Clear()
        {
        }
    }
}
