using System;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Helpers;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation
{
    public static class Program
    {
        /// <summary>
        /// Starts the wizard once: a second launch ends while the first one runs.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            new SingleInstanceApplication().Run(args);
        }
    }
}
