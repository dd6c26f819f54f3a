using System;

namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Contract for the service model to be able to call its methods.
    /// </summary>
    public interface IServiceModel
    {
        /// <summary>
        /// Port the local endpoint server listens on; ushort limits it to 0 through 65535.
        /// </summary>
        ushort GetServerPort();
        /// <summary>
        /// Every operation takes the user as a string so it can act for the signed-in user, not the
        /// service account.
        /// </summary>
        String GetClickVersion(String user);
        void InstallLatestClick(String user, String dontShowAgain);
        void LaunchClickWithParam(String user, String param);
        string GetPreviewStatus(String user);
        string SetPreviewStatus(String user, String param);
    }
}
