#region Using Statements
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
#endregion
namespace Wavelib
{
	/// <summary>
	/// Summary description for bwWaveVisualizer.
	/// </summary>
	public class bwWaveVisualizer
	{
		/// <summary>
		/// These fields keep whatever the wave file returned at construction time.
		/// </summary>
		private bwWaveFile m_waveFile;
		private bwFormatChunk m_format;
		private bwSampleChunk m_sample;
		private bwDataChunk m_data;
		private int m_cursor;

		/// <summary>
		/// horizontal offset (in samples)
		/// </summary>
		private int xoffset;
		public int XOffset
		{
			get { return xoffset; }
			set { xoffset = value; }
		}

		/// <summary>
		/// horizontal zoom. 2.0 = twice as close, 0.5 = twice as far
		/// </summary>
		private float xzoom;
		public float XZoom
		{
			get { return xzoom; }
			set { xzoom = value; }
		}

		/// <summary>
		/// vertical zoom. 2.0 = twice as close, 0.5= twice as far
		/// </summary>
		private float yzoom;
		public float YZoom
		{
			get { return yzoom; }
			set { yzoom = value; }
		}

		/// <summary>
		/// set to amount of pixels per sample
		/// </summary>
		private float xscale; 
		public float XScale
		{
			get { return xscale; }
			set { xscale = value; }
		}

		/// <summary>
		/// set to amount of pixels per 16 bit integer value
		/// </summary>
		private float yscale;
		public float YScale
		{
			get { return yscale; }
			set { yscale = value; }
		}

		/// <summary>
		/// Represent a wave
		/// </summary>
		/// <param name="WaveFile"></param>
		public bwWaveVisualizer( bwWaveFile WaveFile)
		{
			m_waveFile = WaveFile;
			m_format = m_waveFile.Format;
			m_sample = m_waveFile.Sample;
			m_data = m_waveFile.Data;
			
			// XScale and YScale stay 0 until DrawWave computes them.
			XZoom = 1f;
			YZoom = 1f;

		}

		/// <summary>
		/// set to sample offset
		/// </summary>
		/// <param name="numBytes"></param>
		public void UpdateCursor(int numBytes)
		{
			// numBytes is a byte position, not a sample count; it becomes a frame index by
			// dividing by bytes per sample times channels. For example, 16-bit stereo at byte 4000
			// gives 4000 / (2 * 2) = 1000. A partial frame rounds down.
			m_cursor = numBytes/( (m_format.SignificantBitsPerSample/8) * m_format.NumChannels);
		}

		/// <summary>
		/// Draw a highdetail interpretation of the current wave loops using the paint event occurence
		/// for the canvas to draw on.
		/// </summary>
		/// <param name="pea"></param>
		public void DrawLoop(PaintEventArgs pea)
		{
			Graphics g = pea.Graphics;
			RectangleF visBounds = g.VisibleClipBounds;
			// Files with more than one channel get no loop drawing.
			if(m_format.NumChannels == 1)
				RenderMonoLoop(g, visBounds);
		}

		/// <summary>
		/// Draw a high detail interpretation of the current wave using the 
		/// paint event occurence for the canvas to draw on.
		/// </summary>
		/// <param name="pea"></param>
		public void DrawWave(PaintEventArgs pea)
		{
			// get our graphics object from the event
			Graphics g = pea.Graphics;

			// find out the boundaries of the region in which we can paint
			RectangleF visBounds = g.VisibleClipBounds;

			// set the member variable scale's (pixels/sample or pixels/16-bit-number to apply)
			YScale = 1f * YZoom; // Y is set in absolute value to be 1 pixel / 16bit range
			// At zoom 1 the whole file fits the visible width. For example, 800 px over 40000
			// samples gives 0.02 px per sample; zoom 2 doubles that to 0.04.
			if(XZoom == 1f)
				XScale =  visBounds.Width / m_data.NumSamples;
			else
				XScale =  (visBounds.Width / m_data.NumSamples) * XZoom;
			// The assert fires only in debug builds; release builds always render as mono.
			Debug.Assert(m_format.NumChannels == 1);
			RenderMonoWave(g, visBounds);
		}
		

		/// <summary>
		/// Performs the actual rendering of waves with only 1 channel
		/// </summary>
		/// <param name="g">The surface on which we'll draw</param>
		/// <param name="visBounds">The bounding rectangle in which we can draw</param>
		private void RenderMonoLoop(Graphics g, RectangleF visBounds)
		{
			// scaleFactor is 1, so one sample takes one pixel and halfWindow is both a pixel and a
			// sample count. For example, a 400 px wide view shows the 200 samples before the loop
			// end and the 200 after the loop start.
			int halfWindow = (int)(visBounds.Width/2);
			
			uint loopStart = m_sample.Loops[0].Start;
			// Only the first loop is drawn, so Sample must be present with at least one loop, and
			// End must be at least halfWindow.
			long startWindowEnd = m_sample.Loops[0].Start+halfWindow;
			long endWindowStart = m_sample.Loops[0].End-halfWindow;
			uint loopEnd = m_sample.Loops[0].End;

			float scaleFactor = 1f;

			using (SolidBrush background = new SolidBrush(Color.FromArgb(240,240,255)))
				g.FillRectangle(background, 0, 0, visBounds.Width, visBounds.Height);
			
			// create a graphicspath object to represent the waveform
			GraphicsPath gp = new GraphicsPath();
			
			long oldPointX=0, oldPointY=0, newPointX, newPointY;                              
			int startSample; 
			
			// now we step along the sample data
			// render loop end

			
			for(long i=endWindowStart;i<=loopEnd; i++)
			{
				// Each 16-bit mono sample is 2 bytes. Adding 32768 maps -32768..32767 onto
				// 0..65535 before scaling to the height. A value of 0 lands at half height, and
				// negative values are drawn toward the top.
				startSample=((int)i * 2);
				
				// get newPoint
				newPointY = BitConverter.ToInt16(m_data.RawData, startSample);
				
				// plus 32768 for offset
				newPointY += 32768;
				
				// calculate the height (divide by short range, then times height)
				newPointY = (int)((newPointY/65536f) * visBounds.Height); 
				newPointX = (int)((i-endWindowStart)*scaleFactor)+(int)visBounds.Left;
				
				// ensure AddLine does not try and connect the two endpoints
				if(i-endWindowStart >= 1)
					// add a line to our path from the oldpoints to the newpoints
					gp.AddLine(oldPointX, oldPointY, newPointX, newPointY);
				
				// set the old points
				oldPointX = newPointX; oldPointY = newPointY;
				
			}

			// Draw render loop start
			for(uint i=loopStart;i<=startWindowEnd; i++)
			{
				startSample=(int)i*2;
				
				// get newPoint
				newPointY = BitConverter.ToInt16(m_data.RawData, startSample);
				
				// plus 32768 for offset
				newPointY += 32768;
				
				// calculate the height (divide by short range, then times height)
				newPointY = (int)((newPointY/65536f) * visBounds.Height); 
				// The start segment begins at the centre, so the loop end and the loop start meet
				// on the dashed vertical line.
				newPointX = (long)((i - loopStart) * scaleFactor);
				newPointX+=(int)visBounds.Width / 2;
				// ensure AddLine does not try and connect the two endpoints
				if(i-loopStart >= 1)
					// add a line to our path from the oldpoints to the newpoints
					gp.AddLine(oldPointX, oldPointY, newPointX, newPointY);
				
				// set the old points
				oldPointX = newPointX; oldPointY = newPointY;

			}

			
			Pen p = new Pen(Color.LightGray, 1.1f);
			p.DashStyle = DashStyle.Dash;
			g.DrawLine(p,visBounds.Width/2, 0, visBounds.Width/2, visBounds.Height);
			g.DrawLine(p, 0, visBounds.Height/2, visBounds.Width, visBounds.Height/2);
			g.DrawPath(Pens.CornflowerBlue, gp);

			using (Font font = new Font("Tahoma", 8))
				g.DrawString("Loop point (showing " + (halfWindow*2) + " samples)", 
					font, Brushes.Gray, 5, visBounds.Height-20);
			p.Dispose();
			gp.Dispose();
		}

		/// <summary>
		/// Renders waves with just 1 channel
		/// </summary>
		/// <param name="g">Our drawing surface</param>
		/// <param name="visBounds">The bounds in which we can draw</param>
		private void RenderMonoWave(Graphics g, RectangleF visBounds)
		{
			int oldPointX=0,oldPointY=0,newPointX,newPointY,startSample;
			
			// create a graphicspath object to represent the waveform
			GraphicsPath gp = new GraphicsPath();

			Pen p = Pens.CornflowerBlue;

			// Only the span covered by samples gets the background; past the last sample the area
			// is left unpainted.
			using (SolidBrush background = new SolidBrush(Color.FromArgb(240,240,255)))
				g.FillRectangle(background, 0, 0, (int)((m_data.NumSamples-XOffset)*XScale), visBounds.Height);
			
			// now we step along the sample data
			for(int i=XOffset;i<m_data.NumSamples;i+=10) // sample step is 10 for speed
			{
				// Only every tenth sample from XOffset is drawn, so peaks in between are skipped.
				// YScale multiplies from the top edge, not the centre.
				startSample=i*2;
				
				// get newPoint
				newPointY = BitConverter.ToInt16(m_data.RawData, startSample);
				
				// plus 32768 for offset
				newPointY += 32768;
				
				// calculate the height (divide by short range, then times height)
				newPointY = (int)((newPointY/65536f) * visBounds.Height); 

				// time the x axis horizontal offset position (samples) by the xscale for offset correction
				// only corrected horizontal positional forcus on one axis instead of both.
				newPointX = (int)((i-XOffset)*XScale);

				// apply the yscale value
				newPointY = (int)(newPointY *YScale);

				// ensure AddLine does not try and connect the two endpoints
				if(i-XOffset >= 1)
					// add a line to our path from the oldpoints to the newpoints
					gp.AddLine(oldPointX, oldPointY, newPointX, newPointY);
				
				// set the old points
				oldPointX = newPointX; oldPointY = newPointY;

			}

			g.DrawPath(p, gp);
			gp.Dispose();

			g.DrawLine(p,0, visBounds.Height/2, visBounds.Width, visBounds.Height/2);

			g.DrawLine(Pens.Black,((m_cursor-XOffset)*XScale),0,((m_cursor-XOffset)*XScale), visBounds.Height);
			// oldPointX now holds the x of the last drawn sample, marking where the drawn wave
			// ends.
			g.DrawLine(p,oldPointX, 0, oldPointX,visBounds.Height);


			if(null!=m_sample)
			{
				for(int i=0;i<m_sample.Loops.Count;i++)
				{
					// uint minus int widens to long, so a loop point before XOffset gets a
					// negative x instead of wrapping.
					g.DrawLine(Pens.Coral,((m_sample.Loops[i].Start-XOffset)*XScale),0,((m_sample.Loops[i].Start-XOffset)*XScale), visBounds.Height);
					g.DrawLine(Pens.Coral,((m_sample.Loops[i].End-XOffset)*XScale),0,((m_sample.Loops[i].End-XOffset)*XScale), visBounds.Height);
				}
				using (Font font = new Font("Tahoma", 8))
				{
					// For example, XZoom 1.5 shows as 150%.
					g.DrawString(100*XZoom + "%", font, Brushes.Gray, 5, visBounds.Height-20);
					g.DrawString(m_waveFile.GetDescription(), font, Brushes.Gray, 50, visBounds.Height-20);
				}
			}
		}
	}
}
