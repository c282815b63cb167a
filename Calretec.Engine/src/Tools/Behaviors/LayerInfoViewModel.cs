/*
 * Wraps a LayerInfo model for binding: IsActive and Name forward to the model and write only when
 * the value differs, and each model property change is re-raised on the view model under the same
 * name.
 */
using Calretec.Core.MVVM;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors;

public class LayerInfoViewModel<TModel> : NotificationObject, ILayerInfoViewModel where TModel : LayerInfo
{
	private readonly TModel _model;

	public TModel Model => _model;

	public bool IsActive
	{
		get
		{
			return Model.IsActive;
		}
		set
		{
			if (Model.IsActive != value)
			{
				Model.IsActive = value;
			}
		}
	}

	public string Name
	{
		get
		{
			return Model.Name;
		}
		set
		{
			if (Model.Name != value)
			{
				Model.Name = value;
			}
		}
	}

	ILayerInfo ILayerInfoViewModel.Model => Model;

	public LayerInfoViewModel(TModel model)
	{
		_model = model;
		_model.PropertyChanged += OnPropertyChanged;
	}

	/// <summary>
	/// An override must call this base method to keep model changes forwarded.
	/// </summary>
	protected virtual void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		RaisePropertyChanged(e.PropertyName);
	}
}
