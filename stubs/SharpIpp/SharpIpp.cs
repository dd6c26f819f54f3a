// Stands in for the SharpIpp package (not served): only the members 002 calls. 002 builds a client
// and a Get-Printer-Attributes request and never sends them, so nothing here speaks IPP.
using System;
using System.Collections.Generic;

namespace SharpIpp
{
    public class SharpIppClient
    {
    }
}

namespace SharpIpp.Models
{
    public class GetPrinterAttributesRequest
    {
        public Uri PrinterUri { get; set; }

        public List<string> RequestedAttributes { get; set; }
    }
}
