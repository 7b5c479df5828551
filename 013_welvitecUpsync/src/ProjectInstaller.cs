/*
 * Installs the Windows service: RunInstaller exposes this installer, whose constructor adds the
 * process and service installers.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;

namespace welvitec.Upsync
{
    [RunInstaller( true )]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
