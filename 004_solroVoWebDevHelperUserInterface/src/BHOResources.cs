/*
 * Supplies the window title and the user interface's PNG images, read from resources embedded in
 * this assembly. Every image property passes its own name to GetImage and nothing is cached, so
 * each read builds a new Bitmap that the caller then holds and should dispose.
 */
using System.Drawing;

namespace solroVo.WebDevHelper.UserInterface
{
    /// <summary>
    /// The title and the images of the user interface, embedded in the assembly under Images.
    /// </summary>
    internal static class BHOResources
    {
        /// <summary>
        /// A const, so its text is compiled into every place that reads it.
        /// </summary>
        public const string Title = "Web Development Helper";

        public static Bitmap BHOSmall
        {
            get { return GetImage("BHOSmall"); }
        }

        public static Bitmap Browse
        {
            get { return GetImage("Browse"); }
        }

        public static Bitmap Clear
        {
            get { return GetImage("Clear"); }
        }

        public static Bitmap Copy
        {
            get { return GetImage("Copy"); }
        }

        public static Bitmap Delete
        {
            get { return GetImage("Delete"); }
        }

        public static Bitmap ErrorAlert
        {
            get { return GetImage("ErrorAlert"); }
        }

        public static Bitmap Help
        {
            get { return GetImage("Help"); }
        }

        public static Bitmap HttpLog
        {
            get { return GetImage("HttpLog"); }
        }

        public static Bitmap InfoAlert
        {
            get { return GetImage("InfoAlert"); }
        }

        public static Bitmap Magic
        {
            get { return GetImage("Magic"); }
        }

        public static Bitmap Options
        {
            get { return GetImage("Options"); }
        }

        public static Bitmap ScriptConsole
        {
            get { return GetImage("ScriptConsole"); }
        }

        /// <summary>
        /// A strip of four 16x16 images, one per kind of view state token.
        /// </summary>
        public static Bitmap StateLegend
        {
            get { return GetImage("StateLegend"); }
        }

        public static Bitmap Update
        {
            get { return GetImage("Update"); }
        }

        public static Bitmap ViewPage
        {
            get { return GetImage("ViewPage"); }
        }

        public static Bitmap WarningAlert
        {
            get { return GetImage("WarningAlert"); }
        }

        private static Bitmap GetImage(string name)
        {
            // The Bitmap(Type, string) constructor looks the resource up in the type's assembly
            // with the type's namespace as prefix: for "Copy" that is
            // solroVo.WebDevHelper.UserInterface.Images.Copy.png. A name with no such resource
            // makes the constructor throw rather than return null.
            return new Bitmap(typeof(BHOResources), "Images." + name + ".png");
        }
    }
}
