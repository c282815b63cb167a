/*
 * Abstract base for controls that act on a RichTextCollection. Structural changes to the
 * collection and its own Changed event both make the subclass refresh through Update, and a
 * structural change also sets EditingRichTextBox to the first item's source RichTextBox.
 * GetPropertyValue merges one formatting property across every selection, and subclasses raise
 * ContentChanging and ContentChanged through the protected helpers.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calretec.Helpers;


namespace Calretec.Controls
{
    public abstract class BaseRichTextControl : Control
    {
        protected bool _ignorePropertyChange;
        private RichTextCollection _richTexts;
        
        public BaseRichTextControl()
        {
            _richTexts = new RichTextCollection();
            // The two subscriptions go to same-named overloads, chosen by event argument type.
            RichTexts.CollectionChanged += RichTexts_CollectionChanged;
            RichTexts.Changed += new EventHandler(RichTexts_CollectionChanged);
        }

        public static readonly DependencyProperty EditingRichTextBoxProperty = DependencyProperty.Register("EditingRichTextBox", typeof(RichTextBox), typeof(BaseRichTextControl), new UIPropertyMetadata(null));
        
        public RichTextCollection RichTexts
        {
            get{ return _richTexts; }
        }

        public event ContentChangingEventHandler ContentChanging;

        public event EventHandler ContentChanged;

        private void RichTexts_CollectionChanged(object sender, EventArgs e)
        {
            Update();
        }

        /// <summary>
        /// When the collection is non-empty, Update runs before the editing box switches; when it
        /// is empty, the box is cleared first, so Update sees null.
        /// </summary>
        private void RichTexts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (RichTexts.Count > 0)
            {
                Update();
                EditingRichTextBox = RichTexts[0].SourceElement;
            }
            else
            {
                EditingRichTextBox = null;
                Update();
            }          
        }

        protected abstract void Update();

        protected void OnContentChanged()
        {
            if (ContentChanged != null)
                ContentChanged(this, EventArgs.Empty);
        }

        protected void OnContentChanging(string propertyName)
        {
            if (ContentChanging != null)
                ContentChanging(this, new ContentChangingEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the value that all selections share. It returns UnsetValue when any selection
        /// reports a mixed value, when two selections differ, or when no item has a source element.
        /// For example, bold and bold give bold, while bold and normal give UnsetValue.
        /// </summary>
        protected object GetPropertyValue(DependencyProperty formattingProperty)
        {

            var returnValue = DependencyProperty.UnsetValue;
            object tempObj;
            var hasFirst = false;
            foreach (var richText in RichTexts)
            {
                var richTextBox = richText.SourceElement;
                if (richTextBox == null)
                    continue;

                tempObj = richTextBox.Selection.GetPropertyValue(formattingProperty);

                if (tempObj == DependencyProperty.UnsetValue)
                    return DependencyProperty.UnsetValue;

                if (!hasFirst)
                {
                    returnValue = tempObj;
                    hasFirst = true;
                }
                else
                {
                    if (!AreEquals(tempObj, returnValue))
                    {
                        returnValue = DependencyProperty.UnsetValue;
                        break;
                    }
                }
            }

            return returnValue;

        }

        protected bool AreEquals(object objA, object objB)
        {

            if (objA == null && objB == null)
                return true;

            // Two brushes are compared with IsEqual; any other pair, including a single null, goes
            // to object.Equals.
            if (objA is Brush && objB is Brush)
                return ((Brush)objA).IsEqual((Brush)objB);

            return Equals(objA, objB);
        }



        public RichTextBox EditingRichTextBox
        {
            set { SetValue(EditingRichTextBoxProperty, value); }
            get { return (RichTextBox)GetValue(EditingRichTextBoxProperty); }
        }

    }
}
