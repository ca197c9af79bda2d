/*
 * Keys out a colour by comparing pixels with the key colour in hue, saturation and value, each
 * channel having its own distance and feather. Public parameters are clamped to 0–1 on assignment
 * and only stored. ApplyState later copies them into the effect, together with the key colour in
 * RGB and HSV form and the input texture's size. The constructor loads the effect, registers the
 * base class device-loss handling, looks up every handle and finally applies defaults through
 * RestoreState.
 */
using System;
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterChromaKeyNew: ImageFilter
	{
		Effect m_effect = null;
		EffectHandle m_techChromaKeyNew = null;
		EffectHandle m_techChromaKeyNewPS2 = null;
		EffectHandle m_paramTexture = null;
		EffectHandle m_paramTextureSize = null;
		EffectHandle m_paramKeyColor = null;
		EffectHandle m_paramKeyHSV = null;
		EffectHandle m_paramHueDistance = null;
		EffectHandle m_paramHueFeather = null;
		EffectHandle m_paramSatDistance = null;
		EffectHandle m_paramSatFeather = null;
		EffectHandle m_paramValDistance = null;
		EffectHandle m_paramValFeather = null;
		Texture m_texture = null;
		System.Drawing.Color m_keyColour;
		Vector4 m_keyColourRGB;
		Vector4 m_keyColourHSV;
		float m_hueDistance;
		float m_hueFeather;
		float m_satDistance;
		float m_satFeather;
		float m_valDistance;
		float m_valFeather;

		/// <summary>
		/// Out-of-range values are clamped rather than rejected: 1.3 stores 1 and -0.2 stores 0.
		/// </summary>
		[FilterParam]
		public float HueDistance { get { return m_hueDistance; } set { m_hueDistance = Saturate(value); } }
		[FilterParam]
		public float HueFeather { get { return m_hueFeather; } set { m_hueFeather = Saturate(value);} }
		[FilterParam]
		public float SaturationDistance { get { return m_satDistance; } set { m_satDistance = Saturate(value); } }
		[FilterParam]
		public float SaturationFeather { get { return m_satFeather; } set { m_satFeather = Saturate(value); } }
		[FilterParam]
		public float ValueDistance { get { return m_valDistance; } set { m_valDistance = Saturate(value); } }
		[FilterParam]
		public float ValueFeather { get { return m_valFeather; } set { m_valFeather = Saturate(value); } }
		[FilterParam]
		public System.Drawing.Color KeyColour
		{ 
			get
			{
				return m_keyColour;
			}
			set
			{
				m_keyColour = value;
				// Stores alpha as 1 and derives the HSV vector from the same normalised values, so
				// the two shader inputs stay consistent; Color.Green gives (0, 0.502, 0, 1).
				m_keyColourRGB = new Vector4(value.R / 255.0f, value.G / 255.0f, value.B / 255.0f, 1.0f);
				m_keyColourHSV = Utility.RGB2HSV(m_keyColourRGB.X, m_keyColourRGB.Y, m_keyColourRGB.Z);
			}
		}

		public override bool IsPassThrough
		{
			// Reports pass-through only when all six distances and feathers are exactly zero. The
			// key colour plays no part in this test.
			get { return (m_hueDistance == 0.0f && m_satDistance == 0.0f && m_valDistance == 0.0f && m_hueFeather == 0.0f && m_satFeather == 0.0f && m_valFeather == 0.0f); }
		}

		public FilterChromaKeyNew(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.ChromaKey.Shaders.ChromakeyNew.fxb");
			// Registered right after the effect is created and before any handles are looked up.
			AddBasicDeviceLossHandler(renderer);
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramKeyColor = m_effect.GetParameter(null, "keyColor");
			m_paramKeyHSV = m_effect.GetParameter(null, "keyHSV");
			m_paramHueDistance = m_effect.GetParameter(null, "hueDistance");
			m_paramHueFeather = m_effect.GetParameter(null, "hueFeather");
			m_paramSatDistance = m_effect.GetParameter(null, "satDistance");
			m_paramSatFeather = m_effect.GetParameter(null, "satFeather");
			m_paramValDistance = m_effect.GetParameter(null, "valDistance");
			m_paramValFeather = m_effect.GetParameter(null, "valFeather");
			m_techChromaKeyNew = m_effect.GetTechnique("tChromaKeyNew");
			m_techChromaKeyNewPS2 = m_effect.GetTechnique("tChromaKeyNew20");
			RestoreState();
		}

		public override void Dispose()
		{
			// The null check turns a repeated Dispose into a no-op.
			if(m_effect != null)
			{
				m_effect.Dispose();
				m_effect = null;
			}
		}

		/// <summary>
		/// Clamps into [0,1], used by every numeric property setter; for example 1.5 becomes 1 and
		/// -3 becomes 0.
		/// </summary>
		float Saturate(float val)
		{
			return Math.Max(0.0f, Math.Min(1.0f, val));
		}

		/// <summary>
		/// Width and height are ignored; the size sent to the shader comes from the texture's level
		/// 0 description.
		/// </summary>
		public override void SetInputTexture(Texture texture, float width, float height)
		{
			m_texture = texture;
		}

		public override void ApplyState()
		{
			m_effect.SetTexture(m_paramTexture, m_texture);
			// When no texture is set, QuadScreenSize is not updated and keeps its previous value.
			if (m_texture != null)
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue(m_paramTextureSize, new Vector4(desc.Width, desc.Height, 0, 0));
			}
			m_effect.SetValue(m_paramKeyColor, m_keyColourRGB);
			m_effect.SetValue(m_paramKeyHSV, m_keyColourHSV);
			m_effect.SetValue(m_paramHueFeather, m_hueFeather);
			m_effect.SetValue(m_paramHueDistance, m_hueDistance);
			m_effect.SetValue(m_paramSatFeather, m_satFeather);
			m_effect.SetValue(m_paramSatDistance, m_satDistance);
			m_effect.SetValue(m_paramValFeather, m_valFeather);
			m_effect.SetValue(m_paramValDistance, m_valDistance);
			// Always selects the tChromaKeyNew20 technique, whatever the parameters.
			m_effect.Technique = m_techChromaKeyNewPS2;
		}

		public override void RestoreState()
		{
			// The scalars below are written to the fields directly and skip Saturate, which is
			// harmless because every default already lies in 0–1. KeyColour uses its setter so
			// both cached vectors are refreshed.
			this.KeyColour = System.Drawing.Color.Green;
			m_hueDistance = 0.10f;
			m_hueFeather = 0.25f;
			m_satDistance = 0.2f;
			m_satFeather = 0.2f;
			m_valDistance = 0.2f;
			m_valFeather = 0.1f;
		}

		public override Effect GetEffect()
		{
			return m_effect;
		}
	}
}
