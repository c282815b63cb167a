/*
 * Parses a XAML file into an element sized to the image's pixel dimensions and shows it as a
 * clickable overlay. If a Wizard is found inside, its Cancel or Finish removes the overlay, as
 * does disposal.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using Calretec.Controls;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners
{
	/// <summary>
	/// An adorner to display tutorials as an overlay to the image.
	/// </summary>
	public class TutorialAdorner : AdornerBase {
		#region private fields
		FrameworkElement tutorial = null;
		int step = 0;
		#endregion
		
		public TutorialAdorner(EngineView view, UIElement adornedElement, string tutoPath) : base(view, adornedElement){
			// Hit testing stays on so the tutorial's controls receive clicks.
			IsHitTestVisible = true;
			LoadTutorial(tutoPath);
		}

		protected override void DisposeManagedResources ()
		{
			CloseTutorial ();
			base.DisposeManagedResources ();
		}

		#region private methods
		void LoadTutorial (string path)
		{
			try {
				// If the parsed root is not a FrameworkElement, tutorial is null and the next line
				// throws; that and any read or parse error end in the message box below.
				tutorial = XamlReader.Parse (File.ReadAllText (path)) as FrameworkElement;
				tutorial.Width = ViewModel.PixelWidth;
				tutorial.Height = ViewModel.PixelHeight;
				Children.Add (tutorial);

				// Without a Wizard the overlay stays until disposal.
				Wizard wizard = GetDescendantByType (tutorial, typeof (Wizard)) as Wizard;
				if (wizard == null)
					return;
				wizard.Cancel += OnWizardCancelClicked;
				wizard.Finish += OnWizardFinishClicked;
			} catch (Exception e) {
				MessageBox.Show (e.Message);
			}
		}

		void OnWizardFinishClicked (object sender, RoutedEventArgs e)
		{
			CloseTutorial ();
		}
		void OnWizardCancelClicked (object sender, RoutedEventArgs e)
		{
			CloseTutorial ();
		}

		public static Visual GetDescendantByType (Visual element, Type type)
		{
			if (element == null)
				return null;
			// The exact type or any subclass matches; the search is depth-first, the first hit
			// wins, and templates are applied first so templated children exist to be searched.
			if (element.GetType () == type || element.GetType ().IsSubclassOf (type))
				return element;
			Visual found = null;
			if (element is FrameworkElement)
				(element as FrameworkElement).ApplyTemplate ();
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount (element); i++) {
				found = GetDescendantByType (VisualTreeHelper.GetChild (element, i) as Visual, type);
				if (found != null)
					break;
			}
			return found;
		}

		void CloseTutorial ()
		{
			// A second call, such as a wizard event followed by disposal, does nothing.
			if (tutorial == null)
				return;
			// Searches again instead of keeping a reference, to unhook the same handlers
			// LoadTutorial added.
			Wizard wizard = GetDescendantByType (tutorial, typeof (Wizard)) as Wizard;
			if (wizard != null) {
				wizard.Cancel -= OnWizardCancelClicked;
				wizard.Finish -= OnWizardFinishClicked;
			}
			Children.Remove (tutorial);
			tutorial = null;
		}
		#endregion
	}
}
