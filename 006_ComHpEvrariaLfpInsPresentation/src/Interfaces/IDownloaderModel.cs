/*
 * Downloads one component described by its install configuration and returns a bool result.
 */
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces
{
    public interface IDownloaderModel
    {
        bool DownloadComponent(InstallConfigurationBase component);
    }
}
