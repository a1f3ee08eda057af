/*
 * A sound: its wave format fields (format tag, channels, sample rate, bytes a second, block align,
 * bits a sample), its duration in 1/60 s, and the size and raw offset of its sample data.
 * GetSoundData wraps the samples in a complete RIFF/WAVE file.
 */
using System.IO;
using System.Text;

namespace Syvara.Files
{
	public class SNDDInstance : Instance
	{
		int formatTag;
		int channelCount;
		int sampleRate;
		int bytesPerSecond;
		int blockAlign;
		int bitsPerSample;
		int duration;
		int dataSize;
		int dataOffset;

		internal SNDDInstance(FileReader reader) : base(reader)
		{
			this.formatTag = reader.ReadInt16();
			this.channelCount = reader.ReadInt16();
			this.sampleRate = reader.ReadInt32();
			this.bytesPerSecond = reader.ReadInt32();
			this.blockAlign = reader.ReadInt16();
			this.bitsPerSample = reader.ReadInt16();
			this.duration = reader.ReadInt32();
			this.dataSize = reader.ReadInt32();
			this.dataOffset = reader.ReadInt32();
		}

		public int ChannelCount
		{
			get { return this.channelCount; }
		}

		public int SampleRate
		{
			get { return this.sampleRate; }
		}

		public int BitsPerSample
		{
			get { return this.bitsPerSample; }
		}

		public int Duration
		{
			get { return this.duration; }
		}

		public int DataSize
		{
			get { return this.dataSize; }
		}

		public byte[] GetSoundData()
		{
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream, Encoding.ASCII);

			writer.Write("RIFF".ToCharArray());
			writer.Write(36 + this.dataSize);
			writer.Write("WAVEfmt ".ToCharArray());
			writer.Write(16);
			writer.Write((short)this.formatTag);
			writer.Write((short)this.channelCount);
			writer.Write(this.sampleRate);
			writer.Write(this.bytesPerSecond);
			writer.Write((short)this.blockAlign);
			writer.Write((short)this.bitsPerSample);
			writer.Write("data".ToCharArray());
			writer.Write(this.dataSize);
			writer.Write(File.GetRawReader(this.dataOffset).ReadBytes(this.dataSize));

			return stream.ToArray();
		}
	}
}
