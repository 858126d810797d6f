// Stand-in for the Kactus application server: `mono KactusServer.exe [port]` serves IKBeIncopWCF at
// net.tcp://localhost:{port}/KBeIncopWCF (port 8523 when none is given) until it is ended.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using KBeIncopBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KactusServer
{
    class Program
    {
        static void Main(string[] args)
        {
            string direccion = "net.tcp://localhost:" + (args.Length > 0 ? args[0] : "8523") + "/KBeIncopWCF";
            Servicio.Base = new SqliteConnection("Data Source=:memory:");
            Servicio.Base.Open();
            int afectadas;
            Servicio.Ejecutar(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "kactus.sql")), null, out afectadas);
            ServiceHost host = new ServiceHost(typeof(Servicio));
            // Mono escucha en todas las interfaces cuando el host es localhost: escucha solo en 127.0.0.1.
            host.AddServiceEndpoint(typeof(IKBeIncopWCF), new NetTcpBinding(SecurityMode.None), direccion, new Uri(direccion.Replace("localhost", "127.0.0.1"))).Behaviors.Add(new Comportamiento());
            host.Open();
            Console.WriteLine("Servidor Kactus escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
