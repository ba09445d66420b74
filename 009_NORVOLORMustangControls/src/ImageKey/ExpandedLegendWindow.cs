/*
 * Hosts an IHoverViewer in a separate window and sends the four export-image commands (save, copy,
 * print, email) to that viewer's ExportImageView. The static constructor registers class-level
 * command bindings once for the type. Each static handler narrows the sender to the window and
 * calls an instance method, which calls QuickSave, QuickCopy, QuickPrint or QuickEmail when the
 * viewer supplies an ExportImageView. Assigning View recomputes ExportContextMenuVisibility, so
 * the export menu is shown only for a viewer that reports SupportsExport. The window is its own
 * DataContext, so its XAML binds straight to these properties.
 */
using System.Windows;
using System.Windows.Input;

using NORVOLOR.Mustang.Controls.ExportImage;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Interaction logic for ExpandedLegendWindow.xaml
    /// </summary>
    public partial class ExpandedLegendWindow : Window
    {
        /// <summary>
        /// Registered with a change callback, so every assignment of a new viewer re-evaluates
        /// whether the export menu is shown.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            nameof(View), typeof(IHoverViewer), typeof(ExpandedLegendWindow),
            new PropertyMetadata(OnViewChanged));

        /// <summary>
        /// Written by OnViewChanged rather than by callers; it is registered without metadata, so
        /// it holds the type's default value until View is first assigned.
        /// </summary>
        public static readonly DependencyProperty ExportContextMenuVisibilityProperty = DependencyProperty.Register(
            nameof(ExportContextMenuVisibility), typeof(Visibility), typeof(CustomizableImageKey));

        public IHoverViewer View
        {
            get { return (IHoverViewer)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Export Image Visibility.
        /// </summary>
        public Visibility ExportContextMenuVisibility
        {
            get { return (Visibility)GetValue(ExportContextMenuVisibilityProperty); }
            set { SetValue(ExportContextMenuVisibilityProperty, value); }
        }

        /// <summary>
        /// Class command bindings apply to every instance of the window, so no per-instance
        /// CommandBindings are needed for these routed commands.
        /// </summary>
        static ExpandedLegendWindow()
        {
            CommandManager.RegisterClassCommandBinding(typeof(ExpandedLegendWindow),
                                                       new CommandBinding(ExportImageCommands.ExportImageSaveCommand,
                                                                          ExportImageSaveExecute,
                                                                          ExportImageSaveCanExecute));

            CommandManager.RegisterClassCommandBinding(typeof(ExpandedLegendWindow),
                                                       new CommandBinding(ExportImageCommands.ExportImageCopyCommand,
                                                                          ExportImageCopyExecute,
                                                                          ExportImageCopyCanExecute));

            CommandManager.RegisterClassCommandBinding(typeof(ExpandedLegendWindow),
                                                       new CommandBinding(ExportImageCommands.ExportImagePrintCommand,
                                                                          ExportImagePrintExecute,
                                                                          ExportImagePrintCanExecute));

            CommandManager.RegisterClassCommandBinding(typeof(ExpandedLegendWindow),
                                                       new CommandBinding(ExportImageCommands.ExportImageEmailCommand,
                                                                          ExportImageEmailExecute,
                                                                          ExportImageEmailCanExecute));
        }

        public ExpandedLegendWindow()
        {
            InitializeComponent();
            // Making the window its own DataContext lets the XAML bind to View and
            // ExportContextMenuVisibility by path, without a separate view model.
            DataContext = this;
        }

        /// <summary>
        /// PropertyMetadata needs a static callback; this one narrows the sender to the window and
        /// defers to the instance overload.
        /// </summary>
        private static void OnViewChanged(DependencyObject obj, DependencyPropertyChangedEventArgs ea)
        {
            if (obj is ExpandedLegendWindow window)
            {
                window.OnViewChanged();
            }
        }

        private void OnViewChanged()
        {
            // A null viewer and a viewer reporting SupportsExport false both collapse the menu.
            // For example, GrainBoundariesHoverViewer always returns false, so the menu stays
            // collapsed for it.
            if (View == null || View.SupportsExport == false)
            {
                ExportContextMenuVisibility = Visibility.Collapsed;
            }
            else
            {
                ExportContextMenuVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Always enabled; whether anything happens is decided later, when the execute path checks
        /// ExportImageView for null.
        /// </summary>
        private static void ExportImageSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private static void ExportImageSaveExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is ExpandedLegendWindow d)
            {
                d.ExportImageSaveExecute();
            }

            // Marked handled even when the sender is not an ExpandedLegendWindow, so the command
            // stops routing here.
            e.Handled = true;
        }

        /// <summary>
        /// Performs the action for the ExportImageSave command
        /// </summary>
        private void ExportImageSaveExecute()
        {
            // When the current viewer supplies no export view, the command does nothing.
            ExportImageView? exportImageView = View.ExportImageView;

            if (exportImageView != null)
            {
                exportImageView.QuickSave();
            }
        }

        /// <summary>
        /// Always enabled, like the save command; the null check happens on execute.
        /// </summary>
        private static void ExportImageCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private static void ExportImageCopyExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is ExpandedLegendWindow d)
            {
                d.ExportImageCopyExecute();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Performs the action for the ImageViewCopy command
        /// </summary>
        private void ExportImageCopyExecute()
        {
            // Copies only when the viewer supplies an export view.
            ExportImageView? exportImageView = View.ExportImageView;

            if (exportImageView != null)
            {
                exportImageView.QuickCopy();
            }
        }

        /// <summary>
        /// Always enabled; printing depends on the viewer's export view.
        /// </summary>
        private static void ExportImagePrintCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private static void ExportImagePrintExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is ExpandedLegendWindow d)
            {
                d.ExportImagePrintExecute();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Performs the action for the ImageViewPrint command
        /// </summary>
        private void ExportImagePrintExecute()
        {
            // Prints only when the viewer supplies an export view.
            ExportImageView? exportImageView = View.ExportImageView;

            if (exportImageView != null)
            {
                exportImageView.QuickPrint();
            }
        }

        /// <summary>
        /// Always enabled; emailing depends on the viewer's export view.
        /// </summary>
        private static void ExportImageEmailCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private static void ExportImageEmailExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is ExpandedLegendWindow d)
            {
                d.ExportImageEmailExecute();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Performs the action for the ExportImageEmail command
        /// </summary>
        private void ExportImageEmailExecute()
        {
            // Emails only when the viewer supplies an export view.
            ExportImageView? exportImageView = View.ExportImageView;

            if (exportImageView != null)
            {
                exportImageView.QuickEmail();
            }
        }
    }
}
