
/*
 * Settings pages load values in Init and save them in Apply; Release does nothing by default.
 */
namespace Calretec.WinUI.SettingsUI;

public interface ISettingsSection
{
    void Init(SettingsContext context);

    void Apply();

    void Release() { }
}
