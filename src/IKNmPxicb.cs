/*
 * Declares the COM-visible interface, under a fixed GUID, that KNmPxicb implements. Loosely typed
 * data crosses it as object so COM clients can pass variants and arrays. Results come back through
 * out parameters and int return codes.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPxicbBD
{
    [Guid("24F44CCD-8360-4455-85DD-EBBA2547EA3A")]
    [ComVisible(true)]
    public interface IKNmPxicb
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
