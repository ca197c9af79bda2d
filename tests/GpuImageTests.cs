/*
 * Runs frames through a GPU ImageProcessor whose chain of blur, chroma key and spill suppression,
 * at their defaults, must leave pixels unchanged, and compares output with input byte for byte.
 * The cases cover one-tile and multi-tile frames, a second Initialise with a device reset, input
 * of the wrong size and bottom-up rows. Each test calls Start before UpdateImageData and
 * Deinitialise at the end.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenderHeads.GPUImage;
using Xunit;

namespace valdedor.Tests
{
    public class GpuImageTests
    {
        /// <summary>
        /// Fills RGBA bytes with alpha 255. Each colour channel uses a different modulus, so
        /// neighbouring pixels and channels differ: pixel 10, for example, is 10, 1, 30, 255.
        /// </summary>
        static byte[] Frame(int width, int height)
        {
            byte[] data = new byte[width * height * 4];
            for (int i = 0; i < width * height; i++)
            {
                data[i * 4 + 0] = (byte)(i % 251);
                data[i * 4 + 1] = (byte)(i / 7 % 253);
                data[i * 4 + 2] = (byte)(i * 3 % 255);
                data[i * 4 + 3] = 255;
            }
            return data;
        }

        /// <summary>
        /// maxTile sets both size limits, and Initialise must report no warnings.
        /// </summary>
        static ImageProcessor CameraProcessor(int maxTile)
        {
            ImageProcessor processor = new ImageProcessor();
            List<string> warnings = new List<string>();
            processor.Initialise(false, maxTile, maxTile, new Control(), ref warnings);
            Assert.Empty(warnings);
            processor.Filters.Add(new FilterChromaBlur(processor.Renderer) { RadiusH = 3, RadiusV = 3 });
            processor.Filters.Add(new FilterChromaKeyNew(processor.Renderer));
            processor.Filters.Add(new FilterChromaKeySpillSuppression(processor.Renderer));
            return processor;
        }

        static void AssertSamePixels(byte[] expected, Bitmap image)
        {
            // Locks the bitmap as 32bpp ARGB and copies it row by row, since Stride can exceed
            // width × 4. The comparison is of raw bytes in that layout.
            BitmapData bd = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] actual = new byte[image.Width * image.Height * 4];
            for (int y = 0; y < image.Height; y++)
                System.Runtime.InteropServices.Marshal.Copy(bd.Scan0 + y * bd.Stride, actual, y * image.Width * 4, image.Width * 4);
            image.UnlockBits(bd);
            Assert.Equal(expected, actual);
        }

        [Fact]
        public void CameraFilterChainReturnsTheFramesPixels()
        {
            ImageProcessor processor = CameraProcessor(2048);
            byte[] frame = Frame(64, 48);
            processor.Start(64, 48, ImageProcessor.SourceFormat.RGBA32, true);
            processor.UpdateImageData(frame);

            Bitmap image = (Bitmap)processor.GetFinalImage();

            Assert.Equal(new Size(64, 48), image.Size);
            AssertSamePixels(frame, image);
            // For a one-tile frame, the composite RGBA32 buffer carries the same bytes as the
            // bitmap.
            Assert.Equal(frame, processor.GetCompositeRGBA32());
            processor.Deinitialise();
        }

        [Fact]
        public void FrameLargerThanATileComesBackWhole()
        {
            // With a 64-pixel limit, a 150×100 frame is split into several jobs. The bitmap still
            // comes back whole, but no composite RGBA32 is returned in that case.
            ImageProcessor processor = CameraProcessor(64);
            byte[] frame = Frame(150, 100);
            processor.Start(150, 100, ImageProcessor.SourceFormat.RGBA32, true);
            processor.UpdateImageData(frame);

            Assert.True(processor.JobCount > 1);
            AssertSamePixels(frame, (Bitmap)processor.GetFinalImage());
            Assert.Null(processor.GetCompositeRGBA32());
            processor.Deinitialise();
        }

        [Fact]
        public void ADeviceResetAfterASecondInitialiseStillGivesTheFrame()
        {
            ImageProcessor processor = CameraProcessor(2048);
            List<string> warnings = new List<string>();
            // After a second Initialise on the same processor, another filter and a device reset,
            // the frame must still come through unchanged.
            processor.Initialise(false, 2048, 2048, new Control(), ref warnings);
            processor.Filters.Add(new FilterChromaKeyNew(processor.Renderer));
            processor.Renderer.ResetDevice();

            byte[] frame = Frame(64, 48);
            processor.Start(64, 48, ImageProcessor.SourceFormat.RGBA32, true);
            processor.UpdateImageData(frame);
            AssertSamePixels(frame, (Bitmap)processor.GetFinalImage());
            processor.Deinitialise();
        }

        [Fact]
        public void FrameOfTheWrongSizeIsIgnored()
        {
            ImageProcessor processor = CameraProcessor(2048);
            processor.Start(64, 48, ImageProcessor.SourceFormat.RGBA32, true);
            processor.UpdateImageData(Frame(64, 48));
            // The 10-byte buffer does not match 64 × 48 × 4 = 12288 bytes and is dropped, so the
            // image keeps the previous frame.
            processor.UpdateImageData(new byte[10]);

            AssertSamePixels(Frame(64, 48), (Bitmap)processor.GetFinalImage());
            processor.Deinitialise();
        }

        [Fact]
        public void BottomUpFrameIsFlipped()
        {
            ImageProcessor processor = CameraProcessor(2048);
            byte[] frame = Frame(8, 4);
            // With false as the last Start argument, rows are read bottom-up. The expected image
            // is the frame with its 4 rows of 8 × 4 = 32 bytes in reverse order.
            processor.Start(8, 4, ImageProcessor.SourceFormat.RGBA32, false);
            processor.UpdateImageData(frame);

            byte[] flipped = new byte[frame.Length];
            for (int y = 0; y < 4; y++)
                System.Array.Copy(frame, y * 32, flipped, (3 - y) * 32, 32);
            AssertSamePixels(flipped, (Bitmap)processor.GetFinalImage());
            processor.Deinitialise();
        }
    }
}
