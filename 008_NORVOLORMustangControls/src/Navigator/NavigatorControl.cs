/*
 * Builds a WPF step navigator from a list of linked step infos, inside the template grid named
 * NavigatorGrid. Initialise sets the title and then either builds the buttons at once or, if the
 * control is not yet loaded, keeps the list for the Loaded handler to build. Each build first
 * removes the columns, row and panels added by the previous build. It then lays out flow steps as
 * overlapping radio buttons in an auto-width column and the other steps in a star-width column.
 * stepMap links each step to its button so HighlightStep can check a step by ID, and title changes
 * bubble out as the TitleChanged routed event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.Navigator
{
    /// <summary>
    /// Class for containing navigator information
    /// </summary>
    public class NavigatorControl : Control
    {
        /// <summary>
        /// StepWidth and StepHeight default to 0, which InitialiseRadioButton turns into automatic
        /// sizing rather than a zero-size button.
        /// </summary>
        public static readonly DependencyProperty StepWidthProperty =
            DependencyProperty.Register("StepWidth", typeof(double), typeof(NavigatorControl));

        public static readonly DependencyProperty StepHeightProperty =
            DependencyProperty.Register("StepHeight", typeof(double), typeof(NavigatorControl));

        public static readonly DependencyProperty StepForegroundProperty =
            DependencyProperty.Register("StepForeground", typeof(Brush), typeof(NavigatorControl), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty StepPaddingProperty =
            DependencyProperty.Register("StepPadding", typeof(Thickness), typeof(NavigatorControl), new PropertyMetadata(new Thickness(0,0,0,0)));

        /// <summary>
        /// Changes go through OnTitleInvalidated, which raises TitleChanged. Setting the same
        /// string again raises nothing, because WPF only calls the callback when the value actually
        /// changes.
        /// </summary>
        public static readonly DependencyProperty NavigatorTitleProperty =
            DependencyProperty.Register("NavigatorTitle",
                typeof(string),
                typeof(NavigatorControl),               
                new PropertyMetadata("DefaultValue", OnTitleInvalidated));

        /// <summary>
        /// Bubbles, so any parent element can handle title changes from a navigator below it, with
        /// the old and new strings in the arguments.
        /// </summary>
        public static readonly RoutedEvent TitleChangedEvent = EventManager.RegisterRoutedEvent(
        "TitleChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<string>), typeof(NavigatorControl));

        static NavigatorControl()
        {
            // Points the default style key at this type, so the control's template is taken from
            // the theme style keyed by NavigatorControl. Nothing is built unless that template
            // contains the NavigatorGrid.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigatorControl), new FrameworkPropertyMetadata(typeof(NavigatorControl)));
        }

        /// <summary>
        /// Refilled on each build. If a step appears twice while the chains are walked,
        /// Dictionary.Add throws.
        /// </summary>
        private Dictionary<INavigatorStepInfo, NavigatorButton> stepMap = new Dictionary<INavigatorStepInfo, NavigatorButton>();

        /// <summary>
        /// The grid used by the last build and everything added to it, kept so that
        /// RemoveBuiltParts can take them out of that same grid before the next build.
        /// </summary>
        private Grid builtGrid;
        private readonly List<object> builtParts = new List<object>();

        /// <summary>
        /// Holds the steps waiting for the Loaded handler, or else the list last built.
        /// HighlightStep searches this list.
        /// </summary>
        private IList<INavigatorStepInfo> stepList;

        /// <summary>
        /// Builds an instance of the Navigator control
        /// </summary>
        public NavigatorControl()
        {
            Loaded += NavigatorControl_Loaded;
        }

        private void NavigatorControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The template grid only exists in the visual tree once the control is loaded, so a
            // list passed to Initialise earlier is built here. Loaded can fire more than once, and
            // each time the build starts again from scratch.
            if (stepList != null)
            {
                this.TranslateStepList(stepList);
            }
        }

        public double StepWidth
        {
            get { return (double)GetValue(StepWidthProperty); }
            set { SetValue(StepWidthProperty, value); }
        }

        public double StepHeight
        {
            get { return (double)GetValue(StepHeightProperty); }
            set { SetValue(StepHeightProperty, value); }
        }

        public Brush StepForeground
        {
            get { return (Brush)GetValue(StepForegroundProperty); }
            set { SetValue(StepForegroundProperty, value); }
        }

        public Thickness StepPadding
        {
            get { return (Thickness)GetValue(StepPaddingProperty); }
            set { SetValue(StepPaddingProperty, value); }
        }

        public string NavigatorTitle
        {
            get { return (string)GetValue(NavigatorTitleProperty); }
            set { SetValue(NavigatorTitleProperty, value); }
        }

        /// <summary>
        /// Static which responds to the NavigatorTitles' Invalidated state changed event.
        /// Required to promote the event to the Navigator level.
        /// </summary>
        /// <param name="d">The DependencyObject which the event relates to. This needs to be Navigator type.</param>
        /// <param name="e">Dependency property changed event args.</param>
        private static void OnTitleInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {           
            // The property is registered only on NavigatorControl, so this cast holds for every
            // callback.
            NavigatorControl control = (NavigatorControl)d; // Should result in the Navigator object where this event is being raised
            
            string oldValue = (string)e.OldValue;
            string newValue = (string)e.NewValue;

            control.OnTitleChanged(oldValue, newValue);
        }

        /// <summary>
        /// Checks the button of every step whose StepID matches. If nothing has been built yet, or
        /// a matching step has no button, it does nothing and reports no error.
        /// </summary>
        public void HighlightStep(string stepId)
        {
            if (stepList == null)
            {
                return;
            }

            for (int i = 0; i < stepList.Count; i++)
            {
                if (stepList[i].StepID == stepId)
                {
                    if(stepMap.ContainsKey(stepList[i]))
                    { 
                        stepMap[stepList[i]].IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so that a subclass can react to title changes. The base version raises the
        /// routed event from this control.
        /// </summary>
        protected virtual void OnTitleChanged(string oldValue, string newValue)
        {
            RoutedPropertyChangedEventArgs<string> args =
              new RoutedPropertyChangedEventArgs<string>(oldValue, newValue);
            args.RoutedEvent = TitleChangedEvent;
            RaiseEvent(args);
        }

        /// <summary>
        /// Intialises navigator with new list of navigator step information
        /// </summary>
        /// <param name="stepList">Collection of steps within the section being edited</param>
        public void Initialise(IList<INavigatorStepInfo> stepList, string title)
        {
            NavigatorTitle = title;

            // Before loading, the template grid cannot be found, so the list is kept for
            // NavigatorControl_Loaded instead.
            if (IsLoaded)
            {
                this.TranslateStepList(stepList);            
            }
            else
            {
                this.stepList = stepList;
            }
        }

        private void TranslateStepList(IList<INavigatorStepInfo> stepList)
        { 
            // Takes the first Grid found depth-first, then keeps descending into that grid until
            // one named NavigatorGrid turns up, so the named grid must lie inside that first chain
            // of grids. If none is found, nothing is built and stepList keeps its earlier value.
            Grid rootGrid = FindVisualChild<Grid>(this);

            while (rootGrid != null)
            {
                if (rootGrid.Name == "NavigatorGrid")
                {
                    break;
                }
                rootGrid = FindVisualChild<Grid>(rootGrid);
            }
            if (rootGrid == null)
            {
                return;
            }
            // Must run before builtGrid is replaced, because each part has to be removed from the
            // grid it was added to.
            RemoveBuiltParts();
            builtGrid = rootGrid;

            ColumnDefinition flowCol = new ColumnDefinition();
            flowCol.Width = new GridLength(1,GridUnitType.Auto);

            ColumnDefinition holdCol = new ColumnDefinition();
            holdCol.Width = new GridLength(1, GridUnitType.Star);
            
            // Definitions and stacks from an earlier build were removed above, so each call
            // leaves one set of columns and panels.
            rootGrid.ColumnDefinitions.Add(flowCol);
            rootGrid.ColumnDefinitions.Add(holdCol);
            builtParts.Add(flowCol);
            builtParts.Add(holdCol);

            RowDefinition navRow = new RowDefinition();
            navRow.Height = GridLength.Auto;           
            // A single auto-height row holds both stacks. It is recorded in builtParts below, so
            // the next build removes it again.
            rootGrid.RowDefinitions.Add(navRow);      
           
            // 1. Grab list of UI steps. Translate each step's nodes within each list.
            StackPanel flowStack = new StackPanel();
            flowStack.Orientation = Orientation.Horizontal;

            builtParts.Add(navRow);
            Grid.SetColumn(flowStack, 0);

            // Starts at the head of the flow chain. With no flow steps, step is null and the flow
            // stack stays empty but is still added.
            INavigatorStepInfo step = FindRootStep(stepList, true);

            bool isFirstStep = true;

            // Z-order counts down from 100, so with the -35 right margin each flow button draws
            // over the next one it overlaps. For example, the first button gets 100 and the second
            // gets 99.
            int zIndex = 100;
            stepMap.Clear();
            this.stepList = stepList;
           
            while (step != null)
            {
                NavigatorButton navigatorButton = new NavigatorButton();                
                navigatorButton.Content = new NavigatorStep(step.Caption);

                navigatorButton.SetValue(Panel.ZIndexProperty, zIndex--);
                this.InitialiseRadioButton(navigatorButton, step, isFirstStep, rootGrid);

                flowStack.Children.Add(navigatorButton);

                stepMap.Add(step, navigatorButton);
                navigatorButton.Tag = step;

                // Follows the NextStep links, not the list order. Only the first button in this
                // chain gets IsFirstStep set to true.
                step = step.NextStep;
                isFirstStep = false;
            }

            rootGrid.Children.Add(flowStack);
            builtParts.Add(flowStack);

            StackPanel holdingStack = new StackPanel();
            holdingStack.Orientation = Orientation.Horizontal;
            holdingStack.Margin = new Thickness(50, 0, 10, 0);

            Grid.SetColumn(holdingStack, 1);

            // The second chain starts at a non-flow root. Its buttons get no explicit z-index and
            // keep isFirstStep as the flow loop left it.
            step = FindRootStep(stepList, false);

            while (step != null)
            {
                NavigatorButton navigatorButton = new NavigatorButton();
                navigatorButton.Content = new NavigatorStep(step.Caption);
                InitialiseRadioButton(navigatorButton, step, isFirstStep, rootGrid);
                holdingStack.Children.Add(navigatorButton);
                stepMap.Add(step, navigatorButton);
                navigatorButton.Tag = step;
                step = step.NextStep;
            }

            rootGrid.Children.Add(holdingStack);
            builtParts.Add(holdingStack);
        }

        /// <summary>
        /// Removes each recorded part from the previous build's grid, choosing the collection by
        /// the part's kind, then clears the record. With no earlier build it only clears the
        /// record.
        /// </summary>
        private void RemoveBuiltParts()
        {
            if (builtGrid != null)
            {
                foreach (object part in builtParts)
                {
                    if (part is ColumnDefinition)
                    {
                        builtGrid.ColumnDefinitions.Remove((ColumnDefinition)part);
                    }
                    else if (part is RowDefinition)
                    {
                        builtGrid.RowDefinitions.Remove((RowDefinition)part);
                    }
                    else
                    {
                        builtGrid.Children.Remove((UIElement)part);
                    }
                }
            }
            builtParts.Clear();
        }

        /// <summary>
        /// Depth-first search: returns the first child of the wanted type, otherwise searches that
        /// child's whole subtree before moving on to the next child. Returns null when nothing
        /// matches.
        /// </summary>
        private TChildItem FindVisualChild<TChildItem>(DependencyObject obj) where TChildItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is TChildItem)
                {
                    return (TChildItem)child;
                }
                else
                {
                    TChildItem childOfChild = FindVisualChild<TChildItem>(child);
                    if (childOfChild != null)
                    { 
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        private void InitialiseRadioButton(NavigatorButton navigatorButton,
                                                          INavigatorStepInfo step,
                                                          bool isFirstStep,
                                                          Grid parentGrid)
        {
            // The negative right margin makes neighbouring flow buttons overlap. Non-flow steps
            // replace this margin further down.
            navigatorButton.Margin = new Thickness(0, 0, -35, 0);
            navigatorButton.Padding = StepPadding;
            navigatorButton.Command = step.Command;            
            navigatorButton.IsFirstStep = isFirstStep;

            // A StepHeight or StepWidth of 0 becomes NaN, which lets the button size to its
            // content. For example, StepWidth 120 gives a width of 120, while StepWidth 0 gives an
            // automatic width.
            if (StepHeight != 0)
            {
                navigatorButton.Height = StepHeight;
            }
            else
            {
                navigatorButton.Height = Double.NaN;
            }
            if (StepWidth != 0)
            {
                navigatorButton.Width = StepWidth;
            }
            else
            {
                navigatorButton.Width = Double.NaN;
            }

            if (step.IsFlowStep)
            {
                // The style is looked up from the grid upward. If the key is not found, the cast
                // gives null and the button keeps its default look.
                navigatorButton.Style = parentGrid.TryFindResource("NavigatorButtonFlowToggleStyle") as Style;
                navigatorButton.HorizontalContentAlignment = HorizontalAlignment.Left;
                navigatorButton.VerticalContentAlignment = VerticalAlignment.Center;
            }
            else
            {
                navigatorButton.Style = parentGrid.TryFindResource("NavigatorButtonDisconnectedToggleStyle") as Style;
                navigatorButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                navigatorButton.VerticalContentAlignment = VerticalAlignment.Center;
                navigatorButton.Margin = new Thickness(10, 2, 10, 2);
            }
            // All buttons share this group name, so checking one step's button unchecks the one
            // checked before it.
            navigatorButton.GroupName = "NavGroup";
            ToolTip descriptionToolTip = new ToolTip();
            descriptionToolTip.Content = step.Description;
            navigatorButton.ToolTip = descriptionToolTip;
        }

        /// <summary>
        /// Prefers the head of a chain: a step with no previous step, with a next step, and with
        /// the wanted flow flag. Failing that, it falls back to the first step with that flag, such
        /// as a lone unlinked flow step. Returns null when the list has no step with that flag.
        /// </summary>
        private static INavigatorStepInfo FindRootStep(IList<INavigatorStepInfo> stepList, bool flowStepFlag)
        {
            foreach (INavigatorStepInfo info in stepList)
            {
                if (flowStepFlag)
                {
                    if (info.PreviousStep == null && info.NextStep != null && info.IsFlowStep)
                    {
                        return info;
                    }
                }
                else
                { 
                    if (info.PreviousStep == null && info.NextStep != null && !info.IsFlowStep)
                    {
                        return info;
                    }
                }
            }

            foreach (INavigatorStepInfo info in stepList)
            { 
                if (flowStepFlag == info.IsFlowStep)
                {
                    return info;
                }
            }
            return null;
        }
    }
}
