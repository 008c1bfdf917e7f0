// Starts the app server stand-in (see AppServerStub) until the process is ended.
using System;
using System.Threading;

namespace AppServer
{
    static class Program
    {
        /// <summary>
        /// Takes the same two values as Set_Appserver: "host:port" and the service's name.
        /// </summary>
        static void Main(string[] args)
        {
            AppServerStub.Abrir(args[0], args[1]);
            Console.WriteLine("App server stand-in listening on net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
