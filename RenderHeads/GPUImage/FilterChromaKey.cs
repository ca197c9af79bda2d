/*
 * Keys out a chosen colour on the GPU by driving a compiled effect with one of three techniques.
 * The constructor loads the effect, caches its parameter and technique handles, then calls
 * RestoreState for defaults. The property setters only change fields; nothing reaches the shader
 * until ApplyState copies every cached value into the effect and selects the technique that
 * matches the current algorithm. SetInputTexture has to come before ApplyState for that frame's
 * texture to be bound.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterChromaKey: ImageFilter
	{
		/// <summary>
		/// Chooses which technique ApplyState selects; RestoreState sets HSV as the default.
		/// </summary>
		public enum Algorithms
		{
			RGB,
			Hue,
			HSV
		}

		Effect m_effect = null;
		EffectHandle m_techChromaKeyRGB = null;
		EffectHandle m_techChromaKeyHue = null;
		EffectHandle m_techChromaKeyHSV = null;
		EffectHandle m_techChromaKeyHSVSafe = null;
		EffectHandle m_paramTexture = null;
		EffectHandle m_paramTextureSize = null;
		EffectHandle m_paramKeyColor = null;
		EffectHandle m_paramKeyHSV = null;
		EffectHandle m_paramEdgeFeather = null;
		EffectHandle m_paramEdgeDistance = null;
		Texture m_texture = null;
		Algorithms m_algorithm;
		System.Drawing.Color m_keyColour;
		Vector4 m_keyColourRGB;
		Vector4 m_keyColourHSV;
		float m_edgeFeather;
		float m_edgeDistance;

		public Algorithms Algorithm { set { m_algorithm = value; } }
		public float EdgeDistance { get { return m_edgeDistance; } set { m_edgeDistance = value; } }
		public float EdgeFeather { get { return m_edgeFeather; } set { m_edgeFeather = value; } }
		public System.Drawing.Color KeyColour
		{ 
			get
			{
				return m_keyColour;
			}
			set
			{
				m_keyColour = value;
				// Scales the 0–255 channels to 0–1 with alpha fixed at 1, so Color.Green (0,128,0)
				// becomes (0, 0.502, 0, 1). The HSV vector is derived from the same values, which
				// keeps the two shader inputs describing one colour.
				m_keyColourRGB = new Vector4(value.R / 255.0f, value.G / 255.0f, value.B / 255.0f, 1.0f);
				m_keyColourHSV = Utility.RGB2HSV(m_keyColourRGB.X, m_keyColourRGB.Y, m_keyColourRGB.Z);
			}
		}

		public FilterChromaKey(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.ChromaKey.Shaders.Chromakey.fxb");
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramKeyColor = m_effect.GetParameter(null, "keyColor");
			m_paramKeyHSV = m_effect.GetParameter(null, "keyHSV");
			m_paramEdgeFeather = m_effect.GetParameter(null, "edgeFeather");
			m_paramEdgeDistance = m_effect.GetParameter(null, "edgeDistance");
			m_techChromaKeyRGB = m_effect.GetTechnique("tChromaKeyRGB");
			m_techChromaKeyHue = m_effect.GetTechnique("tChromaKeyHue");
			m_techChromaKeyHSV = m_effect.GetTechnique("tChromaKeyHSV");
			m_techChromaKeyHSVSafe = m_effect.GetTechnique("tChromaKeyHSVSafe");
			// Runs after the handles are fetched, and its KeyColour assignment fills both cached
			// colour vectors before any ApplyState.
			RestoreState();
		}

		public override void Dispose()
		{
			// The null check makes a second Dispose do nothing.
			if(m_effect != null)
			{
				m_effect.Dispose();
				m_effect = null;
			}
		}

		public override void SetInputTexture(Texture texture, float width, float height)
		{
			// Width and height are not stored; ApplyState reads the size from mip level 0 of the
			// texture instead.
			m_texture = texture;
		}

		public override void ApplyState()
		{
			m_effect.SetTexture(m_paramTexture, m_texture);
			// With no texture, the size parameter is not written and keeps whatever value the
			// effect last held.
			if (m_texture != null)
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue(m_paramTextureSize, new Vector4(desc.Width, desc.Height, 0, 0));
			}
			m_effect.SetValue(m_paramKeyColor, m_keyColourRGB);
			m_effect.SetValue(m_paramKeyHSV, m_keyColourHSV);
			m_effect.SetValue(m_paramEdgeFeather, m_edgeFeather);
			m_effect.SetValue(m_paramEdgeDistance, m_edgeDistance);
			// Each enum member has its own case, so every Algorithms value maps to a technique.
			switch (m_algorithm)
			{
				case Algorithms.HSV:
					m_effect.Technique = m_techChromaKeyHSV;
					break;
				case Algorithms.Hue:
					m_effect.Technique = m_techChromaKeyHue;
					break;
				case Algorithms.RGB:
					m_effect.Technique = m_techChromaKeyRGB;
					break;
			}
		}

		public override void RestoreState()
		{
			m_algorithm = Algorithms.HSV;
			// Goes through the property instead of the field so that the RGB and HSV vectors are
			// recomputed.
			this.KeyColour = System.Drawing.Color.Green;
			m_edgeFeather = 0.05f;
			m_edgeDistance = 0.05f;
		}

		public override Effect GetEffect()
		{
			return m_effect;
		}
	}
}
