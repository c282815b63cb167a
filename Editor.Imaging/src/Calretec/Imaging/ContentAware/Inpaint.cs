/*
 * Fills the masked area of an image by searching from coarse to fine. DoInpaint first builds a
 * pyramid by halving the source. It then starts from the coarsest level with its mask removed and,
 * for each level above the finest, computes an ANNcalculator between the current target and that
 * level's source. Each calculator is seeded from the previous level's calculator. Process
 * repeatedly converges and votes, and its last iteration resizes the result up to the next finer
 * level. After each level, Target and ProgressPercentage are updated and the Progress event is
 * raised. Data is a separate holder for an untyped image and a text string.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using ANNcalculator = Calretec.Imaging.ContentAware.Optimizer.ImageOperations;

namespace Calretec.Imaging.ContentAware
{
   /// <summary>
   /// コンテンツアウェア修復
   /// </summary>
   public class Inpaint
   {
      private int _radius;
      private List<MaskedImage> _srcPyramid;
      public MaskedImage Target;
      private int _progressPercentage;

      public Inpaint()
      {
      }

      public event EventHandler Progress;

      public int ProgressPercentage
      {
         get
         {
            return _progressPercentage;
         }
         set
         {
            _progressPercentage = value;
         }
      }

      /// <summary>
      /// 指定したソース画像、マスク画像と補修半径で補修する
      /// </summary>
      /// <param name="source">ソース画像</param>
      /// <param name="radius">補修半径</param>
      public void DoInpaint(MaskedImage source, int radius)
      {
         _radius = radius;

         // ピラミッドの用意
         _srcPyramid = new List<MaskedImage> { source };
         // Halves the image until a side falls to the radius or no masked pixels remain. If the
         // source is already unmasked or small, the pyramid holds only the source. The loop then
         // never runs and the result is source.CopyWithoutMask().
         while (source.Width > radius && source.Height > radius && source.HasMask())
         {
            _srcPyramid.Add(source = source.Downsample());
         }
         // The coarsest level, with its mask removed, becomes the first target.
         var target = source.CopyWithoutMask();

         // ピラミッドを下から順に探索
         ANNcalculator calculator = null;
         var count = 0;
         // Level 0, the full-size source, never runs as a loop level; instead the pass at level 1
         // resizes its output to level 0's size inside Process.
         for (int level = _srcPyramid.Count - 1; level > 0; --level)
         {
            var levelCalculator = new ANNcalculator(target, _srcPyramid[level], radius);
            // The first calculator is computed from scratch; each later one is computed from the
            // previous level's calculator.
            calculator = calculator == null ? levelCalculator.Calculate() : levelCalculator.Calculate(calculator);
            target = Process(level, calculator);
            Target = target;

            ++count;
            // The count is against all pyramid levels, so it never reaches 100: with four levels
            // the three passes report 25, 50 and 75.
            ProgressPercentage = count * 100 / _srcPyramid.Count;
            if (Progress != null)
            {
               Progress(this, EventArgs.Empty);
            }
         }

         // With a one-level pyramid this is just the unmasked copy of the source.
         Target = target;
      }

      /// <summary>
      /// A simple mutable pair holding an image object and a text string.
      /// </summary>
      public class Data
      {
         private object _image;
         private string _text;

         public Data()
         {
         }

         public object Image
         {
            get
            {
               return _image;
            }
            set
            {
               _image = value;
            }
         }

         public string Text
         {
            get
            {
               return _text;
            }
            set
            {
               _text = value;
            }
         }
      }

      private MaskedImage Process(int level, ANNcalculator calculator)
      {
         MaskedImage img;
         int i;
         MaskedImage output;
         MaskedImage nextTarget;
         bool voting;

         // Both values grow with level: level 1 gives 2 iterations and weight 1, level 2 gives 4
         // and 2, and level 5 or higher gives 4 and 5.
         var nnf_iters = Math.Min(2 * level, 4);
         var nnf_patch_dist_weight = Math.Min(5, level);

         img = calculator.Source;

         output = null;
         for (i = 1; i <= nnf_iters; ++i)
         {
            if (output != null)
            {
               // From the second iteration on, the previous iteration's output becomes the
               // calculator's source.
               calculator.Source = img = output;
            }

            calculator.Converge(nnf_patch_dist_weight);

            // Only the last iteration resizes to the next finer level and votes with voting set to
            // true; earlier iterations vote into a same-size clone at the current level. DoInpaint
            // only calls this with level at least 1, so level - 1 stays in range.
            if (level >= 1 && i == nnf_iters)
            {
               nextTarget = _srcPyramid[level - 1];
               output = img.Resize(nextTarget.Width, nextTarget.Height);
               voting = true;
            }
            else
            {
               nextTarget = _srcPyramid[level];
               output = img.Clone();
               voting = false;
            }

            calculator.Vote(nextTarget, output, voting);
         }

         return output;
      }
   }
}
