/*
 * Fills one of three panels (Detached, Guided, UnGuided) with a radio button per visible
 * navigation icon and marks the button for the current step. SetNavigatorMode records the mode in
 * currentViewMode, shows the matching panel and rebuilds its buttons. HighlightStep later reads
 * that recorded mode to pick the panel, checks the button whose Tag equals the step name and
 * raises checked buttons to ZIndex 1 so they draw above the rest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.Navigator
{
    /// <summary>
    /// Interaction logic for Navigator.xaml
    /// </summary>
    public partial class Navigator : UserControl
    {
        /// <summary>
        /// Written only by SetNavigatorMode; HighlightStep reads it, so highlighting follows
        /// whichever mode was set last.
        /// </summary>
        NavigatorViewMode currentViewMode;
        public Navigator()
        {
            InitializeComponent();
        }

        public NavigatorViewMode CurrentViewMode => currentViewMode;

        public void SetNavigatorMode(NavigatorViewMode mode, IList<NavigatorIcon> icons)
        {
            // With an empty group name no GroupName is assigned, so WPF groups the buttons by
            // their parent panel instead.
            SetNavigatorMode(mode, icons, string.Empty);
        }

        public void SetNavigatorMode(NavigatorViewMode mode, IList<NavigatorIcon> icons, string groupName)
        {
            // Stored before the buttons are built, so HighlightStep looks in the panel that was
            // just filled.
            currentViewMode = mode;
            CreateNavigationButtons(mode, icons, groupName);
        }

        private void CreateNavigationButtons(NavigatorViewMode mode, IList<NavigatorIcon> icons, string groupName)
        {
            // Only the chosen panel is cleared; the other two keep any earlier buttons but are
            // collapsed.
            if (mode == NavigatorViewMode.Detached)
            {
                Detached.Children.Clear();
                Detached.Visibility = System.Windows.Visibility.Visible;
                Guided.Visibility = System.Windows.Visibility.Collapsed;
                UnGuided.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (mode == NavigatorViewMode.Guided)
            {
                Guided.Children.Clear();
                Detached.Visibility = System.Windows.Visibility.Collapsed;
                Guided.Visibility = System.Windows.Visibility.Visible;
                UnGuided.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (mode == NavigatorViewMode.Unguided)
            {
                UnGuided.Children.Clear();
                Detached.Visibility = System.Windows.Visibility.Collapsed;
                Guided.Visibility = System.Windows.Visibility.Collapsed;
                UnGuided.Visibility = System.Windows.Visibility.Visible;
            }

            // Icons with IsVisible false get no button, so a later HighlightStep for their step
            // finds nothing to check.
            foreach (var item in icons.Where(i => i.IsVisible))
            {
                RadioButton btn = new();
                btn.DataContext = item;
                if (!string.IsNullOrEmpty(groupName))
                {
                    btn.GroupName = groupName;
                }
                btn.IsChecked = false;
                // A resource reference is resolved dynamically, so a style replaced later is still
                // applied. Guided mode uses its own key, while Unguided and Detached share one.
                btn.SetResourceReference(StyleProperty, resourceKeys[mode]);

                // The icon's look comes from this inner ContentControl, which is styled by the key
                // in item.Style.
                btn.Content = new ContentControl();

                // Go-through the RadioButton Content to access this value and then bind it...
                ((ContentControl)btn.Content).SetResourceReference(StyleProperty, item.Style);

                btn.Command = item.Command;

                // We need the Tag which will map the control to the step
                btn.Tag = item.StepName;
                // For a step named Step1 the automation id becomes NavigationButton_Step1.
                btn.SetValue(AutomationProperties.AutomationIdProperty, "NavigationButton_" + item.StepName);

                // Every button starts at ZIndex 0; HighlightStep raises only the checked one.
                Panel.SetZIndex(btn, 0);

                if (mode == NavigatorViewMode.Detached)
                {
                    Detached.Children.Add(btn);
                }
                else if (mode == NavigatorViewMode.Guided)
                {
                    Guided.Children.Add(btn);
                }
                else if (mode == NavigatorViewMode.Unguided)
                {
                    UnGuided.Children.Add(btn);
                }
            }
        }

        static Dictionary<NavigatorViewMode, string> resourceKeys = new () {
            { NavigatorViewMode.Guided, "NavigatorRadioButtons" },
            { NavigatorViewMode.Unguided, "DetachedStepRadioButtons" },
            { NavigatorViewMode.Detached, "DetachedStepRadioButtons" }
        };

        /// <summary>
        /// Works on the panel of the last mode set; before any SetNavigatorMode call this is
        /// None, the enum default, and nothing is highlighted.
        /// </summary>
        public void HighlightStep(string stepName)
        {
            if (currentViewMode == NavigatorViewMode.Detached)
                HighlightStep(stepName, Detached.Children);
            else if (currentViewMode == NavigatorViewMode.Guided)
                HighlightStep(stepName, Guided.Children);
            else if (currentViewMode == NavigatorViewMode.Unguided)
                HighlightStep(stepName, UnGuided.Children);
        }

        /// <summary>
        /// Checks the first button whose Tag matches and stops; other buttons in the same group are
        /// unchecked by radio grouping. If nothing matches, checked states stay as they were. The
        /// match is ordinal and case-sensitive, so step1 does not match Step1.
        /// </summary>
        private static void HighlightStep(string stepName, UIElementCollection children)
        {
            foreach (var item in children.OfType<RadioButton>())
            {
                if (item.Tag is not null && string.Equals((string)item.Tag, stepName, System.StringComparison.Ordinal))
                {
                    item.IsChecked = true;
                    break;
                }
            }

            foreach (var radioButton in children.OfType<RadioButton>())
            {
                // An indeterminate (null) IsChecked counts as unchecked and gets ZIndex 0.
                if (radioButton.IsChecked.HasValue && radioButton.IsChecked.Value)
                {
                    Panel.SetZIndex(radioButton, 1);
                }
                else
                {
                    Panel.SetZIndex(radioButton, 0);
                }
            }
        }
    }
}
