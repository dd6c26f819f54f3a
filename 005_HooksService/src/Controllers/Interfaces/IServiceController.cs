/*
 * Declares the controller contract: a Setup call, four operations that each take one string and
 * return a string, and disposal through IDisposable.
 */
namespace HooksService.Controllers.Interfaces
{
    using System;

    public interface IServiceController : IDisposable
    {
        void Setup();

        string CheckClickVersion(string param);

        string InstallLatestClick(string param);

        string LaunchClickWithParam(string param);

        string GetPreviewStatus(string param);
    }
}
