/*
 * Paints a caption bar: a shaded background, a border, the Text trimmed with an ellipsis, and a
 * Marlett glyph in a 16-pixel strip at the right edge, where a click raises Close. The string
 * format and glyph font are made on first paint and freed in Dispose.
 */
namespace solroVo.WebDevHelper.UserInterface {
   using System;
   using System.ComponentModel;
   using System.Drawing;
   using System.Windows.Forms;


   internal sealed class BHOCaption : Panel {
      static readonly object CloseEventKey = new object( );

      StringFormat _captionFormat;
      Font _widgetFont;


      public BHOCaption( ) {
         // Opaque with AllPaintingInWmPaint means no background erase happens, so OnPaint must
         // fill the whole clip area itself; ResizeRedraw repaints on every resize because the
         // layout depends on the width.
         SetStyle( ControlStyles.UserPaint |
            ControlStyles.Opaque |
            ControlStyles.ResizeRedraw |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer |
            ControlStyles.UseTextForAccessibility, true);
      }



      [Browsable(true)]
      public override string Text {
         get {
            return base.Text;
         }
         set {
            base.Text = value;
         }
      }



      /// <summary>
      /// Handlers are kept in the control's Events list under the static key, not in a field on
      /// each instance.
      /// </summary>
      public event EventHandler Close {
         add {
            Events.AddHandler(CloseEventKey, value);
         }
         remove {
            Events.RemoveHandler(CloseEventKey, value);
         }
      }



      protected override void Dispose(bool disposing) {
         if (disposing) {
            if (_captionFormat != null) {
               _captionFormat.Dispose();
               _captionFormat = null;
            }
            if (_widgetFont != null) {
               _widgetFont.Dispose( );
               _widgetFont = null;
            }
         }
         base.Dispose(disposing);
      }



      /// <summary>
      /// This strip must match rectWidget in OnPaint; for a width of 200 it spans x 184 to 200.
      /// </summary>
      protected override void OnMouseClick(MouseEventArgs e) {
         Rectangle bounds = Bounds;
         Rectangle rectWidget = new Rectangle(bounds.Width - 16, 1, 16, bounds.Height - 1);
         if (rectWidget.Contains(e.Location)) {
            EventHandler handler = (EventHandler)Events[CloseEventKey];
            if (handler != null) {
               handler( this, EventArgs.Empty);
            }
         }
      }



      protected override void OnPaint(PaintEventArgs e) {
         if (_captionFormat == null) {
            _captionFormat = new StringFormat(StringFormatFlags.NoWrap);
            _captionFormat.Trimming = StringTrimming.EllipsisCharacter;
            _captionFormat.LineAlignment = StringAlignment.Center;
         }

         if (_widgetFont == null) {
            _widgetFont = new Font( "Marlett", 8);
         }

         Rectangle bounds = Bounds;
         Rectangle rect = new Rectangle(0, 0, bounds.Width - 1, bounds.Height - 1);
         Rectangle rectText = new Rectangle(4, 0, bounds.Width - 20, bounds.Height);
         Rectangle rectWidget = new Rectangle(bounds.Width - 16, 1, 16, bounds.Height - 1);

         // The translucent ControlDark layer (alpha 128) over the Control fill gives the darker
         // tone; the border rectangle is one pixel smaller because DrawRectangle includes its
         // right and bottom edges.
         using (Brush hover = new SolidBrush(Color.FromArgb(128, SystemColors.ControlDark))) {
            e.Graphics.FillRectangle(SystemBrushes.Control, e.ClipRectangle);
            e.Graphics.FillRectangle(hover, e.ClipRectangle);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, rect);
            e.Graphics.DrawString( Text, Font, SystemBrushes.ControlText, rectText, _captionFormat);
            e.Graphics.DrawString( "r", _widgetFont, SystemBrushes.ControlText, rectWidget, _captionFormat);
         }
      }
   }
}
