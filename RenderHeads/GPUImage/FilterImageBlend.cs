/*
 * Binds a second image, loaded from a file, alongside the input texture, and passes a tile scale
 * to the effect. This filter owns that image: LoadImage replaces it, while RestoreState and
 * Dispose release it. IsPassThrough reports true whenever no image is loaded.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterImageBlend: ImageFilter
	{
		Effect m_effect = null;
		RenderContext m_renderer = null;
		EffectHandle m_paramTexture = null;
		EffectHandle m_paramTextureSize = null;
		EffectHandle m_paramImage = null;
		EffectHandle m_paramTileScale = null;
		Texture m_texture = null;
		float m_tileScale;
		string m_imageFilename;
		Texture m_image;

		[FilterParam]
		public string ImageFilename { get { return m_imageFilename; } set { LoadImage(value); } }
		[FilterParam]
		public float TileScale { get { return m_tileScale; } set { m_tileScale = value; } }

		public override bool IsPassThrough
		{
			// With no image loaded, the filter reports itself as pass-through.
			get { return (m_image == null); }
		}

		public FilterImageBlend(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.ChromaKey.Shaders.ImageBlend.fxb");
			AddBasicDeviceLossHandler(renderer);
			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramImage = m_effect.GetParameter(null, "imageTexture");
			m_paramTileScale = m_effect.GetParameter(null, "TileScale");
			RestoreState();
			// Assigned after RestoreState, so LoadImage, which needs a renderer, would load
			// nothing before this point.
			m_renderer = renderer;
		}

		public override void Dispose()
		{
			if(m_effect != null)
			{
				// The handler is removed before the effect is released, and only on the first
				// Dispose, because the effect is null after that.
				RemoveBasicDeviceLossHandler(m_renderer);
				m_effect.Dispose();
				m_effect = null;
			}
			if (m_image != null)
			{
				m_image.Dispose();
				m_image = null;
			}
		}

		public override void SetInputTexture(Texture texture, float width, float height)
		{
			m_texture = texture;
		}

		void LoadImage(string filename)
		{
			// Loads only when the name differs from the current one and is not empty, so assigning
			// the same name or an empty string keeps the current image.
			if (m_imageFilename != filename &&
				filename != string.Empty &&
				m_renderer != null)
			{
				Texture image = m_renderer.LoadTexture(filename);
				// If loading returns null, the previous image and filename stay. The old texture
				// is released only after the new one exists.
				if (image != null)
				{
					if (m_image != null)
					{
						m_image.Dispose();
						m_image = null;
					}
					m_image = image;
					m_imageFilename = filename;
				}
			}
		}

		public override void ApplyState()
		{
			m_effect.SetTexture(m_paramTexture, m_texture);
			if (m_texture != null)
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue(m_paramTextureSize, new Vector4(desc.Width, desc.Height, 0, 0));
			}
			// Bound even when null, which matches the pass-through case.
			m_effect.SetTexture(m_paramImage, m_image);
			m_effect.SetValue(m_paramTileScale, m_tileScale);
		}

		public override void RestoreState()
		{
			m_tileScale = 1.0f;
			// Clearing the name lets the same file be loaded again later, since LoadImage skips
			// names equal to the current one.
			m_imageFilename = string.Empty;
			if (m_image != null)
			{
				m_image.Dispose();
				m_image = null;
			}
		}

		public override Effect GetEffect()
		{
			return m_effect;
		}
	}
}
