using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.ComponentModel;

namespace System.Windows.Media
{
	/// <summary>
	/// Shape of the envelope between two keyframes
	/// </summary>
	public enum EnvelopeShape
	{
		/// <summary>
		/// Each key's shape controls how the segment that follows it is evaluated.
		/// </summary>
		Stepped,
		Linear,
		Bezier,
		TCBSpline,
		BezierSpline,
		HermiteSpline,
		Burst,
		EaseInOut = Bezier
	}
	/// <summary>
	/// What an envelope should do before the first or past the last key.
	/// </summary>
	public enum EnvelopeBehavior
	{
		/// <summary>
		/// Keep first value until start or keep last value until end.
		/// </summary>
		Constant,
		/// <summary>
		/// Extrpolate the start or the end linearly using the slope at that key.
		/// </summary>
		Linear,
		/// <summary>
		/// Cycle from the last key to the first.
		/// </summary>
		Repeat,
		/// <summary>
		/// Same as Repeat but with values offcenter by the total number of cycles.
		/// </summary>
		OffsetRepeat,
		/// <summary>
		/// Cycle from the last key to the first and then back again.
		/// </summary>
		Oscillate
	}

	/// <summary>
	/// Represents an envelope.
	/// </summary>
	public class Envelope : ICloneable
	{
		/// <summary>
		/// Kept sorted by time by AddKeyFrame; evaluation and the binary search depend on that
		/// order.
		/// </summary>
		List<EnvelopeKey> m_keyFrames = new List<EnvelopeKey>();
		/// <summary>
		/// Child envelopes evaluated with this one by Eval; Clone does not copy them.
		/// </summary>
		List<Envelope> m_envelopes = new List<Envelope>();

		EnvelopeBehavior m_behaviorEnd = EnvelopeBehavior.Constant;
		EnvelopeBehavior m_behaviorStart = EnvelopeBehavior.Constant;

		/// <summary>
		/// Initializes a new instance of the <see cref="Envelope"/> class.
		/// </summary>
		public Envelope()
		{
		}

		//--------------------------------------------------------------------------

		/// <summary>
		/// Gets the list of key frames - the collection gets serialized if possible.
		/// </summary>
		/// <value>The key frames.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public List<EnvelopeKey> KeyFrames
		{
			get { return m_keyFrames; }
		}

		/// <summary>
		/// Gets the list of envelopes - the collection gets serialized if possible.
		/// </summary>
		/// <value>The envelopes.</value>
		public List<Envelope> Envelopes
		{
			get { return m_envelopes; }
		}

		/// <summary>
		/// Gets or sets the behavior before the first key is reached.
		/// </summary>
		/// <value>The behavior for all time before the first key.</value>
		[DefaultValue(EnvelopeBehavior.Constant)]
		public EnvelopeBehavior PreBehavior 
		{ 
			get { return m_behaviorStart; }
			set { m_behaviorStart = value; }
		}

		/// <summary>
		/// Gets or sets the behavior after the last key has been reached.
		/// </summary>
		/// <value>The behavior for all time past the last key.</value>
		[DefaultValue(EnvelopeBehavior.Constant)]
		public EnvelopeBehavior PostBehavior 
		{ 
			get { return m_behaviorEnd; }
			set { m_behaviorEnd = value; }
		}

		/// <summary>
		/// Gets the first key frame.
		/// </summary>
		/// <value>The key at the first key.</value>
		public EnvelopeKey FirstKeyFrame
		{
			get
			{
				// Throws on an empty envelope; the Start and End properties check for that first
				// and return 0.
				if (m_keyFrames.Count == 0)
					throw new KeyNotFoundException("No key frames in the envelope");

				return m_keyFrames[0];
			}
		}

		/// <summary>
		/// Gets the last key frame.
		/// </summary>
		/// <value>The key at the last key.</value>
		public EnvelopeKey LastKeyFrame
		{
			get
			{
				if (m_keyFrames.Count == 0)
					throw new KeyNotFoundException("No key frames in the envelope");

				return m_keyFrames[m_keyFrames.Count - 1];
			}
		}

		/// <summary>
		/// Gets the time of the first key frame.
		/// </summary>
		/// <value>The start time.</value>
		public double StartTime
		{
			get
			{
				if (m_keyFrames.Count == 0) return 0.0;
				return FirstKeyFrame.Time;
			}
		}

		/// <summary>
		/// Gets the time of the last key frame.
		/// </summary>
		/// <value>The end time.</value>
		public double EndTime
		{
			get
			{
				if (m_keyFrames.Count == 0) return 0.0;
				return LastKeyFrame.Time;
			}
		}

		/// <summary>
		/// Gets the value of the first key frame.
		/// </summary>
		/// <value>The start value.</value>
		public double StartValue
		{
			get
			{
				if (m_keyFrames.Count == 0) return 0.0;
				return FirstKeyFrame.Value;
			}
		}

		/// <summary>
		/// Gets the value of the last key frame.
		/// </summary>
		/// <value>The end value.</value>
		public double EndValue
		{
			get
			{
				if (m_keyFrames.Count == 0) return 0.0;
				return LastKeyFrame.Value;
			}
		}

		/// <summary>
		/// Tries the get keyframe at a certain time.
		/// </summary>
		/// <param name="time">The time.</param>
		/// <param name="keyf">The returned key.</param>
		/// <returns><c>true</c> if the key exists, <c>false</c> otherwise</returns>
		public bool TryGetKeyframe(double time, out EnvelopeKey keyf)
		{
			// Binary search that relies on keys being sorted by time, with a match tolerance of
			// 0.0001.
			int l = 0;
			int h = KeyFrames.Count - 1;
			while (h >= l)
			{
				int mid = (l + h) / 2;

				if (Math.Abs(time-KeyFrames[mid].Time) < 0.0001)
				{

					keyf = KeyFrames[mid];
					return true;
				}
				else if (time < KeyFrames[mid].Time)
				{
					h = mid - 1;
				}
				else
				{
					l = mid + 1;
				}
			}

			keyf = null;
			return false;
		}

		/// <summary>
		/// Adds a key frame to the envelope.
		/// </summary>
		/// <param name="keyFrame">The new key frame to add, or replace.</param>
		public void AddKeyFrame(EnvelopeKey keyFrame)
		{
			AddKeyFrame(keyFrame, false);
		}

		/// <summary>
		/// Remove the key at the specified time.
		/// </summary>
		/// <param name="time">The time.</param>
		public void RemoveAt(double time)
		{
			int idx = 0;
			while (idx < m_keyFrames.Count && m_keyFrames[idx].Time.LessThan(time)) idx++;
			if (idx >= m_keyFrames.Count) return;
			if (!m_keyFrames[idx].Time.IsClose(time)) return;
			m_keyFrames.RemoveAt(idx);
		}

		/// <summary>
		/// Determines whether the envelope has a key at the specified time.
		/// </summary>
		/// <param name="time">The time,.</param>
		/// <returns>Nonzero if there is a key, <c>false</c> otherwise.</returns>
		public bool HasKeyAt(double time)
		{
			int idx = 0;
			while (idx < m_keyFrames.Count && m_keyFrames[idx].Time.LessThan(time)) idx++;
			return (idx < m_keyFrames.Count && m_keyFrames[idx].Time.IsClose(time));
		}
		
		/// <summary>
		/// Adds the key frame to the envelope.
		/// </summary>
		/// <param name="keyFrame">The new key frame to add, or replace.</param>
		/// <param name="timeValueOnly">only use the time and value from the key, or use all the data.</param>
		public void AddKeyFrame(EnvelopeKey keyFrame, bool timeValueOnly)
		{
			// Finds the insert position that keeps keys sorted; a key at a close time replaces the
			// existing key instead of adding a duplicate.
			int idx = 0;
			while (idx < m_keyFrames.Count && m_keyFrames[idx].Time.LessThan(keyFrame.Time)) idx++;
			if (m_keyFrames.Count == idx)
				m_keyFrames.Add(keyFrame);
			else
			{
				if (m_keyFrames[idx].Time.IsClose(keyFrame.Time))
				{
					// When true, only time and value are copied, so the existing key keeps its
					// shape and parameters.
					if (timeValueOnly)
					{
						m_keyFrames[idx].Time = keyFrame.Time;
						m_keyFrames[idx].Value = keyFrame.Value;
					}
					else
					{
						m_keyFrames[idx] = keyFrame;
					}
				}
				else
					m_keyFrames.Insert(idx, keyFrame);
			}
		}

		/// <summary>
		/// Adds the key frame.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="time">The time.</param>
		/// <returns>The added key frame.</returns>
		public EnvelopeKey AddKeyFrame(double value, double time)
		{
			EnvelopeKey k = new EnvelopeKey();
			k.Time = time;
			k.Value = value;
			// Passes true so adding a value at an existing time keeps that key's shape and
			// parameters.
			AddKeyFrame(k, true);
			return k;
		}

		/// <summary>
		/// Bezier segment: first solves for the curve parameter at time t, then evaluates the value
		/// curve at that parameter.
		/// </summary>
		double EvalCore(int key0, int key1, double t)
		{
			if (m_keyFrames.Count <= key0 || m_keyFrames.Count <= key1)
				throw new Exception("Indexes " + key0.ToString() + " or " + key1.ToString() + " are out of range");

			EnvelopeKey k0 = m_keyFrames[key0];
			EnvelopeKey k1 = m_keyFrames[key1];

			double p0, p1, l;
			double recl = 0, recr = 1;

			// Non-Bezier keys put the first time control point one third of the way along the
			// segment.
			p0 = (k0.Shape == EnvelopeShape.Bezier) ?
					(k0.Time + k0.OutgoingTime) :
					(k0.Time + (k1.Time - k0.Time) / 3.0f);

			l = MathHelper.Bezier2Time(k0.Time, p0, k1.Time + k1.IncomingTime, k1.Time, t, ref recl, ref recr);

			p0 = (k0.Shape == EnvelopeShape.Bezier) ? 
					(k0.Value + k0.OutgoingValue) :
					(k0.Value + k0.IncomingValue / 3.0f);

			return MathHelper.Bezier(k0.Value, p0, k1.IncomingValue + k1.Value, k1.Value, l);
		}

		/// <summary>
		/// Returns the outgoing tangent at frame key0 given a pair of keyframe indices
		/// </summary>
		/// <param name="key0">first frame index</param>
		/// <param name="key1">second framed index</param>
		/// <returns>the outgoing tangent</returns>
		public double Outgoing(int key0, int key1)
		{
			if (m_keyFrames.Count <= key0 || m_keyFrames.Count <= key1)
				throw new Exception("Indexes " + key0.ToString() + " or " + key1.ToString() + " are out of range");

			EnvelopeKey k0 = m_keyFrames[key0];
			EnvelopeKey k1 = m_keyFrames[key1];

			double dv0 = 0.0;

			switch (k0.Shape)
			{
				case EnvelopeShape.TCBSpline:
					{
						// TCB weights: a scales the previous segment's slope and b scales the next
						// one's. With all three parameters at 0, a = b = 1.
						double a = (1 - k0.Tension) * (1 + k0.Continuity) * (1 + k0.Bias);
						double b = (1 - k0.Tension) * (1 - k0.Continuity) * (1 - k0.Bias);
						double Lin = k1.Value - k0.Value;
						// The first key has no previous key, so only the next segment is used. For
						// other keys the slope is scaled by segment length over the span between
						// the neighbours.
						dv0 = (key0 == 0) ? b * Lin : (k1.Time - k0.Time) / (k1.Time - m_keyFrames[key0 - 1].Time) * (a * (k0.Value - m_keyFrames[key0 - 1].Value) + b * Lin);
					}
					break;
				case EnvelopeShape.HermiteSpline:
				case EnvelopeShape.BezierSpline:
					if (key0 == 0) dv0 = k0.OutgoingTangent;
					else dv0 = k0.OutgoingTangent * (k1.Time - k0.Time) / (k1.Time - m_keyFrames[key0 - 1].Time);
					break;
				case EnvelopeShape.Linear:
					{
						double Lin = k1.Value - k0.Value;
						dv0 = (key0 == 0) ? Lin : (k1.Time - k0.Time) / (k1.Time - m_keyFrames[key0 - 1].Time) * (k0.Value - m_keyFrames[key0 - 1].Value + Lin);
					}
					break;
				case EnvelopeShape.Stepped:
					dv0 = 0.0;
					break;
				case EnvelopeShape.Bezier:
					{
						double voff = k0.OutgoingValue * (k1.Time - k0.Time);
						// A near-zero OutgoingTime would divide by almost zero, so it is replaced
						// by multiplying by 100000.
						dv0 = (Math.Abs(k0.OutgoingTime) <= 0.00001) ? voff * 100000.0 : voff / k0.OutgoingTime;
					}
					break;
			}
			return dv0;
		}

		/// <summary>
		/// Returns the incoming tangent at frame key0 given a pair of keyframe indices
		/// </summary>
		/// <param name="key0">first frame index</param>
		/// <param name="key1">second framed index</param>
		/// <returns>the incoming tangent</returns>
		public double Incoming(int key0, int key1)
		{
			if (m_keyFrames.Count <= key0 || m_keyFrames.Count <= key1)
				throw new Exception("Indexes " + key0.ToString() + " or " + key1.ToString() + " are out of range");

			EnvelopeKey k0 = m_keyFrames[key0];
			EnvelopeKey k1 = m_keyFrames[key1];

			double dv1 = 0.0;

			switch (k1.Shape)
			{
				case EnvelopeShape.TCBSpline:
					{
						double a = (1 - k1.Tension) * (1 - k1.Continuity) * (1 + k1.Bias);
						double b = (1 - k1.Tension) * (1 + k1.Continuity) * (1 - k1.Bias);
						double Lin = k1.Value - k0.Value;
						// The last key has no next key, so only the previous segment's slope is
						// used.
						dv1 = (key1 == (m_keyFrames.Count - 1)) ? a * Lin : (k1.Time - k0.Time) / (m_keyFrames[key1 + 1].Time - k0.Time) * (b * (m_keyFrames[key1 + 1].Value - k1.Value) + a * Lin);
					}
					break;
				case EnvelopeShape.HermiteSpline:
				case EnvelopeShape.BezierSpline:
					if (key1 == (m_keyFrames.Count - 1)) dv1 = k1.IncomingTangent;
					else dv1 = k1.IncomingTangent * (k1.Time - k0.Time) / (m_keyFrames[key1 + 1].Time - k0.Time);
					break;
				case EnvelopeShape.Linear:
					{
						double Lin = k1.Value - k0.Value;
						dv1 = (key1 == (m_keyFrames.Count - 1)) ? Lin : (k1.Time - k0.Time) / (m_keyFrames[key1 + 1].Time - k0.Time) * (m_keyFrames[key1 + 1].Value - k1.Value + Lin);
					}
					break;
				case EnvelopeShape.Stepped:
					dv1 = 0.0;
					break;
				case EnvelopeShape.Bezier:
					{
						double voff = k1.IncomingValue * (k1.Time - k0.Time);
						// The same near-zero time guard as for the outgoing tangent.
						dv1 = (Math.Abs(k1.IncomingTime) <= 0.00001) ? voff * 100000.0 : voff / k1.IncomingTime;
					}
					break;
			}
			return dv1;
		}

		/// <summary>
		/// Applies PreBehavior when t is before the first key. Constant and Linear write val
		/// directly; the others remap t into the key range for EvalInOwnRange.
		/// </summary>
		void EvalAtStart(ref double val, ref double t, ref double offset)
		{
			if (t >= StartTime)
				return;

			int iter = 0;

			switch (PreBehavior)
			{
				case EnvelopeBehavior.Constant:
					val += StartValue;
					break;
				case EnvelopeBehavior.Repeat:
					t = MathHelper.Range(t, StartTime, EndTime);
					break;
				case EnvelopeBehavior.Oscillate:
					t = MathHelper.Range(t, StartTime, EndTime, out iter);
					if ((iter % 2) != 0)
						t = EndTime - (t - StartTime);
					break;
				case EnvelopeBehavior.OffsetRepeat:
					t = MathHelper.Range(t, StartTime, EndTime, out iter);
					// Shifts each repeated cycle by the whole start-to-end change. For example,
					// values 0 to 10 repeated twice back give offset iter * 10.
					offset = iter * (EndValue - StartValue);
					break;
				case EnvelopeBehavior.Linear:
					{
						// Needs at least two keys; Eval only calls this when Count > 1.
						double slope = Outgoing(0, 1) / (m_keyFrames[1].Time - StartTime);
						val += slope * (t - StartTime) + StartValue;
						break;
					}
			}
		}

		/// <summary>
		/// Same as EvalAtStart, but applies PostBehavior when t is past the last key.
		/// </summary>
		void EvalAtEnd(ref double val, ref double t, ref double offset)
		{
			if (t <= EndTime)
				return;

			int iter = 0;

			switch (PostBehavior)
			{
				case EnvelopeBehavior.Constant:
					val += EndValue;
					break;
				case EnvelopeBehavior.Repeat:
					t = MathHelper.Range(t, StartTime, EndTime);
					break;
				case EnvelopeBehavior.Oscillate:
					t = MathHelper.Range(t, StartTime, EndTime, out iter);
					if ((iter % 2) != 0)
						t = EndTime - (t - StartTime);
					break;
				case EnvelopeBehavior.OffsetRepeat:
					t = MathHelper.Range(t, StartTime, EndTime, out iter);
					offset = iter * (EndValue - StartValue);
					break;
				case EnvelopeBehavior.Linear:
					{
						double slope = Incoming(m_keyFrames.Count - 2, m_keyFrames.Count - 1) / (EndTime - m_keyFrames[m_keyFrames.Count - 2].Time);
						val += slope * (t - EndTime) + EndValue;
						break;
					}
			}
		}

		/// <summary>
		/// Skips times that are still outside the key range after EvalAtStart and EvalAtEnd, so the
		/// values written by Constant and Linear are kept.
		/// </summary>
		void EvalInOwnRange(ref double val, double t, double offset)
		{
			if (t < StartTime || t > EndTime)
				return;

			int i0 = 0;

			while (i0 < m_keyFrames.Count && t > m_keyFrames[i0 + 1].Time) i0++;

			// i0 indexes the segment that contains t.
			int i1 = i0 + 1;

			if (m_keyFrames.Count <= i0 || m_keyFrames.Count <= i1)
				throw new Exception("Indexes" + i0.ToString() + " or " + i1.ToString() + " are out of range");

			EnvelopeKey k0 = m_keyFrames[i0];
			EnvelopeKey k1 = m_keyFrames[i1];

			// Exact key times return the key value directly, without interpolating.
			if (t == k0.Time)
			{
				val = k0.Value + offset;
				return;
			}
			else if (t == k1.Time)
			{
				val = k1.Value + offset;
				return;
			}

			// The shape is read from the segment's end key, which differs from Outgoing, where it
			// is read from the start key.
			switch (m_keyFrames[i1].Shape)
			{
				case EnvelopeShape.TCBSpline:
				case EnvelopeShape.HermiteSpline:
				case EnvelopeShape.BezierSpline:
					double tns0 = Incoming(i0, i1);
					double tns1 = Outgoing(i0, i1);
					double h00, h10, h01, h11;
					MathHelper.Hermite((t - k0.Time) / (k1.Time - k0.Time), out h00, out h10, out h01, out h11);
					val += (h00 * k0.Value + h10 * k1.Value + h01 * tns1 + h11 * tns0 + offset);
					break;
				case EnvelopeShape.Linear:
					{
						double alpha = (t - k0.Time) / (k1.Time - k0.Time);
						val += MathHelper.Lerp(k0.Value, k1.Value, alpha) + offset;
					}
					break;
				case EnvelopeShape.Stepped:
					val += k0.Value + offset;
					break;
				case EnvelopeShape.Bezier:
					val += EvalCore(i0, i1, t) + offset;
					break;

			}
		}

		/// <summary>
		/// Evaluates the top level envelope, and all sub envelopes
		/// </summary>
		/// <param name="time">time to evaluate at</param>
		/// <returns>calculated value</returns>
		public List<double> Eval(double time)
		{
			// Element 0 is this envelope's value, followed by the values of all child envelopes in
			// depth-first order.
			List<double> retvals = new List<double>();
			double val;

			// An envelope with no keys evaluates to NaN.
			val = double.NaN;

			if (m_keyFrames.Count > 0)
			{
				val = 0.0;

				double offset = 0.0;

				// A single key gives a constant value, whatever the behaviors are set to.
				if (m_keyFrames.Count == 1)
				{
					val = val + m_keyFrames[0].Value;
				}
				else if (m_keyFrames.Count > 1)
				{
					//Eval at beginning if need be
					EvalAtStart(ref val, ref time, ref offset);

					//check if we're at the end of the envelope
					EvalAtEnd(ref val, ref time, ref offset);

					//otherwise do an eval
					EvalInOwnRange(ref val, time, offset);
				}
			}
			retvals.Add(val);

			foreach (Envelope e in m_envelopes)
			{
				retvals.AddRange(e.Eval(time));
			}

			return retvals;
		}

		/// <summary>
		/// Evaluates at the specified time.
		/// </summary>
		/// <param name="time">The time.</param>
		/// <returns>the evalated value</returns>
		public double Evaluate(double time)
		{
			return Eval(time)[0];
		}

		#region ICloneable Members

		///<summary>
		///Clones an envelope
		///</summary>
		///<returns>a new instance of the envelope</returns>
		public object Clone()
		{
			// Copies only the list of keys, so both envelopes share the same EnvelopeKey objects;
			// child envelopes are not copied.
			return new Envelope()
			{ 
				m_keyFrames = new List<EnvelopeKey>(m_keyFrames),
				m_behaviorStart = m_behaviorStart, 
				m_behaviorEnd = m_behaviorEnd 
			};
		}

		#endregion


	}

	/// <summary>
	/// A collection of envelopes
	/// </summary>
	public class EnvelopeCollection : List<Envelope>
	{
	}

	/// <summary>
	/// A key frame of an envelope. Has a value and time stamp.
	/// </summary>
	public partial class EnvelopeKey : IEquatable<EnvelopeKey>, IComparable<EnvelopeKey>
	{
		double m_time;
		double m_value;
		EnvelopeShape m_shape;

		/// <summary>
		/// Five slots shared between shapes: Tension, Continuity and Bias use the same indices as
		/// the Burst time and value fields.
		/// </summary>
		double[] m_params = new double[5];

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvelopeKey"/> class.
		/// </summary>
		public EnvelopeKey()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvelopeKey"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="time">The time.</param>
		public EnvelopeKey(double value, double time)
		{
			m_time = time; m_value = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvelopeKey"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="time">The time.</param>
		/// <param name="shape">The shape.</param>
		public EnvelopeKey(double value, double time, EnvelopeShape shape)
		{
			m_time = time; m_value = value; m_shape = shape;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="EnvelopeKey"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="time">The time.</param>
		/// <param name="shape">The shape.</param>
		/// <param name="parameters">The parameters for the specified shape.</param>
		public EnvelopeKey(double value, double time, EnvelopeShape shape, double[] parameters)
		{
			// Uses the given array without copying it; it must have at least five elements for the
			// accessors to work.
			m_time = time; m_value = value; m_shape = shape; m_params = parameters;
		}


		/// <summary>
		/// Gets or sets the time.
		/// </summary>
		/// <value>The time.</value>
		public double Time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public double Value
		{ 
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>
		/// Gets or sets the shape.
		/// </summary>
		/// <value>The shape of the segement after this key.</value>
		public EnvelopeShape Shape
		{
			get { return m_shape; }
			set { m_shape = value; }
		}

		/// <summary>
		/// Gets or sets the tension.
		/// </summary>
		/// <value>The tension parameter for a TCB envelope.</value>
		public double Tension
		{
			get { return m_params[0]; }
			set { m_params[0] = value; }
		}

		/// <summary>
		/// Gets or sets the continuity.
		/// </summary>
		/// <value>The continuity parameter for a TCB envelope.</value>
		public double Continuity
		{
			get { return m_params[1]; }
			set { m_params[1] = value; }
		}

		/// <summary>
		/// Gets or sets the bias.
		/// </summary>
		/// <value>The bias parameter for a TCB envelope.</value>
		public double Bias
		{
			get { return m_params[2]; }
			set { m_params[2] = value; }
		}

		/// <summary>
		/// Gets or sets the incoming tangent.
		/// </summary>
		/// <value>The incoming tangent for a Hermite envelope.</value>
		public double IncomingTangent
		{
			get { return m_params[3]; }
			set { m_params[3] = value; }
		}

		/// <summary>
		/// Gets or sets the outgoing tangent.
		/// </summary>
		/// <value>The outgoing tangent for a Hermite envelope.</value>
		public double OutgoingTangent
		{
			get { return m_params[4]; }
			set { m_params[4] = value; }
		}


		/// <summary>
		/// Gets or sets the incoming time.
		/// </summary>
		/// <value>The incoming time for a segment of a Burst envelope.</value>
		public double IncomingTime
		{
			get { return m_params[0]; }
			set { m_params[0] = value; }
		}

		/// <summary>
		/// Gets or sets the incoming value.
		/// </summary>
		/// <value>The incoming value for a segment of a Burst envelope.</value>
		public double IncomingValue
		{
			get { return m_params[1]; }
			set { m_params[1] = value; }
		}

		/// <summary>
		/// Gets or sets the outgoing time.
		/// </summary>
		/// <value>The outgoing time for a segment of a Burst envelope.</value>
		public double OutgoingTime
		{
			get { return m_params[2]; }
			set { m_params[2] = value; }
		}

		/// <summary>
		/// Gets or sets the outgoing value.
		/// </summary>
		/// <value>The outgoing value for a segment of a Burst envelope.</value>
		public double OutgoingValue
		{
			get { return m_params[3]; }
			set { m_params[3] = value; }
		}

		/// <summary>
		/// Gets the parameters for the segment.
		/// </summary>
		/// <value>The parameters structure float [5] - how used depends on shape.</value>
		public double[] Parameters
		{
			get { return m_params; }
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="other">The key.</param>
		/// <returns>Nonzero if the keys are same, otherwise <c>false</c></returns>
		public bool Equals(EnvelopeKey other)
		{
			return other != null && (other.m_time == m_time &&
				other.m_value == m_value &&
				other.m_shape == m_shape &&
				other.m_params[0] == m_params[0] &&
				other.m_params[1] == m_params[1] &&
				other.m_params[2] == m_params[2] &&
				other.m_params[3] == m_params[3] &&
				other.m_params[4] == m_params[4]);
		}

		/// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as
		// a 32-bit signed integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
		/// <param name="other">An EnvelopeKey to compare with.</param>
		/// <returns>Value Condition Less than zero This instance precedes other in the sort order. Zero This instance occurs in the same position in the sort order as other. Greater than zero This instance follows other in the sort order.</returns>
		public int CompareTo(EnvelopeKey other)
		{
			// Orders keys by time only, so keys with equal times compare as 0 even when their
			// values differ.
			if (m_time == other.m_time) return 0;
			else if (m_time < other.m_time) return -1;
			else return 1;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return ToString(null, null);
		}

		/// <summary>
		/// Chooses ';' as the list separator when the culture's decimal separator is ',', so
		/// numbers in a list stay unambiguous.
		/// </summary>
		internal static char ListSeparatorFromProvider(IFormatProvider provider)
		{
			char c = ',';
			NumberFormatInfo instance = NumberFormatInfo.GetInstance(provider);
			if ((instance.NumberDecimalSeparator.Length > 0) && (c == instance.NumberDecimalSeparator[0]))
			{
				c = ';';
			}
			return c;
		}

	}

}
