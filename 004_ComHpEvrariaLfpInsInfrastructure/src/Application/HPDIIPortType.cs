/*
 * Names the kinds of port a device connection uses; Unknown is the zero default.
 */
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Application;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Application
{
    public enum HPDIIPortType
    {
        Unknown,
        TcpIpPort,
        FilePort, 
        USBPort

    }
}
