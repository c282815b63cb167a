/*
 * A WPF control for browsing a tree of IListerDirectory objects: it shows the current directory's
 * files, a root-first chain of directories, back and forward history, and menus of favorite and
 * recent directories. Setting CurrentDirectory drives everything else. Its change handler clears
 * CurrentFile, rebuilds Directories and Files, recomputes IsInFavorites and updates the GoBackTo,
 * GoForwardTo and GoUpTo texts. Navigation and favorites are static routed commands, registered
 * once in the static constructor; their shared OnExecuted and OnCanExecute handlers branch on the
 * command and act on the Lister that received it. Paths typed in the template's text box or picked
 * in a folder picker are not applied directly but passed to the host's ResolvePathCommand, and a
 * chosen file's name is passed to SelectFileCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Calretec.Controls.Converters;
using Calretec.Controls.Properties;
using Calretec.Core;

namespace Calretec.Controls;

/// <summary>
/// Expects its default style to supply a template, optionally with parts named ListBox and TextBox,
/// which OnApplyTemplate wires up.
/// </summary>
public class Lister: Control, INotifyPropertyChanged
{
   /// <summary>
   /// One converter shared by all instances; CreateFavoriteItem uses it to get each menu item's
   /// icon from the directory's full name.
   /// </summary>
   private static readonly Calretec.Controls.Converters.FileToSmallIconConverter _SmallIconConverter = new FileToSmallIconConverter { AutoGenerateVisual = true };   

   /// <summary>
   /// Changing it runs OnCurrentFileChanged, which passes the new file's FullName to
   /// SelectFileCommand unless Refresh is suppressing that.
   /// </summary>
   public static readonly DependencyProperty CurrentFileProperty = DependencyProperty.Register(nameof(CurrentFile), typeof(IListerEntry), typeof(Lister), new PropertyMetadata(null, OnCurrentFileChanged));

   /// <summary>
   /// Every change rebuilds the lists and the navigation texts in OnCurrentDirectoryChanged.
   /// </summary>
   public static readonly DependencyProperty CurrentDirectoryProperty = DependencyProperty.Register(nameof(CurrentDirectory), typeof(IListerDirectory), typeof(Lister), new PropertyMetadata(null, OnCurrentDirectoryChanged));

   /// <summary>
   /// Read as the top of the breadcrumb, the stop for GoUpCommand and the value that makes
   /// SelectPathCommand open a folder picker; its own change hook does nothing.
   /// </summary>
   public static readonly DependencyProperty RootDirectoryProperty = DependencyProperty.Register(nameof(RootDirectory), typeof(IListerDirectory), typeof(Lister), new PropertyMetadata(null, OnRootDirectoryChanged));

   /// <summary>
   /// Set from the list box selection in OnListBoxSelectionChanged.
   /// </summary>
   public static readonly DependencyProperty PrimarySelectionProperty = DependencyProperty.Register(nameof(PrimarySelection), typeof(object), typeof(Lister), new PropertyMetadata(null, OnPrimarySelectionChanged));

   /// <summary>
   /// Each routed command below is created once per process and handled by the class handlers
   /// registered in RegisterCommandHandlers.
   /// </summary>
   private static RoutedCommand _ToggleFavoriteCommand = new RoutedCommand(nameof(ToggleFavoriteCommand), typeof(Lister));

   private static RoutedCommand _AddToFavoritesCommand = new RoutedCommand(nameof(AddToFavoritesCommand), typeof(Lister));

   private static RoutedCommand _ClearFavoritesCommand = new RoutedCommand(nameof(ClearFavoritesCommand), typeof(Lister));

   private static RoutedCommand _RemoveFromFavoritesCommand = new RoutedCommand(nameof(RemoveFromFavoritesCommand), typeof(Lister));

   private static RoutedCommand _EditFavoritesCommand = new RoutedCommand(nameof(EditFavoritesCommand), typeof(Lister));

   private static RoutedCommand _SelectPathCommand = new RoutedCommand(nameof(SelectPathCommand), typeof(Lister));

   private static RoutedCommand _EditPathCommand = new RoutedCommand(nameof(EditPathCommand), typeof(Lister));

   private static RoutedCommand _RefreshCommand = new RoutedCommand(nameof(RefreshCommand), typeof(Lister));

   private static RoutedCommand _GoUpCommand = new RoutedCommand(nameof(GoUpCommand), typeof(Lister));

   private static RoutedCommand _GoToRootCommand = new RoutedCommand(nameof(GoToRootCommand), typeof(Lister));

   /// <summary>
   /// Exposed as GoBackwardCommand, and its name comes from that property.
   /// </summary>
   private static RoutedCommand _GoBackCommand = new RoutedCommand(nameof(GoBackwardCommand), typeof(Lister));

   private static RoutedCommand _GoForwardCommand = new RoutedCommand(nameof(GoForwardCommand), typeof(Lister));

   /// <summary>
   /// Template parts found in OnApplyTemplate; either can be null when the template lacks them, and
   /// the code that uses them checks first.
   /// </summary>
   private TextBox _TextBox;

   private ListBox _ListBox;

   static Lister()
   {
      // Points WPF at the default style keyed by this type, which supplies the template.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(Lister), new FrameworkPropertyMetadata(typeof(Lister)));

      // The keys are static field initializers, so they already exist when this body runs; these
      // public fields expose the read-only properties they registered.
      IsInFavoritesProperty = IsInFavoritesPropertyKey.DependencyProperty;
      GoBackToProperty = GoBackToPropertyKey.DependencyProperty;
      GoUpToProperty = GoUpToPropertyKey.DependencyProperty;
      GoForwardToProperty = GoForwardToPropertyKey.DependencyProperty;

      // Runs after all static command field initializers, so the commands handed to the helper are
      // not null.
      RegisterCommandHandlers();
   }

   public Lister()
   {
      // Assigning in the constructor gives each instance its own collections, and each assignment
      // fires the change handler that subscribes to CollectionChanged.
      Favorites = new ListerDirectoryCollection();
      RecentDirectories = new ListerDirectoryCollection();
      // Repeats work the change handlers above have already done; with CurrentDirectory still null
      // and both collections empty, IsInFavorites stays false and FavoriteItems ends up empty.
      PopulateGoBackToFullName();
      PopulateFavoriteItems();
   }

#region File

   /// <summary>
   /// Backing list for Files; it is cleared and refilled, never replaced, so bindings keep the same
   /// instance.
   /// </summary>
   private ListerEntryCollection _Files = new ListerEntryCollection();

   public event RoutedPropertyChangedEventHandler<IListerEntry> CurrentFileChanged;

   public IListerEntry CurrentFile
   {
      get { return (IListerEntry)GetValue(CurrentFileProperty); }
      set { SetValue(CurrentFileProperty, value); }
   }

   private static void OnCurrentFileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      ((Lister)d).OnCurrentFileChanged((IListerEntry)e.OldValue, (IListerEntry)e.NewValue);
   }

   /// <summary>
   /// Raises CurrentFileChanged and then, when the host command accepts it, passes the new file's
   /// FullName to SelectFileCommand. Setting CurrentFile to null still raises the event but never
   /// runs the command.
   /// </summary>
   protected virtual void OnCurrentFileChanged(IListerEntry oldValue, IListerEntry newValue)
   {
      // Refresh sets this flag while it clears and restores CurrentFile, so re-selecting the same
      // file neither raises the event nor reruns SelectFileCommand.
      if(_SuppressFilePropertyChangeHandling)
      {
         return;
      }

      if(CurrentFileChanged != null)
      {
         CurrentFileChanged(this, new RoutedPropertyChangedEventArgs<IListerEntry>(oldValue, newValue));
      }

      if(newValue == null || SelectFileCommand == null || SelectFileCommand.CanExecute(newValue.FullName) == false)
      {
         return;
      }
   
      SelectFileCommand.Execute(newValue.FullName);
   }

#endregion

#region Directory

   private ListerDirectoryCollection _Directories = new ListerDirectoryCollection();

   public event RoutedPropertyChangedEventHandler<IListerDirectory> CurrentDirectoryChanged;

   public IListerDirectory CurrentDirectory
   {
      get { return (IListerDirectory)GetValue(CurrentDirectoryProperty); }
      set { SetValue(CurrentDirectoryProperty, value); }
   }

   private static void OnCurrentDirectoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      ((Lister)d).OnCurrentDirectoryChanged((IListerDirectory)e.OldValue, (IListerDirectory)e.NewValue);
   }

   /// <summary>
   /// Callers that move entries between BackwardItems and ForwardItems must do so before setting
   /// CurrentDirectory, because the texts computed below read the first entry of each list.
   /// </summary>
   protected virtual void OnCurrentDirectoryChanged(IListerDirectory oldValue, IListerDirectory newValue)
   {
      if (CurrentDirectoryChanged != null)
      {
         CurrentDirectoryChanged(this, new RoutedPropertyChangedEventArgs<IListerDirectory>(oldValue, newValue));
      }

      // Cleared first so no file from the previous directory stays selected; this raises
      // CurrentFileChanged when a file was set, but runs no command for null.
      CurrentFile = null;
      PopulateDirectories();
      PopulateFiles();
      // Recomputes IsInFavorites, since membership depends on the new directory.
      PopulateGoBackToFullName();

      // Index 0 of each history list is the nearest step. Example: with BackwardItems holding C:\a
      // then C:\, the back text is Lister_GoBackTo formatted with C:\a; an empty list gives an
      // empty string.
      string goBackTo = BackwardItems.Count > 0 ? string.Format(StringTable.Lister_GoBackTo, BackwardItems[0].FullName) : string.Empty;
      string goForwardTo = ForwardItems.Count > 0 ? string.Format(StringTable.Lister_GoForwardTo, ForwardItems[0].FullName) : string.Empty;
      // Empty at the top of the tree, where there is no parent to go up to.
      string goUpTo = CurrentDirectory == null || CurrentDirectory.Parent == null ? string.Empty : string.Format(StringTable.Lister_GoUpTo, CurrentDirectory.Parent.FullName);

      // Each text is cached in a field that its getter returns, and the read-only property is
      // written only when the text differs, so the two stay in step.
      if(_GoBackToFullName != goBackTo)
      {
         _GoBackToFullName = goBackTo;
         SetValue(GoBackToPropertyKey, _GoBackToFullName);
      }

      if(_GoForwardToFullName != goForwardTo)
      {
         _GoForwardToFullName = goForwardTo;
         SetValue(GoForwardToPropertyKey, _GoForwardToFullName);
      }

      if(_GoUpToFullName == goUpTo)
      {
         return;
      }

      _GoUpToFullName = goUpTo;
      SetValue(GoUpToPropertyKey, _GoUpToFullName);
   }

   /// <summary>
   /// Builds one entry for FavoriteItems. Clicking it runs SelectPathCommand with the directory as
   /// parameter, so it is handled in OnExecuted like any other path selection.
   /// </summary>
   private MenuItem CreateFavoriteItem(IListerDirectory directory)
   {
      MenuItem result = new MenuItem
      {
         Command = SelectPathCommand,
         CommandParameter = directory,
         Header = directory.FullName,
         HorizontalAlignment = HorizontalAlignment.Stretch,
         VerticalAlignment = VerticalAlignment.Center
      };

      StyleService.SetIcon(result, _SmallIconConverter.Convert(directory.FullName, typeof(object), null, CultureInfo.InvariantCulture));

      return result;
   }

#endregion

#region RootDirectory

   public IListerDirectory RootDirectory
   {
      get { return (IListerDirectory)GetValue(RootDirectoryProperty); }
      set { SetValue(RootDirectoryProperty, value); }
   }

   private static void OnRootDirectoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      ((Lister)d).OnRootDirectoryChanged((IListerDirectory)e.OldValue, (IListerDirectory)e.NewValue);
   }

   /// <summary>
   /// Empty hook: RootDirectory is read where it is needed, so changing it does not rebuild
   /// Directories until CurrentDirectory changes or Refresh runs.
   /// </summary>
   protected virtual void OnRootDirectoryChanged(IListerDirectory oldValue, IListerDirectory newValue)
   {
   }

#endregion

#region Files

   /// <summary>
   /// Replaces the contents of Files with the current directory's files, in the order the directory
   /// yields them; CurrentDirectory must be set.
   /// </summary>
   private void PopulateFiles()
   {
      Files.Clear();
      CurrentDirectory.Files.ForEach(AddFile);
   }

   public ListerEntryCollection Files
   {
      get { return _Files; }
   }

#endregion

#region Directories

   /// <summary>
   /// Builds the breadcrumb root-first by walking Parent links and inserting each at the front.
   /// Example: for C:\a\b whose parents are C:\a and C:\, the list becomes C:\, C:\a, C:\a\b.
   /// </summary>
   private void PopulateDirectories()
   {
      Directories.Clear();

      for(IListerDirectory i = CurrentDirectory; i != null; i = i.Parent)
      {
         Directories.Insert(0, i);
      }

      // Only the first entry is compared with RootDirectory, and by reference, so the root is put
      // in front whenever the chain does not already start with that same object.
      if(RootDirectory == null || Directories.FirstOrDefault() == RootDirectory)
      {
         return;
      }

      Directories.Insert(0, RootDirectory);
   }

   public ListerDirectoryCollection Directories
   {
      get { return _Directories; }
   }

#endregion

#region Selection

   /// <summary>
   /// Mirrors the list box's selected items, kept in step from the removed and added items of each
   /// SelectionChanged event rather than rebuilt.
   /// </summary>
   private ObservableCollection<IListerEntry> _Selection = new ObservableCollection<IListerEntry>();

   private void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
   {
      if(e.RemovedItems != null)
      {
         foreach(var i in e.RemovedItems)
         {
            // Items that are not IListerEntry are passed on as null by the as cast.
            _Selection.Remove(i as IListerEntry);
         }
      }

      if(e.AddedItems != null)
      {
         foreach(var i in e.AddedItems)
         {
            _Selection.Add(i as IListerEntry);
         }
      }

      // A ListBoxEx supplies MostSelectedItem; any other ListBox falls back to SelectedItem.
      PrimarySelection = _ListBox is ListBoxEx ? ((ListBoxEx)_ListBox).MostSelectedItem : _ListBox.SelectedItem;
   }

   public object PrimarySelection
   {
      get { return GetValue(PrimarySelectionProperty); }
      set { SetValue(PrimarySelectionProperty, value); }
   }

   private static void OnPrimarySelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      ((Lister)d).OnPrimarySelectionChanged(e.OldValue, e.NewValue);
   }

   /// <summary>
   /// Empty hook for derived classes.
   /// </summary>
   protected virtual void OnPrimarySelectionChanged(object oldValue, object newValue)
   {
   }

#endregion

#region Command 

   /// <summary>
   /// The commands in the first group share one executed and one can-execute handler that branch on
   /// e.Command. The folder and explorer commands get handlers of their own and no can-execute
   /// handler here.
   /// </summary>
   private static void RegisterCommandHandlers()
   {
      var handler = new ExecutedRoutedEventHandler(OnExecuted);
      var canExecuteHandler = new CanExecuteRoutedEventHandler(OnCanExecute);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), ClearFavoritesCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), SelectPathCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), AddToFavoritesCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), ToggleFavoriteCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), RemoveFromFavoritesCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), EditFavoritesCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), EditPathCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), RefreshCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), GoUpCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), GoForwardCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), GoToRootCommand, handler, canExecuteHandler);
      CommandHelpers.RegisterCommandHandler(typeof(Lister), GoBackwardCommand, handler, canExecuteHandler);

      // Created here rather than in field initializers, and published through properties with
      // private setters.
      var selectFolderCommand = new RoutedCommand(nameof(SelectFolderCommand), typeof(Lister));
      SelectFolderCommand = selectFolderCommand;
      CommandHelpers.RegisterCommandHandler(typeof(Lister), selectFolderCommand, OnSelectFolderCommand);

      var showInExplorerCommand = new RoutedCommand(nameof(ShowInExplorerCommand), typeof(Lister));
      ShowInExplorerCommand = showInExplorerCommand;
      CommandHelpers.RegisterCommandHandler(typeof(Lister), showInExplorerCommand, OnShowInExplorerCommand);
   }

   public static RoutedCommand SelectFolderCommand { get; private set; }

   /// <summary>
   /// The sender is the Lister the class handler fired on; a null sender casts to null and is
   /// ignored.
   /// </summary>
   private static void OnSelectFolderCommand(object sender, ExecutedRoutedEventArgs e)
   {
      Lister lister = (Lister)sender;

      if (lister == null)
      {
         return;
      }

      lister.OnSelectFolderCommand();
   }

   /// <summary>
   /// Opens a folder picker that starts at the current directory, so CurrentDirectory must be set.
   /// The chosen path is only handed to ResolvePathCommand; the Lister does not change
   /// CurrentDirectory itself, so any navigation depends on what that command does.
   /// </summary>
   protected virtual void OnSelectFolderCommand()
   {
      var dialog = new FolderPicker
      {
         Title = Calretec.Controls.Properties.StringTable.Lister_SelectSourceFolder,
         Owner = Application.Current.MainWindow,
         SelectedPath = CurrentDirectory.FullName
      };

      // Cancelling, a missing command or a command that rejects the path all end here with no
      // effect.
      if (dialog.ShowDialog() == false || ResolvePathCommand == null || ResolvePathCommand.CanExecute(dialog.SelectedPath) == false)
      {
         return;
      }

      ResolvePathCommand.Execute(dialog.SelectedPath);
   }

   public static RoutedCommand ShowInExplorerCommand { get; private set; }

   private static void OnShowInExplorerCommand(object sender, ExecutedRoutedEventArgs e)
   {
      Lister lister = (Lister)sender;

      if (lister == null)
      {
         return;
      }

      lister.OnShowInExplorerCommand(e.Parameter as IListerEntry);
   }

   /// <summary>
   /// Starts Windows Explorer with its /select switch, which opens the containing folder with the
   /// entry highlighted; the path is quoted so spaces survive. A parameter that is not an
   /// IListerEntry arrives as null and does nothing.
   /// </summary>
   protected virtual void OnShowInExplorerCommand(IListerEntry file)
   {
      if(file == null)
      {
         return;
      }

      var arguments = string.Format("/select,\"{0}\"", file.FullName);
      var processInfo = new ProcessStartInfo { FileName = "explorer.exe", Arguments = arguments };

      Process.Start(processInfo);
   }

#endregion

#region FolderPath

  /// <summary>
  /// Computes IsInFavorites by comparing full names as exact strings, so a favorite that is a
  /// different object with the same FullName still counts. A null CurrentDirectory or Favorites
  /// gives false.
  /// </summary>
  private void PopulateGoBackToFullName()
  {
     bool isInFavorites = CurrentDirectory != null && Favorites != null && Favorites.Any(a => a.FullName == CurrentDirectory.FullName);

     // Writes the read-only property only on change, keeping it in step with the field the getter
     // reads.
     if (_IsInFavorites == isInFavorites)
     {
        return;
     }

     _IsInFavorites = isInFavorites;
     SetValue(IsInFavoritesPropertyKey, _IsInFavorites);
  }

#region IsInFavorites

   /// <summary>
   /// Cache that the getter returns; the read-only property is written alongside it.
   /// </summary>
   private bool _IsInFavorites;

   public static readonly DependencyProperty IsInFavoritesProperty;

   /// <summary>
   /// Read-only properties can be set only through their keys, which stay private, so only this
   /// class changes them; the default false matches the field's initial value.
   /// </summary>
   private static readonly DependencyPropertyKey IsInFavoritesPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsInFavorites), typeof(bool), typeof(Lister), new FrameworkPropertyMetadata(false));

   public bool IsInFavorites
   {
      get { return _IsInFavorites; }
   }

#endregion

#region GoBackTo

   private string _GoBackToFullName = string.Empty;

   public static readonly DependencyProperty GoBackToProperty;

   /// <summary>
   /// The default empty string matches _GoBackToFullName, so field and property agree before the
   /// first directory change.
   /// </summary>
   private static readonly DependencyPropertyKey GoBackToPropertyKey = DependencyProperty.RegisterReadOnly(nameof(GoBackTo), typeof(string), typeof(Lister), new FrameworkPropertyMetadata(string.Empty));

   public string GoBackTo
   {
      get { return _GoBackToFullName; }
   }

#endregion

#region GoForwardTo

   private string _GoForwardToFullName = string.Empty;

   public static readonly DependencyProperty GoForwardToProperty;

   private static readonly DependencyPropertyKey GoForwardToPropertyKey = DependencyProperty.RegisterReadOnly(nameof(GoForwardTo), typeof(string), typeof(Lister), new FrameworkPropertyMetadata(string.Empty));

   public string GoForwardTo
   {
      get { return _GoForwardToFullName; }
   }

#endregion

#region GoUpTo

   private string _GoUpToFullName = string.Empty;

   public static readonly DependencyProperty GoUpToProperty;

   private static readonly DependencyPropertyKey GoUpToPropertyKey = DependencyProperty.RegisterReadOnly(nameof(GoUpTo), typeof(string), typeof(Lister), new FrameworkPropertyMetadata(string.Empty));

   public string GoUpTo
   {
      get { return _GoUpToFullName; }
   }

#endregion

#region Favorite

   /// <summary>
   /// Changing this swaps which collection is observed; see OnFavoritesChanged.
   /// </summary>
   public static readonly DependencyProperty FavoritesProperty = DependencyProperty.Register(nameof(Favorites), typeof(ListerDirectoryCollection), typeof(Lister), new PropertyMetadata(null, OnFavoritesChanged));

   public static readonly DependencyProperty RecentDirectoriesProperty = DependencyProperty.Register(nameof(RecentDirectories), typeof(ListerDirectoryCollection), typeof(Lister), new PropertyMetadata(null, OnRecentDirectoriesChanged));

   /// <summary>
   /// Turning it on fills and focuses the text box; turning it off submits the text.
   /// </summary>
   public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(nameof(IsInEditMode), typeof(bool), typeof(Lister), new PropertyMetadata(false, OnIsInEditModeChanged));

   /// <summary>
   /// Host-supplied commands; either may be null, and every use checks for that before calling
   /// CanExecute and Execute.
   /// </summary>
   public static readonly DependencyProperty ResolvePathCommandProperty = DependencyProperty.Register(nameof(ResolvePathCommand), typeof(ICommand), typeof(Lister), new PropertyMetadata(null));

   public static readonly DependencyProperty SelectFileCommandProperty = DependencyProperty.Register(nameof(SelectFileCommand), typeof(ICommand), typeof(Lister), new PropertyMetadata(null));

   private ObservableCollection<object> _GoBackwardsItems = new ObservableCollection<object>();

   private ObservableCollection<object> _GoForwardItems = new ObservableCollection<object>();

   /// <summary>
   /// Navigation history: index 0 is the nearest step and older steps follow. Selecting a new path
   /// or going up clears the forward list.
   /// </summary>
   private ListerDirectoryCollection _BackwardItems = new ListerDirectoryCollection();

   private ListerDirectoryCollection _ForwardItems = new ListerDirectoryCollection();

   /// <summary>
   /// True only around the repopulation in the Refresh branch of OnExecuted.
   /// </summary>
   private bool _SuppressFilePropertyChangeHandling;

   public ObservableCollection<IListerEntry> Selection
   {
      get { return _Selection; }
   }

   public ListerDirectoryCollection BackwardItems
   {
      get { return _BackwardItems; }
   }

   public ListerDirectoryCollection ForwardItems
   {
      get { return _ForwardItems; }
   }

   public ObservableCollection<object> UpItems
   {
      get { return _GoBackwardsItems; }
   }

   /// <summary>
   /// Filled by PopulateFavoriteItems with MenuItems and at most one Separator.
   /// </summary>
   public ObservableCollection<object> FavoriteItems
   {
      get { return _GoForwardItems; }
   }

   public ListerDirectoryCollection Favorites
   {
      get { return (ListerDirectoryCollection)GetValue(FavoritesProperty); }
      set { SetValue(FavoritesProperty, value); }
   }

   private static void OnFavoritesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      ((Lister)d).OnFavoritesChanged((ListerDirectoryCollection)e.OldValue, (ListerDirectoryCollection)e.NewValue);
   }

   /// <summary>
   /// Moves the CollectionChanged subscription from the old collection to the new one, so edits to
   /// a replaced collection no longer update this control, then recomputes both derived values.
   /// </summary>
   protected virtual void OnFavoritesChanged(ListerDirectoryCollection oldValue, ListerDirectoryCollection newValue)
   {
      if(oldValue != null)
      {
         oldValue.CollectionChanged -= OnFavoritesCollectionChanged;
      }

      if(newValue != null)
      {
         newValue.CollectionChanged += OnFavoritesCollectionChanged;
      }

      PopulateGoBackToFullName();
      PopulateFavoriteItems();
   }

   /// <summary>
   /// Any add, remove or clear in Favorites rebuilds the whole menu and recomputes IsInFavorites.
   /// </summary>
   private void OnFavoritesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
   {
      PopulateGoBackToFullName();
      PopulateFavoriteItems();
   }

   public ListerDirectoryCollection RecentDirectories
   {
      get { return (ListerDirectoryCollection)GetValue(RecentDirectoriesProperty); }
      set { SetValue(RecentDirectoriesProperty, value); }
   }

   private static void OnRecentDirectoriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      ((Lister)d).OnRecentDirectoriesChanged((ListerDirectoryCollection)e.OldValue, (ListerDirectoryCollection)e.NewValue);
   }

   protected virtual void OnRecentDirectoriesChanged(ListerDirectoryCollection oldValue, ListerDirectoryCollection newValue)
   {
      if(oldValue != null)
      {
         oldValue.CollectionChanged -= OnRecentDirectoriesCollectionChanged;
      }

      if(newValue != null)
      {
         newValue.CollectionChanged += OnRecentDirectoriesCollectionChanged;
      }

      PopulateFavoriteItems();
   }

   private void OnRecentDirectoriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
   {
      PopulateFavoriteItems();
   }

   /// <summary>
   /// Rebuilds from scratch, creating new menu items each time: favorites first, then a separator
   /// and the recent directories only when there is at least one recent directory. Example: two
   /// favorites and one recent give fav1, fav2, Separator, recent1; no favorites and one recent
   /// give Separator, recent1.
   /// </summary>
   private void PopulateFavoriteItems()
   {
      FavoriteItems.Clear();

      if(Favorites != null && Favorites.Count > 0)
      {
         foreach(var i in Favorites)
         {
            FavoriteItems.Add(CreateFavoriteItem(i));
         }
      }

      if(RecentDirectories == null || RecentDirectories.Count <= 0)
      {
         return;
      }

      FavoriteItems.Add(new Separator());

      foreach(var i in RecentDirectories)
      {
         FavoriteItems.Add(CreateFavoriteItem(i));
      }
   }

   /// <summary>
   /// Leaving the text box or pressing Enter ends edit mode, which submits the text. The property
   /// callback runs only on a real change, so pressing Enter and then losing focus submits once.
   /// </summary>
   private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
   {
      IsInEditMode = false;
   }

   private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
   {
      // Other keys are ignored so typing continues.
      if(e.Key != Key.Enter)
      {
         return;
      }
   
      IsInEditMode = false;
   }

   public bool IsInEditMode
   {
      get { return (bool)GetValue(IsInEditModeProperty); }
      set { SetValue(IsInEditModeProperty, value); }
   }

   private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      ((Lister)d).OnIsInEditModeChanged((bool)e.OldValue, (bool)e.NewValue);
   }

   protected virtual void OnIsInEditModeChanged(bool oldValue, bool newValue)
   {
      // Without the template's text box, switching the mode has no effect.
      if(_TextBox == null)
      {
         return;
      }

      if(newValue)
      {
         // Starts from the current directory's full path, all selected so typing replaces it;
         // CurrentDirectory must be set.
         _TextBox.Text = CurrentDirectory.FullName;
         // Makes the text box the focused element of the main window's focus scope.
         FocusManager.SetFocusedElement(Application.Current.MainWindow, _TextBox);
         _TextBox.SelectAll();
      }
      else
      {
         // Leaving edit mode hands the typed text to ResolvePathCommand, and the Lister does not
         // navigate itself; a missing command or one that rejects the text drops it silently.
         if (ResolvePathCommand == null || ResolvePathCommand.CanExecute(_TextBox.Text) == false)
         {
            return;
         }

         ResolvePathCommand.Execute(_TextBox.Text);
      }
   }

   public ICommand ResolvePathCommand
   {
      get { return (ICommand)GetValue(ResolvePathCommandProperty); }
      set { SetValue(ResolvePathCommandProperty, value); }
   }

   public ICommand SelectFileCommand
   {
      get { return (ICommand)GetValue(SelectFileCommandProperty); }
      set { SetValue(SelectFileCommandProperty, value); }
   }

   public static RoutedCommand AddToFavoritesCommand
   {
      get { return _AddToFavoritesCommand; }
   }

   public static RoutedCommand ClearFavoritesCommand
   {
      get { return _ClearFavoritesCommand; }
   }

   public static RoutedCommand ToggleFavoriteCommand
   {
      get { return _ToggleFavoriteCommand; }
   }

   public static RoutedCommand RemoveFromFavoritesCommand
   {
      get { return _RemoveFromFavoritesCommand; }
   }

   public static RoutedCommand EditFavoritesCommand
   {
      get { return _EditFavoritesCommand; }
   }

   public static RoutedCommand SelectPathCommand
   {
      get { return _SelectPathCommand; }
   }

   public static RoutedCommand EditPathCommand
   {
      get { return _EditPathCommand; }
   }

   public static RoutedCommand RefreshCommand
   {
      get { return _RefreshCommand; }
   }

   public static RoutedCommand GoUpCommand
   {
      get { return _GoUpCommand; }
   }

   public static RoutedCommand GoToRootCommand
   {
      get { return _GoToRootCommand; }
   }

   public static RoutedCommand GoForwardCommand
   {
      get { return _GoForwardCommand; }
   }

   public static RoutedCommand GoBackwardCommand
   {
      get { return _GoBackCommand; }
   }

   /// <summary>
   /// Class-level handler for every command in the shared group; it branches on e.Command, and each
   /// command matches only one branch, which returns.
   /// </summary>
   private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
   {
      Lister lister = (Lister)sender;

      if (e.Command == SelectPathCommand)
      {
         // A directory other than RootDirectory navigates: forward history is dropped, the current
         // directory is pushed onto the back list, and only then is CurrentDirectory set, so the
         // new back text sees it. RootDirectory itself, compared by reference, or a null parameter
         // opens the folder picker instead.
         bool isRootDirectory = false;

         if (e.Parameter is IListerDirectory)
         {
            IListerDirectory directory = (IListerDirectory)e.Parameter;

            if (directory != lister.RootDirectory)
            {
               lister.ForwardItems.Clear();
               if (lister.CurrentDirectory != null)
               {
                  lister.BackwardItems.Insert(0, lister.CurrentDirectory);
               }

               lister.CurrentDirectory = directory;
            }
            else
            {
               isRootDirectory = true;
            }
         }

         // A non-null parameter that is not a directory reaches neither branch; OnCanExecute
         // disables the command for it.
         if (e.Parameter == null || isRootDirectory)
         {
            var dialog = new FolderPicker
            {
               Title = Calretec.Controls.Properties.StringTable.Lister_SelectSourceFolder,
               Owner = Application.Current.MainWindow,
               SelectedPath = lister.CurrentDirectory.FullName
            };

            if (dialog.ShowDialog() == false || lister.ResolvePathCommand == null || lister.ResolvePathCommand.CanExecute(dialog.SelectedPath) == false)
            {
               return;
            }

            lister.ResolvePathCommand.Execute(dialog.SelectedPath);
         }

         return;
      }

      if (e.Command == EditPathCommand)
      {
         lister.IsInEditMode = true;
         return;
      }

      if (e.Command == RefreshCommand)
      {
         // The current directory is refreshed first so the rebuilt Files list reflects its new
         // contents.
         lister.CurrentDirectory.Refresh();

         // The selected file is remembered by full name, because the rebuilt list may hold new
         // objects. Example: if a.txt was selected and still exists, the entry with that FullName
         // is selected again; if it is gone, CurrentFile stays null.
         string previousFullName = lister.CurrentFile != null ? lister.CurrentFile.FullName : null;
         // Keeps the clearing and restoring of CurrentFile below from raising CurrentFileChanged
         // or running SelectFileCommand; it is reset before the ancestors are refreshed.
         lister._SuppressFilePropertyChangeHandling = true;

         lister.CurrentFile = null;
         lister.PopulateDirectories();
         lister.PopulateFiles();

         if (string.IsNullOrEmpty(previousFullName) == false)
         {
            lister.CurrentFile = lister.Files.FirstOrDefault(a => a.FullName == previousFullName);
         }

         lister._SuppressFilePropertyChangeHandling = false;

         // After the lists are rebuilt, every ancestor up the Parent chain and then the root are
         // refreshed as well.
         IListerDirectory parent = lister.CurrentDirectory.Parent;

         while(parent != null)
         {
            parent.Refresh();
            parent = parent.Parent;
         }

         if (lister.RootDirectory != null)
         {
            lister.RootDirectory.Refresh();
         }
         return;
      }
      
      if(e.Command == EditFavoritesCommand)
      {
         return;
      }

      if(e.Command == ClearFavoritesCommand)
      {
         // Clearing raises CollectionChanged, which rebuilds FavoriteItems and IsInFavorites;
         // OnCanExecute requires Favorites to be set and non-empty.
         lister.Favorites.Clear();
         return;
      }

      if(e.Command == AddToFavoritesCommand)
      {
         // The parameter wins and the current directory is the fallback; OnCanExecute already
         // blocks a duplicate FullName, so no check is made here.
         var directory = ((e.Parameter as IListerDirectory) ?? lister.CurrentDirectory);
         lister.Favorites.Add(directory);
         return;
      }

      if(e.Command == ToggleFavoriteCommand)
      {
         var directory = (e.Parameter as IListerDirectory) ?? lister.CurrentDirectory;
         // Matches by FullName and removes the first matching entry, which may be a different
         // object from the one passed in.
         if(lister.Favorites.Any(i => i.FullName == directory.FullName))
         {
            lister.Favorites.Remove(lister.Favorites.First(i => i.FullName == directory.FullName));
         }
         else
         {
            lister.Favorites.Add(directory);
         }
         return;
      }

      if(e.Command == RemoveFromFavoritesCommand)
      {
         var directory = (e.Parameter as IListerDirectory) ?? lister.CurrentDirectory;
         // OnCanExecute enables this only when a match exists, so FirstOrDefault finds one.
         lister.Favorites.Remove(lister.Favorites.FirstOrDefault(i => i.FullName == directory.FullName));
         return;
      }
      
      if(e.Command == GoUpCommand)
      {
         // Going up counts as a new navigation: forward history is dropped and the current
         // directory becomes the nearest back step. OnCanExecute ensures a parent exists and the
         // current directory is not the root.
         lister.ForwardItems.Clear();
         lister.BackwardItems.Insert(0, lister.CurrentDirectory);
         lister.CurrentDirectory = lister.CurrentDirectory.Parent;
         return;
      }

      if(e.Command == GoForwardCommand)
      {
         // The target is the given directory, which must be an entry of ForwardItems (compared by
         // reference), or the nearest one. Entries passed over move, nearest first, to the front
         // of BackwardItems, so going back retraces them. Example: Back [B], current C, Forward
         // [D, E, F], target E: Back becomes [D, C, B], Forward [F], current E.
         var directory = (e.Parameter as IListerDirectory) ?? lister.ForwardItems[0];

         if(lister.CurrentDirectory != null)
         {
            lister.BackwardItems.Insert(0, lister.CurrentDirectory);
         }

         while(lister.ForwardItems[0] != directory)
         {
            var i = lister.ForwardItems[0];
            lister.ForwardItems.RemoveAt(0);
            lister.BackwardItems.Insert(0, i);
         }

         lister.ForwardItems.RemoveAt(0);
         // Set last so the navigation texts read the updated lists.
         lister.CurrentDirectory = directory;
         return;
      }

      if(e.Command == GoBackwardCommand)
      {
         // Mirror of the forward branch. Example: Back [C, B, A], current D, Forward empty, target
         // B: Forward becomes [C, D], Back [A], current B.
         var directory = (e.Parameter as IListerDirectory) ?? lister.BackwardItems[0];

         if(lister.CurrentDirectory != null)
         {
            lister.ForwardItems.Insert(0, lister.CurrentDirectory);
         }

         while(lister.BackwardItems[0] != directory)
         {
            var i = lister.BackwardItems[0];
            lister.BackwardItems.RemoveAt(0);
            lister.ForwardItems.Insert(0, i);
         }

         lister.BackwardItems.RemoveAt(0);
         lister.CurrentDirectory = directory;
      }
   }

   private static void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
   {
      Lister lister = (Lister)sender;
      // Starts with true, so commands without a branch below, such as EditPath and Refresh, are
      // always enabled.
      e.CanExecute = true;

      if(e.Command == AddToFavoritesCommand)
      {
         var directory = (e.Parameter as IListerDirectory) ?? lister.CurrentDirectory;
         // Favorites must exist and must not already hold an entry with the same FullName.
         e.CanExecute = lister.Favorites != null && directory != null && lister.Favorites.Any(i => i.FullName == directory.FullName) == false;
         return;
      }

      if(e.Command == ToggleFavoriteCommand)
      {
         var directory = (e.Parameter as IListerDirectory) ?? lister.CurrentDirectory;
         e.CanExecute = lister.Favorites != null && directory != null;
         return;
      }

      if(e.Command == RemoveFromFavoritesCommand)
      {
         var directory = (e.Parameter as IListerDirectory) ?? lister.CurrentDirectory;
         e.CanExecute = lister.Favorites != null && directory != null && lister.Favorites.Any(i => i.FullName == directory.FullName);
         return;
      }

      if(e.Command == ClearFavoritesCommand)
      {
         e.CanExecute = lister.Favorites != null && lister.Favorites.Count > 0;
         return;
      }

      if(e.Command == EditFavoritesCommand)
      {
         e.CanExecute = true;
         return;
      }

      if(e.Command == SelectPathCommand)
      {
         // Only a directory or null is accepted; null makes the executed handler open the folder
         // picker.
         e.CanExecute = e.Parameter is IListerDirectory || e.Parameter == null;
         return;
      }

      if(e.Command == GoUpCommand)
      {
         // Disabled at the top of the tree and at RootDirectory, which here is compared by
         // FullName rather than by reference.
         e.CanExecute = lister.CurrentDirectory != null && lister.CurrentDirectory.Parent != null && (lister.RootDirectory == null || lister.RootDirectory.FullName != lister.CurrentDirectory.FullName);
         return;
      }

      if(e.Command == GoBackwardCommand)
      {
         e.CanExecute = lister.BackwardItems.Count > 0;
         return;
      }

      if(e.Command == GoForwardCommand)
      {
         e.CanExecute = lister.ForwardItems.Count > 0;
         return;
      }
   }

#endregion

#endregion

#region Control

   /// <summary>
   /// Detaches from the previous template's parts before looking up the new ones, so a re-applied
   /// template leaves no handlers on discarded elements. Both parts are optional: without a
   /// ListBox, selection is not tracked, and without a TextBox, edit mode does nothing.
   /// </summary>
   public override void OnApplyTemplate()
   {
      if (_TextBox != null)
      {
         _TextBox.LostFocus -= OnTextBoxLostFocus;
         _TextBox.KeyDown -= OnTextBoxKeyDown;
      }

      if (_ListBox != null)
      {
         _ListBox.SelectionChanged -= OnListBoxSelectionChanged;
      }

      base.OnApplyTemplate();

      _ListBox = GetTemplateChild("ListBox") as ListBox;
      _TextBox = GetTemplateChild("TextBox") as TextBox;

      if (_ListBox != null)
      {
         _ListBox.SelectionChanged += OnListBoxSelectionChanged;
      }

      if (_TextBox == null)
      {
         return;
      }

      _TextBox.LostFocus += OnTextBoxLostFocus;
      _TextBox.KeyDown += OnTextBoxKeyDown;
   }

#endregion

#region INotifyPropertyChanged

   public event PropertyChangedEventHandler PropertyChanged;

   /// <summary>
   /// Raises PropertyChanged for the given name and does nothing when there are no subscribers.
   /// </summary>
   protected void RaisePropertyChanged(string propertyName)
   {
      if (PropertyChanged == null)
      {
         return;
      }

      PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
   }

#endregion

   /// <summary>
   /// Takes object so it can be passed to ForEach. Each item must be an IListerEntry, or the cast
   /// throws.
   /// </summary>
   private void AddFile(object value)
   {
      var tmp = (IListerEntry)value;
      Files.Add(tmp);
   }
}
