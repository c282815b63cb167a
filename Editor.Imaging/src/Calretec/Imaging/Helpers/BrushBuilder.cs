/*
 * Builds a soft round brush and spaces dabs along a stroke. Begin and Append turn pointer
 * positions into two envelopes, x and y against travelled distance, and return evenly spaced dab
 * centres. BrushSize and Feather control a cached float mask (a solid core with a Gaussian edge)
 * and an 8-bit dithered copy of it. Both masks are discarded whenever either setting changes and
 * are rebuilt on the next access.
 */
using Calretec.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Calretec.Imaging;
using Calretec.Imaging.Helpers;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Imaging.Helpers
{
	public class BrushBuilder : DisposableObject
	{
		private int m_brushSize = 50;
		private double m_feather = 1;
		private EnvelopeShape interpolateType = EnvelopeShape.Linear;
		private Envelope m_XInterpolationFunction;
		private Envelope m_YInterpolationFunction;
		private Point m_startPoint;
		private double m_envelopeTime;
		private int m_keyTime;
		private IppImage m_brushImageFloat;
		private IppMemoryBitmap m_brushImageByte;
		private double m_spacing;

		public BrushBuilder()
		{
			this.Spacing = 0.25;
		}
		
		protected override void DisposeManagedResources()
		{
			if (this.m_brushImageFloat != null) {
				m_brushImageFloat.Dispose();
				m_brushImageFloat = null;
			}
			if (this.m_brushImageByte != null) {
				m_brushImageByte.Dispose();
				m_brushImageByte = null;
			}
		}

		public double Spacing
		{
			get { return m_spacing; }
			set { m_spacing = value; }
		}

		public int BrushSize
		{
			get { return this.m_brushSize; }
			set { 
				if (this.m_brushSize == value)
					return;
					
				this.m_brushSize = value; 
				
				// Drops the cached masks, so the next read of BrushImageFloat or BrushImageByte
				// rebuilds them at the new settings.
				ResetBrushImages();
			}
		}
		
		public double Feather
        {
        	get { return this.m_feather; }
			set {
				if (this.m_feather == value) 
					return; 
					
				this.m_feather = value; 
				
				ResetBrushImages();
			}
        }
        
        public double Hardness
        {
			get { return 1 - this.m_feather; }
			set { this.Feather = 1 - value; }
		}
        
        /// <summary>
        /// Scaling by 0.97 keeps the internal feather at 0.03 or more when Hardness is 1, which
        /// keeps maxt in EnsureBrushImageFloat above zero. At full hardness maxt would be 0, and
        /// SIGMA would then make DbFactor divide by zero.
        /// </summary>
        private double HardnessTemp()
        {
        	return this.Hardness * 0.97;
        }
        
        private double FeatherTemp()
        {
        	return 1 - this.HardnessTemp();
        }
        
		/// <summary>
		/// Must be called before Append, which uses the envelopes created here. Both envelopes
		/// start with a key at time 0 on the start point.
		/// </summary>
		public void Begin(Point startPoint)
		{
			this.m_XInterpolationFunction = new Envelope();
			this.m_YInterpolationFunction = new Envelope();
			this.m_XInterpolationFunction.AddKeyFrame(new EnvelopeKey(startPoint.X, 0, this.interpolateType));
			this.m_YInterpolationFunction.AddKeyFrame(new EnvelopeKey(startPoint.Y, 0, this.interpolateType));
        	this.m_startPoint = startPoint;

        	this.m_keyTime = 0;
			this.m_envelopeTime = 0;
		}
		
		public List<Point> Append(Point point)
		{
			List<Point> newPoints = new List<Point>();
			// Distance between dabs in pixels; BrushSize 50 with Spacing 0.25 gives 12.5. It must
			// be above zero, or the while condition below stays true forever.
			double spacing  = this.BrushSize * this.Spacing;

			double d = m_startPoint.Distance(point);
            // Envelope time is cumulative path length, so each new key sits d past the previous
            // end time.
            m_XInterpolationFunction.AddKeyFrame(new EnvelopeKey(point.X, m_XInterpolationFunction.EndTime + d, this.interpolateType));
			m_YInterpolationFunction.AddKeyFrame(new EnvelopeKey(point.Y, m_YInterpolationFunction.EndTime + d, this.interpolateType));

			m_envelopeTime += d;
			
			// m_envelopeTime carries leftover distance between calls, so spacing stays even across
			// segments. From (0,0), Append (30,0) yields dabs at times 12.5 and 25 and leaves 5. A
			// following Append (40,0) adds 10, which gives 15, one dab at time 37.5, and 2.5 left
			// over.
			while (m_envelopeTime >= spacing) {
				m_keyTime++;
				m_envelopeTime -= spacing;
				newPoints.Add(new Point(
					m_XInterpolationFunction.Evaluate(m_keyTime * spacing), 
					m_YInterpolationFunction.Evaluate(m_keyTime * spacing) 
				));
			}
			
			m_startPoint = point;
			
			return newPoints;
		}
		
		public IppImage BrushImageFloat
		{
			get {
				EnsureBrushImageFloat();
				return this.m_brushImageFloat; 
			}
		}
		
		public IppMemoryBitmap BrushImageByte
		{
			get { 
				EnsureBrushImageByte();
				return this.m_brushImageByte;
			}
		}
		
		private void ResetBrushImages()
		{
			if (this.m_brushImageFloat != null) {
				m_brushImageFloat.Dispose();
				m_brushImageFloat = null;
			}
			if (this.m_brushImageByte != null) {
				m_brushImageByte.Dispose();
				m_brushImageByte = null;
			}
		}

		public int ActualBrushSize
		{
			get { 
				// Diameter including the feathered margin, rounded up. BrushSize 50 with the
				// default Feather 1 gives FeatherTemp 1, so 50 + 32.5 = 82.5, which rounds up to
				// 83.
				return (int)Math.Ceiling(this.BrushSize + this.BrushSize * 0.65 * this.FeatherTemp());
			}
		}
		
		public unsafe void EnsureBrushImageFloat()
		{
			if (this.m_brushImageFloat != null) 
				return;

			m_brushImageFloat = new IppImage(
				this.ActualBrushSize, this.ActualBrushSize, IppFormat.ippFormat_32f_C1, new Int32Thickness(), true);
			
			int y, x;
			double dist;
			double h = this.HardnessTemp();
			// r1 is the nominal radius and r2 the outer radius including feather. The image is
			// 2*r2 wide, rounded up, and its centre is (r2, r2).
			double r1 = this.BrushSize*0.5;
			double r2 = r1 + r1*0.65*this.FeatherTemp();
			
			Point center = new Point(r2, r2);
			
			// Radius of the fully opaque core. It is 0 at hardness 0 and nears r1 as the internal
			// hardness approaches 0.97.
			double transitionPt = r1*(-0.65*h*h + 1.65*h);
			double maxt = r2 - transitionPt;
			// Beyond the core the value follows exp(-d²/(2σ²)) with σ = maxt/3.5. At the outer
			// radius it has dropped to exp(-6.125), about 0.002. Pixels farther out are set to 0,
			// and pixels inside the core (negative dist) to 1.
			double SIGMA = maxt / 3.5;
			
			double DbFactor = -0.5 / (SIGMA * SIGMA);
			double value;
			
		
			for (y = 0; y < m_brushImageFloat.Height; ++y) {
				float* pFinal = (float*)m_brushImageFloat.GetBuffer(0, y);
				for (x = 0; x < m_brushImageFloat.Width; ++x)
				{
					dist = Math.Sqrt(
						Math.Pow(center.X - x, 2) + 
						Math.Pow(center.Y - y, 2)
					) - transitionPt;
					
					value = dist >= 0 ? (dist <= maxt ? Math.Exp(dist * dist * DbFactor) : 0) : 1;
					*pFinal++ = (float)value;
				}
			}
		}
        
        
        public void EnsureBrushImageByte()
		{
			// The float mask is built first because the byte mask is reduced from it.
			EnsureBrushImageFloat();
			
			if (this.m_brushImageByte != null) 
				return;
			this.m_brushImageByte = new IppMemoryBitmap(ActualBrushSize, ActualBrushSize, System.Windows.Media.PixelFormats.Gray8);
			// Converts the float mask to Gray8 with Floyd–Steinberg dithering at 256 levels.
			IPP.ReduceBits_32f8u_C1R((IntPtr)this.m_brushImageFloat, this.m_brushImageFloat.Stride, this.m_brushImageByte.Buffer, this.m_brushImageByte.Stride, 
				this.m_brushImageByte.Bounds() , 0,	IppiDitherType.ippDitherFS, 256);
		}

    }
}
