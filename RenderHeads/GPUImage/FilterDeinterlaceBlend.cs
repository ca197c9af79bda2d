/*
 * Binds the input texture to the DeinterlaceBlend effect along with its size and a half-texel
 * offset. There are no tunable settings, so ApplyState depends only on the current texture.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterDeinterlaceBlend : ImageFilter
	{
		Effect					m_effect;
		EffectHandle			m_paramTexture;
		EffectHandle			m_paramTextureSize;
		EffectHandle			m_paramPixelSize;
		Texture					m_texture;



		public FilterDeinterlaceBlend(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.CoreFilters.Shaders.DeinterlaceBlend.fxb");
			AddBasicDeviceLossHandler(renderer);
			
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramPixelSize = m_effect.GetParameter(null, "pixelSize");
			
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
			if( m_texture != null )
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);

				m_effect.SetValue( m_paramTextureSize, new SlimDX.Vector4(desc.Width, desc.Height, 0, 0) );
				// Half a texel in texture coordinates; for example, 720x576 gives about 0.000694
				// and 0.000868. Nothing is uploaded when no texture is set.
				m_effect.SetValue( m_paramPixelSize, new SlimDX.Vector4(0.5f/desc.Width, 0.5f/desc.Height, 0, 0) );
			}
		}


		override public Effect GetEffect()
		{
			return m_effect;
		}
	}
}
