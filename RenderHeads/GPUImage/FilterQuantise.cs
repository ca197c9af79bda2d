/*
 * Quantises colours with the Quantise effect. It is driven by a single Factor, which ApplyState
 * multiplies by 64 before upload.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterQuantise : ImageFilter
	{
		Effect					m_effect;
		EffectHandle			m_paramTexture;
		EffectHandle			m_paramTextureSize;
		EffectHandle			m_paramFactor;
		Texture					m_texture;

		private float			m_factor;

		[FilterParamAttribute]
		public float Factor
		{
			get { return m_factor; }
			set { m_factor = value; }
		}

		/// <summary>
		/// Pass-through at the default Factor of 1, which is uploaded as 64.
		/// </summary>
		override public bool IsPassThrough
		{
			get
			{
				return ( m_factor == 1.0f );
			}
		}


		public FilterQuantise(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.CoreFilters.Shaders.Quantise.fxb");
			AddBasicDeviceLossHandler(renderer);
			
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramFactor = m_effect.GetParameter(null, "factor");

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

			// With no texture, only the size upload is skipped; the factor is still set.
			if( m_texture != null )
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue( m_paramTextureSize, new SlimDX.Vector4(desc.Width, desc.Height, 0, 0) );
			}


			// For example, Factor 0.5 sends 32 and Factor 2 sends 128 to the shader's factor
			// parameter.
			m_effect.SetValue( m_paramFactor, m_factor * 64.0f );
		}


		override public void RestoreState()
		{
			m_factor = 1.0f;
		}


		override public Effect GetEffect()
		{
			return m_effect;
		}
	}
}
