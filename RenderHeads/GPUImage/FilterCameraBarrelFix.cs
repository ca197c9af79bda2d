/*
 * Prepares a camera barrel-correction pass by uploading a focus value and an optical centre, given
 * in pixels, to the CameraBarrel effect. ApplyState converts the centre to 0–1 texture coordinates
 * using the size of the input texture's top mip level, so SetInputTexture must be called first.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterCameraBarrelFix : ImageFilter
	{
		Effect					m_effect;
		EffectHandle			m_paramTexture;
		EffectHandle			m_paramTextureSize;
		EffectHandle			m_paramFocusLength;
		EffectHandle			m_paramCenterX;
		EffectHandle			m_paramCenterY;
		Texture					m_texture;

		private float			m_focalLength;
		private float			m_centerX;
		private float			m_centerY;

		/// <summary>
		/// Passed to the shader's f parameter unchanged.
		/// </summary>
		public float FocusLength
		{
			get { return m_focalLength; }
			set { m_focalLength = value; }
		}

		/// <summary>
		/// Centre position in pixels of the input image. ApplyState divides it by the texture
		/// width, and CenterY by the height.
		/// </summary>
		public float CenterX
		{
			get { return m_centerX; }
			set { m_centerX = value; }
		}

		public float CenterY
		{
			get { return m_centerY; }
			set { m_centerY = value; }
		}

		public FilterCameraBarrelFix(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.CoreFilters.Shaders.CameraBarrel.fxb");
			AddBasicDeviceLossHandler(renderer);
			
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramFocusLength = m_effect.GetParameter(null, "f");
			m_paramCenterX = m_effect.GetParameter(null, "ox");
			m_paramCenterY = m_effect.GetParameter(null, "oy");

			RestoreState();
		}


		override public void Dispose()
		{
			if( m_effect != null )
			{	m_effect.Dispose();
				m_effect = null;
			}
		}

		/// <summary>
		/// Width and height are ignored; the size is read from the texture itself in ApplyState.
		/// </summary>
		override public void SetInputTexture(Texture texture, float width, float height)
		{
			m_texture = texture;
		}


		override public void ApplyState()
		{
			m_effect.SetTexture(m_paramTexture, m_texture);

			// Without a texture, neither the size nor the focus and centre parameters are
			// uploaded, so the effect keeps its previous values.
			if( m_texture != null )
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);

				m_effect.SetValue( m_paramTextureSize, new SlimDX.Vector4(desc.Width, desc.Height, 0, 0) );

				// For example, the default centre of 600,400 on a 1200x800 texture becomes
				// 0.5,0.5.
				float focalLength_x =  m_centerX / (float)desc.Width;
				float focalLength_y =  m_centerY / (float)desc.Height;

				m_effect.SetValue( m_paramFocusLength, m_focalLength );
				m_effect.SetValue( m_paramCenterX, focalLength_x );
				m_effect.SetValue( m_paramCenterY, focalLength_y );
			}
		}


		override public void RestoreState()
		{
			m_focalLength = 1.0f;
			m_centerX = 600.0f;
			m_centerY = 400.0f;
		}


		override public Effect GetEffect()
		{
			return m_effect;
		}
	}
}
