/*
 * Declares a lookup that returns a string of names for an identifier string.
 */
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using System.Net.NetworkInformation;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services
{
    public interface ILiteralStringLocator
    {
        string GetStringNames(string idValue);
    }
}
