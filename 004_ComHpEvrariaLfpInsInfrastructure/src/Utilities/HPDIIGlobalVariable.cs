/*
 * Declares enumerations for disk size units, address kinds and registry hives.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities
{
    public enum HPDesignjetDiskUnit
    {
        /// <summary>
        /// Units run upward from Bytes at zero to TB at four.
        /// </summary>
        Bytes,
        KB,
        MB,
        GB,
        TB
    }

    public enum HPAddressTypeValidator
    {
        IPV4,
        IPV6,
        HostName,
        /// <summary>
        /// Undefined is value three, so a default-initialised field reads IPV4, not Undefined.
        /// </summary>
        Undefined,
    }

    public enum HPDesignjetTypeOfRegistryBase
    {
        HKeyClassesRoot,
        HKeyCurrentUser,
        HKeyLocalMachine,
        HKeyUsers,
        HKeyCurrentConfig,
        /// <summary>
        /// The local machine hive in its 64-bit view.
        /// </summary>
        LocalMachine_HKLAM_64
    }


}
