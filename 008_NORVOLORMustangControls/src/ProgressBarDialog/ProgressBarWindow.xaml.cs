/*
 * Dialog window that hands itself to its presentation model, which later closes it and sets its
 * DialogResult; it binds to that model and is owned by the application's main window.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ProgressBarDialog
{
    /// <summary>
    /// Interaction logic for ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        private readonly IProgressBarPresentationModel presentationModel;

        public IProgressBarPresentationModel PresentationModel
        {
            get { return presentationModel; }
        }

        public ProgressBarWindow(IProgressBarPresentationModel presentationModel)
        {
            InitializeComponent();
            this.presentationModel = presentationModel;
            this.presentationModel.SetWindow(this);
            DataContext = PresentationModel;
            Owner = Application.Current.MainWindow;
        }
    }
}
