using uCoreServices;

namespace Calretec.BusinessLogic.Models
{
    /// <summary>What a thumbnail view shows; None shows everything.</summary>
    [Flags]
    public enum FilterOption
    {
        /// <summary>
        /// Values are powers of two so options combine, e.g. Favorites | Photos = 5.
        /// </summary>
        None = 0,
        Favorites = 1,
        Edited = 2,
        Photos = 4,
        Videos = 8,
        Basic = 16,
        RAW = 32,
        Heic = 64,
    }

    /// <summary>The filter of one view state.</summary>
    public class ThumbnailsFilter
    {
        public FilterOption Filter { get; set; } = FilterOption.None;

        /// <summary>The caption of the filter button: the names of the chosen options.</summary>
        public string Title
        {
            get
            {
                // Without this check, None would give an empty caption, as no flag below matches.
                if (Filter == FilterOption.None)
                {
                    return uPhoto.ResourceStrings.Thumbview.All_items;
                }
                var names = new List<string>();
                if (Filter.HasFlag(FilterOption.Favorites)) names.Add(uPhoto.ResourceStrings.Tree.Favorites);
                if (Filter.HasFlag(FilterOption.Edited)) names.Add(uPhoto.ResourceStrings.Thumbview.Edited);
                if (Filter.HasFlag(FilterOption.Photos)) names.Add(uPhoto.ResourceStrings.Thumbview.Photos);
                if (Filter.HasFlag(FilterOption.Videos)) names.Add(uPhoto.ResourceStrings.Thumbview.Videos);
                if (Filter.HasFlag(FilterOption.Basic)) names.Add(uPhoto.ResourceStrings.Filter.Basic_formats);
                if (Filter.HasFlag(FilterOption.RAW)) names.Add(uPhoto.ResourceStrings.Filter.RAW_formats);
                if (Filter.HasFlag(FilterOption.Heic)) names.Add(uPhoto.ResourceStrings.Filter.HEIC_formats);
                // Names follow the enum order, e.g. Favorites | Videos gives the two names joined
                // by ", ".
                return string.Join(", ", names);
            }
        }

        public ThumbnailsFilter Clone() => new ThumbnailsFilter { Filter = Filter };
    }

    /// <summary>Model of the filter drop-down.</summary>
    public class FilterViewModel
    {
        public ThumbnailsFilter filter = new ThumbnailsFilter();

        public string FilterTitle { get; set; } = uPhoto.ResourceStrings.Thumbview.All_items;

        public void Set(ThumbnailsFilter f)
        {
            // Cloning keeps later edits to the caller's filter from changing this model; null
            // resets to no filter.
            filter = f?.Clone() ?? new ThumbnailsFilter();
            FilterTitle = filter.Title;
        }
    }

    /// <summary>Model of the holiday filter drop-down; it edits the holiday filter of the settings.</summary>
    public class FilterHolidayViewModel
    {
        public HolidayFilter filter = new HolidayFilter();

        public void Set(HolidayFilter f)
        {
            // Unlike FilterViewModel.Set, this keeps the caller's object, so edits here change the
            // settings filter itself.
            filter = f ?? new HolidayFilter();
        }
    }
}
