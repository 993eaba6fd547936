/*
 * Paints a bwWaveVisualizer into a 200 by 100 bitmap and checks single pixels for the background,
 * the wave, the loop lines, the cursor and the loop-join view. The test wave flips its level
 * halfway, so the drawn position of each part is easy to read.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Wavelib.Tests.TestWave;

namespace Wavelib.Tests
{
    public class VisualizerTests
    {
        // 16-bit, 400 frames looping from 100 to 300: 16384 before frame 200, -16384 from there on.
        static bwWaveFile MonoLoop(ushort channels = 1)
        {
            // Dividing by the channel count gives the frame index, so every channel of a frame
            // holds the same value.
            short[] samples = Enumerable.Range(0, 400 * channels).Select(i => (short)(i / channels < 200 ? 16384 : -16384)).ToArray();
            return new bwWaveFile(File(Fmt(1, channels, 8000, 16), Data16(samples), Smpl(100, 300)));
        }

        static Bitmap Draw(Action<PaintEventArgs> draw)
        {
            Bitmap bitmap = new Bitmap(200, 100);
            using (Graphics g = Graphics.FromImage(bitmap))
                draw(new PaintEventArgs(g, new Rectangle(0, 0, 200, 100)));
            return bitmap;
        }

        static void AssertColor(Color expected, Bitmap bitmap, int x, int y)
        {
            // Compares ARGB values, since Color equality also compares how the colour was named.
            Assert.Equal(expected.ToArgb(), bitmap.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void DrawWavePaintsBackgroundWaveLoopAndCursor()
        {
            bwWaveVisualizer visualizer = new bwWaveVisualizer(MonoLoop());
            visualizer.XZoom = 0.5f;    // 0.25 px a sample: the samples span the left 100 px

            Bitmap bitmap = Draw(visualizer.DrawWave);

            AssertColor(Color.FromArgb(240, 240, 255), bitmap, 60, 10);
            Assert.Equal(0, bitmap.GetPixel(150, 10).A);
            AssertColor(Color.CornflowerBlue, bitmap, 10, 75);      // 16384 sits three quarters down
            // At 0.25 px a sample, x 90 is frame 360, past the flip to -16384, which sits a
            // quarter down. x 25 and 75 below are frames 100 and 300, the loop start and end.
            AssertColor(Color.CornflowerBlue, bitmap, 90, 25);
            AssertColor(Color.Coral, bitmap, 25, 10);
            AssertColor(Color.Coral, bitmap, 75, 10);
            AssertColor(Color.Black, bitmap, 0, 10);
        }

        [Fact]
        public void UpdateCursorMovesCursorToFrameOfBytePosition()
        {
            bwWaveVisualizer visualizer = new bwWaveVisualizer(MonoLoop());
            visualizer.XZoom = 0.5f;
            // With 2 bytes a frame, byte 321 falls in frame 160, which is drawn at x 40.
            visualizer.UpdateCursor(2 * 160 + 1);

            Bitmap bitmap = Draw(visualizer.DrawWave);

            AssertColor(Color.Black, bitmap, 40, 10);
            AssertColor(Color.FromArgb(240, 240, 255), bitmap, 1, 10);
        }

        [Fact]
        public void DrawLoopJoinsLoopEndAndStartAtCentre()
        {
            // 200 px wide: the 100 samples before the loop end, then the 100 from the loop start.
            Bitmap bitmap = Draw(new bwWaveVisualizer(MonoLoop()).DrawLoop);

            AssertColor(Color.CornflowerBlue, bitmap, 50, 25);
            AssertColor(Color.CornflowerBlue, bitmap, 99, 25);
            AssertColor(Color.CornflowerBlue, bitmap, 101, 75);
            AssertColor(Color.CornflowerBlue, bitmap, 150, 75);
            // The left half holds only the -16384 frames before the loop end, so no wave pixel
            // should sit three quarters down there.
            Assert.NotEqual(Color.CornflowerBlue.ToArgb(), bitmap.GetPixel(50, 75).ToArgb());

            Bitmap stereo = Draw(new bwWaveVisualizer(MonoLoop(2)).DrawLoop);
            // With two channels, the middle row must stay fully transparent across the whole
            // width.
            Assert.All(Enumerable.Range(0, 200), x => Assert.Equal(0, stereo.GetPixel(x, 50).A));
        }
    }
}
