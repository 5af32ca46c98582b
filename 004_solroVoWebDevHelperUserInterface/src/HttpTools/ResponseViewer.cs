using System;
using System.Windows.Forms;

namespace solroVo.WebDevHelper.UserInterface.HttpTools
{
    /// <summary>
    /// Base class for response viewers.
    /// </summary>
    internal abstract class ResponseViewer
    {
        /// <summary>
        /// Gets the name of the viewer.
        /// </summary>
        public abstract string ViewerName { get; }

        /// <summary>
        /// Determines whether this viewer can display the 
        /// specified <see cref="HttpLogItem"/>.
        /// </summary>
        /// <param name="item">The response <see cref="HttpLogItem"/>.</param>
        /// <returns>
        ///     Returns <c>true</c> if this viewer can display the 
        ///     specified <see cref="HttpLogItem"/>; otherwise <c>false</c>.
        /// </returns>
        public abstract bool CanViewLogItem(HttpLogItem item);

        /// <summary>
        /// Creates a view control for the specified <see cref="HttpLogItem"/>.
        /// </summary>
        /// <param name="item">The response <see cref="HttpLogItem"/>.</param>
        /// <returns>A view control for the specified <see cref="HttpLogItem"/>.</returns>
        public abstract Control CreateView(HttpLogItem item);

        /// <summary>
        /// Disposes the specified view control.
        /// </summary>
        public virtual void DisposeView(Control viewControl)
        {
            // The default treats the view control as owned by the caller only until handed back
            // here; overriding viewers that create extra resources must release them too.
            viewControl.Dispose();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Returning the name lets a viewer object be placed directly in list or combo
            // controls, which display an item's ToString result.
            return ViewerName;
        }
    }
}
