/*
 * Declares the COM-visible contract that the KNmPlsie class exposes. Through it, COM clients set
 * the server address, log in and call the remote operations, passing data as untyped object
 * variants. Most calls return an int status and hand back data and error text through out
 * parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPlsieBD
{
    [ComVisible(true), Guid("5320434F-C03E-4DCB-AF83-1C3FE5C30B45")]
    public interface IKNmPlsie
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Input is typed object rather than object[] so COM callers can pass a variant. The
        /// implementing class casts it to an array before forwarding it.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
        int Terceros(object pDataIn, out object pDataOut, out string pStError);
    }
}
