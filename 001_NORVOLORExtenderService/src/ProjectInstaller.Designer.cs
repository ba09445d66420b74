using System.ServiceProcess;

namespace NORVOLOR.Extender.Service
{
    partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.edsRemoteNTServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            this.edsRemoteNTServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            // 
            // edsRemoteNTServiceInstaller
            // 
            this.edsRemoteNTServiceInstaller.Description = "Provides Remote NT Service of Contoso Labs devices.";
            this.edsRemoteNTServiceInstaller.ServiceName = "NORVOLOR Extender Service";
            this.edsRemoteNTServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // edsRemoteNTServiceProcessInstaller
            // 
            this.edsRemoteNTServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.edsRemoteNTServiceProcessInstaller.Password = null;
            this.edsRemoteNTServiceProcessInstaller.Username = null;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.edsRemoteNTServiceInstaller,
            this.edsRemoteNTServiceProcessInstaller});
        }

        #endregion

        private ServiceInstaller edsRemoteNTServiceInstaller;
        private ServiceProcessInstaller edsRemoteNTServiceProcessInstaller;
    }
}
