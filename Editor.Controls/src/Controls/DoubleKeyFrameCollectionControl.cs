/*
 * Edits the keyframes of one double animation inside a Storyboard: the
 * DoubleAnimationUsingKeyFrames whose target is Target and whose property path text equals
 * PropertyPath. Time acts as the playhead. Changing it loads the keyframes' value at that time
 * into Value and refreshes IsKey, which reports whether a keyframe sits exactly at Time. Changing
 * Value writes it back, adding a keyframe at Time or overwriting the one there, and toggling IsKey
 * adds or removes that keyframe; the animation is created on the first add and taken out of the
 * Storyboard when its last keyframe is removed. The Next and Back routed commands move Time and
 * Value to a neighbouring keyframe, and the private isUpdating flag is set around the control's
 * own writes so that the change callbacks skip their keyframe edits while it is on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    /// <summary>
    /// Represents a control that manages a collection of double keyframes.
    /// </summary>
    /// <remarks>The DoubleKeyFrameCollectionControl provides functionality for creating, editing, and
    /// navigating between keyframes associated with a specific storyboard and property path. It exposes
    /// commands for moving to the next or previous keyframe and properties for interacting with the current
    /// keyframe state. This control is typically used in scenarios where time-based property animation needs to be
    /// authored and modified interactively.</remarks>
    public class DoubleKeyFrameCollectionControl : Control
    {
        /// <summary>
        /// Two-way switch: the control sets it to show whether a keyframe exists at Time, and a
        /// change from outside adds or removes that keyframe (see OnIsKeyChanged).
        /// </summary>
        public static readonly DependencyProperty IsKeyProperty = DependencyProperty.Register("IsKey", typeof(bool), typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(false, OnIsKeyChanged));
        /// <summary>
        /// Edit position on the animation's timeline; the default of zero is the start of the
        /// animation.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(TimeSpan), typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(default(TimeSpan), OnTimeChanged));
        public static readonly DependencyProperty TempValueProperty = DependencyProperty.Register("TempValue", typeof(double), typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(0.0d, OnTempValueChanged));
        /// <summary>
        /// Value of the animated property at Time; a change from outside creates or updates the
        /// keyframe at Time.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(0.0d, OnValueChanged));
        public static readonly DependencyProperty SpinnerPresetProperty = DependencyProperty.Register("SpinnerPreset", typeof(SpinnerUnitScope), typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(SpinnerUnitScope.Default));
        /// <summary>
        /// Storyboard, PropertyPath and Target together pick the animation being edited, and all
        /// three must be non-null before any keyframe can be found or created.
        /// </summary>
        public static readonly DependencyProperty StoryboardProperty = DependencyProperty.Register("Storyboard", typeof(Storyboard), typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(null, OnStoryboardChanged));
        /// <summary>
        /// Compared as plain text with the path of each animation's target property, so it must
        /// match that text exactly.
        /// </summary>
        public static readonly DependencyProperty PropertyPathProperty = DependencyProperty.Register("PropertyPath", typeof(string), typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(null, OnPropertyPathChanged));
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(object), typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(null, OnTargetChanged));        
        /// <summary>
        /// The defaults span the whole double range, so there is no limit until these are set;
        /// their change callbacks do nothing here.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(DoubleKeyFrameCollectionControl), new PropertyMetadata(double.MinValue, OnMinimumChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(DoubleKeyFrameCollectionControl), new PropertyMetadata(double.MaxValue, OnMaximumChanged));

        private static RoutedCommand backCommand = null;
        private static RoutedCommand nextCommand = null;

        /// <summary>
        /// True while the control writes Time, Value or IsKey itself; the change callbacks check it
        /// so that these writes do not add, remove or re-evaluate keyframes.
        /// </summary>
        private bool isUpdating = false;
        /// <summary>
        /// Both events fire on every change, including the control's own internal writes, and they
        /// fire before any keyframe work runs.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<TimeSpan> TimeChanged;
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
        /// <summary>
        /// Gives the control its theme style key and creates the commands once per type, so Next
        /// and Back exist before any instance is built.
        /// </summary>
        static DoubleKeyFrameCollectionControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleKeyFrameCollectionControl), new FrameworkPropertyMetadata(typeof(DoubleKeyFrameCollectionControl)));

            RegisterCommands();
        }

        /// <summary>
        /// Handlers are registered for the class, so each instance answers the commands through the
        /// sender passed to the static handlers.
        /// </summary>
        private static void RegisterCommands()
        {
            nextCommand = new RoutedCommand("Next", typeof(DoubleKeyFrameCollectionControl));
            backCommand = new RoutedCommand("Back", typeof(DoubleKeyFrameCollectionControl));

            CommandHelpers.RegisterCommandHandler(typeof(DoubleKeyFrameCollectionControl), nextCommand, OnNext, OnCanNext);

            CommandHelpers.RegisterCommandHandler(typeof(DoubleKeyFrameCollectionControl), backCommand, OnBack, OnCanBack);
        }

        public static RoutedCommand Next => nextCommand;
        public static RoutedCommand Back => backCommand;

        /// <summary>
        /// Enabled only when the last keyframe lies after Time; this relies on the collection being
        /// in time order, which AddKeyFrame keeps.
        /// </summary>
        protected virtual bool OnCanNext()
        {
            var keyframes = GetKeyFrames();

            if (keyframes != null && keyframes.Count > 0)
            {
                return keyframes[keyframes.Count - 1].KeyTime.TimeSpan > Time;
            }

            return false;
        }

        private static void OnCanNext(object sender, CanExecuteRoutedEventArgs e)
        {
            // For a sender of another type, CanExecute is left at its default of false.
            if (sender is not DoubleKeyFrameCollectionControl control)
            {
                return;
            }

            e.CanExecute = control.OnCanNext();
        }

        /// <summary>
        /// Takes the first keyframe in list order that lies after Time, which is the nearest later
        /// one when the list is sorted: with keys at 1s, 2s and 4s and Time at 2s, it moves to 4s.
        /// </summary>
        protected virtual void OnNext()
        {
            var keyframes = GetKeyFrames();

            for (int i = 0; i < keyframes.Count; i++)
            {
                if (keyframes[i].KeyTime.TimeSpan > Time)
                {
                    // The flag stops OnTimeChanged from evaluating the keyframes again, because
                    // the exact keyframe value is assigned on the next line.
                    isUpdating = true;

                    Time = keyframes[i].KeyTime.TimeSpan;
                    Value = keyframes[i].Value;

                    isUpdating = false;
                    break;
                }
            }
        }

        private static void OnNext(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as DoubleKeyFrameCollectionControl)?.OnNext();
        }

        /// <summary>
        /// Enabled only when the first keyframe lies before Time; like OnCanNext, this relies on
        /// sorted order.
        /// </summary>
        protected virtual bool OnCanBack()
        {
            var keyframes = GetKeyFrames();

            if (keyframes != null && keyframes.Count > 0)
            {
                return keyframes[0].KeyTime.TimeSpan < Time;
            }

            return false;
        }

        private static void OnCanBack(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sender is not DoubleKeyFrameCollectionControl control)
            {
                return;
            }

            e.CanExecute = control.OnCanBack();
        }

        /// <summary>
        /// Scans from the end to find the nearest earlier keyframe: with keys at 1s, 2s and 4s and
        /// Time at 3s, it moves to 2s.
        /// </summary>
        protected virtual void OnBack()
        {
            var keyframes = GetKeyFrames();

            // i starts at Count, and the post-decrement in the test makes the body see indexes
            // Count-1 down to 0.
            for (int i = keyframes.Count; i-- > 0;)
            {
                if (keyframes[i].KeyTime.TimeSpan < Time)
                {
                    isUpdating = true;

                    Time = keyframes[i].KeyTime.TimeSpan;
                    Value = keyframes[i].Value;

                    isUpdating = false;
                    break;
                }
            }
        }

        private static void OnBack(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as DoubleKeyFrameCollectionControl)?.OnBack();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Looks for a keyframe whose KeyTime equals Time exactly, to the tick; every caller passes
        /// Time.
        /// </summary>
        private bool Contains(TimeSpan time)
        {
            bool contains = false;

            var keyframes = GetKeyFrames();

            if (keyframes != null)
            {
                foreach (DoubleKeyFrame frame in keyframes)
                {
                    if (frame.KeyTime.TimeSpan == Time)
                    {
                        contains = true;
                        break;
                    }
                }
            }

            return contains;
        }

        /// <summary>
        /// Sets IsKey under the flag, so OnIsKeyChanged returns early and does not add or remove a
        /// keyframe in response.
        /// </summary>
        private void UpdateIsKey()
        {
            isUpdating = true;

            IsKey = Contains(Time);

            isUpdating = false;
        }

        /// <summary>
        /// Returns the insert position that keeps the list sorted: after every frame earlier than
        /// time and before the first frame at or after it. For keys at 1s, 2s and 4s, a time of 3s
        /// stops at index 1 (2s) and returns 2, while 0.5s never breaks and returns 0.
        /// </summary>
        private int FindKeyFrameIndex(TimeSpan time)
        {
            var keyFrames = GetKeyFrames();

            if (keyFrames == null)
            {
                throw new ArgumentNullException(nameof(keyFrames));
            }

            if (keyFrames.Count == 0)
            {
                return 0;
            }

            // Starting at Count means a time later than every frame is appended at the end.
            int index = keyFrames.Count;

            // 从后向前遍历，找到第一个时间小于目标时间的帧的下一个位置
            for (int i = keyFrames.Count; i-- > 0; index = i)
            {
                if (keyFrames[i].KeyTime.TimeSpan < time)
                {
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Inserts a linear keyframe holding Value at Time. If no matching animation exists yet, it
        /// first creates one and adds it to the Storyboard.
        /// </summary>
        private void AddKeyFrame()
        {
            var keyFrames = GetKeyFrames();

            // Creates the animation only when all three selectors are set; once it is added to
            // Storyboard.Children, later GetKeyFrames calls find it by the same Target and
            // PropertyPath.
            if (keyFrames == null && Storyboard != null && PropertyPath != null && Target != null)
            {
                var keyAnimation = new DoubleAnimationUsingKeyFrames();

                Storyboard.SetTarget(keyAnimation, Target as DependencyObject);
                Storyboard.SetTargetProperty(keyAnimation, new System.Windows.PropertyPath(PropertyPath));

                keyFrames = keyAnimation.KeyFrames;

                Storyboard.Children.Add(keyAnimation);
            }

            if (keyFrames == null)
            {
                throw new ArgumentNullException(nameof(keyFrames));
            }

            // A second keyframe at the same time is refused with an exception, so each time holds
            // at most one key.
            if (Contains(Time))
            {
                throw new InvalidOperationException("存在同时间关键帧");
            }

            // Inserting at the sorted position keeps the order that Next, Back and
            // FindKeyFrameIndex depend on.
            int index = FindKeyFrameIndex(Time);

            keyFrames.Insert(index, new LinearDoubleKeyFrame(Value, Time));

            // Refreshes IsKey to true under the flag, which avoids a recursive add.
            UpdateIsKey();
        }

        /// <summary>
        /// Removes the keyframe at Time and throws if there is none. Value is then reset to what
        /// the remaining keyframes give at that time, and the animation is removed once its last
        /// keyframe is gone.
        /// </summary>
        private void RemoveKeyFrame()
        {
            var keyFrames = GetKeyFrames();

            if (keyFrames == null)
            {
                throw new ArgumentNullException(nameof(keyFrames));
            }

            if (!Contains(Time))
            {
                throw new InvalidOperationException("不存在同时间关键帧");
            }

            var time = Time;

            // 从后向前遍历，避免索引问题
            for (int i = keyFrames.Count; i-- > 0;)
            {
                if (keyFrames[i].KeyTime.TimeSpan == time)
                {
                    keyFrames.RemoveAt(i);

                    isUpdating = true;

                    // Value is re-evaluated from the remaining keyframes at the same time so the
                    // editor shows what the animation now produces there; the flag stops
                    // OnValueChanged from adding the key straight back.
                    Value = keyFrames.Eval(time);

                    isUpdating = false;
                    break;
                }
            }

            // An empty animation is taken out of the Storyboard, found by the same type, target
            // and path match that GetKeyFrames uses.
            if (keyFrames.Count == 0)
            {
                var target = Target;
                var path = PropertyPath;

                int index = 0;

                foreach (Timeline keyAnimation in Storyboard.Children)
                {
                    if (keyAnimation is DoubleAnimationUsingKeyFrames && Storyboard.GetTarget(keyAnimation) == target && Storyboard.GetTargetProperty(keyAnimation).Path == path)
                    {
                        break;
                    }

                    index++;
                }

                Storyboard.Children.RemoveAt(index);
            }

            UpdateIsKey();
        }

        /// <summary>
        /// Overwrites only the Value of the keyframe at Time, keeping its KeyTime and its keyframe
        /// type.
        /// </summary>
        private void SetKeyFrameValue()
        {
            var keyFrames = GetKeyFrames();

            if (keyFrames == null)
            {
                throw new ArgumentNullException(nameof(Value));
            }

            if (!Contains(Time))
            {
                throw new InvalidOperationException("不存在同时间关键帧");
            }

            var time = Time;

            // 从后向前遍历，避免索引问题
            for (int i = keyFrames.Count; i-- > 0;)
            {
                if (keyFrames[i].KeyTime.TimeSpan == time)
                {
                    keyFrames[i].Value = Value;
                    break;
                }
            }
        }

        public bool IsKey
        {
            get
            {
                return (bool)GetValue(IsKeyProperty);
            }
            set
            {
                SetValue(IsKeyProperty, value);
            }
        }

        private static void OnIsKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnIsKeyChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Only changes from outside get here with the flag off. Setting true adds a keyframe at
        /// Time and setting false removes it, and either call throws if the keyframe state already
        /// disagrees.
        /// </summary>
        protected virtual void OnIsKeyChanged(bool oldValue, bool newValue)
        {
            if (isUpdating)
            {
                return;
            }

            if (newValue)
            {
                AddKeyFrame();
            }
            else
            {
                RemoveKeyFrame();
            }
        }
       
        public TimeSpan Time
        {
            get
            {
                return (TimeSpan)GetValue(TimeProperty);
            }
            set
            {
                SetValue(TimeProperty, value);
            }
        }

        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnTimeChanged((TimeSpan)e.OldValue, (TimeSpan)e.NewValue);
        }
        /// <summary>
        /// The event fires first. An outside change then loads Value from the keyframes at the new
        /// time under the flag, so that load is not written back as a keyframe. IsKey is refreshed
        /// in every case, including when no Storyboard is set, where it becomes false.
        /// </summary>
        protected virtual void OnTimeChanged(TimeSpan oldValue, TimeSpan newValue)
        {
            TimeChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<TimeSpan>(oldValue, newValue));

            if (!isUpdating && Storyboard != null)
            {
                isUpdating = true;

                var keyFrames = GetKeyFrames();

                if (keyFrames != null)
                {
                    Value = keyFrames.Eval(newValue);
                }

                isUpdating = false;
            }

            UpdateIsKey();
        }
        public double TempValue
        {
            get
            {
                return (double)GetValue(TempValueProperty);
            }
            set
            {
                SetValue(TempValueProperty, value);
            }
        }

        private static void OnTempValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnTempValueChanged((double)e.OldValue, (double)e.NewValue);
        }
        protected virtual void OnTempValueChanged(double oldValue, double newValue)
        {

        }

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }
        /// <summary>
        /// An outside edit of Value auto-keys: it adds a keyframe at Time when there is none, or
        /// otherwise overwrites the one there. With no Storyboard the value is only stored.
        /// </summary>
        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));

            if (!isUpdating && Storyboard != null)
            {
                if (!Contains(Time))
                {
                    AddKeyFrame();
                }
                else
                {
                    SetKeyFrameValue();
                }
            }
        }

        public SpinnerUnitScope SpinnerPreset
        {
            get
            {
                return (SpinnerUnitScope)GetValue(SpinnerPresetProperty);
            }
            set
            {
                SetValue(SpinnerPresetProperty, value);
            }
        }

        /// <summary>
        /// Unlike GetKeyFrames, this accepts a timeline of any type that has a matching target and
        /// path.
        /// </summary>
        private bool ContainsPropertyPath()
        {

            if (Storyboard != null && PropertyPath != null && Target != null)
            {
                foreach (Timeline keyAnimation in Storyboard.Children)
                {
                    if (Storyboard.GetTarget(keyAnimation) == Target && Storyboard.GetTargetProperty(keyAnimation).Path == PropertyPath)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the key frames of the animation in the storyboard that matches both Target and
        /// PropertyPath; null when any of the three is unset or no animation matches. Only
        /// DoubleAnimationUsingKeyFrames children are considered.
        /// </summary>
        private DoubleKeyFrameCollection GetKeyFrames()
        {
            if (Storyboard != null && PropertyPath != null && Target != null)
            {
                foreach (Timeline timeline in Storyboard.Children)
                {
                    if (timeline is DoubleAnimationUsingKeyFrames keyAnimation && Storyboard.GetTarget(keyAnimation) == Target && Storyboard.GetTargetProperty(keyAnimation).Path == PropertyPath)
                    {
                        return keyAnimation.KeyFrames;
                    }
                }
            }

            return null;
        }

        public Storyboard Storyboard
        {
            get
            {
                return (Storyboard)GetValue(StoryboardProperty);
            }
            set
            {
                SetValue(StoryboardProperty, value);
            }
        }

        private static void OnStoryboardChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnStoryboardChanged((Storyboard)e.OldValue, (Storyboard)e.NewValue);
        }
        /// <summary>
        /// This callback and those for PropertyPath and Target do nothing, so switching the edited
        /// animation does not refresh Value or IsKey until Time next changes.
        /// </summary>
        protected virtual void OnStoryboardChanged(Storyboard oldValue, Storyboard newValue)
        {

        }

        public string PropertyPath
        {
            get
            {
                return (string)GetValue(PropertyPathProperty);
            }
            set
            {
                SetValue(PropertyPathProperty, value);
            }
        }

        private static void OnPropertyPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnPropertyPathChanged((string)e.OldValue, (string)e.NewValue);
        }
        protected virtual void OnPropertyPathChanged(string oldValue, string newValue)
        {

        }

        public object Target
        {
            get
            {
                return GetValue(TargetProperty);
            }
            set
            {
                SetValue(TargetProperty, value);
            }
        }

        private static void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnTargetChanged(e.OldValue, e.NewValue);
        }
        protected virtual void OnTargetChanged(object oldValue, object newValue)
        {

        }

        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }
        protected virtual void OnMinimumChanged(double oldValue, double newValue)
        {

        }

        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleKeyFrameCollectionControl)d).OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        protected virtual void OnMaximumChanged(double oldValue, double newValue)
        {

        }
    }
}
