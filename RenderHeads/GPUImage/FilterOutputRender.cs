/*
 * Draws an input texture to the screen through a precompiled effect, optionally over a background
 * texture, choosing one of the effect's techniques by display mode. The constructor loads the
 * effect, hooks device loss and reset handling through the base class, and caches parameter
 * handles. Callers then set Mode, Smooth, the background and the input texture. ApplyState pushes
 * those values into the effect and picks the technique before drawing. Dispose releases the
 * handles first and the effect last.
 */
namespace RenderHeads.GPUImage
{
	using SlimDX;
	using SlimDX.Direct3D9;

	public class FilterOutputRender : ImageFilter
	{
		/// <summary>
		/// ApplyState maps each value to one technique name; only Copy, CopyPremultipledAlpha and
		/// AlphaBlend have a smooth variant chosen by Smooth.
		/// </summary>
		public enum DisplayMode
		{
			Copy,
			CopyPremultipledAlpha,
			AlphaBlend,
			AlphaBlendBackground,
			ShowAlpha,
			ShowAlphaBoost4,
			ShowAlphaBoost6,
			ShowHSV_Hue,
			ShowHSV_Colour,
			ShowHSV_Saturation,
			ShowHSV_Value,
			ShowYUV_Y,
			ShowYUV_UV,
			ShowYUV_U,
			ShowYUV_V,
			TiledBackground
		}

		/// <summary>
		/// GetEffect returns this, so the base class's device-loss handlers call OnLostDevice and
		/// OnResetDevice on it.
		/// </summary>
		Effect m_effect;
		EffectHandle m_paramTexture;
		EffectHandle m_paramBgTexture;
		EffectHandle m_paramTextureSize;
		EffectHandle m_paramBGTextureAspect;
		EffectHandle m_paramBGTextureScale;

		/// <summary>
		/// Neither texture is disposed by this class; whoever supplies them keeps ownership.
		/// </summary>
		Texture m_texture;
		Texture m_bgTexture;
		/// <summary>
		/// X and Y hold how many times the background repeats across the quad; Z and W stay 1.
		/// </summary>
		Vector4 m_bgScale = new Vector4(1, 1, 1, 1);
		DisplayMode m_displayMode = DisplayMode.Copy;
		bool m_smooth = true;

		public Texture BackgroundTexture
		{
			get { return m_bgTexture; }
			set { m_bgTexture = value; }
		}

		public Vector2 BackgroundTextureScale
		{
			// The setter is write-only and fills Z and W with 1, so (10, 7.5) is stored as (10,
			// 7.5, 1, 1).
			set { m_bgScale = new Vector4(value.X, value.Y, 1, 1); }
		}

		public DisplayMode Mode
		{
			get { return m_displayMode; }
			set { m_displayMode = value; }
		}

		public bool Smooth
		{
			get { return m_smooth; }
			set { m_smooth = value; }
		}

		public FilterOutputRender(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.Shaders.OutputRender.fxb");
			// The base helper subscribes only when GetEffect is non-null, so the effect must exist
			// before this call.
			AddBasicDeviceLossHandler(renderer);

			// Handles are looked up by name at top level (null parent), so these names must match
			// the parameters in the compiled shader.
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramBgTexture = m_effect.GetParameter(null, "bgTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramBGTextureAspect = m_effect.GetParameter(null, "textureAspect");
			m_paramBGTextureScale = m_effect.GetParameter(null, "textureScale");

			RestoreState();
		}

		public override void Dispose()
		{
			// Each handle is nulled after disposal, so calling Dispose a second time does nothing.
			if (m_paramTexture != null)
			{
				m_paramTexture.Dispose();
				m_paramTexture = null;
			}
			
			if (m_paramBgTexture != null)
			{
				m_paramBgTexture.Dispose();
				m_paramBgTexture = null;
			}
			
			if (m_paramTextureSize != null)
			{
				m_paramTextureSize.Dispose();
				m_paramTextureSize = null;
			}
			
			if (m_paramBGTextureAspect != null)
			{
				m_paramBGTextureAspect.Dispose();
				m_paramBGTextureAspect = null;
			}
			
			if (m_paramBGTextureScale != null)
			{
				m_paramBGTextureScale.Dispose();
				m_paramBGTextureScale = null;
			}

			if (m_effect != null)
			{
				m_effect.Dispose();
				m_effect = null;
			}
		}

		/// <summary>
		/// Width and height are ignored; ApplyState reads the size from the texture's top mip level
		/// instead.
		/// </summary>
		public override void SetInputTexture(Texture texture, float width, float height)
		{
			m_texture = texture;
		}

		public override void ApplyState()
		{
			// Null textures are still passed to the effect, so a cleared input or background takes
			// effect on the next draw.
			m_effect.SetTexture(m_paramTexture, m_texture);
			m_effect.SetTexture(m_paramBgTexture, m_bgTexture);
			m_effect.SetValue(m_paramBGTextureScale, m_bgScale);

			// With no input texture, QuadScreenSize keeps whatever value was last set.
			if (null != m_texture)
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue(m_paramTextureSize, new Vector4(desc.Width, desc.Height, 0, 0));
			}

			if (null != m_bgTexture)
			{
				SurfaceDescription desc = m_bgTexture.GetLevelDescription(0);
				// Width over height as floats, so a 256x128 background gives 2.0.
				float aspect = (float)desc.Width / (float)desc.Height;

				m_effect.SetValue(m_paramBGTextureAspect, aspect);
			}

			// Smooth is consulted only for the first three modes; every other mode selects its
			// single technique.
			switch (m_displayMode)
			{
				case DisplayMode.Copy:
					if (m_smooth)
						m_effect.Technique = m_effect.GetTechnique("CopySmooth");
					else
						m_effect.Technique = m_effect.GetTechnique("Copy");
					break;
				case DisplayMode.CopyPremultipledAlpha:
					if (m_smooth)
						m_effect.Technique = m_effect.GetTechnique("CopyPreAlphaSmooth");
					else
						m_effect.Technique = m_effect.GetTechnique("CopyPreAlpha");
					break;
				case DisplayMode.AlphaBlend:
					if (m_smooth)
						m_effect.Technique = m_effect.GetTechnique("AlphaBlendSmooth");
					else
						m_effect.Technique = m_effect.GetTechnique("AlphaBlend");
					break;
				case DisplayMode.AlphaBlendBackground:
					m_effect.Technique = m_effect.GetTechnique("AlphaBlendMark");
					break;
				case DisplayMode.ShowAlpha:
					m_effect.Technique = m_effect.GetTechnique("AlphaBlendAlpha");
					break;
				case DisplayMode.ShowAlphaBoost4:
					m_effect.Technique = m_effect.GetTechnique("AlphaBlendBoost4");
					break;
				case DisplayMode.ShowAlphaBoost6:
					m_effect.Technique = m_effect.GetTechnique("AlphaBlendBoost6");
					break;
				case DisplayMode.ShowHSV_Hue:
					m_effect.Technique = m_effect.GetTechnique("ReplaceHue");
					break;
				case DisplayMode.ShowHSV_Colour:
					m_effect.Technique = m_effect.GetTechnique("ReplaceHSV_Colour");
					break;
				case DisplayMode.ShowHSV_Saturation:
					m_effect.Technique = m_effect.GetTechnique("ReplaceSaturation");
					break;
				case DisplayMode.ShowHSV_Value:
					m_effect.Technique = m_effect.GetTechnique("ReplaceValue");
					break;
				case DisplayMode.ShowYUV_Y:
					m_effect.Technique = m_effect.GetTechnique("ReplaceYUV_Y");
					break;
				case DisplayMode.ShowYUV_UV:
					m_effect.Technique = m_effect.GetTechnique("ReplaceYUV_UV");
					break;
				case DisplayMode.ShowYUV_U:
					m_effect.Technique = m_effect.GetTechnique("ReplaceYUV_U");
					break;
				case DisplayMode.ShowYUV_V:
					m_effect.Technique = m_effect.GetTechnique("ReplaceYUV_V");
					break;
				case DisplayMode.TiledBackground:
					m_effect.Technique = m_effect.GetTechnique("TiledBackground");
					break;
			}
		}

		public override void RestoreState()
		{

		}

		public override Effect GetEffect()
		{
			return m_effect;
		}
	}
}
