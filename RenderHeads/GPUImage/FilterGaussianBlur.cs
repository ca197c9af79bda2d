/*
 * Runs a separable blur in two passes of one effect. Pass 0 selects the BlurH technique with the
 * horizontal radius, and pass 1 selects BlurV with the vertical radius. The caller sets the pass
 * with SetPass before ApplyState. ApplyState then binds the texture, its size and a half-texel
 * size, and picks the technique and radius for that pass.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterGaussianBlur : ImageFilter
	{
		Effect					m_effect;
		EffectHandle			m_techBlurH;
		EffectHandle			m_techBlurV;
		EffectHandle			m_paramTexture;
		EffectHandle			m_paramTextureSize;
		EffectHandle			m_paramPixelSize;
		EffectHandle			m_paramRadius;
		Texture					m_texture;

		int						m_radiusH;
		int						m_radiusV;
		/// <summary>
		/// The current pass index set by SetPass; RestoreState resets it to 0.
		/// </summary>
		uint					m_pass;

		override public uint Passes
		{
			get { return 2; }
		}

		[FilterParamAttribute]
		public int RadiusH
		{
			get { return m_radiusH; }
			set { m_radiusH = value; }
		}

		[FilterParamAttribute]
		public int RadiusV
		{
			get { return m_radiusV; }
			set { m_radiusV = value; }
		}

		/// <summary>
		/// Both radii must be 0. The defaults are 1, so a freshly built filter is not a
		/// pass-through.
		/// </summary>
		override public bool IsPassThrough
		{
			get
			{
				return ( m_radiusH == 0 && m_radiusV == 0 );
			}
		}


		public FilterGaussianBlur(RenderContext renderer)
		{
			Name = "Gaussian Blur";

			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.CoreFilters.Shaders.GaussianBlur.fxb");
			AddBasicDeviceLossHandler(renderer);
			
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramPixelSize = m_effect.GetParameter(null, "pixelSize");
			m_paramRadius = m_effect.GetParameter(null, "radius");
			m_techBlurH = m_effect.GetTechnique("BlurH");
			m_techBlurV = m_effect.GetTechnique("BlurV");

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
				m_effect.SetValue( m_paramPixelSize, new SlimDX.Vector4(0.5f/desc.Width, 0.5f/desc.Height, 0, 0) );
			}

			// Any pass value other than 1 falls to the horizontal case, including values beyond
			// Passes.
			switch(m_pass)
			{
			case 0:
			default:
				{
					m_effect.Technique = m_techBlurH;
					// The radius goes to the shader as an int and is not scaled by the texture
					// size.
					m_effect.SetValue(m_paramRadius, m_radiusH);
				}
				break;
			
			case 1:
				{
					m_effect.Technique = m_techBlurV;
					m_effect.SetValue(m_paramRadius, m_radiusV );

				}
				break;
			}
		}


		override public void RestoreState()
		{
			m_pass = 0;
			m_radiusH = 1;
			m_radiusV = 1;
		}


		override public Effect GetEffect()
		{
			return m_effect;
		}

		override public void SetPass(uint pass)
		{
			m_pass = pass;
		}

		private float Gaussian (float x, float a, float b, float c)
		{
			return 0;
		}
	}
}
