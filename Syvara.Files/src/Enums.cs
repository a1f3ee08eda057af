/*
 * Enums of fields read by the records, with the widths of their reads; most name no values.
 */
using System;

namespace Syvara.Files
{
	/// <summary>
	/// The underlying type of each enum matches the width of the field it is cast from, so changing
	/// it changes which stored values fit.
	/// </summary>
	public enum TRAMType : short
	{
	}

	public enum TRAMState : short
	{
	}

	[Flags]
	public enum TRAMBoneFlags
	{
	}

	/// <summary>
	/// The values are implicit and count from Pelvis at 0 to RightHand at 18, so a bone's number is
	/// its place in this list. Inserting or reordering names shifts every later value.
	/// </summary>
	public enum TRAMBone
	{
		Pelvis,
		LeftThigh,
		LeftCalf,
		LeftFoot,
		RightThigh,
		RightCalf,
		RightFoot,
		Spine,
		Chest,
		Neck,
		Head,
		LeftShoulder,
		LeftUpperArm,
		LeftForearm,
		LeftHand,
		RightShoulder,
		RightUpperArm,
		RightForearm,
		RightHand,
	}

	public enum TRAMVarient : ushort
	{
	}

	public enum TRAMFootstepType : short
	{
	}

	public enum TRAMDirection : short
	{
	}

	public enum TSFTStyle
	{
	}

	public enum WMDDStyle
	{
	}

	public enum WMDDState
	{
	}

	/// <summary>
	/// Button is 1 and the rest count up from it, so Slider is 7. A stored 0 has no name here.
	/// </summary>
	public enum WMDDControlClass : short
	{
		Button = 1,
		Checkbox,
		ComboBox,
		EditBox,
		List,
		Progress,
		Slider,
	}

	/// <summary>
	/// This enum is backed by ulong, so up to 64 flag bits fit. A value read into it keeps every
	/// bit, even though no flag is named.
	/// </summary>
	[Flags]
	public enum FILMAction : ulong
	{
	}

	[Flags]
	public enum ENVPFlags : ushort
	{
	}

	public enum ONCPBodyPart : ushort
	{
	}

	[Flags]
	public enum OBOAFlags
	{
	}

	[Flags]
	public enum OBANFlags
	{
	}

	[Flags]
	public enum CONSFlags
	{
	}

	[Flags]
	public enum DoorFlags : short
	{
	}

	[Flags]
	public enum AISAFlag : short
	{
	}

	[Flags]
	public enum IGStUsedFields : short
	{
	}

	public enum AISoundType
	{
	}
}
