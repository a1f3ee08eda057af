/*
 * Holds theme bitmaps loaded from resources embedded next to this type, creating each one the
 * first time its property is read and returning the cached instance afterwards. Alignment and sort
 * icons are 16x16 crops of the Commands sprite sheet, so reading any of them also loads that
 * sheet.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Syvara.Browser.Framework.Properties
{
  /// <summary>
  /// Holder class for images embedded in them app. lazy load.
  /// </summary>
  /// <remarks>Used for a consitent theme across the app.</remarks>
  static class Images
  {
    /// <summary>
    /// Backing fields start null; a null value means that image has not been loaded yet.
    /// </summary>
    static Bitmap commands;

    static Bitmap alignLeft;
    static Bitmap alignCenter;
    static Bitmap alignRight;

    static Bitmap sortAsc;
    static Bitmap sortDesc;

    static Bitmap menuCheckMark;
    static Bitmap resizeGripImage;


    public static Image AlignLeft
    {
      get
      {
        if( alignLeft == null )
        {
          // Each icon is cut from row 0 of the sheet at a 16-pixel-wide column (240, 256, 272, 288
          // and 304 for the sort and align icons) and cloned as 32-bit ARGB, so it is a separate
          // bitmap from the sheet.
          alignLeft = Commands.Clone( new Rectangle( 272, 0, 16, 16 ), PixelFormat.Format32bppArgb );
        }

        return alignLeft;
      }
    }

    public static Image AlignCenter
    {
      get
      {
        if( alignCenter == null )
        {
          alignCenter = Commands.Clone( new Rectangle( 288, 0, 16, 16 ), PixelFormat.Format32bppArgb );
        }

        return alignCenter;
      }
    }

    public static Image AlignRight
    {
      get
      {
        if( alignRight == null )
        {
          alignRight = Commands.Clone( new Rectangle( 304, 0, 16, 16 ), PixelFormat.Format32bppArgb );
        }

        return alignRight;
      }
    }

    public static Image SortAscending
    {
      get
      {
        if( sortAsc == null )
        {
          sortAsc = Commands.Clone( new Rectangle( 240, 0, 16, 16 ), PixelFormat.Format32bppArgb );
        }

        return sortAsc;
      }
    }

    public static Image SortDescending
    {
      get
      {
        if( sortDesc == null )
        {
          sortDesc = Commands.Clone( new Rectangle( 256, 0, 16, 16 ), PixelFormat.Format32bppArgb );
        }

        return sortDesc;
      }
    }

    public static Bitmap Commands
    {
      get
      {
        if( commands == null )
        {
          // Bitmap(Type, string) loads the named manifest resource from the assembly of the Images
          // type.
          commands = new Bitmap( typeof( Images ), "Commands.png" );
        }

        return commands;
      }
    }

    public static Image MenuCheckmark
    {
      get
      {
        if( menuCheckMark == null )
        {
          menuCheckMark = new Bitmap( typeof( Images ), "MenuCheckMark.png" );
        }

        return menuCheckMark;
      }
    }

    public static Image ResizeGripImage
    {
      get
      {
        if( resizeGripImage == null )
        {
          resizeGripImage = new Bitmap( typeof( Images ), "ResizeGrip.png" );
        }

        return resizeGripImage;
      }
    }
  }
}
