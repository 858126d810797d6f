/*
 * Keeps one port for the fixture's whole life, so a Detener followed by Iniciar serves again at
 * the same Direccion.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KBeIncopBD.Tests
{
    // Runs the stand-in server of stubs/KactusServer with mono on a free localhost port.
    public class ServidorKactus : IDisposable
    {
        private readonly int puerto;
        private Process proceso;

        public string Direccion { get { return "localhost:" + puerto; } }

        public ServidorKactus()
        {
            // Port 0 lets the system choose a free port. It is released at once so mono can bind
            // it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            string bin = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/KactusServer/bin"));
            // Takes the first KactusServer.exe found anywhere under bin, whatever build folder it
            // sits in.
            string exe = Directory.GetFiles(bin, "KactusServer.exe", SearchOption.AllDirectories)[0];
            proceso = Process.Start(new ProcessStartInfo("mono", exe + " " + puerto) { RedirectStandardOutput = true });
            // The server prints its banner only after host.Open, so waiting for this first line
            // keeps callers from connecting before it listens.
            proceso.StandardOutput.ReadLine();
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
