/*
 * Feeds a single-technique effect with a key colour plus edge, strength, saturation, hue-shift and
 * alpha controls, applied to the input texture. Properties clamp their input and only store it.
 * ApplyState pushes the texture, its size, the key colour in RGB and HSV form and all six scalars
 * into the effect, then selects the one technique. The constructor loads the effect, registers
 * device-loss handling, fetches the handles and then sets defaults through RestoreState.
 */
using System;
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterChromaKeySpillSuppression: ImageFilter
	{
		Effect m_effect = null;
		EffectHandle m_techChromaKeyHSV = null;
		EffectHandle m_paramTexture = null;
		EffectHandle m_paramTextureSize = null;
		EffectHandle m_paramKeyColor = null;
		EffectHandle m_paramKeyHSV = null;
		EffectHandle m_paramEdgeFeather = null;
		EffectHandle m_paramEdgeDistance = null;
		EffectHandle m_paramStrength = null;
		EffectHandle m_paramMinSaturation = null;
		EffectHandle m_paramHueShift = null;
		EffectHandle m_paramAlphaStrength = null;
		Texture m_texture = null;
		System.Drawing.Color m_keyColour;
		Vector4 m_keyColourRGB;
		Vector4 m_keyColourHSV;
		float m_edgeFeather;
		float m_edgeDistance;
		float m_strength;
		float m_minSaturation;
		float m_hueShift;
		float m_alphaStrength;

		[FilterParam]
		public float EdgeDistance { get { return m_edgeDistance; } set { m_edgeDistance = Saturate(value); } }
		[FilterParam]
		public float EdgeFeather { get { return m_edgeFeather; } set { m_edgeFeather = Saturate(value);} }
		[FilterParam]
		public float Strength { get { return m_strength; } set { m_strength = Saturate(value); } }
		[FilterParam]
		public float MinSaturation { get { return m_minSaturation; } set { m_minSaturation = Saturate(value); } }
		/// <summary>
		/// Unlike the other scalars, this one is clamped to [-1,1], so negative shifts survive:
		/// -0.4 stays -0.4 and -1.5 becomes -1.
		/// </summary>
		[FilterParam]
		public float HueShift { get { return m_hueShift; } set { m_hueShift = SaturateSigned(value); } }
		[FilterParam]
		public float AlphaStrength { get { return m_alphaStrength; } set { m_alphaStrength = Saturate(value); } }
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
				// Alpha is fixed at 1, and the HSV vector is computed from the same 0–1 values so
				// both shader inputs match.
				m_keyColourRGB = new Vector4(value.R / 255.0f, value.G / 255.0f, value.B / 255.0f, 1.0f);
				m_keyColourHSV = Utility.RGB2HSV(m_keyColourRGB.X, m_keyColourRGB.Y, m_keyColourRGB.Z);
			}
		}

		public override bool IsPassThrough
		{
			// Only edge distance, edge feather and strength decide pass-through; MinSaturation,
			// HueShift and AlphaStrength are not checked. With the RestoreState defaults, edge
			// distance is 0.1, so a fresh instance is not pass-through even though strength starts
			// at 0.
			get { return (m_edgeDistance == 0.0f && m_edgeFeather == 0.0f && m_strength == 0.0f); }
		}

		public FilterChromaKeySpillSuppression(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.ChromaKey.Shaders.ChromakeySpillSuppression.fxb");
			AddBasicDeviceLossHandler(renderer);
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramKeyColor = m_effect.GetParameter(null, "keyColor");
			m_paramKeyHSV = m_effect.GetParameter(null, "keyHSV");
			m_paramEdgeFeather = m_effect.GetParameter(null, "edgeFeather");
			m_paramEdgeDistance = m_effect.GetParameter(null, "edgeDistance");
			// The Strength property feeds the shader parameter named decrease.
			m_paramStrength = m_effect.GetParameter(null, "decrease");
			m_paramMinSaturation = m_effect.GetParameter(null, "minSaturation");
			m_paramHueShift = m_effect.GetParameter(null, "hueShift");
			m_paramAlphaStrength = m_effect.GetParameter(null, "alphaStrength");
			// Held in the field named m_techChromaKeyHSV; it is the only technique this class
			// selects.
			m_techChromaKeyHSV = m_effect.GetTechnique("ChromaKeyAntiSpill");
			RestoreState();
		}

		public override void Dispose()
		{
			// Guarded so that calling Dispose twice is harmless.
			if(m_effect != null)
			{
				m_effect.Dispose();
				m_effect = null;
			}
		}

		float Saturate(float val)
		{
			return Math.Max(0.0f, Math.Min(1.0f, val));
		}

		/// <summary>
		/// Symmetric clamp used only by HueShift, keeping values within [-1,1].
		/// </summary>
		float SaturateSigned(float val)
		{
			return Math.Max(-1.0f, Math.Min(1.0f, val));
		}

		public override void SetInputTexture(Texture texture, float width, float height)
		{
			// Width and height are not used; ApplyState takes the size from the texture's level 0.
			m_texture = texture;
		}

		public override void ApplyState()
		{
			m_effect.SetTexture(m_paramTexture, m_texture);
			// A null texture leaves QuadScreenSize at its previous value.
			if (m_texture != null)
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue(m_paramTextureSize, new Vector4(desc.Width, desc.Height, 0, 0));
			}
			m_effect.SetValue(m_paramKeyColor, m_keyColourRGB);
			m_effect.SetValue(m_paramKeyHSV, m_keyColourHSV);
			m_effect.SetValue(m_paramEdgeFeather, m_edgeFeather);
			m_effect.SetValue(m_paramEdgeDistance, m_edgeDistance);
			m_effect.SetValue(m_paramStrength, m_strength);
			m_effect.SetValue(m_paramMinSaturation, m_minSaturation);
			m_effect.SetValue(m_paramHueShift, m_hueShift);
			m_effect.SetValue(m_paramAlphaStrength, m_alphaStrength);
			m_effect.Technique = m_techChromaKeyHSV;
		}

		public override void RestoreState()
		{
			// Uses the setter so the RGB and HSV vectors are rebuilt. The scalar defaults bypass
			// clamping and are all inside their ranges.
			this.KeyColour = System.Drawing.Color.Green;
			m_edgeFeather = 0.5f;
			m_edgeDistance = 0.1f;
			m_strength = 0.0f;
			m_minSaturation = 0.2f;
			m_hueShift = 0.0f;
			m_alphaStrength = 0.1f;
		}

		public override Effect GetEffect()
		{
			return m_effect;
		}
	}
}
