/*
 * Draws a processed image into the window, scaled to fit and centred, over a tiled checker or a
 * solid-colour background. Initialise builds an output filter plus two background textures, and
 * UnloadGraphicsContent releases all three. Each frame, RenderCheckerBackground fills the viewport
 * with the tiled background. RenderJob then draws tiles of the image into the fitted rectangle.
 * Before RenderJob, SetNewImage must supply the full image size, because every tile's screen
 * position is derived from it.
 */
namespace RenderHeads.GPUImage
{
	using System;
	using System.Linq;
	using SlimDX;
	using SlimDX.Direct3D9;
	using RenderHeads.GPUImage.Properties;
	using System.Drawing;
	using System.IO;

	class PreviewRender
	{
		public enum BackgroundModeType
		{
			Texture,
			Color,
		}

		FilterOutputRender m_previewFilter;
		/// <summary>
		/// Both background textures are owned here and disposed in UnloadGraphicsContent, because
		/// the filter does not dispose them.
		/// </summary>
		Texture m_textureChecker;
		Texture m_textureColor;

		RenderContext m_mdx;

		int m_inputImageWidth;
		int m_inputImageHeight;
		/// <summary>
		/// Set by BuildPreviewViewport: a screen position is an image position divided by the scale
		/// plus this offset.
		/// </summary>
		Vector2 m_previewRectOffset;
		float m_previewRectScale;

		BackgroundModeType m_backgroundMode;
		public BackgroundModeType BackgroundMode
		{
			get { return m_backgroundMode; }
			set { m_backgroundMode = value; }
		}

		public bool Smooth
		{
			get { return m_previewFilter.Smooth; }
			set { m_previewFilter.Smooth = value; }
		}
		
		public void Initialise(RenderContext mdx)
		{
			m_mdx = mdx;
			LoadGraphicsContent(true);
			// Set after loading because LoadGraphicsContent calls SetBackgroundColor, which
			// switches the mode to Color.
			m_backgroundMode = BackgroundModeType.Texture;
		}

		public void LoadGraphicsContent(bool loadAllContent)
		{
			if (loadAllContent)
			{
				m_previewFilter = new FilterOutputRender(m_mdx);
				m_previewFilter.BackgroundTexture = m_textureChecker;

				// The checker bitmap is written as BMP into memory. The stream is rewound to 0 so
				// the texture loader reads from the start.
				// Each read of Resources.checkers is a new bitmap, so it is disposed with the stream.
				using (MemoryStream imageStream = new MemoryStream())
				using (System.Drawing.Bitmap checkers = Resources.checkers)
				{
					checkers.Save(imageStream, System.Drawing.Imaging.ImageFormat.Bmp);
					imageStream.Position = 0;
					m_textureChecker = m_mdx.LoadTexture(imageStream);
				}

				// One dynamic pixel in the default pool, so SetBackgroundColor can relock and
				// rewrite it; tiling repeats it across the whole viewport.
				m_textureColor = new Texture(m_mdx.GraphicsDevice, 
					1, 
					1, 
					1, Usage.Dynamic, Format.A8R8G8B8, Pool.Default);
				SetBackgroundColor(Color.Black);
			}
		}

		public void SetBackgroundColor(Color color)
		{
			DataRectangle dr = m_textureColor.LockRectangle(0, LockFlags.None);
			using (DataStream stream = dr.Data)
			{
				// ToArgb packs the colour as 0xAARRGGBB, and its little-endian bytes B, G, R, A
				// match the A8R8G8B8 pixel layout.
				stream.Write(color.ToArgb());
				m_textureColor.UnlockRectangle(0);
			}

			m_backgroundMode = BackgroundModeType.Color;
		}

		public void UnloadGraphicsContent(bool unloadAllContent)
		{
			// With false nothing is released, mirroring LoadGraphicsContent, which loads nothing
			// when passed false.
			if (unloadAllContent)
			{
				if (m_textureColor != null)
				{
					m_textureColor.Dispose();
					m_textureColor = null;
				}
								
				if (m_textureChecker != null)
				{
					m_textureChecker.Dispose();
					m_textureChecker = null;
				}
				
				if (null != m_previewFilter)
				{
					m_previewFilter.Dispose();
					m_previewFilter = null;
				}
			}
		}

		public void RenderCheckerBackground()
		{
			m_mdx.ResetTarget();

			// set the viewport to be exactly the size of the window
			Viewport vp = new Viewport();
			Rectangle rect = m_mdx.ClientRect;
			// The client area is clamped to the back buffer, so the viewport never exceeds the
			// surface being drawn.
			rect.Width = Math.Min(rect.Width, m_mdx.BackBufferRect.Width);
			rect.Height = Math.Min(rect.Height, m_mdx.BackBufferRect.Height);
			vp.Width = rect.Width;
			vp.Height = rect.Height;

			m_mdx.GraphicsDevice.Viewport = vp;

			// The background repeats once per 64 pixels; a 640x480 viewport gives scales of 10 and
			// 7.5.
			float tileSize = 64;
			float scale_x = m_mdx.GraphicsDevice.Viewport.Width / tileSize;
			float scale_y = m_mdx.GraphicsDevice.Viewport.Height / tileSize;

			switch (m_backgroundMode)
			{
				case BackgroundModeType.Texture:
					m_previewFilter.BackgroundTexture = m_textureChecker;
					break;
				case BackgroundModeType.Color:
					m_previewFilter.BackgroundTexture = m_textureColor;
					break;
			}
			
			m_previewFilter.BackgroundTextureScale = new Vector2(scale_x, scale_y);
			m_previewFilter.Mode = FilterOutputRender.DisplayMode.TiledBackground;
			// No input texture is given, so the TiledBackground technique draws only the
			// background.
			m_previewFilter.SetInputTexture(null, 0, 0);

			m_mdx.Material = m_previewFilter;
			m_mdx.RenderFullscreenQuad();
		}
		
		public void SetNewImage(int width, int height)
		{
			m_inputImageWidth = width;
			m_inputImageHeight = height;
		}

		public void RenderJob(Texture texture, ImageProcessTile tile, 
			bool alphaBlend, bool premultipliedAlpha)
		{
			BuildPreviewViewport();

			m_mdx.ResetTarget();

			if (alphaBlend)
				m_previewFilter.Mode = FilterOutputRender.DisplayMode.AlphaBlend;
			else
				m_previewFilter.Mode = FilterOutputRender.DisplayMode.Copy;

			// Premultiplied alpha takes precedence and replaces whichever mode alphaBlend
			// selected.
			if (premultipliedAlpha)
			{
				m_previewFilter.Mode = FilterOutputRender.DisplayMode.CopyPremultipledAlpha;
			}

			m_previewFilter.SetInputTexture(texture, 0, 0);
			m_mdx.Material = m_previewFilter;

			Rectangle targetRect = new Rectangle();
			// Image 2000x1000 in an 1000x800 client gives scale 2 and offset (0,150); a tile at
			// X=512, width 256 lands at X=256, width 128.
			targetRect.Width = (int)Math.Ceiling(tile.SourceRegion.Width / m_previewRectScale);
			targetRect.Height = (int)Math.Ceiling(tile.SourceRegion.Height / m_previewRectScale);
			targetRect.X = (int)Math.Ceiling(tile.SourceRegion.X / m_previewRectScale + m_previewRectOffset.X);
			targetRect.Y = (int)Math.Ceiling(tile.SourceRegion.Y / m_previewRectScale + m_previewRectOffset.Y);

			// The tile's pixels sit at the texture offsets inside the texture, with the same size
			// as the tile's region of the image.
			Rectangle sourceRect = new Rectangle(
				tile.TextureOffsetX,
				tile.TextureOffsetY,
				tile.SourceRegion.Width,
				tile.SourceRegion.Height);
			m_mdx.RenderTextureToScreenWithMaterial(texture, sourceRect, targetRect);
		}

		void BuildPreviewViewport()
		{
			Rectangle rect = m_mdx.ClientRect;
			rect.Width = Math.Min(rect.Width, m_mdx.BackBufferRect.Width);
			rect.Height = Math.Min(rect.Height, m_mdx.BackBufferRect.Height);

			Rectangle inputRect = new Rectangle(0, 0, m_inputImageWidth, m_inputImageHeight);
			Rectangle renderedRect = FitRectangle(ref inputRect, ref rect);

			m_previewRectOffset = new Vector2(renderedRect.X, renderedRect.Y);
			// A ratio of image pixels to screen pixels, so values above 1 mean the preview is
			// shrunk.
			m_previewRectScale = (float)inputRect.Width / (float)renderedRect.Width;
		}

		private Rectangle FitRectangle(ref Rectangle source, ref Rectangle target)
		{
			// Scaling by the tighter axis fits the whole source inside the target while keeping
			// its aspect ratio.
			float scale = 1.0f / Math.Max(
				(float)source.Width / (float)target.Width,
				(float)source.Height / (float)target.Height);

			float sourceWidth = (float)source.Width * scale;
			float sourceHeight = (float)source.Height * scale;

			// The fitted size is centred in the target, for example oy = 0 + 400 - 250 = 150.
			float ox = (float)target.X + (float)target.Width * 0.5f - sourceWidth * 0.5f;
			float oy = (float)target.Y + (float)target.Height * 0.5f - sourceHeight * 0.5f;

			// The int casts truncate toward zero, so position and size can fall up to a pixel
			// short.
			return new Rectangle((int)ox, (int)oy, (int)sourceWidth, (int)sourceHeight);
		}
	}
}
