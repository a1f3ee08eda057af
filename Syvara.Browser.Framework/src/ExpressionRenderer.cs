/*
 * Paints a dark toolbar and menu theme by overriding the drawing hooks of a ToolStripRenderer base
 * class. Each hook takes a Graphics and the strip or item being painted, picks brushes and pens
 * from the shared ExpressionColorTable instance based on the item's state (pressed, selected,
 * checked, enabled, floating, orientation), and fills or outlines the item's Bounds. Several hooks
 * reuse one another: button backgrounds inside drop-downs fall through to DrawMenuItemBackground,
 * split and drop-down buttons finish with DrawDropDownArrow, and DrawItemContent paints the image
 * first and then the text. Item images go through a static grayscale color matrix, and the menu
 * checkmark bitmap comes from the lazily loaded Images holder.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
  /// <summary>
  /// Stateless apart from the color table reference, so one instance can paint any number of
  /// strips; every brush or pen created per call is disposed within that call, while brushes taken
  /// straight from the color table are used as they are.
  /// </summary>
  internal class ExpressionRenderer : ToolStripRenderer
  {
    #region Fields

    /// <summary>
    /// Luminance matrix using the well-known 0.299/0.587/0.114 red, green and blue weights: each
    /// output color channel receives the same weighted sum, so pixels become gray while the fourth
    /// row keeps alpha unchanged.
    /// </summary>
    private static ColorMatrix grayColorMatrix = new ColorMatrix( new float[][]
    {
      new float[] { 0.299f, 0.299f, 0.299f, 0f, 0f },
      new float[] { 0.587f, 0.587f, 0.587f, 0f, 0f },
      new float[] { 0.114f, 0.114f, 0.114f, 0f, 0f },
      new float[] { 0f, 0f, 0f, 1f, 0f },
      new float[] { 0f, 0f, 0f, 0f, 1f }
    } );

    /// <summary>
    /// Brush-typed members such as MenuBackground, ToolStripBackground and AppBackground are passed
    /// directly to FillRectangle, while Color-typed members get a new SolidBrush or Pen per call.
    /// </summary>
    private readonly ExpressionColorTable colors = ExpressionColorTable.Instance;

    #endregion //Fields

    #region Constructor

    public ExpressionRenderer()
      : base()
    {
    }

    #endregion //Constructor

    #region DrawGrip
    /// <summary>
    /// Floating strips and tab strips get a flat fill instead of dots; docked strips get a column
    /// or row of 2x2 dots spaced 4 pixels apart and centered along the grip's long side.
    /// </summary>
    public override void DrawGrip( Graphics g, ToolStrip strip, Rectangle rc )
    {
      // Returns early here, so the dot layout below is computed only for docked strips that are
      // not TabStrips.
      if( strip.IsFloating || strip is TabStrip )
      {
        using( Brush br = new SolidBrush( colors.GripFloating ) )
        {
          g.FillRectangle( br, rc );
        }

        if( !( strip is TabStrip ) )
        {
          // The text rectangle extends 2 pixels past the grip's width so a floating strip's
          // caption can spill slightly to the right.
          Rectangle textRect = new Rectangle( rc.X, rc.Y, rc.Width + 2, rc.Height );
          TextRenderer.DrawText( g, strip.Text, strip.Font, textRect, colors.MenuText, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
        }


        return;
      }

      int gripperLength;
      int additionalLength;
      Orientation orientation = strip.Orientation;
      if( orientation == Orientation.Horizontal )
      {
        gripperLength = rc.Height - 6;
      }
      else
      {
        gripperLength = rc.Width - 6;
      }

      // The available length is the grip's extent minus 6, and each dot uses a 4-pixel slot; a
      // remainder of 2 or 3 adds one more dot. Example: Height 25 gives length 19, 4 full slots,
      // remainder 3, so 5 dots.
      int dots = gripperLength / 4;

      if( ( ( gripperLength % 4 ) < 2 ) )
      {
        additionalLength = 0;
      }
      else
      {
        additionalLength = 1;
      }

      // Number of Dots
      int ngrip = dots + additionalLength;

      Rectangle[] rectArr = new Rectangle[ngrip];

      if( orientation == Orientation.Horizontal )
      {
        // The length is now reused as the space left over: the dots occupy ngrip*4-1 pixels,
        // because the last dot has no trailing gap. With 5 dots in height 25, 25-19 leaves 6.
        gripperLength = rc.Height - ( ( ngrip * 4 ) - 1 );
      }
      else
      {
        gripperLength = rc.Width - ( ( ngrip * 4 ) - 1 );
      }

      // Half of the leftover space, rounded up, goes before the first dot: 6 gives 3, so the dots
      // start at Y+3, Y+7, ... Y+19, and an odd leftover puts the extra pixel on the leading side.
      int correction = gripperLength / 2 + gripperLength % 2;

      for( int i = 0; i < ngrip; i++ )
      {
        if( orientation == Orientation.Horizontal )
        {
          rectArr[i].X = rc.X + 2;
          rectArr[i].Y = rc.Y + ( 4 * i ) + correction;
        }
        else
        {
          rectArr[i].X = ( rc.X + ( 4 * i ) + correction );
          rectArr[i].Y = rc.Y + 2;
        }

        rectArr[i].Width = 2;
        rectArr[i].Height = 2;
      }

      using( Brush br = new SolidBrush( colors.Grip ) )
      {
        g.FillRectangles( br, rectArr );
      }
    }
    #endregion DrawGrip

    #region DrawSeparator

    /// <summary>
    /// Drop-down separators are horizontal rules in the menu border color; separators on other
    /// strips run across the strip, vertical on horizontal strips and horizontal on vertical ones.
    /// </summary>
    public override void DrawSeparator( Graphics g, ToolStripSeparator sep )
    {
      ToolStrip strip = sep.Parent;
      Rectangle rc = sep.Bounds;
      if( strip is ToolStripDropDown )
      {
        using( Pen pen = new Pen( ExpressionColorTable.Instance.MenuBorder ) )
        {
          // The rule starts 30 pixels (22 + 8) in from the separator's left edge and runs to its
          // right edge along the top row.
          g.DrawLine( pen, rc.X + 22 + 8, rc.Y, rc.Right, rc.Y );
        }
      }
      else
      {
        using( Pen pen = new Pen( colors.Separator ) )
        {
          if( strip.Orientation == Orientation.Horizontal )
          {
            // The line is inset 4 pixels from the top and 5 from the bottom, at X + 2.
            g.DrawLine( pen, rc.X + 2, rc.Y + 4, rc.X + 2, rc.Bottom - 5 );
          }
          else
          {
            g.DrawLine( pen, rc.X + 4, rc.Y + 2, rc.Right - 5, rc.Y + 2 );
          }
        }
      }
    }

    #endregion //DrawSeparator

    #region DrawButton

    /// <summary>
    /// Disabled buttons get no background at all, and buttons hosted in a drop-down are painted as
    /// menu items so they match the surrounding entries.
    /// </summary>
    public override void DrawButtonBackground( Graphics g, ToolStripButton item )
    {
      if( !item.Enabled )
        return;

      if( item.Parent is ToolStripDropDown )
      {
        DrawMenuItemBackground( g, item );
        return;
      }

      Rectangle rcButton = item.Bounds;
      Brush brush = null;

      {
        // Only the first matching state is used, in the order pressed, checked, indeterminate,
        // selected; an enabled button in none of these states leaves brush null and nothing is
        // filled.
        if( item.Pressed )
        {
          brush = new SolidBrush( colors.ButtonPressed );
        }
        else if( item.CheckState == CheckState.Checked )
        {
          if( item.Selected )
          {
            brush = new SolidBrush( colors.ButtonChecked );
          }
          else
          {
            brush = new SolidBrush( colors.ButtonChecked );
          }
        }
        else if( item.CheckState == CheckState.Indeterminate )
        {
          // Indeterminate uses a fixed RGB color rather than a color table entry.
          brush = new SolidBrush( Color.FromArgb( 255, 225, 172 ) );
        }
        else if( item.Selected )
        {
          brush = new SolidBrush( colors.ButtonSelected );
        }

        if( brush != null )
        {
          g.FillRectangle( brush, rcButton );
          brush.Dispose();
        }
      }
    }
    #endregion DrawButton

    #region DrawSplitButton

    /// <summary>
    /// Paints a split button in three layers: a hover or pressed fill with a border over the whole
    /// item, a pressed fill over the main part when ButtonPressed, and finally the arrow, which is
    /// always drawn.
    /// </summary>
    public override void DrawSplitButtonBackground( Graphics g, ToolStripSplitButton item )
    {
      // Draw Border
      Pen penBorder;
      // The border is in the menu border color while the drop-down list is open and in the
      // selected-button border color otherwise; the same pen is reused for both rectangles below
      // and disposed after them.
      if( !item.DropDown.Visible )
      {
        penBorder = new Pen( colors.ButtonBorderSelected );
      }
      else
      {
        penBorder = new Pen( colors.MenuBorder );
      }

      if( item.Selected || item.Pressed )
      {
        Rectangle rcItem = item.Bounds;

        Brush brush;
        if( item.Pressed )
        {
          brush = new SolidBrush( colors.MenuPressed );
        }
        else
        {
          brush = new SolidBrush( colors.ButtonSelected );
        }

        g.FillRectangle( brush, rcItem );

        g.DrawRectangle( penBorder, rcItem.X, rcItem.Y, rcItem.Width - 1, rcItem.Height - 1 );
        // When hovered but not pressed, a line in the strip background color 12 pixels from the
        // trailing edge divides the main part from the arrow part.
        if( !item.Pressed )
        {
          using( Pen toolBorder = new Pen( colors.ToolStripBackground.Color ) )
          {
            if( item.Parent.Orientation == Orientation.Horizontal )
            {
              g.DrawLine( toolBorder, rcItem.Right - 12, rcItem.Y + 1, rcItem.Right - 12, rcItem.Bottom - 2 );
            }
            else
            {
              g.DrawLine( toolBorder, rcItem.X + 1, rcItem.Bottom - 12, rcItem.Right - 2, rcItem.Bottom - 12 );
            }
          }
        }

        brush.Dispose();
      }

      // Draw Dropdown button background
      if( item.ButtonPressed )
      {
        Rectangle rcDropDown = item.Bounds;
        if( item.Parent.Orientation == Orientation.Horizontal )
        {
          // Removing 11 pixels from the trailing edge leaves only the main button area, so the
          // pressed fill does not cover the arrow.
          rcDropDown.Width -= 11;
        }
        else
        {
          rcDropDown.Height -= 11;
        }

        {
          using( Brush brush = new SolidBrush( colors.ButtonPressed ) )
          {
            g.FillRectangle( brush, rcDropDown );

            g.DrawRectangle( penBorder, rcDropDown.X, rcDropDown.Y, rcDropDown.Width - 1, rcDropDown.Height - 1 );
          }
        }
      }

      penBorder.Dispose();

      // The arrow points down on horizontal strips and right on vertical ones.
      if( item.Parent.Orientation == Orientation.Horizontal )
      {
        DrawDropDownArrow( g, item, ArrowDirection.Down );
      }
      else
      {
        DrawDropDownArrow( g, item, ArrowDirection.Right );
      }
    }

    #endregion // DrawSplitButton

    #region DrawDropDownBackground

    /// <summary>
    /// Fills the interior inside a 1-pixel border, then outlines the full size in the menu border
    /// color.
    /// </summary>
    public override void DrawDropDownBackground( Graphics g, ToolStripDropDown strip )
    {
      if( strip is ToolStripDropDownMenu )
      {
        // Menu drop-downs use the table's menu brush over width-2 by height-2; other drop-downs
        // fill width-1 by height-1 with a new brush, and the border drawn next covers the outer
        // pixels either way.
        g.FillRectangle( colors.MenuBackground, 1, 1, strip.Width - 2, strip.Height - 2 );
      }
      else
      {
        using( Brush brush = new SolidBrush( colors.DropDownBackground ) )
        {
          g.FillRectangle( brush, 1, 1, strip.Width - 1, strip.Height - 1 );
        }
      }

      using( Pen pen = new Pen( colors.MenuBorder ) )
      {
        g.DrawRectangle( pen, 0, 0, strip.Width - 1, strip.Height - 1 );
      }
    }

    #endregion DrawDropDownBackground

    #region DrawToolStripBackground

    /// <summary>
    /// Chooses the fill by strip type (menu, tab, other), then adjusts single corner pixels for
    /// docked-panel and floating strips.
    /// </summary>
    public override void DrawToolStripBackground( Graphics g, ToolStrip strip )
    {
      Rectangle rc = strip.ClientRectangle;
      if( strip is MenuStrip )
      {
        // A floating menu strip is first filled with the toolbar color and then shrunk by 1 pixel,
        // so the menu color leaves a 1-pixel toolbar-colored rim.
        if( strip.IsFloating )
        {
          g.FillRectangle( colors.ToolStripBackground, rc );
          rc.Inflate( -1, -1 );
        }

        g.FillRectangle( colors.MenuBackground, rc );

        if( strip.IsFloating )
        {
          // Restoring the rectangle keeps the floating corner pixels below on the strip's real
          // outer corners.
          rc.Inflate( 1, 1 );
        }
      }
      else if( strip is TabStrip )
      {
        g.FillRectangle( colors.AppBackground, rc );
      }
      else
      {
        g.FillRectangle( colors.ToolStripBackground, rc );

        // Inside a DockLayoutPanel the four corner pixels are painted in the application
        // background, which rounds the strip's corners slightly.
        if( strip.Parent is DockLayoutPanel )
        {
          Rectangle[] corners = new Rectangle[]
          {
            new Rectangle(rc.Left, rc.Top, 1, 1),
            new Rectangle(rc.Left, rc.Bottom-1, 1, 1),
            new Rectangle(rc.Right-1, rc.Bottom-1, 1, 1),
            new Rectangle(rc.Right-1, rc.Top, 1, 1)
          };

          g.FillRectangles( colors.AppBackground, corners );
        }
      }

      // Applies to any strip type; floating strips get their four corner pixels in the floating
      // border color, after any corner paint above.
      if( strip.IsFloating )
      {
        Rectangle[] corners = new Rectangle[]
        {
            new Rectangle(rc.Left, rc.Top, 1, 1),
            new Rectangle(rc.Left, rc.Bottom-1, 1, 1),
            new Rectangle(rc.Right-1, rc.Bottom-1, 1, 1),
            new Rectangle(rc.Right-1, rc.Top, 1, 1)
        };

        g.FillRectangles( colors.FloatingBorder, corners );
      }
    }
    #endregion DrawToolStripBackground

    #region DrawItemContent

    /// <summary>
    /// The image is drawn before the text, so text lands on top wherever the two rectangles
    /// overlap.
    /// </summary>
    public override void DrawItemContent( Graphics g, ToolStripItem item )
    {
      DrawItemImage( g, item );
      DrawItemText( g, item );
    }

    /// <summary>
    /// Items without a DisplayImage draw nothing; otherwise the image is scaled into
    /// ImageRectangle.
    /// </summary>
    public void DrawItemImage( Graphics g, ToolStripItem item )
    {
      Image image = item.DisplayImage;
      if( image == null )
        return;

      Rectangle rc = item.ImageRectangle;

      // Enabled items are drawn through the grayscale matrix, and disabled items go to
      // DrawDisabledImage.
      if( item.Enabled )
      {
        DrawGrayImage( g, rc, image );
      }
      else
      {
        DrawDisabledImage( g, rc, image );
      }
    }

    protected void DrawGrayImage( Graphics g, Rectangle rc, Image image )
    {
      using( ImageAttributes attr = new ImageAttributes() )
      {
        // The matrix is applied while the whole source image (0,0 to its pixel Width and Height)
        // is drawn into the target rectangle.
        attr.SetColorMatrix( grayColorMatrix );
        g.DrawImage( image, rc, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attr );
      }
    }

    /// <summary>
    /// Picks a text color from the owner type and item state, then draws either rotated text with
    /// GDI+ or horizontal text with TextRenderer.
    /// </summary>
    public void DrawItemText( Graphics g, ToolStripItem item )
    {
      string text = item.DisplayText;
      if( string.IsNullOrEmpty( text ) )
        return;

      Rectangle rect = item.TextRectangle;

      // The default is white when enabled and the system gray text color when disabled; the
      // branches below may override it.
      Color color = item.Enabled ? Color.White : SystemColors.GrayText;

      // On a MenuStrip owner the order is pressed, then selected or checked button, then plain
      // enabled; a disabled, unselected item keeps the gray default. On other owners a selected
      // item turns black whatever its enabled state.
      if( item.Owner is MenuStrip )
      {
        bool isButtonChecked = (item is ToolStripButton) && ( (ToolStripButton)item ).Checked;

        if( item.Pressed )
        {
          color = colors.MenuTextPressed;
        }
        else if( ( item.Selected ) || ( isButtonChecked ) )
        {
          color = colors.MenuTextSelected;
        }
        else if( item.Enabled )
        {
          color = colors.MenuText;
        }
      }
      else if( item.Selected )
      {
        color = Color.Black;
      }

      // Vertical strips use Graphics.DrawString because the DirectionVertical flag rotates the
      // text, centered both ways in the text rectangle.
      if( item.Parent.Orientation == Orientation.Vertical )
      {
        using( StringFormat sf = new StringFormat() )
        {
          // Center vertically
          sf.LineAlignment = StringAlignment.Center;
          // Center horizontally, because the text is rendered vertically
          sf.Alignment = StringAlignment.Center;
          sf.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

          if( item.Parent.HotkeyPrefixVisible )
          {
            sf.HotkeyPrefix = HotkeyPrefix.Show;
          }
          else
          {
            sf.HotkeyPrefix = HotkeyPrefix.Hide;
          }

          // NoWrap and NoClip from above are kept; DirectionVertical is added to them.
          sf.FormatFlags = sf.FormatFlags | StringFormatFlags.DirectionVertical;

          using( Brush brush = new SolidBrush( color ) )
          {
            g.DrawString( text, item.Font, brush, rect, sf );
          }
        }
      }
      else
      {
        // Net effect: the rectangle grows 2 pixels to the left and 4 to the right.
        rect.X -= 2;
        rect.Width += 6;

        if( item is ToolStripMenuItem )
        {
          string sc = item.ShortcutText;

          // The shortcut is right-aligned in the same widened rectangle and drawn before the
          // caption; a null ShortcutText skips it.
          if( sc != null )
          {
            TextRenderer.DrawText( g, sc, item.Font, rect, color, TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
          }
        }

        TextFormatFlags flags;

        // Items owned by a drop-down are left-aligned; items on other strips are centered
        // horizontally.
        if( item.Owner is ToolStripDropDown )
        {
          flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
        }
        else
        {
          flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
        }

        // HidePrefix keeps the ampersand out and leaves the mnemonic letter without an underline
        // while the parent hides hotkey prefixes.
        if( !item.Parent.HotkeyPrefixVisible )
        {
          flags |= TextFormatFlags.HidePrefix;
        }

        TextRenderer.DrawText( g, text, item.Font, rect, color, flags );
      }
    }
    #endregion DrawItemContent

    #region DrawMenuItemBackground

    /// <summary>
    /// Fills the item's bounds by state; check state counts only when the owner is a MenuStrip and
    /// the item is a ToolStripButton or ToolStripMenuItem, otherwise it stays Unchecked.
    /// </summary>
    public override void DrawMenuItemBackground( Graphics g, ToolStripItem item )
    {
      ToolStrip strip = item.Owner;
      MenuStrip menu = strip as MenuStrip;

      Rectangle rcItem = item.Bounds;

      Brush brush = null;

      CheckState state = CheckState.Unchecked;

      if( menu != null )
      {
        ToolStripButton btn = item as ToolStripButton;
        ToolStripMenuItem mi = item as ToolStripMenuItem;
        if( btn != null )
        {
          state = btn.CheckState;
        }
        else if( mi != null )
        {
          state = mi.CheckState;
        }
      }

      // The check state is read before this return, but disabled items still get no background.
      if( !item.Enabled )
        return;

      // The priority is pressed, checked, indeterminate, selected; pressed and selected items use
      // menu colors on a MenuStrip and button colors on other owners.
      if( item.Pressed )
      {
        if( menu != null )
        {
          brush = new SolidBrush( colors.MenuPressed );
        }
        else
        {
          brush = new SolidBrush( colors.ButtonSelected );
        }
      }
      else if( state == CheckState.Checked )
      {
        brush = new SolidBrush( colors.ButtonChecked );
      }
      else if( state == CheckState.Indeterminate )
      {
        brush = new SolidBrush( Color.FromArgb( 255, 225, 172 ) );
      }
      else if( item.Selected )
      {
        if( menu != null )
        {
          brush = new SolidBrush( colors.MenuSelected );
        }
        else
        {
          brush = new SolidBrush( colors.ButtonSelected );
        }
      }

      if( brush != null )
      {
        g.FillRectangle( brush, rcItem );
        brush.Dispose();
      }
    }

    #endregion DrawMenuItemBackground

    #region DrawDropDownButton

    /// <summary>
    /// An idle drop-down button gets only its arrow; a hovered or pressed one gets a fill, a
    /// 1-pixel border and then the arrow, so the arrow is never covered.
    /// </summary>
    public override void DrawDropDownButtonBackground( Graphics g, ToolStripDropDownButton item )
    {
      if( !( item.Selected || item.Pressed ) )
      {
        if( item.Parent.Orientation == Orientation.Horizontal )
        {
          DrawDropDownArrow( g, item, ArrowDirection.Down );
        }
        else
        {
          DrawDropDownArrow( g, item, ArrowDirection.Right );
        }
      }
      else
      {
        Rectangle rcDropDown = item.Bounds;

        if( item.Pressed )
        {
          using( Brush brush = new SolidBrush( colors.MenuPressed ) )
          {
            g.FillRectangle( brush, rcDropDown );
          }
        }
        else
        {
          using( Brush brush = new SolidBrush( colors.ButtonSelected ) )
          {
            g.FillRectangle( brush, rcDropDown );
          }
        }

        using( Pen pen = new Pen( colors.ButtonBorderSelected ) )
        {
          g.DrawRectangle( pen, rcDropDown.X, rcDropDown.Y, rcDropDown.Width - 1, rcDropDown.Height - 1 );
        }

        if( item.Parent.Orientation == Orientation.Horizontal )
        {
          DrawDropDownArrow( g, item, ArrowDirection.Down );
        }
        else
        {
          DrawDropDownArrow( g, item, ArrowDirection.Right );
        }
      }
    }
    #endregion DrawDropDownButton

    #region DrawDropDownArrow
    /// <summary>
    /// Narrows the item's bounds to a 12-pixel strip on the trailing edge and fills a small
    /// four-point polygon there, outlined and filled in the same color.
    /// </summary>
    public override void DrawDropDownArrow( Graphics g, ToolStripItem item, ArrowDirection direction )
    {
      // Center of rectangle to paint arrow
      Rectangle rc = item.Bounds;

      // triangle arrow
      Point[] points = new Point[4];
      // default color
      Pen pen = SystemPens.WindowText;
      Brush brush = SystemBrushes.WindowText;

      // with oveflow button, should be painted a little lower
      if( item is ToolStripOverflowButton )
      {
        // An overflow button's arrow is limited to the bottom 7 pixels and drawn in the light
        // control color.
        rc.Y = rc.Bottom - 7;
        rc.Height = 7;
        pen = SystemPens.ControlLightLight;
        brush = SystemBrushes.ControlLightLight;
      }

      // calculate the orientation of the button and position of the arrow
      if( item.Parent.Orientation == Orientation.Horizontal )
      {
        // Horizontal strips use the rightmost 12 pixels; vertical strips use the bottom 12.
        rc.X = rc.Right - 12;
        rc.Width = 12;
      }
      else
      {
        rc.Y = rc.Bottom - 12;
        rc.Height = 12;
      }

      // Menu items get a right-pointing triangle whatever direction is passed: the tip is 2 pixels
      // left of center and the two back corners are 3 pixels further left and 3 up or down; the
      // fourth point repeats the tip.
      if( item is ToolStripMenuItem )
      {
        points[0].X = ( rc.Width / 2 ) + rc.X - 2;
        points[0].Y = ( rc.Height / 2 ) + rc.Y;

        points[1].X = points[0].X - 3;
        points[1].Y = points[0].Y - 3;

        points[2].X = points[0].X - 3;
        points[2].Y = points[0].Y + 3;

        points[3].X = points[0].X;
        points[3].Y = points[0].Y;
      }
      else
      {
        switch( direction )
        {
          // Tip one pixel below center, wings 2 pixels up and to each side, fourth point one pixel
          // above the tip. Example: a 12-wide strip at X=100 and 20-high at Y=0 gives points
          // (105,11), (103,9), (107,9), (105,10).
          case ArrowDirection.Down:
            // Draw a filled triangle with center of hypotenuse on ( rc.Width / 2 ) + rc.X, ( rc.Height / 2 ) + rc.Y
            points[0].X = ( rc.Width / 2 ) + rc.X - 1;
            points[0].Y = ( rc.Height / 2 ) + rc.Y + 1;

            points[1].X = points[0].X - 2;
            points[1].Y = points[0].Y - 2;

            points[2].X = points[0].X + 2;
            points[2].Y = points[0].Y - 2;

            points[3].X = points[0].X;
            points[3].Y = points[0].Y - 1;
            break;

          // Mirrors the down case: tip one pixel right of and above center, wings 2 pixels back
          // and to each side. Directions other than Down and Right set no points, leaving all four
          // at (0,0).
          case ArrowDirection.Right:
            points[0].X = ( rc.Width / 2 ) + rc.X + 1;
            points[0].Y = ( rc.Height / 2 ) + rc.Y - 1;

            points[1].X = points[0].X - 2;
            points[1].Y = points[0].Y - 2;

            points[2].X = points[0].X - 2;
            points[2].Y = points[0].Y + 2;

            points[3].X = points[0].X - 1;
            points[3].Y = points[0].Y;
            break;
        }
      }

      // Outlining before filling keeps the outline pixels inside the shape, so small arrows still
      // look solid.
      g.DrawPolygon( pen, points );
      g.FillPolygon( brush, points, FillMode.Alternate );
    }
    #endregion DrawDropDownArrow

    #region DrawMenuItemCheck
    /// <summary>
    /// Paints a checked menu item's check area: a highlight box around the image area, then the
    /// item's own image or, without one, the shared checkmark bitmap.
    /// </summary>
    public override void DrawMenuItemCheck( Graphics g, ToolStripMenuItem item )
    {
      Rectangle rect = item.ImageRectangle;
      // The box is 2 pixels larger than the image rectangle on every side, and the checkmark is
      // placed 2 pixels in from its top-left corner.
      rect.Inflate( 2, 2 );
      using( Brush brush = new SolidBrush( item.Selected ? colors.ButtonChecked : colors.ButtonChecked ) )
      {
        using( Pen pen = new Pen( colors.ButtonBorderSelected ) )
        {
          g.FillRectangle( brush, rect );

          if( !item.Selected )
          {
            // Draw the highlight border
            g.DrawRectangle( pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1 );
          }

          // An item with its own image shows that image, drawn through DrawItemImage, instead of
          // the checkmark.
          if( item.Image != null )
          {
            DrawItemImage( g, item );
          }
          else
          {
            g.DrawImage( Syvara.Browser.Framework.Properties.Images.MenuCheckmark, rect.X + 2, rect.Y + 2 );
          }
        }
      }
    }

    #endregion DrawMenuItemCheck

    #region DrawOverflowButton

    /// <summary>
    /// Overflow button of a floating strip: the open drop-down takes priority over hover, and only
    /// those two states get a border; the idle state uses the floating grip color with a white
    /// arrow.
    /// </summary>
    private void DrawFloatingOverflowButton( Graphics g, ToolStripDropDownButton item )
    {
      Color arrowColor;
      Pen borderPen = null;
      Brush backBrush = null;

      if( item.DropDown.Visible )
      {
        borderPen = new Pen( colors.MenuBorder );
        backBrush = new SolidBrush( colors.MenuPressed );
        arrowColor = Color.Black;
      }
      else if( item.Selected )
      {
        borderPen = new Pen( colors.ButtonBorderSelected );
        backBrush = new SolidBrush( colors.ButtonSelected );
        arrowColor = Color.Black;
      }
      else
      {
        backBrush = new SolidBrush( colors.GripFloating );
        arrowColor = Color.White;
      }

      Rectangle rc = item.Bounds;
      g.FillRectangle( backBrush, rc );
      backBrush.Dispose();

      // The arrow fits into the bounds shrunk by 4 pixels horizontally and 6 vertically on each
      // side.
      rc.Inflate( -4, -6 );
      DrawArrow( g, rc, ArrowDirection.Down, arrowColor );

      if( borderPen != null )
      {
        // The border rectangle is 1 pixel smaller so its right and bottom edges stay inside the
        // bounds.
        rc = item.Bounds;
        rc.Width -= 1;
        rc.Height -= 1;
        g.DrawRectangle( borderPen, rc );
        borderPen.Dispose();
      }
    }

    /// <summary>
    /// Floating owners go to DrawFloatingOverflowButton; docked ones get a state fill, an embossed
    /// bar-and-arrow glyph and two corner pixels in the application background.
    /// </summary>
    public override void DrawOverflowButton( Graphics g, ToolStripDropDownButton item )
    {
      if( item.Owner.IsFloating )
      {
        DrawFloatingOverflowButton( g, item );
        return;
      }

      Rectangle rc = item.Bounds;

      Color color;
      if( item.Pressed )
      {
        color = colors.ButtonPressed;
      }
      else if( item.Selected )
      {
        color = colors.ButtonSelected;
      }
      else
      {
        color = colors.OverflowButton;
      }

      using( Brush br = new SolidBrush( color ) )
      {
        g.FillRectangle( br, rc );
      }

      {
        // Only entries 0 and 1 get a size and a location, and they are placed on the trailing
        // edge's two corners.
        Rectangle[] darkShadows = new Rectangle[4];
        darkShadows[0].Size = new System.Drawing.Size( 1, 1 );
        darkShadows[1].Size = new System.Drawing.Size( 1, 1 );

        if( item.Owner.Orientation == Orientation.Horizontal )
        {
          darkShadows[0].Location = new Point( rc.Right - 1, rc.Top );
          darkShadows[1].Location = new Point( rc.Right - 1, rc.Bottom - 1 );
          Rectangle rDownArrow;

          // A 5x1 bar 9 pixels above the bottom in black, then a white copy one pixel down and
          // right, gives an engraved look.
          rDownArrow = new Rectangle( rc.X + 3, rc.Bottom - 9, 5, 1 );
          g.FillRectangle( System.Drawing.Brushes.Black, rDownArrow );

          rDownArrow.Offset( 1, 1 );
          g.FillRectangle( System.Drawing.Brushes.White, rDownArrow );
          // The arrow is drawn white first, then in black one pixel up and left, so the white
          // shows as a highlight below the black arrow.
          rDownArrow = new Rectangle( rc.X + 4, rc.Bottom - 5, 5, 3 );
          DrawArrow( g, rDownArrow, ArrowDirection.Down, Color.White );
          rDownArrow.Offset( -1, -1 );
          DrawArrow( g, rDownArrow, ArrowDirection.Down, Color.Black );
        }
        else
        {
          darkShadows[0].Location = new Point( rc.Left, rc.Bottom - 1 );
          darkShadows[1].Location = new Point( rc.Right - 1, rc.Bottom - 1 );
          Rectangle rcRightArrow;

          rcRightArrow = new Rectangle( rc.Right - 9, rc.Y + 3, 1, 5 );
          g.FillRectangle( System.Drawing.Brushes.Black, rcRightArrow );

          rcRightArrow.Offset( 1, 1 );
          g.FillRectangle( System.Drawing.Brushes.White, rcRightArrow );
          rcRightArrow = new Rectangle( rc.Right - 5, rc.Top + 4, 3, 5 );
          DrawArrow( g, rcRightArrow, ArrowDirection.Right, Color.White );
          rcRightArrow.Offset( -1, -1 );
          DrawArrow( g, rcRightArrow, ArrowDirection.Right, Color.Black );
        }

        // Painting these two corner pixels in the application background rounds the trailing
        // corners of the button.
        g.FillRectangles( colors.AppBackground, darkShadows );
      }
    }

    /// <summary>
    /// Paints a close glyph: an application-background fill, then two diagonal lines forming an X
    /// inset 5 pixels, white when selected and light gray otherwise.
    /// </summary>
    public override void DrawCloseButton( Graphics g, ToolStripButton item )
    {
      Rectangle rcImage = item.Bounds;

      g.FillRectangle( colors.AppBackground, rcImage );

      Color crossColor;
      if( item.Selected )
      {
        crossColor = Color.White;
      }
      else
      {
        crossColor = Color.FromArgb( 179, 179, 179 );
      }

      rcImage.Inflate( -5, -5 );

      using( Pen pen = new Pen( crossColor, 1 ) )
      {
        g.DrawLine( pen, rcImage.X, rcImage.Y, rcImage.Right, rcImage.Bottom );
        g.DrawLine( pen, rcImage.Right, rcImage.Y, rcImage.X, rcImage.Bottom );
      }
    }

    #endregion // DrawOverflowButton

    #region DrawTabItem
    /// <summary>
    /// Only the selected tab gets a shape; all tabs get their text. The text rectangle starts 3
    /// pixels in and ends 16 pixels short of the right edge.
    /// </summary>
    public override void DrawTabItem( Graphics g, TabStripItem item )
    {
      Rectangle rc = item.Bounds;

      if( item.IsSelected )
      {
        // Outline of the selected tab: straight left edge, a 1-pixel cut on the top-left corner, a
        // top edge ending one tab height before the right edge, then a slant down to the
        // bottom-right corner.
        Point[] points = new Point[]
        {
          new Point(rc.Left, rc.Bottom),
          new Point(rc.Left, rc.Top+1),
          new Point(rc.Left+1, rc.Top),
          new Point(rc.Right - rc.Height, rc.Top),
          new Point(rc.Right - rc.Height + 3, rc.Top+2),
          new Point(rc.Right, rc.Bottom),
          new Point(rc.Left, rc.Bottom)
        };

        g.FillPolygon( colors.ToolStripBackground, points );

        // A 1-pixel line in the strip color under the tab, across the parent width, joins the
        // selected tab to the strip below; floating parents inset it 2 pixels on each side.
        if( item.Parent.IsFloating )
        {
          g.FillRectangle( colors.ToolStripBackground, 2, rc.Bottom, item.Parent.Width - 4, 1 );
        }
        else
        {
          g.FillRectangle( colors.ToolStripBackground, 0, rc.Bottom, item.Parent.Width, 1 );
        }
      }

      rc.X += 3;
      rc.Width -= 19;

      TextRenderer.DrawText( g, item.Text, item.Font, rc, Color.WhiteSmoke );
    }

    #endregion DrawTabItem
  }
}
