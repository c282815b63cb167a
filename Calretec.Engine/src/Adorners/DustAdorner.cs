/*
 * Draws the marks for the dust tool. Each mask appears as a circle at its Center, and the selected
 * or hovered mask also shows its Source circle and an arrow between the two. A brush ring follows
 * the pointer. OnLoad copies the behavior's values and registers weak listeners, and
 * OnReceivePropertyChanged refreshes one value per event and redraws. The Masks collection is
 * watched through the Dusts property, which subscribes to the collection and to each item, so
 * adding, removing or editing a mask also triggers a redraw.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Core.MVVM;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners;

public class DustAdorner : AdornerBase
{
    #region Dust[Property]
    Calretec.Engine.Tools.Behaviors.DustBehavior dustBehavior;
    public Calretec.Engine.Tools.Behaviors.DustBehavior DustBehavior
    {
        get { return dustBehavior; }
        // Unloads while the field still holds the old behavior, then loads the new one. A null
        // value leaves nothing attached, and OnRender returns early.
        set
        {
            if(dustBehavior != null)
                OnUnLoad();

            dustBehavior = value;

            if(dustBehavior != null) 
                OnLoad();

            InvalidateVisual();
        }
    }
    #endregion

    #region Load&UnLoad
    /// <summary>
    /// Dusts is assigned through its setter, so the collection and item subscriptions are set up
    /// along with the other copies.
    /// </summary>
    void OnLoad()
    {
        Dusts = DustBehavior.Masks;
        dustRadius = DustBehavior.Radius;
        pointer = DustBehavior.PointerPosition;

        isDragging = DustBehavior.IsDragging;
        isHoverDustInfo = DustBehavior.IsHoverDustInfo;
        selectedItem = DustBehavior.SelectedItem;
        hoverItem = DustBehavior.HoverItem;
        action = DustBehavior.CurrentAction;

        System.ComponentModel.PropertyChangedEventManager.AddListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.Masks));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.Radius));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.PointerPosition));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.IsDragging));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.IsHoverDustInfo));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.SelectedItem));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.HoverItem));
        System.ComponentModel.PropertyChangedEventManager.AddListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.CurrentAction));
    }

    /// <summary>
    /// Removes the same eight names that OnLoad adds. It does not touch Dusts, so the current
    /// collection's handlers stay attached until Dusts is next assigned.
    /// </summary>
    void OnUnLoad()
    {
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.Masks));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.Radius));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.PointerPosition));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.IsDragging));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.IsHoverDustInfo));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.SelectedItem));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.HoverItem));
        System.ComponentModel.PropertyChangedEventManager.RemoveListener(DustBehavior, this, nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.CurrentAction));
    }

    protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
    {
        DustBehavior = toolBehavior as Calretec.Engine.Tools.Behaviors.DustBehavior;
    }

    #region Dusts
    ObservableCollection<DustInfoViewModel> dusts;
    public ObservableCollection<DustInfoViewModel> Dusts
    {
        get => dusts;
        // Detaches from the old collection and from every item before swapping, then attaches to
        // the new one. Reassigning the same instance returns at once, so its handlers are not
        // added a second time.
        set
        {
            if (dusts == value)
                return;

            if (dusts != null)
            {
                dusts.CollectionChanged -= OnDustsCollectionChanged;

                foreach (var dust in dusts)
                    dust.PropertyChanged -= OnDustPropertyChanged;
            }

            dusts = value;
            RaisePropertyChanged(nameof(Dusts));


            if (dusts == null)
                return;

            dusts.CollectionChanged += OnDustsCollectionChanged;

            foreach (var dust in dusts)
                dust.PropertyChanged += OnDustPropertyChanged;
        }
    }
    /// <summary>
    /// Only Add and Remove change item subscriptions, and items are cast to NotificationObject.
    /// Every action, including the other kinds, still ends in a redraw.
    /// </summary>
    private void OnDustsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch(e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (NotificationObject newItem in e.NewItems)
                    newItem.PropertyChanged += OnDustPropertyChanged;
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (NotificationObject removeItem in e.OldItems)
                    removeItem.PropertyChanged -= OnDustPropertyChanged;
                break;
        }
        
        InvalidateVisual();
    }

    /// <summary>
    /// Any property change on any mask causes a redraw, whichever property changed.
    /// </summary>
    private void OnDustPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        InvalidateVisual();
    }

    #endregion


    double dustRadius;
    Point? pointer;

    bool isDragging;
    bool isHoverDustInfo;
    DustInfoViewModel? selectedItem;
    DustInfoViewModel? hoverItem;

    Calretec.Engine.Tools.Behaviors.DustBehavior.Action action;

    /// <summary>
    /// Masks goes through the Dusts setter so subscriptions move to the new collection, and every
    /// other name just updates its field. Any name the base class does not claim ends in a redraw.
    /// </summary>
    protected override bool OnReceivePropertyChanged(object sender,string propertyName)
    {
        if (base.OnReceivePropertyChanged(sender,propertyName))
            return true;

        if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.Masks))
            Dusts =DustBehavior.Masks;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.Radius))
            dustRadius = DustBehavior.Radius;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.PointerPosition))
            pointer = DustBehavior.PointerPosition;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.IsDragging))
            isDragging = DustBehavior.IsDragging;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.IsHoverDustInfo))
            isHoverDustInfo = DustBehavior.IsHoverDustInfo;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.SelectedItem))
            selectedItem = DustBehavior.SelectedItem;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.HoverItem))
            hoverItem = DustBehavior.HoverItem;
        else if (propertyName == nameof(Calretec.Engine.Tools.Behaviors.DustBehavior.CurrentAction))
            action = DustBehavior.CurrentAction;

        InvalidateVisual();

        return true;
    }
    #endregion

    /// <summary>
    /// Hit testing is off, so the overlay does not take pointer input. The behavior that is active
    /// at construction is attached immediately.
    /// </summary>
    public DustAdorner(EngineView? view,UIElement? adornedElement) : base(view,adornedElement)
    {
        IsHitTestVisible= false;

        DustBehavior = ActiveToolBehavior as Calretec.Engine.Tools.Behaviors.DustBehavior;
    }

    protected override void OnRender(DrawingContext dc)
    {
        if (DustBehavior == null)
            return;

        foreach (var dust in Dusts)
        {
            var isSelected = selectedItem == dust;
            var isMouseOver = hoverItem == dust;

            // Selected masks draw at full opacity and others at half. The inner PushOpacity(0.5)
            // multiplies with this one, so the source and arrow of a hovered but unselected mask
            // appear at 0.25.
            dc.PushOpacity(isSelected ? 1 : 0.5);

            var radius = dust.Radius;

            dc.DrawEllipse(null,WhitePenShadow , dust.Center, radius, radius);
            dc.DrawEllipse(null, isSelected? BoldWhitePen: WhitePen, dust.Center, radius, radius);

            if(isSelected || isMouseOver)
            {
                dc.PushOpacity(0.5);

                // The source circle is skipped when Source equals Center, since it would lie on
                // the center circle.
                if (dust.Source != dust.Center)
                {
                    dc.DrawEllipse(null, WhitePenShadow, dust.Source, radius, radius);
                    dc.DrawEllipse(null, isSelected ? BoldWhitePen : WhitePen, dust.Source, radius, radius);
                } 


                var distance = dust.Center.Distance(dust.Source);
                var theta= dust.Source - dust.Center;
                theta.Normalize();

                // The arrow is drawn only when distance exceeds two radii, meaning the circles do
                // not overlap. This also skips it when Source equals Center and theta has no
                // direction. For example, Center (0,0), Source (100,0) and radius 20 give theta
                // (1,0) and an arrow from (80,0) to (20,0), with each end on a circle's rim.
                if (distance > radius * 2)
                {
                    DrawArrow(dc, Matrix.Identity,
                        dust.Source - theta * radius,
                        dust.Center + theta * radius, Brushes.White, WhitePenShadow,
                        10*InvZoomFactor, 
                        System.Windows.HorizontalAlignment.Center, 
                        0);

                    DrawArrow(dc, Matrix.Identity,
                        dust.Source - theta * radius,
                        dust.Center + theta * radius, 
                        Brushes.White, 
                        isSelected ? BoldWhitePen : WhitePen,
                        10*InvZoomFactor,
                        System.Windows.HorizontalAlignment.Center, 0);
                }

                // Each Pop closes the PushOpacity opened in the same scope. This one pairs with
                // the hover layer, and the one below pairs with the per-mask layer.
                dc.Pop();
            }

            dc.Pop();

        }

        // The brush ring is hidden while dragging, while hovering a mask, or when there is no
        // pointer position.
        if (isDragging || isHoverDustInfo)
            return;
        else if (pointer.HasValue == false)
            return;

        {
            // dustRadius is converted by DustRadiusRelativeToAbsolute before drawing, while mask
            // radii above are drawn as stored.
            var radius = DustBehavior.DustRadiusRelativeToAbsolute(dustRadius);

            dc.DrawEllipse(null, WhitePenShadow, pointer.Value, radius, radius);
            dc.DrawEllipse(null, WhitePen, pointer.Value, radius, radius);
        }

    }
}
