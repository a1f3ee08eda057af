/*
 * A geometry: links to its points, vertex normals, texture coordinates, triangle strips, face
 * normals, faces (a face normal index for each triangle) and texture.
 */
using System.ComponentModel;

namespace Syvara.Files
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class M3GMInstance : Instance
	{
		/// <summary>
		/// Two fields share VCRAInstance and two share IDXAInstance, so only their order of reading
		/// tells vertex normals from face normals and strips from faces.
		/// </summary>
		InstanceLink<PNTAInstance> points;
		InstanceLink<VCRAInstance> vertexNormals;
		InstanceLink<TXCAInstance> texCoords;
		InstanceLink<IDXAInstance> triStrips;
		InstanceLink<VCRAInstance> faceNormals;
		InstanceLink<IDXAInstance> faces;
		InstanceLink<TXMPInstance> texture;

		/// <summary>
		/// Seven links follow the header in stored order. Swapping two reads of the same type would
		/// still compile and load, but would silently swap their meanings.
		/// </summary>
		internal M3GMInstance(FileReader reader) : base(reader)
		{
			this.points = reader.ReadInstanceLink<PNTAInstance>();
			this.vertexNormals = reader.ReadInstanceLink<VCRAInstance>();
			this.texCoords = reader.ReadInstanceLink<TXCAInstance>();
			this.triStrips = reader.ReadInstanceLink<IDXAInstance>();
			this.faceNormals = reader.ReadInstanceLink<VCRAInstance>();
			this.faces = reader.ReadInstanceLink<IDXAInstance>();
			this.texture = reader.ReadInstanceLink<TXMPInstance>();
		}

		/// <summary>
		/// Like every getter here, this returns null when the reference was empty. Otherwise it
		/// returns the linked record, read on first use.
		/// </summary>
		public PNTAInstance Points
		{
			get { return this.points.Instance; }
		}

		public VCRAInstance VertexNormals
		{
			get { return this.vertexNormals.Instance; }
		}

		public TXCAInstance TexCoords
		{
			get { return this.texCoords.Instance; }
		}

		public IDXAInstance TriStrips
		{
			get { return this.triStrips.Instance; }
		}

		public VCRAInstance FaceNormals
		{
			get { return this.faceNormals.Instance; }
		}

		public IDXAInstance Faces
		{
			get { return this.faces.Instance; }
		}

		public TXMPInstance Texture
		{
			get { return this.texture.Instance; }
		}
	}
}
