// Does the Delphi Kactus client's part: loads KNmPlsie as its application server,
// logs in, writes two rows to a data provider, reads them back and asks the server's date.
// Arguments: HOST PORT USUARIO CLAVE
using System;
using KNmPlsieBD;

// The client is used as its own application server, so every later call goes through this one
// instance, which is disposed at the end.
KNmPlsie servidor = new KNmPlsie();
servidor.Set_Appserver(args[0], args[1]);
int resultado = servidor.ProgramLogin(new object[] { args[2], args[3] }, out object datos, out string error);
Console.WriteLine("ProgramLogin: " + resultado + " " + error);
// Only a result of 0 counts as a successful login; the company and provider calls run only then.
if (resultado == 0)
{
    servidor.AsignaEmpresa(new object[] { "01" });
    object owner = null;
    servidor.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out int errores, ref owner);
    Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
    object parametros = DBNull.Value;
    // A Count of -1 asks for every row. The result must be an array of row arrays, or this cast
    // throws.
    object[] filas = (object[])servidor.AS_GetRecords("Empleados", -1, out int cuantos, 0, "", ref parametros, ref owner);
    Console.WriteLine("AS_GetRecords: " + cuantos + " filas");
    foreach (object[] fila in filas)
    {
        Console.WriteLine("  " + string.Join(", ", fila));
    }
    Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
}
servidor.Dispose();
