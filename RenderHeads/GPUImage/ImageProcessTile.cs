/*
 * Holds one tile of an image job: the rectangle it covers in the source image, the region of its
 * own texture, and that texture. The texture is requested from the parent task's texture cache at
 * construction with a false flag. FilterChain sizes its work textures from Region.
 */
using SlimDX;
using SlimDX.Direct3D9;

// Utility functions for this ecosystem
using static RenderHeads.GPUImage.Utility;

using System.Drawing;

namespace RenderHeads.GPUImage
{
    class ImageProcessTile
    {
        ImageProcessTask m_parentTask;
        Rectangle m_textureRegion;
        Rectangle m_sourceRegion;

        Texture m_texture;

        public ImageProcessTile(ImageProcessTask parent, Rectangle sourceRegion, Rectangle targetRegion, ImageProcessor.SourceFormat format)
        {
            m_parentTask = parent;
            m_sourceRegion = sourceRegion;
            m_textureRegion = targetRegion;

            LoadGraphicsContent();
        }

        public void LoadGraphicsContent()
        {
            m_texture = m_parentTask.TextureCache.GetTexture(m_textureRegion.Width, m_textureRegion.Height, false);
        }

        public bool IsYFlip { get; set; }

        public ImageProcessTask ParentTask
        {
            get { return m_parentTask; }
        }

        public Rectangle Region
        {
            get { return m_textureRegion; }
        }

        public Rectangle SourceRegion
        {
            get { return m_sourceRegion; }
        }

        /// <summary>
        /// Source position minus texture position; e.g. source X 1024 with texture region X 0 gives
        /// 1024. Process passes these offsets when copying the tile's output into the final bitmap.
        /// </summary>
        public int TextureOffsetX
        {
            get { return m_sourceRegion.X - m_textureRegion.X; }
        }

        public int TextureOffsetY
        {
            get { return m_sourceRegion.Y - m_textureRegion.Y; }
        }

        public Texture Texture
        {
            get { return m_texture;}
            set { m_texture =value;}
        }

    }
}
