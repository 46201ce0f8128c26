// Stand-in for the Kactus application server: one instance per connection (the WCF
// session), each operation answering from what the call sent. Data providers are
// in-memory tables shared by all sessions, one list of rows per company and provider.
namespace KactusServidor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using KNmPlsieBD.ServiceReference;

    public class Sesion : IAppServerService
    {
        private static readonly Dictionary<string, Dictionary<string, List<object[]>>> Tablas = new Dictionary<string, Dictionary<string, List<object[]>>>();
        private readonly string usuario;
        private readonly string clave;
        private string empresa = "";

        public Sesion(string usuario, string clave)
        {
            this.usuario = usuario;
            this.clave = clave;
        }

        public string Usuario { get; private set; }

        private List<object[]> Tabla(string ProviderName)
        {
            if (!Tablas.TryGetValue(this.empresa, out Dictionary<string, List<object[]>> proveedores))
            {
                Tablas[this.empresa] = proveedores = new Dictionary<string, List<object[]>>();
            }
            if (!proveedores.TryGetValue(ProviderName, out List<object[]> filas))
            {
                proveedores[ProviderName] = filas = new List<object[]>();
            }
            return filas;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Tablas)
            {
                // Here Delta is an array of rows that are only appended, and MaxErrors is ignored;
                // in MIDAS, Delta is a data packet of inserted, changed and deleted records, and
                // MaxErrors caps the errors allowed before applying stops.
                Tabla(ProviderName).AddRange(((object[])Delta).Cast<object[]>());
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Tablas)
            {
                List<object[]> filas = Tabla(ProviderName);
                object[] registros = filas.Take(Count < 0 ? filas.Count : Count).ToArray<object>();
                RecsOut = registros.Length;
                return registros;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (Tablas)
            {
                return Tabla(ProviderName).Where(fila => Data.Contains(fila[0])).ToArray<object>();
            }
        }

        public object AS_GetProviderNames()
        {
            lock (Tablas)
            {
                return Tablas.TryGetValue(this.empresa, out Dictionary<string, List<object[]>> proveedores) ? string.Join(",", proveedores.Keys) : "";
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Tablas)
            {
                return Tabla(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Tablas)
            {
                return Tabla(ProviderName).FirstOrDefault(fila => Equals(fila[0], Row));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            object clave = Params;
            lock (Tablas)
            {
                // This stub ignores CommandText, deletes the rows whose first value equals Params
                // and returns the removed count in Params; MIDAS's AS_Execute runs the provider's
                // query or stored procedure, with CommandText and Params as its command and
                // parameters.
                Params = Tabla(ProviderName).RemoveAll(fila => Equals(fila[0], clave));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (Equals(pDataIN[0], this.usuario) && Equals(pDataIN[1], this.clave))
            {
                this.Usuario = this.usuario;
                pDataOUT = new object[] { this.usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine(pStCodProg + " " + this.Usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Responder(pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Responder(pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Responder(pDataIn, out pDataOut, out pStError);
        }

        public int Terceros(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Responder(pDataIn, out pDataOut, out pStError);
        }

        private static int Responder(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            if (pDataIn.Length > 0)
            {
                pDataOut = pDataIn;
                pStError = "";
                return 0;
            }
            pDataOut = new object[0];
            pStError = "Sin datos";
            return 1;
        }
    }
}
