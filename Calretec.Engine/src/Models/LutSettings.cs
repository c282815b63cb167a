/*
 * Selects an entry by Id and counts as identity whenever Id is null or empty.
 */
namespace Calretec.Engine.Models
{
    public class LutSettings : SettingsBase
    {
        public string? Id
        {
            get => _Id;
            set => SetAndRaisePropertyChanged(ref _Id, value);
        }

        public override bool IsIdentity =>
            string.IsNullOrEmpty(Id);

        private string? _Id;
    }
}
