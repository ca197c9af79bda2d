namespace RenderHeads.GPUImage
{
	using SlimDX;
	using SlimDX.Direct3D9;

	/// <summary>
	/// Structure describing a formatted vertex with position and texture coordinates.
	/// </summary>
	public struct PositionTextured2
	{
		/// <summary>
		/// Describes the flexible vertex format of the vertex structure as passed
		/// to Direct3D.
		/// </summary>
		public const VertexFormat Format = VertexFormat.Position | VertexFormat.Texture2;

		/// <summary>
		/// The field order is the memory layout Direct3D reads: position, then the first and second
		/// texture coordinates. Reordering breaks the vertex format.
		/// </summary>
		public float X;
		public float Y;
		public float Z;
		public float Tu;
		public float Tv;
		public float Tu2;
		public float Tv2;

		/// <summary>
		/// Same as the float overload, taking the position as a vector.
		/// </summary>
		public PositionTextured2(Vector3 pos, float u1, float v1, float u2, float v2)
		{
			this.X = pos.X;
			this.Y = pos.Y;
			this.Z = pos.Z;
			this.Tu = u1;
			this.Tv = v1;
			this.Tu2 = u2;
			this.Tv2 = v2;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xvalue">x co-ordinate</param>
		/// <param name="yvalue">y co-ordinate</param>
		/// <param name="zvalue">z co-ordinate</param>
		/// <param name="u1">first U texture co-ordinate</param>
		/// <param name="v1">first V texture co-ordinate</param>
		/// <param name="u2">second U texture co-ordinate</param>
		/// <param name="v2">second V texture co-ordinate</param>
		public PositionTextured2(float xvalue, float yvalue, float zvalue, float u1, float v1, float u2, float v2)
		{
			this.X = xvalue;
			this.Y = yvalue;
			this.Z = zvalue;
			this.Tu = u1;
			this.Tv = v1;
			this.Tu2 = u2;
			this.Tv2 = v2;
		}

		/// <summary>
		/// Vertex Position
		/// </summary>
		public Vector3 Position
		{
			get
			{
				return new Vector3(this.X, this.Y, this.Z);
			}
			set
			{
				this.X = value.X;
				this.Y = value.Y;
				this.Z = value.Z;
			}
		}

		/// <summary>
		/// Seven floats of 4 bytes each, so 28 bytes.
		/// </summary>
		public static int StrideSize
		{
			get
			{
				return (3 + 4) * sizeof(float);
			}
		}

		/// <summary>
		/// Returns the vertex declaration as a string
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Returns the type name only, not the vertex values.
			return "PositionTextured2";
		}
	}
}
