namespace HooksService.Model.Interfaces
{
    using Wrappers.Interfaces;

    /// <summary>
    /// Declares looking up a user's Windows identity, which callers dispose after use.
    /// </summary>
    public interface IIdentityManager
    {
        IWindowsIdentity TryGetUserIdentity(string user);
    }
}
