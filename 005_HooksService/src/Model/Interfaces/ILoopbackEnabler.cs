namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Declares a single operation, EnableLoopbackForPSA, which takes no input and returns nothing.
    /// </summary>
    public interface ILoopbackEnabler
    {
        void EnableLoopbackForPSA();
    }
}
