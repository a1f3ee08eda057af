/*
 * Reads a dialog record: a 256-byte text, dialog id, state and style, a bounds rectangle and a
 * counted list of controls. Each control repeats the text, state, style and bounds layout after a
 * 16-bit class and id, then adds a font family link, font style, RGB colour and font size. The
 * dialog reads its controls right after the count from the same reader, so each control must
 * consume exactly its own bytes.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class WMDDInstance : Instance
	{
		internal WMDDInstance(FileReader reader)
			: base(reader)
		{
			this.text = reader.ReadString(256);
			this.dialogId = reader.ReadInt32();
			this.state = (WMDDState)reader.ReadInt32();
			this.style = (WMDDStyle)reader.ReadInt32();
			this.bounds = reader.ReadRectangle();

			// The 32-bit count sizes the array before any control is read, and zero leaves it
			// empty.
			this.controls = new WMDDControl[reader.ReadInt32()];
			for (int i = 0; i < this.controls.Length; i++)
			{
				this.controls[i] = new WMDDControl(reader);
			}
		}

		public int DialogId { get { return this.dialogId; } }
		public string Text { get { return this.text; } }
		public WMDDState State { get { return this.state; } }
		public WMDDStyle Style { get { return this.style; } }
		public Rectangle Bounds { get { return this.bounds; } }
		public WMDDControl[] Controls { get { return this.controls; } }

		private string text;
		private int dialogId;
		private WMDDState state;
		private WMDDStyle style;
		private Rectangle bounds;
		private WMDDControl[] controls;
	}

	/// <summary>
	/// The expandable converter lets a property grid open each control in a dialog's Controls
	/// array.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class WMDDControl
	{
		internal WMDDControl(FileReader reader)
		{
			this.text = reader.ReadString(256);

			this.classId = (WMDDControlClass)reader.ReadInt16();
			this.controlId = reader.ReadInt16();

			// state
			this.state = (WMDDState)reader.ReadInt32();

			// style
			this.style = (WMDDStyle)reader.ReadInt32();

			// location
			this.bounds = reader.ReadRectangle();

			// Font_Family/Size/Style
            this.fontFamily = reader.ReadInstanceLink<TSFFInstance>();
			this.fontStyle = (TSFTStyle)reader.ReadInt32();
            this.fontColor = reader.ReadColorRgb();
			// Two bytes after the RGB colour are skipped so that the 16-bit font size is read at
			// its stored offset.
			reader.SkipUnused(2);
			this.fontSize = reader.ReadInt16();
		}

		public WMDDControlClass ClassId { get { return classId; } }
		public int ControlId { get { return controlId; } }
		public string Text { get { return text; } }
		public WMDDStyle Style { get { return style; } }
		public WMDDState State { get { return state; } }

		public Rectangle Bounds { get { return this.bounds; } }

		public TSFFInstance FontFamily { get { return fontFamily.Instance; } }
		public TSFTStyle FontStyle { get { return fontStyle; } }
		public int FontSize { get { return fontSize; } }
		public Color FontColor { get { return fontColor;  } }

		private string text;
		private WMDDControlClass classId;
		private int controlId;
		private WMDDState state;
		private	WMDDStyle style;
		private Rectangle bounds;
		private InstanceLink<TSFFInstance> fontFamily;
		private TSFTStyle fontStyle;
		private Color fontColor;
		private int fontSize;
	}
}
