// Plays the part of a COM client of KBeIncop: dotnet run --project example -- host:port user password company
using System;
using KBeIncopBD;

// The first argument is the server's host:port, and "KBeIncopWCF" is the service name, which is
// also the one the test fixture uses.
KBeIncop kbe = new KBeIncop();
kbe.Set_Appserver(args[0], "KBeIncopWCF");
object datos;
string error;
// A return of 1 means the login was refused, with the reason in error, and the program then exits
// with code 1.
if (kbe.ProgramLogin(new object[] { args[1], args[2] }, out datos, out error) == 1)
{
    Console.WriteLine("Error de ingreso: " + error);
    return 1;
}
Console.WriteLine("Ingreso: " + string.Join(", ", (object[])datos));
// The company code comes from the fourth argument and is assigned only after a successful login.
kbe.AsignaEmpresa(new object[] { args[3] });
Console.WriteLine("Fecha del servidor: " + kbe.BuscarFechaServidor());
object[] proveedores = (object[])kbe.AS_GetProviderNames();
Console.WriteLine("Proveedores: " + string.Join(", ", proveedores));
int registros;
// Params and OwnerData are passed by reference. Count -1 with an empty command text asks for every
// row of the provider.
object parametros = DBNull.Value;
object propietario = null;
object[] filas = (object[])kbe.AS_GetRecords((string)proveedores[0], -1, out registros, 0, "", ref parametros, ref propietario);
Console.WriteLine("Registros de " + proveedores[0] + ": " + registros);
// Each element of filas is itself an object[] row, which is why the loop variable is typed
// object[].
foreach (object[] fila in filas)
    Console.WriteLine("  " + string.Join(" | ", fila));
kbe.Dispose();
return 0;
