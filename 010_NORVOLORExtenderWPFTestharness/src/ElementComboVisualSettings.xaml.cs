/*
 * Lets the user edit the colours and font size used by ElementFrameworkHardwareCombo controls. The
 * three properties read and write ElementComboStyle directly, with no local copy. UpdateCombos
 * copies the current style values into the pickers, both at startup and after a reset.
 */
using NORVOLOR.Extender.Controls.Styles;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Extender.WPF.Testharness;

/// <summary>
/// UI to set the visual styles for a ElementFrameworkHardwareCombo control
/// </summary>
public partial class ElementComboVisualSettings : Window
{
    public Color BackgroundColor
    {
        get { return ElementComboStyle.Background; }
        set { ElementComboStyle.Background = value; }
    }

    public Color ForegroundColor
    {
        get { return ElementComboStyle.Foreground; }
        set { ElementComboStyle.Foreground = value; }
    }

    public double ComboFontSize
    {
        get { return ElementComboStyle.ComboFontSize; }
        set { ElementComboStyle.ComboFontSize = value; }
    }

    // Constructor
    public ElementComboVisualSettings()
    {
        // Creates the named combos, so it must run before UpdateCombos touches them.
        InitializeComponent();
        // Points XAML bindings at this window's own properties.
        DataContext = this;
        UpdateCombos();
    }

    private void ResetStyleButton_Click(object sender, RoutedEventArgs e)
    {
        ElementComboStyle.ResetStyles();
        // ResetStyles changes ElementComboStyle behind these properties, so the pickers are
        // refreshed by hand to show the restored values.
        UpdateCombos();
    }

    private void UpdateCombos()
    {
        BackgroundColorCombo.SelectedColor = BackgroundColor;
        ForegroundColorCombo.SelectedColor = ForegroundColor;
        FontSizeCombo.SelectedValue = ComboFontSize;
    }
}
