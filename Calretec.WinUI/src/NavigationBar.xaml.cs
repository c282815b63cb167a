/*
 * Runs the window's top bar. Its search box fills suggestions from the database as the user types
 * and publishes the typed or chosen search through the shared Messages hub. It also has a back
 * button bound to the view model's command and a feedback tap that publishes a report action. The
 * constructor wires the search events, makes the view model the data context and gives it a
 * reference back to this control. It then copies the view model's back and tab visibility onto the
 * bar after any property change.
 */
using CommunityToolkit.WinUI.Animations;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Calretec.BusinessLogic;
using Calretec.WinUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage.Streams;
using static uStorage.DB;

namespace Calretec.WinUI;

public sealed partial class NavigationBar : UserControl
{
    IReadOnlyList<FrameworkElement> interactiveRegions;

    public NavigationBarViewModel ViewModel { get; } = new NavigationBarViewModel();

    public IReadOnlyList<FrameworkElement> InteractiveRegions
    {
        // The array of named parts is built on the first read and cached in the field, so every
        // later read returns the same instance.
        get => interactiveRegions ?? (interactiveRegions = new FrameworkElement[] { MenuStrip, RightGrid, BtnBack, LeftPanel });
    }

    public NavigationBar()
    {
        InitializeComponent();
        this.SearchBox.TextChanged += OnTextChanged;
        // With this path the box takes a chosen suggestion's Text as its own text, which is why
        // OnTextChanged ignores changes not made by the user.
        this.SearchBox.TextMemberPath = "Text";
        this.SearchBox.SuggestionChosen += OnSubmit;
        this.SearchBox.QuerySubmitted += OnSubmit;
        this.DataContext = ViewModel;
        ViewModel.View = this;
        // Back goes to the place before; it and the tabs show as the view model says.
        BtnBack.Command = ViewModel.CommandBack;
        // Applied once here because the handler below only fires on later property changes.
        ShowBackAndTabs();
        ViewModel.PropertyChanged += (_, _) => ShowBackAndTabs();
    }

    private void ShowBackAndTabs()
    {
        BtnBack.Visibility = ViewModel.BtnBackVisibility;
        SectionBar.Visibility = ViewModel.TabsVisibility;
    }


    private void OnSubmit(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        // A chosen suggestion that carries an object publishes that object; anything else,
        // including a plain Enter, publishes the raw query text.
        if (args.ChosenSuggestion is SuggestionItem sg && sg.Obj is not null)
        {
            Messages.Instance.Publish(new SearchObjectSubmitted(sg.Obj));
        }
        else
        {
            Messages.Instance.Publish(new SearchTextSubmitted(args.QueryText));
        }
    }

    private void OnSubmit(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
    {
    }

    private void OnTextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        if (string.IsNullOrEmpty(SearchBox.Text))
            return;

        // Only get results when it was a user typing, 
        // otherwise assume the value got filled in by TextMemberPath 
        // or the handler for SuggestionChosen.
        if (args.Reason != AutoSuggestionBoxTextChangeReason.UserInput)
            return;

        // Whitespace-only text gives an empty list without querying the database; otherwise the
        // trimmed text is searched, e.g. "  ab " searches "ab".
        var suggestions = string.IsNullOrEmpty(SearchBox.Text.Trim())
            ? new List<SuggestionItem>()
            : DBInstance.Executor.Search_Suggestions(SearchBox.Text.Trim()).Select(x => new SuggestionItem(x)).ToList();

        if (!string.IsNullOrEmpty(SearchBox.Text.Trim()))
            suggestions.Insert(0, new SuggestionItem() { Text = SearchBox.Text.Trim(), Type = uStorage.MatchedObject.FullText });

        sender.ItemsSource = suggestions;

        // Published on every user edit with non-empty text, after the suggestion list is set.
        Messages.Instance.Publish(new SearchTextUpdated(SearchBox.Text.Trim()));
    }

    private void OnFeedbackTapped(object sender, TappedRoutedEventArgs e)
    {
        Messages.Instance.Publish(new ToolbarClickHandler(uPhoto.Controls.ContextItem.ReportProblem));
    }
}
