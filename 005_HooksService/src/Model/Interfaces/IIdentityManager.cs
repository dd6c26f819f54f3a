namespace HooksService.Model.Interfaces
{
    using HooksService.Model.Wrappers.Interfaces;

    public interface IIdentityManager
    {
        IWindowsIdentity TryGetUserIdentity(string user);
    }
}
