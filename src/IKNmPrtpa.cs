/*
 * Declares the operations, under a fixed interface GUID, that COM clients call on this component.
 * Arguments and results cross as object variants; the implementation casts them to object arrays
 * for the remote service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPrtpaBD
{
    [GuidAttribute("6D544066-B89A-417E-B6E1-9FCDD9003FE7")]
    [ComVisible(true)]
    public interface IKNmPrtpa
    {
        void Set_Appserver(string servidor, string puerto);

        /// <summary>
        /// A result of 1 is treated as a failed login when the implementation logs in again after a
        /// lost connection.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
