using System.Linq;
using System.Threading;
using RenderHeads;
using RenderHeads.GPUImage;
using RenderHeads.Video.Capture;
using Xunit;

namespace valdedor.Tests
{
    public class CaptureTests
    {
        public CaptureTests()
        {
            Assert.NotNull(TestEnvironment.Root);
        }

        [Fact]
        public void BothCamerasAreListedByName()
        {
            Assert.Equal(new[] { "camara-a", "camara-b" }, VideoCaptureManager.GetVideoCaptureSources());
            Assert.Equal(new[] { "camara-a", "camara-b" }, new CameraManager().Cameras.Select(c => c.Name).ToArray());
            Assert.Equal("camara-b", CameraManager.I.GetByName("camara-b").Name);
            Assert.Null(CameraManager.I.GetByName("CAMARA-B"));
        }

        [Fact]
        public void EachCameraOffersItsFormats()
        {
            using (VideoCaptureManager manager = new VideoCaptureManager())
            {
                CameraRenderer camera = manager.CreateVideoCapture("camara-b", true, -1);
                CameraFormat[] formats = camera.GetAvailableFormats();

                Assert.Equal(new[] { "200x150 MJPG 0", "640x480 MJPG 1" }, formats.Select(f => f.Width + "x" + f.Height + " " + f.Format4CC + " " + f.FormatIndex).ToArray());
                Assert.Equal(30f, (float)formats[0].FrameRate);
                Assert.Equal(-1, (int)camera.GetCurrentFormat().FormatIndex);
                Assert.Equal("camara-b", camera.DeviceName);
            }
        }

        [Fact]
        public void CapturingPlayerReportsEachFrameOnceWithTheImagesPixels()
        {
            using (VideoCaptureManager manager = new VideoCaptureManager())
            {
                CameraPlayer player = new CameraPlayer(manager);
                player.Load("camara-a", 1, true);
                Assert.Equal(640, player.Width);
                Assert.Equal(480, player.Height);

                manager.StartCapturing();
                Thread.Sleep(150);
                manager.StopCapturing();

                Assert.True(player.Update());
                Assert.False(player.Update());
                Assert.True(player.IsTopDown);
                Assert.Equal(CameraRenderer.VideoFormat.Format_RGBA32, player.GetFrameFormat());
                byte[] frame = player.GetFrameRGBA32();
                Assert.Equal(640 * 480 * 4, frame.Length);
                Assert.Equal(new byte[] { TestEnvironment.Left.B, TestEnvironment.Left.G, TestEnvironment.Left.R, 255 }, frame.Skip((10 * 640 + 10) * 4).Take(4).ToArray());
                Assert.Equal(new byte[] { TestEnvironment.Right.B, TestEnvironment.Right.G, TestEnvironment.Right.R, 255 }, frame.Skip((470 * 640 + 630) * 4).Take(4).ToArray());
                Assert.Equal(frame, player.GetFrame());
                player.Dispose();
            }
        }

        [Fact]
        public void UnknownCameraGivesNoRendererAndZeroSize()
        {
            using (VideoCaptureManager manager = new VideoCaptureManager())
            {
                Assert.Null(manager.CreateVideoCapture("camara-z", true, 0));
                CameraPlayer player = new CameraPlayer(manager);
                player.Load("camara-z", 0, true);
                Assert.Equal(0, player.Width);
                Assert.Equal(0, player.Height);
                Assert.False(player.Update());
                // A repeat dispose, here before the one at the end of using, does nothing.
                manager.Dispose();
            }
        }

        [Fact]
        public void ValueSamplesKeepStatisticsOfAFullWindow()
        {
            ValueSamples samples = new ValueSamples(3);
            samples.AddValue(1);
            samples.AddValue(2);
            samples.AddValue(3);
            Assert.Equal(2f, samples.Average);
            Assert.Equal(1f, samples.Minimum);
            Assert.Equal(3f, samples.Maximum);

            samples.AddValue(10);
            Assert.Equal(5f, samples.Average);
            Assert.Equal(2f, samples.Minimum);
            Assert.Equal(10f, samples.Maximum);
            Assert.Equal(3, samples.CollectedSamples);
        }

        [Fact]
        public void ValueSamplesOfAWindowNotYetFullLeaveTheEmptySlotsOut()
        {
            ValueSamples positive = new ValueSamples(4);
            positive.AddValue(2);
            positive.AddValue(4);
            Assert.Equal(2f, positive.Minimum);
            Assert.Equal(4f, positive.Current);
            Assert.Equal(1f, positive.StandardDeviation, 4);

            ValueSamples negative = new ValueSamples(4);
            negative.AddValue(-2);
            negative.AddValue(-4);
            Assert.Equal(-2f, negative.Maximum);
        }
    }
}
