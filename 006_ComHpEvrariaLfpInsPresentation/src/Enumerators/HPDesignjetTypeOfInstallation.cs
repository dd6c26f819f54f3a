namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators
{
    /// <summary>
    /// Type of installation wizard
    /// </summary>
    public enum HPDesignjetTypeOfInstallation
    {
        FirstInstallation,
        MaintenanceInstallation,
        UpgradeInstallation,
        ErrorLowerInstallation,
        Unknown
    }
}
