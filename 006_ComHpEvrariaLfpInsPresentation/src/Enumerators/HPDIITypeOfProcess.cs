/*
 * Kind of process the installer runs; Unknown is the default zero value.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators
{
    public enum HPDIITypeOfProcess
    {
        Unknown,
        Installation,
        Uninstallation,
        Upgrade
    }
}
