/*
 * Provides a selection-only combo box whose item positions stand for
 * PropertyDetection.DetectionType values: index 0 is Manual, 1 is Registry and 2 is Executable.
 * PopulateItems must run before SetDetectionType, because the setter only selects an index that
 * already exists.
 */
using MsiWrapper;
using System.Windows.Forms;

internal sealed class DetectionComboBox : ComboBox
{
    public DetectionComboBox()
    {
        // DropDownList blocks typed text, so SelectedIndex is either an item or -1.
        base.DropDownStyle = ComboBoxStyle.DropDownList;
    }

    /// <summary>
    /// Clears first so repeated calls do not duplicate items; the third item is added only when
    /// includeExecutable is true.
    /// </summary>
    public void PopulateItems(bool includeExecutable)
    {
        base.Items.Clear();
        base.Items.Add(Strings.Get(-917741688));
        base.Items.Add(Strings.Get(-917741691));
        if (includeExecutable)
        {
            base.Items.Add(Strings.Get(-917741676));
        }
    }

    public MsiWrapper.PropertyDetection.DetectionType GetDetectionType()
    {
        switch (this.SelectedIndex)
        {
            case 0:
                return MsiWrapper.PropertyDetection.DetectionType.Manual;
            case 1:
                return MsiWrapper.PropertyDetection.DetectionType.Registry;
            case 2:
                return MsiWrapper.PropertyDetection.DetectionType.Executable;
            // With nothing selected (-1), the type falls back to Manual.
            default:
                return MsiWrapper.PropertyDetection.DetectionType.Manual;
        }
    }

    public void SetDetectionType(MsiWrapper.PropertyDetection.DetectionType type)
    {
        switch (type)
        {
            case MsiWrapper.PropertyDetection.DetectionType.Manual:
                // With no items, the current selection is left as it is.
                if (base.Items.Count > 0)
                {
                    base.SelectedIndex = 0;
                }
                break;
            case MsiWrapper.PropertyDetection.DetectionType.Registry:
                if (base.Items.Count > 1)
                {
                    base.SelectedIndex = 1;
                }
                break;
            // After PopulateItems(false) there are only two items, so asking for Executable leaves
            // the current selection unchanged.
            case MsiWrapper.PropertyDetection.DetectionType.Executable:
                if (base.Items.Count > 2)
                {
                    base.SelectedIndex = 2;
                }
                break;
        }
    }
}
