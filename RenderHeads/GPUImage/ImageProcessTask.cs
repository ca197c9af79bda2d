/*
 * Describes one image-processing job. It holds the image size, source format and orientation, and
 * the input as either a System.Drawing image or a raw byte buffer. It also holds the output
 * bitmap, an RGBA composite buffer and the tiles the image is split into. The constructor first
 * records size and format and allocates the outputs, then cuts the image into tiles. Each tile
 * covers an inner rectangle plus an overlap margin and never exceeds the given maximum tile size.
 * Tile textures come from the shared TextureCache and go back to it in ClearTiles. OnDeviceReset
 * makes every tile reload its graphics content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using SlimDX.Direct3D9;
using SlimDX;

namespace RenderHeads.GPUImage
{
    class ImageProcessTask
    {
        /// <summary>
        /// The margin added on each side of a tile's inner rectangle, where that side is not the
        /// image edge.
        /// </summary>
        private const int TileOverlapPixels = 16;

        public Image InputImageBitmap
        {
            get
            {
                return m_inputImage;
            }
            set
            {
                m_inputImage = value;
            }
        }

        public byte[] InputImageData
        {
            get
            {
                return m_inputImageData;
            }
            set
            {
                m_inputImageData = value;
            }
        }

        public byte[] CompositeArrayRGBA32
        {
            get
            {
                return m_compositeResult;
            }
        }

        public int ImageWidth
        {
            get
            {
                return m_width;
            }
        }

        public int ImageHeight
        {
            get
            {
                return m_height;
            }
        }

        public ImageProcessor.SourceFormat ImageFormat
        {
            get
            {
                return m_inputFormat;
            }
        }

        public bool IsTopDown
        {
            get
            {
                return m_isTopDown;
            }
        }

        public TextureCache TextureCache
        {
            get
            {
                return m_textureCache;
            }
        }

        public Bitmap OutputBitmap
        {
            get
            {
                return m_outputBitmap;
            }
            set
            {
                m_outputBitmap = value;
            }
        }

        public List<ImageProcessTile> Tiles
        {
            get
            {
                return m_tiles;
            }
            set
            {
                m_tiles = value;
            }
        }

        private int m_width;
        private int m_height;
        private Image m_inputImage;
        private byte[] m_inputImageData;
        private ImageProcessor.SourceFormat m_inputFormat;
        private bool m_isTopDown;

        private Bitmap m_outputBitmap;

        private byte[] m_compositeResult;

        private TextureCache m_textureCache;

        private List<ImageProcessTile> m_tiles;

        public ImageProcessTask(int width, int height, ImageProcessor.SourceFormat format, bool isTopDown, int maxTileWidth, int maxTileHeight, TextureCache textureCache)
        {
            // Starts with room for eight tiles; the list grows as needed.
            m_tiles = new List<ImageProcessTile>(8);
            m_textureCache = textureCache;
            m_isTopDown = isTopDown;

            // Must run before BuildTiles, which reads the width, height and format set here.
            SetImageSize(width, height, format);
            BuildTiles(maxTileWidth, maxTileHeight);
        }

        public void ClearTiles()
        {
            if (m_tiles != null)
            {
                foreach (ImageProcessTile tile in m_tiles)
                {
                    // A local copy is needed because a property cannot be passed by ref.
                    Texture tileTexture = tile.Texture;
                    m_textureCache.ReleaseTexture(ref tileTexture);
                    tile.Texture = null;
                }

                m_tiles.Clear();
                // After this, m_tiles is null, so OnDeviceReset must not be called after
                // ClearTiles or Dispose.
                m_tiles = null;
            }
        }

        public void OnDeviceReset()
        {
            // Each tile rebuilds its own content; this task does not keep the textures itself.
            foreach (ImageProcessTile tile in m_tiles)
            {
                tile.LoadGraphicsContent();
            }
        }

        public void Dispose()
        {
            if (m_outputBitmap != null)
            {
                m_outputBitmap.Dispose();
                m_outputBitmap = null;
            }

            m_inputImage = null;
            m_compositeResult = null;
            m_inputImageData = null;

            ClearTiles();
            m_tiles = null;
        }

        private void SetImageSize(int width, int height, ImageProcessor.SourceFormat format)
        {
            m_inputImage = null;
            m_inputImageData = null;
            m_width = width;
            m_height = height;
            m_inputFormat = format;

            // Reallocates only if the size changed, so repeated calls with the same size keep the
            // existing bitmap.
            CreateOutputBitmap();
        }

        public void SetImageData(byte[] data)
        {
            m_inputImage = null;
            m_inputImageData = data;
        }

        public void SetImageData(Image image)
        {
            m_inputImage = image;
            m_inputImageData = null;
            // An Image input always switches the format to RGBA32, whatever format was given at
            // construction.
            m_inputFormat = ImageProcessor.SourceFormat.RGBA32;
        }

        private void CreateOutputBitmap()
        {
            // Reallocates only when there is no bitmap yet or its size differs from the image
            // size.
            if (m_outputBitmap== null || ImageWidth != m_outputBitmap.Width || ImageHeight != m_outputBitmap.Height)
            {
                if (m_inputImage != null)
                {
                    // use the graphics of the input image to make our new image
                    Graphics g = Graphics.FromImage(m_inputImage);
                    m_outputBitmap = new Bitmap(ImageWidth, ImageHeight, g);
                }
                else
                {
                    // full allocation
                    m_outputBitmap = new Bitmap(ImageWidth, ImageHeight, PixelFormat.Format32bppArgb);
                }

                // Four bytes per pixel; for example, 640x480 gives 1,228,800 bytes.
                m_compositeResult = new byte[ImageWidth * ImageHeight * 4];
            }
        }

        private void BuildTiles(int maxTileWidth, int maxTileHeight)
        {
            // A small image becomes a single tile whose inner and texture rectangles are the whole
            // image, with no overlap.
            if (ImageWidth <= maxTileWidth && ImageHeight <= maxTileHeight)
            {
                Tiles.Add(new ImageProcessTile(this, new Rectangle(0, 0, ImageWidth, ImageHeight), new Rectangle(0, 0, ImageWidth, ImageHeight), m_inputFormat));
            }
            else
            {
                // The inner step leaves room for both margins, so maxTileWidth must exceed 32 or
                // the loop never advances. Example: a width of 3000 with a maximum of 2048 gives a
                // step of 2016. The first tile is inner 0..2016 with texture 0..2032. The second
                // is inner 2016..3000 with texture 2000..3000.
                int tileWidth = maxTileWidth - TileOverlapPixels * 2;
                int tileHeight = maxTileHeight - TileOverlapPixels * 2;

                // tile vertically
                for (int yy = 0; yy < ImageHeight; yy += tileHeight)
                {
                    int tileTop = yy;
                    int tileBottom = Math.Min(ImageHeight, yy + tileHeight);
                    // Clamping drops the margin at image edges, so border tiles have a texture
                    // rectangle smaller than the maximum.
                    int texTop = Math.Max(0, tileTop - TileOverlapPixels);
                    int texBottom = Math.Min(ImageHeight, tileBottom + TileOverlapPixels);

                    int h = (tileBottom - tileTop);

                    // tile horizontally
                    for (int xx = 0; xx < ImageWidth; xx += tileWidth)
                    {
                        int tileLeft = xx;
                        int tileRight = Math.Min(ImageWidth, xx + tileWidth);
                        int texLeft = Math.Max(0, tileLeft - TileOverlapPixels);
                        int texRight = Math.Min(ImageWidth, tileRight + TileOverlapPixels);

                        int w = (tileRight - tileLeft);

                        // tileRect is the area this tile owns in the output; texRect is the larger
                        // area it samples, margins included.
                        Rectangle tileRect = new Rectangle(tileLeft, tileTop, w, h);
                        Rectangle texRect = new Rectangle(texLeft, texTop, texRight - texLeft, texBottom - texTop);
                        Tiles.Add(new ImageProcessTile(this, tileRect, texRect, m_inputFormat));
                    }
                }
            }
        }
    }
}
