/*
 * Reads data for interface parts. PSUIInstance holds a fixed table of 44 PSpcInstance parts and
 * names each slot by index. PSpLInstance is a long array of entries, each pairing a 32-bit value
 * with a PSpc link. PSpcInstance stores nine top-left points, nine bottom-right points and a
 * texture link, and turns each point pair into a rectangle when asked.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    public class PSUIInstance : Instance
    {
        private PSpcInstance[] parts;

        internal PSUIInstance(FileReader reader)
            : base(reader)
        {
            // 0x2C is 44, so the getters below use indices 0 through 43; they index the array
            // directly with no check of their own.
            parts = reader.ReadInstanceArray<PSpcInstance>(0x2C);
        }
        /// <summary>
        /// Browsable(false) hides the raw array from property grids, which show the named slots
        /// instead.
        /// </summary>
        [Browsable(false)]
        public PSpcInstance[] All
        {
            get { return parts; }
        }
        /// <summary>
        /// Each getter returns one fixed slot, from Background at index 0 through FolderIcon at 43,
        /// and reads the array on every call rather than caching it.
        /// </summary>
        public PSpcInstance Background
        {
            get { return parts[0]; }
        }
        public PSpcInstance Border
        {
            get { return parts[1]; }
        }
        public PSpcInstance Title
        {
            get { return parts[2]; }
        }
        public PSpcInstance ResizeGrip
        {
            get { return parts[3]; }
        }
        public PSpcInstance CloseButton
        {
            get { return parts[4]; }
        }
        public PSpcInstance CloseButtonPressed
        {
            get { return parts[5]; }
        }
        public PSpcInstance MaximizeButton
        {
            get { return parts[6]; }
        }
        public PSpcInstance MaximizeButtonPressed
        {
            get { return parts[7]; }
        }
        public PSpcInstance MinimizeButton
        {
            get { return parts[8]; }
        }
        public PSpcInstance MinimizeButtonPressed
        {
            get { return parts[9]; }
        }
        public PSpcInstance Caret
        {
            get { return parts[10]; }
        }
        public PSpcInstance Outline
        {
            get { return parts[11]; }
        }
        public PSpcInstance Button
        {
            get { return parts[12]; }
        }
        public PSpcInstance ButtonDefault
        {
            get { return parts[13]; }
        }
        public PSpcInstance ButtonHilight
        {
            get { return parts[14]; }
        }
        public PSpcInstance CheckBoxChecked
        {
            get { return parts[15]; }
        }
        public PSpcInstance CheckBoxUnchecked
        {
            get { return parts[16]; }
        }
        public PSpcInstance TextBox
        {
            get { return parts[17]; }
        }
        public PSpcInstance TextBoxFocused
        {
            get { return parts[18]; }
        }
        public PSpcInstance TextBoxSelection
        {
            get { return parts[19]; }
        }
        public PSpcInstance Divider
        {
            get { return parts[20]; }
        }
        public PSpcInstance Check
        {
            get { return parts[21]; }
        }
        public PSpcInstance DropDown
        {
            get { return parts[22]; }
        }
        public PSpcInstance ProgressBar
        {
            get { return parts[23]; }
        }
        public PSpcInstance ProgressBarFill
        {
            get { return parts[24]; }
        }
        public PSpcInstance RadioButtonChecked
        {
            get { return parts[25]; }
        }
        public PSpcInstance RadioButtonUnchecked
        {
            get { return parts[26]; }
        }
        public PSpcInstance ScrollBarArrowUp
        {
            get { return parts[27]; }
        }
        public PSpcInstance ScrollBarArrowUpPressed
        {
            get { return parts[28]; }
        }
        public PSpcInstance ScrollBarArrowDown
        {
            get { return parts[29]; }
        }
        public PSpcInstance ScrollBarArrowDownPressed
        {
            get { return parts[30]; }
        }
        public PSpcInstance ScrollBarVertical
        {
            get { return parts[31]; }
        }
        public PSpcInstance ScrollBarArrowLeft
        {
            get { return parts[32]; }
        }
        public PSpcInstance ScrollBarArrowLeftPressed
        {
            get { return parts[33]; }
        }
        public PSpcInstance ScrollBarArrowRight
        {
            get { return parts[34]; }
        }
        public PSpcInstance ScrollBarArrowRightPressed
        {
            get { return parts[35]; }
        }
        public PSpcInstance ScrollBarHorizontal
        {
            get { return parts[36]; }
        }
        public PSpcInstance ScrollBarHilight
        {
            get { return parts[37]; }
        }
        public PSpcInstance SliderThumb
        {
            get { return parts[38]; }
        }
        public PSpcInstance Slider
        {
            get { return parts[39]; }
        }
        /// <summary>
        /// Background1 and Background2 are slots 40 and 41, separate from Background at slot 0.
        /// </summary>
        public PSpcInstance Background1
        {
            get { return parts[40]; }
        }
        public PSpcInstance Background2
        {
            get { return parts[41]; }
        }
        public PSpcInstance FileIcon
        {
            get { return parts[42]; }
        }
        public PSpcInstance FolderIcon
        {
            get { return parts[43]; }
        }
    }

    /// <summary>
    /// Each PSpLElement record is a 32-bit value followed by a PSpc link, read in that order.
    /// </summary>
    public class PSpLInstance : LongArrayInstance<PSpLElement>
    {
        internal PSpLInstance(FileReader reader)
            : base(reader)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new PSpLElement(reader);
            }
        }
    }
    public class PSpLElement
    {
        private int unknown;
        private InstanceLink<PSpcInstance> pspc;

        internal PSpLElement(FileReader reader)
        {
            unknown = reader.ReadInt32();
            pspc = reader.ReadInstanceLink<PSpcInstance>();
        }
        public int Unknown
        {
            get { return unknown; }
        }
        public PSpcInstance PSpc
        {
            get { return pspc.Instance; }
        }
    }

    /// <summary>
    /// Nine point pairs and a texture link, with the pairs read as two separate arrays rather than
    /// interleaved.
    /// </summary>
    public class PSpcInstance : Instance
    {
        private Point[] topLeftPoints;
        private Point[] bottomRightPoints;
        private InstanceLink<TXMPInstance> txmp;

        internal PSpcInstance(FileReader reader)
            : base(reader)
        {
            // All nine top-left points come first, then all nine bottom-right points, so index i
            // in each array forms one pair.
            topLeftPoints = reader.ReadPointArray(9);
            bottomRightPoints = reader.ReadPointArray(9);
            // The texture link is read after both point arrays.
            txmp = reader.ReadInstanceLink<TXMPInstance>();
        }
        public Point[] TopLeftPoints
        {
            get { return topLeftPoints; }
        }
        public Point[] BottomRightPoints
        {
            get { return bottomRightPoints; }
        }
        public TXMPInstance Texture
        {
            get { return txmp.Instance; }
        }
        /// <summary>
        /// Builds a new array of nine rectangles on every get, so changes to the result do not
        /// affect the stored points.
        /// </summary>
        public Rectangle[] Rectangles
        {
            get
            {
                // The length is fixed at nine to match the two point arrays read in the
                // constructor.
                Rectangle[] rectangles = new Rectangle[9];
                for (int i = 0; i < rectangles.Length; i++)
                {
                    // A bottom-right point of (0, 0) marks an empty slot, which keeps the default
                    // Rectangle with every field zero; the top-left point is then ignored.
                    if ((bottomRightPoints[i].X != 0) || (bottomRightPoints[i].Y != 0))
                    {
                        // Width and height are the differences between the two corners, so
                        // top-left (2, 3) and bottom-right (10, 7) give Rectangle(2, 3, 8, 4).
                        rectangles[i] = new Rectangle(
                            topLeftPoints[i].X,
                            topLeftPoints[i].Y,
                            bottomRightPoints[i].X - topLeftPoints[i].X,
                            bottomRightPoints[i].Y - topLeftPoints[i].Y);
                    }
                }
                // The result always has nine entries, even when some of them are empty.
                return rectangles;
            }
        }
    }
}
