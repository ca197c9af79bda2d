/*
 * Applies a levels adjustment. Input black, white and gamma points and output black and white
 * points are uploaded unchanged to the Levels effect on each ApplyState. The Alpha flag chooses
 * between the tLevelsAlpha and tLevels techniques, both looked up once in the constructor.
 * RestoreState sets the identity mapping 0, 1, 1, 0, 1 with Alpha off.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterLevels : ImageFilter
	{
		Effect					m_effect;
		EffectHandle			m_paramTexture;
		EffectHandle			m_paramTextureSize;
		EffectHandle			m_paramInBlack;
		EffectHandle			m_paramInWhite;
		EffectHandle			m_paramInGamma;
		EffectHandle			m_paramOutBlack;
		EffectHandle			m_paramOutWhite;
		EffectHandle			m_techRGB;
		EffectHandle			m_techAlpha;
		Texture					m_texture;

		private float			m_inBlack;
		private float			m_inWhite;
		private float			m_inGamma;
		private float			m_outBlack;
		private float			m_outWhite;
		/// <summary>
		/// Selects the technique in ApplyState.
		/// </summary>
		private bool			m_alpha;

		[FilterParamAttribute]
		public float InBlack
		{
			get { return m_inBlack; }
			set { m_inBlack = value; }
		}

		[FilterParamAttribute]
		public float InWhite
		{
			get { return m_inWhite; }
			set { m_inWhite = value; }
		}

		[FilterParamAttribute]
		public float InGamma
		{
			get { return m_inGamma; }
			set { m_inGamma = value; }
		}

		[FilterParamAttribute]
		public float OutBlack
		{
			get { return m_outBlack; }
			set { m_outBlack = value; }
		}

		[FilterParamAttribute]
		public float OutWhite
		{
			get { return m_outWhite; }
			set { m_outWhite = value; }
		}

		[FilterParamAttribute]
		public bool Alpha
		{
			get { return m_alpha; }
			set { m_alpha = value; }
		}

		/// <summary>
		/// True only at the five RestoreState level values. Alpha is not checked, so a filter with
		/// Alpha on and default levels still reports pass-through.
		/// </summary>
		override public bool IsPassThrough
		{
			get
			{
				return ( m_inBlack == 0 && m_inWhite == 1 && m_inGamma == 1 &&
						 m_outBlack == 0 && m_outWhite == 1 );
			}
		}

		public FilterLevels(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.CoreFilters.Shaders.Levels.fxb");
			AddBasicDeviceLossHandler(renderer);
			
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramInBlack = m_effect.GetParameter(null, "inBlack");
			m_paramInWhite = m_effect.GetParameter(null, "inWhite");
			m_paramInGamma = m_effect.GetParameter(null, "inGamma");
			m_paramOutBlack = m_effect.GetParameter(null, "outBlack");
			m_paramOutWhite = m_effect.GetParameter(null, "outWhite");

			m_techRGB = m_effect.GetTechnique("tLevels");
			m_techAlpha = m_effect.GetTechnique("tLevelsAlpha");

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

			// Without a texture the size parameter is left as the effect last had it, while the
			// level values are still uploaded.
			if( m_texture != null )
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue( m_paramTextureSize, new SlimDX.Vector4(desc.Width, desc.Height, 0, 0) );
			}

			m_effect.SetValue( m_paramInBlack, m_inBlack );
			m_effect.SetValue( m_paramInWhite, m_inWhite );
			m_effect.SetValue( m_paramInGamma, m_inGamma );
			m_effect.SetValue( m_paramOutBlack, m_outBlack );
			m_effect.SetValue( m_paramOutWhite, m_outWhite );

			// The technique is set on every call, so changing Alpha takes effect at the next
			// ApplyState.
			if( m_alpha )
			{	m_effect.Technique = m_techAlpha;
			}
			else
			{	m_effect.Technique = m_techRGB;
			}
		}


		override public void RestoreState()
		{
			m_inBlack = 0.0f;
			m_inWhite = 1.0f;
			m_inGamma = 1.0f;
			m_outBlack = 0.0f;
			m_outWhite = 1.0f;
			m_alpha = false;
		}


		override public Effect GetEffect()
		{
			return m_effect;
		}
	}
}
