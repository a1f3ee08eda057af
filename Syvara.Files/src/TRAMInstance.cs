/*
 * Parses one animation record from its fixed header, then follows twelve header offsets into the
 * file's raw data to build per-frame and per-event arrays. The constructor reads the header in
 * strict field order and keeps counts and offsets as locals. Only afterwards does it call the
 * private readers, each of which opens a fresh raw reader at an offset through File.GetRawReader.
 * The small record classes below each consume one fixed-size record from a shared reader, so
 * ReadRawArray can read them back to back. Getters return the stored values, except FinalRotation,
 * which converts to degrees, and the two direct-animation links, which resolve to instances.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	/// <summary>
	/// Bit values combined in one Int32 read from the header; the constructor tests RealWorld to
	/// decide whether per-frame positions are read.
	/// </summary>
	public enum TRAMFlags
	{
		Unk1				= 1,
		Unk2				= 2,
		NonStatic			= 4,
		Unk			 	= 8,
		/// <summary>
		/// The Compressed property below is decided by compressionSize, not by this bit.
		/// </summary>
		Compressed			= 0x20,
		Unk6				= 0x40,
		Alt					= 0x80,
		RealWorld			= 0x100,
	}

	/// <summary>
	/// Lets a property grid expand this object and its nested records; the Category attributes on
	/// properties group them there.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMInstance : Instance
	{
		/// <summary>
		/// Per-frame data: heights is null when its offset or the frame count is zero, while
		/// velocities and rotations are read without that check.
		/// </summary>
		float[] heights;
		Vector2[] velocities;
		/// <summary>
		/// Indexed [frame][bone]; every frame gets a full bone array, filled by keyframes or by
		/// interpolation in ReadRotations.
		/// </summary>
		Quaternion[][] rotations;
		/// <summary>
		/// Event arrays come from ReadRawArray and stay null, not empty, when their count or offset
		/// is zero, so callers must check for null.
		/// </summary>
		TRAMAttack[] attacks;
		TRAMSelfDamage[] damage;
		TRAMMotionBlur[] motionBlur;
		TRAMShortcut[] shortcuts;
		TRAMFootstep[] footsteps;
		TRAMParticle[] particles;
		TRAMPosition[] positions;
		TRAMSound[] sounds;
		/// <summary>
		/// Set to null after parsing when the animation has no attacks, although its header bytes
		/// are still consumed to keep the reader in place.
		/// </summary>
		TRAMExtentInfo extentInfo;
		TRAMFlags flags;
		InstanceLink<TRAMInstance> tram0;
		InstanceLink<TRAMInstance> tram1;
		TRAMBoneFlags usedParts;
		TRAMBoneFlags replacedParts;
		float finalRotation;
		TRAMDirection direction;
		TRAMThrowInfo throwInfo;
		int vocalization;
		string impactParticle;
		int hardPause;
		int softPause;
		/// <summary>
		/// An Int32 count, unlike the other event counts, which are single bytes.
		/// </summary>
		int soundCount;
		/// <summary>
		/// A value of 6 makes Compressed true and switches rotation decoding to
		/// ReadCompressedQuaternion.
		/// </summary>
		int compressionSize;
		TRAMType type;
		TRAMType aimingType;
		TRAMState fromState;
		TRAMState toState;
		TRAMVarient varient;
		int atomicStart;
		int atomicEnd;
		int endInterpolation;
		int maxInterpolation;
		int actionFrame;
		int firstLevel;
		int invulnerableStart;
		int invulnerableEnd;

		/// <summary>
		/// The header must be read in exactly this order and width; every skip and discarded read
		/// keeps the reader on the next field, so adding or removing one shifts every later field.
		/// </summary>
		internal TRAMInstance(FileReader reader) : base(reader)
		{
			reader.SkipUnused(4);

			// The offsets come in file order, which differs from the order the arrays are read
			// below; zero means absent wherever ReadRawArray, ReadHeights or the throw-info check
			// guards it.
			int heightsOffset = reader.ReadInt32();
			int velocitiesOffset = reader.ReadInt32();
			int attacksOffset = reader.ReadInt32();
			int damageOffset = reader.ReadInt32();
			int motionBlurOffset = reader.ReadInt32();
			int shortcutsOffset = reader.ReadInt32();
			int throwInfoOffset = reader.ReadInt32();
			int footstepsOffset = reader.ReadInt32();
			int particlesOffset = reader.ReadInt32();
			int positionsOffset = reader.ReadInt32();
			int soundsOffset = reader.ReadInt32();
			int rotationsOffset = reader.ReadInt32();

			flags = (TRAMFlags)reader.ReadInt32();
			tram0 = reader.ReadInstanceLink<TRAMInstance>();
			tram1 = reader.ReadInstanceLink<TRAMInstance>();
			usedParts = (TRAMBoneFlags)reader.ReadInt32();
			replacedParts = (TRAMBoneFlags)reader.ReadInt32();
			finalRotation = reader.ReadSingle();
			direction = (TRAMDirection)reader.ReadInt16();
			vocalization = reader.ReadUInt16();
			// Parsed inline because it occupies header bytes; it opens its own raw reader for its
			// extent list.
			extentInfo = new TRAMExtentInfo(reader);
			impactParticle = reader.ReadString(16);
			hardPause = reader.ReadUInt16();
			softPause = reader.ReadUInt16();
			soundCount = reader.ReadInt32();
			reader.SkipUnused(6);
			reader.ReadInt16(); 
			compressionSize = reader.ReadInt16();
			type = (TRAMType)reader.ReadInt16();
			aimingType = (TRAMType)reader.ReadInt16();
			fromState = (TRAMState)reader.ReadInt16();
			toState = (TRAMState)reader.ReadInt16();
			// Bone and frame counts are unsigned 16-bit values, so each ranges from 0 to 65535.
			int boneCount = reader.ReadUInt16();
			int frameCount = reader.ReadUInt16();
			reader.ReadUInt16();
			varient = (TRAMVarient)reader.ReadUInt16();
			reader.SkipDead(2);
			atomicStart = reader.ReadUInt16();
			atomicEnd = reader.ReadUInt16();
			endInterpolation = reader.ReadUInt16();
			maxInterpolation = reader.ReadUInt16();
			actionFrame = reader.ReadUInt16();
			firstLevel = reader.ReadUInt16();
			// From here each value is one byte, so there can be at most 255 of each event kind.
			invulnerableStart = reader.ReadByte();
			invulnerableEnd = reader.ReadByte();
			int attackCount = reader.ReadByte();
			int selfDamageCount= reader.ReadByte();
			int blurCount = reader.ReadByte();
			int shortcutCount = reader.ReadByte();
			int footstepCount = reader.ReadByte();
			int particleCount = reader.ReadByte();

			// Runs only after the whole header is read, because ReadRotations checks Compressed,
			// which depends on compressionSize set above.
			velocities = this.ReadVelocities(velocitiesOffset, frameCount);
			heights = this.ReadHeights(heightsOffset, frameCount);
			rotations = this.ReadRotations(rotationsOffset, frameCount, boneCount);

			attacks = this.ReadRawArray(attacksOffset, attackCount, r => new TRAMAttack(r));
			damage = this.ReadRawArray(damageOffset, selfDamageCount, r => new TRAMSelfDamage(r));
			footsteps = this.ReadRawArray(footstepsOffset, footstepCount, r => new TRAMFootstep(r));
			motionBlur = this.ReadRawArray(motionBlurOffset, blurCount, r => new TRAMMotionBlur(r));
			particles = this.ReadRawArray(particlesOffset, particleCount, r => new TRAMParticle(r));
			shortcuts = this.ReadRawArray(shortcutsOffset, shortcutCount, r => new TRAMShortcut(r));
			sounds = this.ReadRawArray(soundsOffset, soundCount, r => new TRAMSound(r));
			// Positions are read only when the RealWorld bit is clear, otherwise Positions stays
			// null; with flags 0x104, for example, 0x104 & 0x100 is nonzero and no positions are
			// read.
			if ((flags & TRAMFlags.RealWorld) == 0)
			{
				positions = this.ReadRawArray(positionsOffset, frameCount, r => new TRAMPosition(r));
			}
			
			// Extent info is kept only for animations with at least one attack.
			if (attackCount == 0)
			{
				extentInfo = null;
			}

			// Throw info lives in raw data and is read only when its offset is nonzero; otherwise
			// ThrowInfo is null.
			if (throwInfoOffset != 0)
			{
				throwInfo = new TRAMThrowInfo(File.GetRawReader(throwInfoOffset));
			}
		}

		public int AtomicEnd
		{
			get { return atomicEnd; }
		}

		public int AtomicStart
		{
			get { return atomicStart; }
		}

		public TRAMThrowInfo ThrowInfo
		{
			get { return throwInfo; }
		}

		public string ImpactParticle
		{
			get { return impactParticle; }
		}

		public int InvulnerableStart
		{
			get { return invulnerableStart; }
		}

		public int InvulnerableEnd
		{
			get { return invulnerableEnd; }
		}

		public int SoftPause
		{
			get { return softPause; }
		}

		public int HardPause
		{
			get { return hardPause; }
		}

		[Category("Attack")]
		public TRAMAttack[] Attacks
		{
			get { return attacks; }
		}

		public TRAMSelfDamage[] Damage
		{
			get { return damage; }
		}

		[Category("Sound")]
		public TRAMFootstep[] Footsteps
		{
			get { return footsteps; }
		}

		public TRAMPosition[] Positions
		{
			get { return positions; }
		}

		public TRAMMotionBlur[] MotionBlur
		{
			get { return motionBlur; }
		}

		public TRAMParticle[] Particles
		{
			get { return particles; }
		}

		[Category("Attack")]
		public TRAMExtentInfo ExtentInfo
		{
			get { return extentInfo; }
		}

		public int EndInterpolation
		{
			get { return endInterpolation; }
		}
		
		public int MaximalInterpolation
		{
			get { return maxInterpolation; }
		}

		[Category("Overlay")]
		public TRAMBoneFlags UsedParts
		{
			get { return usedParts; }
		}

		[Category("Overlay")]
		public TRAMBoneFlags ReplacedParts
		{
			get { return replacedParts; }
		}

		/// <summary>
		/// Both direct-animation properties return the instance that the link read in the
		/// constructor resolves to.
		/// </summary>
		[Category("Direct Animation")]
		public TRAMInstance DirectAnimation0
		{
			get { return tram0.Instance; }
		}

		[Category("Direct Animation")]
		public TRAMInstance DirectAnimation1
		{
			get { return tram1.Instance; }
		}

		public TRAMFlags Flags
		{
			get { return flags; }
		}

		public float[] Heights
		{
			get { return heights; }
		}

        public Vector2[] Velocities
        {
            get { return velocities; }
        }

		public Quaternion[][] Rotations
		{
			get { return rotations; }
		}

		public bool Compressed
		{
			// Decided by compressionSize rather than by the Compressed flag bit.
			get { return compressionSize == 6; }
		}

		public int FrameCount
		{
			// Taken from the velocities array length rather than from a stored count.
			get { return velocities.Length; }
		}

		public float FinalRotation
		{
			// Stored in radians and converted on every read; a stored value of pi is returned as
			// 180.
			get { return MathHelper.ToDegrees(finalRotation); }
		}

		public TRAMDirection Direction
		{
			get { return direction; }
		}

		[Category("Lookup")]
		public int FirstLevel
		{
			get { return firstLevel; }
		}

		[Category("Lookup")]
		public TRAMShortcut[] Shortcuts
		{
			get { return shortcuts; }
		}

		[Category("Lookup")]
		public TRAMVarient Varient
		{
			get { return varient; }
		}

		[Category("Lookup")]
		public TRAMState FromState
		{
			get { return fromState; }
		}

		[Category("Lookup")]
		public TRAMState ToState
		{
			get { return toState; }
		}

		[Category("Lookup")]
		public TRAMType Type
		{
			get { return type; }
		}

		public TRAMType AimingType
		{
			get { return aimingType; }
		}

		[Category("Sound")]
		public TRAMSound[] Sounds
		{
			get { return sounds; }
		}

		/// <summary>
		/// Uses the instance name as this object's display text.
		/// </summary>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Reads count Vector2 values with no zero-offset or zero-count check, unlike ReadHeights.
		/// </summary>
		Vector2[] ReadVelocities(int offset, int count)
		{
			FileReader reader = File.GetRawReader(offset);
			return reader.ReadVector2Array(count);
		}

		/// <summary>
		/// Returns null rather than an empty array when the offset or the count is zero.
		/// </summary>
		float[] ReadHeights(int offset, int count)
		{
			if (offset == 0 || count == 0) return null;
			FileReader reader = File.GetRawReader(offset);
			return reader.ReadSingleArray(count);
		}

		/// <summary>
		/// Decodes per-bone keyframe streams. The data at offset begins with one 16-bit relative
		/// offset per bone. Each bone's stream holds a quaternion, then a byte giving how many
		/// frames later the next keyframe falls, and the skipped frames are filled by linear
		/// interpolation.
		/// </summary>
		Quaternion[][] ReadRotations(int offset, int frameCount, int boneCount)
		{
			// Every frame's bone array is allocated first, because interpolation writes into
			// frames before the current keyframe.
			Quaternion[][] r = new Quaternion[frameCount][];
			for (int i = 0; i < frameCount; i++)
			{
				r[i] = new Quaternion[boneCount];
			}

			FileReader reader = File.GetRawReader(offset);
			ushort[] offsets = reader.ReadUInt16Array(boneCount);

			for (int b = 0; b < boneCount; b++)
			{
				// Each bone's stream starts at the table base plus that bone's relative offset.
				reader = File.GetRawReader(offset + offsets[b]);
				// f is the gap back to the previous keyframe; starting at 0 makes q1 the default
				// value at frame 0 and skips interpolation for the first key.
				int f = 0;

				for (int i = 0; i < frameCount; )
				{
					Quaternion q1 = r[i - f][b]; // q1 for interpolation

					Quaternion q;
					if (this.Compressed) q = reader.ReadCompressedQuaternion();
					else q = reader.ReadQuaternion();
					// Example: the previous key is at frame 0 and the gap byte is 3, so i is 3;
					// frames 1 and 2 get Lerp weights 1/3 and 2/3, and frame 3 gets q.
					for (int j = 1; j < f; j++)
					{
						r[i - f + j][b] = Quaternion.Lerp(q1, q, (float)j / f);
					}
					r[i][b] = q;

					// No gap byte follows the keyframe on the last frame; f = 1 moves i to
					// frameCount and ends the loop.
					if (i < frameCount - 1) f = reader.ReadByte();
					else f = 1;
					i += f;
				}
			}

			return r;
		}

		delegate T ReadElement<T>(FileReader reader);

		/// <summary>
		/// Reads count records back to back from one reader, so each element constructor must
		/// consume exactly one record; returns null when count or offset is zero.
		/// </summary>
		T[] ReadRawArray<T>(int offset, int count, ReadElement<T> elementReader)
		{
			if (count == 0 || offset == 0) return null;

			FileReader reader = File.GetRawReader(offset);
			T[] r = new T[count];
			for (int i = 0; i < r.Length; i++) r[i] = elementReader(reader);
			return r;
		}
	}

	/// <summary>
	/// Four-byte record: a 16-bit frame, then a 16-bit footstep type.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMFootstep
	{
		int frame;
		TRAMFootstepType type;

		internal TRAMFootstep(FileReader reader)
		{
			frame = reader.ReadInt16();
			type = (TRAMFootstepType)reader.ReadInt16();
		}

		public int Frame
		{
			get { return frame; }
		}

		public TRAMFootstepType Type
		{
			get { return type; }
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMSound
	{
		int frame;
		string name;

		/// <summary>
		/// The name comes before the frame in the record, so the read order differs from the field
		/// order.
		/// </summary>
		internal TRAMSound(FileReader reader)
		{
			name = reader.ReadString(32);
			frame = reader.ReadInt16();
		}

		public int Frame
		{
			get { return frame; }
		}

		public string Name
		{
			get { return name; }
		}
	}

	/// <summary>
	/// 12-byte record; the trailing one-byte skip makes the next record in the array start at the
	/// right place.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMMotionBlur
	{
		TRAMBoneFlags bones;
		int lifetime;
		int alpha;
		int interval;
		int start;
		int end;

		internal TRAMMotionBlur(FileReader reader)
		{
			bones = (TRAMBoneFlags)reader.ReadInt32();
			start = reader.ReadInt16();
			end = reader.ReadInt16();
			lifetime = reader.ReadByte();
			alpha = reader.ReadByte();
			interval = reader.ReadByte();
			reader.SkipUnused(1);
		}


		public TRAMBoneFlags Bones
		{
			get { return bones; }
		}

		public int Lifetime
		{
			get { return lifetime; }
		}

		public int Alpha
		{
			get { return alpha; }
		}

		public int Interval
		{
			get { return interval; }
		}

		public int Start
		{
			get { return start; }
		}

		public int End
		{
			get { return end; }
		}
	}

	/// <summary>
	/// Bit masks for the Int32 flags field of each attack record.
	/// </summary>
	public enum TRAMAttackFlags
	{
		AdjustOffset             = 1,
		NoShockWaves             = 0x40,
		VeryHighTrajectory       = 0x100,
		HighTrajectory           = 0x200,
		NormalTrajectory         = 0x400,
		RollBackAttacker         = 0x4000,
		DoesntHeadTrack          = 0x20000,
		Play3DImpact             = 0x400000,
		NoImpactSound            = 0x4000000,
	}

	/// <summary>
	/// 32-byte record: three 32-bit fields, seven 16-bit fields and six skipped bytes; the skip
	/// keeps consecutive attacks in step.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMAttack
	{
	    TRAMBoneFlags bones;
		float knockback;
	    TRAMAttackFlags flags;
		int damage;
		int start;
		int end;
	    TRAMType hitAnimationType;
		int hitLength;
		int stunLength;
		int staggerLength;

		internal TRAMAttack(FileReader reader)
		{
		    bones = (TRAMBoneFlags)reader.ReadInt32();
			knockback = reader.ReadSingle();
		    flags = (TRAMAttackFlags)reader.ReadInt32();
			damage = reader.ReadInt16();
			start = reader.ReadInt16();
			end = reader.ReadInt16();
			hitAnimationType = (TRAMType)reader.ReadInt16();
			hitLength = reader.ReadInt16();
			stunLength = reader.ReadInt16();
			staggerLength = reader.ReadInt16();
			reader.SkipUnused(6);
		}

	    public TRAMBoneFlags Bones
	    {
            get { return bones; }
	    }

	    public TRAMAttackFlags Flags
	    {
	        get { return flags; }
	    }

	    public int Damage
	    {
            get { return damage; }
	    }

	    public TRAMType HitAnimType
	    {
            get { return hitAnimationType; }
	    }

		public int Start
		{
			get { return start; }
		}

		public int End
		{
			get { return end; }
		}

		public int HitLength
		{
			get { return hitLength; }
		}

		public int StunLength
		{
			get { return stunLength; }
		}

		public int StaggerLength
		{
			get { return staggerLength; }
		}
	}

	/// <summary>
	/// 24-byte record: start and end frames, a 32-bit bone value and a 16-wide name, which ToString
	/// shows.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMParticle
	{
		int start;
		int end;
		TRAMBone bone;
		string name;

		internal TRAMParticle(FileReader reader)
		{
			start = reader.ReadInt16();
			end = reader.ReadInt16();
			bone = (TRAMBone)reader.ReadInt32();
			name = reader.ReadString(16);
		}

		public int Start
		{
			get { return start; }
		}

		public int End
		{
			get { return end; }
		}

		public TRAMBone Bone
		{
			get { return bone; }
		}

		public string Name
		{
			get { return name; }
		}

		public override string ToString()
		{
			return name;
		}
	}

	/// <summary>
	/// Eight-byte record of 16-bit values scaled by 0.01, so a stored x of 250 becomes 2.5; height
	/// is read unsigned, so it cannot be negative.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMPosition
	{
		float x;
		float z;
		float height;
		float yOffset;

		internal TRAMPosition(FileReader reader)
		{
			x = reader.ReadInt16() * 0.01f;
			z = reader.ReadInt16() * 0.01f;
			height = reader.ReadUInt16() * 0.01f;
			yOffset = reader.ReadInt16() * 0.01f;
		}

		public float X
		{
			get { return x; }
		}

		public float Z
		{
			get { return z; }
		}

		public float Height
		{
			get { return height; }
		}

		public float YOffset
		{
			get { return yOffset; }
		}
	}

	/// <summary>
	/// Parsed inline from the animation header; the extent list lies elsewhere and is reached
	/// through an offset in the file given by reader.InstanceFile.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMExtentInfo
	{
		float maxLength;
		float minY;
		float maxY;
		float[] lengths;
		TRAMExtentSummary firstExtent;
		TRAMExtentSummary maxExtent;
		int movementMode;
		TRAMExtent[] extents;

        public TRAMExtentInfo(FileReader reader)
		{
			maxLength = reader.ReadSingle();
			minY = reader.ReadSingle();
			maxY = reader.ReadSingle();
			// Always exactly 36 lengths.
			lengths = reader.ReadSingleArray(36);
			firstExtent = new TRAMExtentSummary(reader);
			maxExtent = new TRAMExtentSummary(reader);
			movementMode = reader.ReadInt32();
			// The count sizes the array even when the offset is zero, and in that case every
			// element stays null.
			extents = new TRAMExtent[reader.ReadInt32()];
			int extentsOffset = reader.ReadInt32();

			if (extentsOffset != 0)
			{
				FileReader extentReader = reader.InstanceFile.GetRawReader(extentsOffset);
				for (int i = 0; i < extents.Length; i++) 
					extents[i] = new TRAMExtent(extentReader);
			}
		}

		public float MaxLength
		{
			get { return maxLength; }
		}

		public float MinY
		{
			get { return minY; }
		}

		public float MaxY
		{
			get { return maxY; }
		}

		public float[] Lengths
		{
			get { return lengths; }
		}

		public TRAMExtentSummary FirstExtent
		{
			get { return firstExtent; }
		}

		public TRAMExtentSummary MaxExtent
		{
			get { return maxExtent; }
		}

		public int MovementMode
		{
			get { return movementMode; }
		}

		public TRAMExtent[] Extents
		{
			get { return extents; }
		}
	}

	/// <summary>
	/// 32-byte record, read twice in a row inside the extent info.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMExtentSummary
	{
		int frame;
		int attack;
		int attackOffset;
		float x;
		float z;
		float height;
		float length;
		float minY;
		float maxY;
		float angle;

		public TRAMExtentSummary(FileReader reader)
		{
			frame = reader.ReadInt16();
			attack = reader.ReadByte();
			attackOffset = reader.ReadByte();
			x = reader.ReadSingle();
			z = reader.ReadSingle();
			height = reader.ReadSingle();
			length = reader.ReadSingle();
			minY = reader.ReadSingle();
			maxY = reader.ReadSingle();
			angle = reader.ReadSingle();
		}

		public int Frame
		{
			get { return frame; }
		}

		public int Attack
		{
			get { return attack; }
		}

		public int AttackOffset
		{
			get { return attackOffset; }
		}

		public float X
		{
			get { return x; }
		}

		public float Z
		{
			get { return z; }
		}

		public float Height
		{
			get { return height; }
		}

		public float Length
		{
			get { return length; }
		}

		public float MinY
		{
			get { return minY; }
		}

		public float MaxY
		{
			get { return maxY; }
		}

		public float Angle
		{
			get { return angle; }
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMExtent
	{
		int frame;
		float angle;
		float length;
		float minY;
		float maxY;

		internal TRAMExtent(FileReader reader)
		{
			frame = reader.ReadInt16();
			// Maps the 16-bit angle onto 0 to 2π, so 65535 gives 2π and 16384 gives about 1.571.
			angle = reader.ReadUInt16() * MathHelper.TwoPi / 65535.0f;
			// Length is unsigned while minY and maxY are signed, and each is scaled by 0.01.
			length = reader.ReadUInt16() * 0.01f;
			reader.SkipUnused(2);
			minY = reader.ReadInt16() * 0.01f;
			maxY = reader.ReadInt16() * 0.01f;
		}

		public int Frame
		{
			get { return frame; }
		}

		public float Angle
		{
			get { return angle; }
		}

		public float Length
		{
			get { return length; }
		}

		public float MinY
		{
			get { return minY; }
		}

		public float MaxY
		{
			get { return maxY; }
		}
	}

	/// <summary>
	/// Eight-byte record: from-state, a one-byte length, one skipped byte, then a 32-bit flags
	/// value.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMShortcut
	{
		TRAMState fromState;
		int length;
		int flags;

		internal TRAMShortcut(FileReader reader)
		{
			fromState = (TRAMState)reader.ReadInt16();
			length = reader.ReadByte();
			reader.SkipUnknown(1);
			flags = reader.ReadInt32();
		}

		public TRAMState FromState
		{
			get { return fromState; }
		}

		public int Length
		{
			get { return length; }
		}

		public int Flags
		{
			get { return flags; }
		}
	}

	/// <summary>
	/// Four-byte record: damage, then frame.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMSelfDamage
	{
		int damage;
		int frame;

		internal TRAMSelfDamage(FileReader reader)
		{
			damage = reader.ReadInt16();
			frame = reader.ReadInt16();
		}

		public int Damage
		{
			get { return damage; }
		}

		public int Frame
		{
			get { return frame; }
		}
	}

	/// <summary>
	/// Built only when the animation's throw-info offset is nonzero.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRAMThrowInfo
	{
		Vector3 position;
		float angle;
		float distance;
		TRAMType type;

        public TRAMThrowInfo(FileReader reader)
		{
			position = reader.ReadVector3();
			angle = reader.ReadSingle();
			distance = reader.ReadSingle();
			type = (TRAMType)reader.ReadInt32();
		}

		public Vector3 Position
		{
			get { return position; }
		}

		public float Angle
		{
			get { return angle; }
		}

		public float Distance
		{
			get { return distance; }
		}

		public TRAMType Type
		{
			get { return type; }
		}
	}
}
