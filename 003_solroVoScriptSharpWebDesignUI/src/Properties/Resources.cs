/*
 * Each property reads its image from the assembly's embedded resources on every access, so two
 * reads give two separate Bitmap objects.
 */
#region Using Directives

using System;
using System.Drawing;

#endregion

namespace solroVo.ScriptSharp.Web.Design.Properties {

    /// <summary>
    /// The tool strip's images, embedded in the assembly as
    /// solroVo.ScriptSharp.Web.Design.Properties.Name.png.
    /// </summary>
    internal static class Resources {

        /// <summary>
        /// Like every property here, the name given is the PNG file name, which the Bitmap
        /// constructor looks up in this class's namespace.
        /// </summary>
        internal static Bitmap Arguments {
            get {
                // The caller owns the returned Bitmap and is the one to dispose it, since nothing
                // here keeps or reuses it.
                return new Bitmap(typeof(Resources), "Arguments.png");
            }
        }

        internal static Bitmap Assemblies {
            get {
                return new Bitmap(typeof(Resources), "Assemblies.png");
            }
        }

        internal static Bitmap Compile {
            get {
                return new Bitmap(typeof(Resources), "Compile.png");
            }
        }

        internal static Bitmap Copy {
            get {
                return new Bitmap(typeof(Resources), "Copy.png");
            }
        }

        internal static Bitmap Cut {
            get {
                return new Bitmap(typeof(Resources), "Cut.png");
            }
        }

        internal static Bitmap Find {
            get {
                return new Bitmap(typeof(Resources), "Find.png");
            }
        }

        internal static Bitmap Paste {
            get {
                return new Bitmap(typeof(Resources), "Paste.png");
            }
        }

        internal static Bitmap Redo {
            get {
                return new Bitmap(typeof(Resources), "Redo.png");
            }
        }

        internal static Bitmap Replace {
            get {
                return new Bitmap(typeof(Resources), "Replace.png");
            }
        }

        internal static Bitmap Save {
            get {
                return new Bitmap(typeof(Resources), "Save.png");
            }
        }

        /// <summary>
        /// A missing embedded resource makes the Bitmap constructor fail when the property is read,
        /// not when the class loads.
        /// </summary>
        internal static Bitmap Undo {
            get {
                return new Bitmap(typeof(Resources), "Undo.png");
            }
        }
    }
}
