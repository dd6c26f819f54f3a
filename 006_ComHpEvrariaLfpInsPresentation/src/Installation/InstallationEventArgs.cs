/*
 * Event data for installation progress: the component is fixed when the args are created, and
 * Status is a separate value that can be set and read.
 */
using System;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
  public class InstallationEventArgs : EventArgs
  {
    private InstallConfigurationBase component;

    public InstallationEventArgs(InstallConfigurationBase componentToInstall)
    {
      component = componentToInstall;
    }

    public InstallConfigurationBase Component => component;

    public HPDIICheckProcessStatus Status { get; set; }
  }
}
