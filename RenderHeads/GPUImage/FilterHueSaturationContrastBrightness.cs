/*
 * Folds hue, saturation, contrast and brightness into one 4x4 colour matrix, which is uploaded to
 * the HueSaturationContrastBrightness effect. ApplyState rebuilds the matrix from the four values
 * on every call. The setters only store numbers, so changes take effect at the next ApplyState.
 * Each adjustment is built as its own matrix and multiplied into the total. The translation,
 * saturation and hue parts are transposed before being combined.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterHueSaturationContrastBrightness : ImageFilter
	{
		Effect					m_effect;
		EffectHandle			m_paramTexture;
		EffectHandle			m_paramTextureSize;
		EffectHandle			m_paramMatrix;
		Texture					m_texture;

		private float			m_hue;
		private float			m_saturation;
		private float			m_contrast;
		private float			m_brightness;
		private SlimDX.Matrix	m_matrix;


		[FilterParamAttribute]
		public float Hue
		{
			get { return m_hue; }
			set { m_hue = value; }
		}

		[FilterParamAttribute]
		public float Saturation
		{
			get { return m_saturation; }
			set { m_saturation = value; }
		}

		[FilterParamAttribute]
		public float Contrast
		{
			get { return m_contrast; }
			set { m_contrast = value; }
		}

		[FilterParamAttribute]
		public float Brightness
		{
			get { return m_brightness; }
			set { m_brightness = value; }
		}

		/// <summary>
		/// True at the RestoreState defaults, where every part of the matrix reduces to the
		/// identity.
		/// </summary>
		override public bool IsPassThrough
		{
			get
			{
				return ( m_hue == 0 && m_brightness == 0 && 
						 m_contrast == 0 && m_saturation == 1 );
			}
		}

		public FilterHueSaturationContrastBrightness(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.CoreFilters.Shaders.HueSaturationContrastBrightness.fxb");
			AddBasicDeviceLossHandler(renderer);
			
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramMatrix = m_effect.GetParameter(null, "colorMatrix");

			RestoreState();
		}


		override public void Dispose()
		{
			if( m_effect != null )
			{	m_effect.Dispose();
				m_effect = null;
			}
		}

		override public void SetInputTexture(Texture texture, float width, float height)
		{
			m_texture = texture;
		}


		override public void ApplyState()
		{
			m_effect.SetTexture(m_paramTexture, m_texture);

			if( m_texture != null )
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue( m_paramTextureSize, new SlimDX.Vector4(desc.Width, desc.Height, 0, 0) );
			}

			SlimDX.Matrix hsMatrix = BuildSaturationMatrix(this.m_saturation);
			// Hue is a fraction of a full turn: 0.25 becomes about pi/2 radians, and 1 is a whole
			// turn.
			SlimDX.Matrix htMatrix = BuildHueMatrix(this.m_hue * 3.1415925f * 2);

			
			// Contrast 0 gives a scale of 1, so the +0.5 and -0.5 translations around it cancel.
			// Only a nonzero contrast changes the result.
			SlimDX.Matrix scaleMatrix = SlimDX.Matrix.Scaling(this.m_contrast + 1, this.m_contrast + 1, this.m_contrast + 1);
            SlimDX.Matrix translateMatrix05 = SlimDX.Matrix.Translation(0.5F, 0.5F, 0.5F);
            SlimDX.Matrix translateMatrixn05 = SlimDX.Matrix.Translation(-0.5F, -0.5F, -0.5F);
			// Brightness adds the same offset to all three channels.
			SlimDX.Matrix brightMatrix = SlimDX.Matrix.Translation(this.m_brightness, this.m_brightness, this.m_brightness);

			translateMatrix05 = SlimDX.Matrix.Transpose(translateMatrix05);
			translateMatrixn05 = SlimDX.Matrix.Transpose(translateMatrixn05);
			brightMatrix = SlimDX.Matrix.Transpose(brightMatrix);

			this.m_matrix  = SlimDX.Matrix.Identity;
			this.m_matrix *= translateMatrix05;
			this.m_matrix *= scaleMatrix;
			this.m_matrix *= translateMatrixn05;
			this.m_matrix *= brightMatrix;
			this.m_matrix *= hsMatrix;
			this.m_matrix *= htMatrix;


			m_effect.SetValue( m_paramMatrix, m_matrix );
		}


		override public void RestoreState()
		{
			m_brightness		= 0;
			m_contrast			= 0;
			m_hue				= 0;
			m_saturation		= 1;
			m_matrix			= Matrix.Identity;
		}


		override public Effect GetEffect()
		{
			return m_effect;
		}




		/// <summary>
		/// The three weights sum to 1.0. At saturation 1 the off-diagonal terms vanish and the
		/// matrix is the identity. At 0, every output channel becomes the same sum
		/// 0.3086R+0.6094G+0.0820B, which is a grey. Above 1 the terms go negative and push colours
		/// away from that grey.
		/// </summary>
		private SlimDX.Matrix BuildSaturationMatrix(float saturation)
		{
			const float rwgt = 0.3086f;
			const float gwgt = 0.6094f;
			const float bwgt = 0.0820f;

			float s = 1 - saturation;
			float x = rwgt * s;
			float y = gwgt * s;
			float z = bwgt * s;

			SlimDX.Matrix result = Matrix.Identity;
			result.M11 = x + saturation; result.M12 = x;			result.M13 = x;				result.M14 = 0;
			result.M21 = y;				result.M22 = y + saturation; result.M23 = y;				result.M24 = 0;
			result.M31 = z;				result.M32 = z;				result.M33 = z + saturation; result.M34 = 0;

			result = Matrix.Transpose(result);
			return result;
		}

		private float Deg2Rad ( float degree )
		{
			return (degree * 3.1415627f / 180f);
		}

		/// <summary>
		/// Builds m2 from a 45 degree X rotation, a -35 degree Y rotation and a shear taken from
		/// the rotated weight vector. The result is m2, times a Z rotation by hue, times the
		/// inverse of m2. At hue 0 the Z rotation is the identity, so the product collapses to the
		/// identity.
		/// </summary>
		private SlimDX.Matrix BuildHueMatrix(float hue)
		{
			const float rwgt = 0.3086f;
			const float gwgt = 0.6094f;
			const float bwgt = 0.0820f;


			Vector4 axis = new SlimDX.Vector4(rwgt, gwgt, bwgt, 1);

			Matrix r1 = SlimDX.Matrix.RotationX ( Deg2Rad(45) );
			Matrix r2 = SlimDX.Matrix.RotationY ( Deg2Rad(-35) );
			Matrix m1 = Matrix.Multiply ( r1, r2 );

			axis = Vector4.Transform ( axis, m1 );
			// p and q are the rotated weight vector's X and Y, each divided by its Z.
			float p = axis.X / axis.Z;
			float q = axis.Y / axis.Z;

			Matrix shear = Matrix.Identity;
			shear.M13 = p;
			shear.M23 = q;

			Matrix m2 = Matrix.Multiply ( m1, shear );
			Matrix m2inv = Matrix.Invert ( m2 );


			Matrix r3 = Matrix.RotationZ ( hue );
			Matrix m3 = Matrix.Multiply( m2, r3 );
			m3 = Matrix.Multiply( m3, m2inv );
			m3 = Matrix.Transpose(m3);

			return m3;
		}
	}
}
