using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using uStorage;
using uStorage.Command;
using uStorage.Data;
using uStorage.Data.SmartAlbumValues;
using uStorage.SmartAlbums;

namespace Calretec.WinUI.ViewModels;

/// <summary>
/// The conditions of a smart album as rows to edit, and whether a photo must match all of them
/// or any; Save gives them to the album and shows the page again.
/// </summary>
public sealed class SmartAlbumEditorViewModel
{
    private readonly SmartAlbum album;

    public SmartAlbumEditorViewModel(SmartAlbum album)
    {
        this.album = album;
        MatchAll = album.MatchAll;
        Rows = new ObservableCollection<SmartAlbumConditionViewModel>((album.Conditions ?? Enumerable.Empty<SmartAlbumCondition>()).Select(c => new SmartAlbumConditionViewModel(c)));
    }

    public string Name => album.GetName();

    public bool MatchAll { get; set; }

    public ObservableCollection<SmartAlbumConditionViewModel> Rows { get; }

    public void Add() => Rows.Add(new SmartAlbumConditionViewModel(new SmartAlbumCondition()));

    /// <summary>Every row's value is read before the album changes (a date or number that can't be read throws FormatException).</summary>
    public void Save()
    {
        List<SmartAlbumCondition> conditions = Rows.Select(r => r.ToCondition()).ToList();
        DB db = DB.DBInstance;
        db.ExecCommand(new SmartAlbum_SetConditions(album, conditions));
        db.ExecCommand(new SmartAlbum_SetMaching(album, MatchAll));
        uCoreServices.DataContext.Instance.Refresh();
    }
}

/// <summary>
/// A condition's row: the attribute chosen gives its operations, the operation the values offered
/// (Choice, or the text typed when the values are editable) and whether a text is typed (Text).
/// </summary>
public sealed partial class SmartAlbumConditionViewModel : ObservableObject
{
    private static readonly List<AttributeItem> attributes = SmartAlbumChoices.Attributes();
    private ValueStyle style;

    [ObservableProperty] private object attribute;
    [ObservableProperty] private List<OperationItem> operations;
    [ObservableProperty] private object operation;
    [ObservableProperty] private List<BaseValue> values;
    [ObservableProperty] private object choice;
    [ObservableProperty] private string text;
    [ObservableProperty] private bool valuesEditable;
    [ObservableProperty] private bool showsValues;
    [ObservableProperty] private bool showsText;

    public SmartAlbumConditionViewModel(SmartAlbumCondition condition)
    {
        Attribute = attributes.Find(a => a.attribute == condition.attribute) ?? attributes[0];
        Operation = Operations.Find(o => o.operation == condition.operation) ?? Operation;
        Text = SmartAlbumChoices.Text(condition.argument1);
        Choice = (object)Values.Find(v => v.IsEqual(condition.argument1)) ?? (ValuesEditable ? Text : Choice);
    }

    public List<AttributeItem> Attributes => attributes;

    public SmartAlbumCondition ToCondition() => new SmartAlbumCondition
    {
        attribute = ((AttributeItem)Attribute).attribute,
        operation = ((OperationItem)Operation).operation,
        argument1 = SmartAlbumChoices.Value(style, Choice, Text),
    };

    // A list changed under a combo box first clears its selection (null comes back here).
    partial void OnAttributeChanged(object value)
    {
        if (value is AttributeItem item)
        {
            Operations = SmartAlbumChoices.Operations(item.attribute);
            Operation = Operations[0];
        }
    }

    partial void OnOperationChanged(object value)
    {
        if (value is OperationItem item)
        {
            style = SmartAlbumChoices.Style(((AttributeItem)Attribute).attribute, item.operation);
            ValueDescriptor descriptor = SmartAlbumChoices.Values(((AttributeItem)Attribute).attribute, style);
            ValuesEditable = descriptor.IsEditable;
            ShowsValues = style is ValueStyle.Combo or ValueStyle.ComboText or ValueStyle.DateInTheLast;
            ShowsText = style is ValueStyle.Text or ValueStyle.Date or ValueStyle.DateRange or ValueStyle.DateInTheLast;
            Values = descriptor.Values;
            Choice = Values.FirstOrDefault();
        }
    }
}
