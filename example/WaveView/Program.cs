/*
 * Command-line viewer for one wave file. It checks for a single argument, loads the wave, and
 * exits with 1 when loading throws InvalidDataException. It then prints the description, the
 * sample count, each loop when the wave loops, and each marker, telling regions from plain markers
 * by their type. Finally it opens a window whose panels paint through one shared visualizer, and
 * it returns 0 once that window closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Wavelib;

namespace WaveView
{
    /// <summary>
    /// Loads the wave named on the command line, prints what it holds and shows it in a window.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that runs the message
        /// loop.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: WaveView file.wav");
                // Exit code 2 marks a usage error, kept apart from 1 for a file that cannot be
                // read.
                return 2;
            }

            bwWaveFile wave;
            try
            {
                wave = new bwWaveFile(args[0]);
            }
            catch (InvalidDataException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            Console.WriteLine(wave.GetDescription());
            Console.WriteLine(wave.Data.NumSamples + " samples");
            if (wave.IsLooping())
                foreach (SampleLoop loop in wave.Sample.Loops)
                    Console.WriteLine("loop " + loop.Start + " - " + loop.End);
            foreach (bwMarker marker in wave.Markers)
            {
                bwRegion region = marker as bwRegion;
                if (region != null)
                    Console.WriteLine("region " + region.Name + " at " + region.Position + ", length " + region.Length);
                else
                    Console.WriteLine("marker " + marker.Name + " at " + marker.Position);
            }

            bwWaveVisualizer visualizer = new bwWaveVisualizer(wave);
            Form form = new Form() { Text = Path.GetFileName(args[0]) + " - " + wave.GetDescription(), Width = 800, Height = 450 };
            Panel wavePanel = new Panel() { Dock = DockStyle.Fill };
            wavePanel.Paint += (sender, e) => visualizer.DrawWave(e);
            form.Controls.Add(wavePanel);
            if (wave.IsLooping())
            {
                Panel loopPanel = new Panel() { Dock = DockStyle.Bottom, Height = 150 };
                loopPanel.Paint += (sender, e) => visualizer.DrawLoop(e);
                form.Controls.Add(loopPanel);
            }
            Application.Run(form);
            return 0;
        }
    }
}
