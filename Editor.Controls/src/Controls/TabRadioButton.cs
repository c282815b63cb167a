/*
 * A radio button that flags itself as a tab through StyleService.
 */
using System.Windows.Controls;

namespace Calretec.Controls;

public class TabRadioButton : RadioButton
{
    public TabRadioButton()
        => StyleService.SetIsTab(this, true);
}
