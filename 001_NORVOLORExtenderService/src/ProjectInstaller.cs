namespace NORVOLOR.Extender.Service
{
    /// <summary>
    /// The project installer class for the Service project.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// The service name installed here must stay equal to ExtenderNTService.ServiceName.
        /// </summary>
        public ProjectInstaller()
        {
            this.InitializeComponent();
        }
    }
}
