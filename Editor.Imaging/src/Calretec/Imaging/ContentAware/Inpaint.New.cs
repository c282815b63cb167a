/*
 * Fills the masked area of an image from coarse to fine. DoInpaint halves the source into a
 * pyramid and starts from the smallest level with its mask cleared. For each level from the
 * coarsest down to level 1, it builds an ImageOperationsNew seeded from the previous level and
 * passes it to Upscale. Upscale alternates Converge and Vote and ends at the next finer level's
 * size. Target holds the latest result, and Progress is raised after each level once
 * ProgressPercentage is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Calretec.Imaging.ContentAware.Optimizer;

namespace Calretec.Imaging.ContentAware
{
	public class InpaintNew
	{
		private int patchSize;

		private List<MaskedImageNew> pyramid;

		public MaskedImageNew Target;

		private EventHandler progressHandler;

		private int progressPercentage;

		/// <summary>
		/// Add and remove swap the handler with a compare-exchange loop, so concurrent subscribers
		/// cannot drop each other: if another thread changed the field between the read and the
		/// swap, the loop retries with the newer value.
		/// </summary>
		public event EventHandler Progress
		{
			add
			{
				EventHandler eventHandler = this.progressHandler;

				EventHandler comparand;
				do
				{
					comparand = eventHandler;
					EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.progressHandler, updated, comparand);
				}
				while ((object)eventHandler != comparand);
			}
			remove
			{
				EventHandler eventHandler = this.progressHandler;

				EventHandler comparand;
				do
				{
					comparand = eventHandler;
					EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.progressHandler, updated, comparand);
				}
				while ((object)eventHandler != comparand);
			}
		}

		public int ProgressPercentage
		{
			get
			{
				return this.progressPercentage;
			}
			set
			{
				this.progressPercentage = value;
			}
		}

		public InpaintNew()
		{
		}

		/// <summary>
		/// Levels are added while both sides exceed size / 2 and some pixel is still masked. With
		/// size 7 and a mask that survives every halving, a 100x80 source gives 100x80, 50x40,
		/// 25x20, 12x10, 6x5 and 3x2.
		/// </summary>
		public void DoInpaint(MaskedImageNew source, int size)
		{
			this.patchSize = size;
			this.pyramid = new List<MaskedImageNew> { source };
			int i;
			int levels = 1;
			int minSize = size / 2;
			while (source.PixelWidth > minSize && source.PixelHeight > minSize && source.IsMasked())
			{
				this.pyramid.Add(source = source.Downscale());
				levels++;
			}
			double validationSeconds = 0.0;
			double upscaleSeconds = 0.0;
			// The coarsest level with its mask flags cleared is the first estimate; when no level
			// was added, this copy of the source becomes Target unchanged.
			MaskedImageNew current = source.CopyUnmasked();
			ImageOperationsNew validation = null;
			int done = 0;
			for (i = this.pyramid.Count - 1; i > 0; i--)
			{
				Stopwatch validationStopwatch = new Stopwatch();
				validationStopwatch.Start();
				ImageOperationsNew levelValidation = new ImageOperationsNew(current, this.pyramid[i], size);
				validation = ((validation == null) ? levelValidation.Calculate() : levelValidation.Calculate(validation));
				validationStopwatch.Stop();
				validationSeconds += validationStopwatch.Elapsed.TotalSeconds;
				Stopwatch upscaleStopwatch = new Stopwatch();
				upscaleStopwatch.Start();
				current = this.Upscale(i, validation);
				upscaleStopwatch.Stop();
				upscaleSeconds += upscaleStopwatch.Elapsed.TotalSeconds;
				this.Target = current;
				done++;
				// The percentage counts all pyramid levels while the loop visits one fewer, so
				// four levels report 25, 50 and 75.
				this.ProgressPercentage = done * 100 / this.pyramid.Count;
				if (this.progressHandler != null)
					this.progressHandler(this, EventArgs.Empty);
			}
			this.Target = current;
		}

		private static void ShowData(InpaintNew.Data b)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
			}));
		}

		/// <summary>
		/// Runs min(2i, 4) rounds (two at level 1, four above) with Converge given min(5, i). After
		/// the first round, the previous output becomes the validation source. The last round
		/// resizes to level i - 1 and votes against it with scale set; earlier rounds vote into a
		/// same-size copy against level i.
		/// </summary>
		private MaskedImageNew Upscale(int i, ImageOperationsNew validation)
		{
			int size = Math.Min(2 * i, 4);
			int level = Math.Min(5, i);
			MaskedImageNew current = validation.Source;
			MaskedImageNew next = null;
			for (int j = 1; j <= size; j++)
			{
				if (next != null)
				{
					validation.Source = (current = next);
				}
				validation.Converge(level);
				MaskedImageNew temp;
				bool scale;
				if (i >= 1 && j == size)
				{
					temp = this.pyramid[i - 1];
					next = current.Resize(temp.PixelWidth, temp.PixelHeight);
					scale = true;
				}
				else
				{
					temp = this.pyramid[i];
					next = current.Copy();
					scale = false;
				}
				validation.Vote(temp, next, scale);
			}
			return next;
		}

		public class Data
		{
			private object image;

			private string text;

			public object Image
			{
				get
				{
					return this.image;
				}
				set
				{
					this.image = value;
				}
			}

			public string Text
			{
				get
				{
					return this.text;
				}
				set
				{
					this.text = value;
				}
			}
		}
	}
}
