/*
 * Runs KNmPlsie against a KactusServidor started in-process on a free loopback port and checks
 * several areas: login, the AS_* provider calls, the Kactus calls, server errors raised as
 * COMException, behaviour after the server drops idle connections, and Dispose. The server keeps
 * its tables in one static dictionary shared by every connection. The tests that store rows
 * therefore use different companies (E1, E2, or the empty default), which keeps their rows apart.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using KactusServidor;
using KNmPlsieBD;
using Xunit;

public class KNmPlsieTests
{
    /// <summary>
    /// Port 0 lets the OS choose a free port, and Iniciar returns the port it bound; 2 is the idle
    /// receive timeout in seconds, which SesionPerdida relies on.
    /// </summary>
    private static readonly int Puerto = Servidor.Iniciar(0, "admin", "clave", 2);

    private static KNmPlsie Conectar(string empresa)
    {
        KNmPlsie servidor = new KNmPlsie();
        servidor.Set_Appserver("localhost", Puerto.ToString());
        // Login has to come first, because the server rejects every other call until a session has
        // logged in.
        Assert.Equal(0, servidor.ProgramLogin(new object[] { "admin", "clave" }, out _, out _));
        if (empresa != null)
        {
            servidor.AsignaEmpresa(new object[] { empresa });
        }
        return servidor;
    }

    [Fact]
    public void ProgramLogin_SinServidor_DevuelveUnoConElError()
    {
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        // Stopping the listener frees the port, so nothing is listening there; the test expects a
        // return of 1 with the connection error text rather than an exception.
        libre.Stop();
        KNmPlsie servidor = new KNmPlsie();
        servidor.Set_Appserver("localhost", puerto.ToString());
        Assert.Equal(1, servidor.ProgramLogin(new object[] { "admin", "clave" }, out _, out string error));
        Assert.Contains("Could not connect", error);
    }

    [Fact]
    public void ProgramLogin_ClaveCorrectaEIncorrecta()
    {
        KNmPlsie servidor = new KNmPlsie();
        servidor.Set_Appserver("localhost", Puerto.ToString());
        Assert.Equal(1, servidor.ProgramLogin(new object[] { "admin", "otra" }, out object datos, out string error));
        Assert.Equal("Usuario o clave incorrectos", error);
        Assert.Empty((object[])datos);
        Assert.Equal(0, servidor.ProgramLogin(new object[] { "admin", "clave" }, out datos, out error));
        Assert.Equal(new object[] { "admin" }, datos);
        Assert.Equal("", error);
    }

    [Fact]
    public void LlamadaAntesDelLogin_LanzaCOMExceptionConElMensajeDelServidor()
    {
        KNmPlsie servidor = new KNmPlsie();
        servidor.Set_Appserver("localhost", Puerto.ToString());
        // The server turns "Sesion no iniciada" into a SOAP fault, and the test expects KNmPlsie
        // to raise it as a COMException with the same message.
        COMException error = Assert.Throws<COMException>(() => servidor.AsignaEmpresa(new object[] { "01" }));
        Assert.Equal("Sesion no iniciada", error.Message);
    }

    [Fact]
    public void ProveedoresDeDatos_PorEmpresa()
    {
        KNmPlsie servidor = Conectar("E1");
        KNmPlsie otra = Conectar("E2");
        object owner = null;
        // The server's AS_ApplyUpdates returns null, and the test expects it to come back as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Cargos", new object[] { new object[] { 1, "Jefe" }, new object[] { 2, "Auxiliar" } }, 0, out int errores, ref owner));
        Assert.Equal(0, errores);
        otra.AS_ApplyUpdates("Cargos", new object[] { new object[] { 7, "Gerente" } }, 0, out errores, ref owner);

        object parametros = DBNull.Value;
        object[] filas = (object[])servidor.AS_GetRecords("Cargos", -1, out int cuantos, 0, null, ref parametros, ref owner);
        Assert.Equal(2, cuantos);
        Assert.Equal(new object[] { 2, "Auxiliar" }, filas[1]);
        // The server never assigns Params, yet the DBNull.Value sent in is expected to come back
        // as "".
        Assert.Equal("", parametros);
        servidor.AS_GetRecords("Cargos", 1, out cuantos, 0, "", ref parametros, ref owner);
        Assert.Equal(1, cuantos);
        Assert.Equal("Cargos", servidor.AS_GetProviderNames());
        // AS_GetParams answers the row count: E2 holds one row, while E1 holds two until the
        // AS_Execute below.
        Assert.Equal(1, otra.AS_GetParams("Cargos", ref owner));
        Assert.Equal(new object[] { 7, "Gerente" }, otra.AS_RowRequest("Cargos", 7, 0, ref owner));
        Assert.Null(servidor.AS_RowRequest("Cargos", 7, 0, ref owner));
        // Keys 2 and 7 are looked up only in E1, where just row 2 exists, so a single row comes
        // back.
        Assert.Single((object[])servidor.AS_DataRequest("Cargos", new object[] { 2, 7 }));

        object clave = 1;
        servidor.AS_Execute("Cargos", "", ref clave, ref owner);
        // The row keyed 1 is removed and the removed count, 1, is written back into clave, which
        // leaves E1 with one of its two rows.
        Assert.Equal(1, clave);
        Assert.Equal(1, servidor.AS_GetParams("Cargos", ref owner));
    }

    [Fact]
    public void LlamadasKactus()
    {
        KNmPlsie servidor = Conectar("E3");
        Assert.Equal(2, servidor.Generic(new object[] { "a", 5 }, out object salida));
        Assert.Equal(new object[] { "a", 5 }, salida);
        // Generic echoes its input and returns its length, so DBNull.Value must have reached the
        // server as a one-element array holding "".
        Assert.Equal(1, servidor.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "" }, salida);
        Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));
        servidor.BuscarPathProgramaArreglo(new object[] { "Nomina" }, "/p", "A", "admin", out salida);
        Assert.Equal(new object[] { "Nomina.exe /p" }, salida);
        Assert.True(Math.Abs((servidor.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        servidor.ActualizarSalidas("NM001");

        Assert.Equal(0, servidor.EjecutarSQL(new object[] { "select 1" }, out salida, out string error));
        Assert.Equal(new object[] { "select 1" }, salida);
        Assert.Equal(0, servidor.Procesar(new object[] { 1 }, out salida, out error));
        Assert.Equal(0, servidor.Progreso(new object[] { 1 }, out salida, out error));
        Assert.Equal(1, servidor.Terceros(new object[0], out salida, out error));
        Assert.Equal("Sin datos", error);
    }

    [Fact]
    public void SesionPerdida_ReconectaODevuelveElMensajeDeInactividad()
    {
        KNmPlsie servidor = Conectar(null);
        KNmPlsie otra = Conectar(null);
        object owner = null;
        servidor.AS_ApplyUpdates("Inactivos", new object[] { new object[] { "x" } }, 0, out _, ref owner);
        // Three seconds outlasts the two-second receive timeout, so the server has closed both
        // connections before the next calls.
        Thread.Sleep(3000);

        object parametros = "";
        servidor.AS_GetRecords("Inactivos", -1, out int cuantos, 0, "", ref parametros, ref owner);
        // The row written before the wait is still found because the server's tables are static
        // and outlive connections.
        Assert.Equal(1, cuantos);
        // On this client the Kactus call is expected to report the lost session through its return
        // value and error text, while Generic below is expected to throw with the inactivity
        // message.
        Assert.Equal(1, otra.Procesar(new object[] { 1 }, out _, out string texto));
        Assert.NotEmpty(texto);
        COMException error = Assert.Throws<COMException>(() => otra.Generic(new object[] { 1 }, out _));
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", error.Message);
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
        KNmPlsie servidor = Conectar(null);
        servidor.Dispose();
        // After Dispose, the test expects a call to raise a COMException.
        Assert.Throws<COMException>(() => servidor.GenerarRMT(new object[] { 1 }));
    }
}
