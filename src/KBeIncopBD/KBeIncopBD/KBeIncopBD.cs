using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KBeIncopBD
{
    [Guid("CA7D1C5E-2A32-4BEB-94B2-C96A71B68835")]
    [ComVisible(true)]
    public interface IKBeIncop
    {
        void Set_Appserver(string pStServidor, string pStServicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    [Guid("81ED075A-143A-4154-9B42-2B877F6743BB")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KBeIncopBD.KBeIncop")]
    public class KBeIncop : IKBeIncop, Midas.IAppServer, IDisposable
    {
        ServiceReference.IKBeIncopWCF com;
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_Servidor;
        private string g_Servicio;

        private string Message="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        # region Métodos Midas
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                else
                    return ret;
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                InicializaServer();
                var retc1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retc1 == null)
                    return DBNull.Value;
                else
                    return retc1;
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + ee.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] miparams = Params as Object[];
            if (miparams == null)
                miparams = new object[] { Params };
            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miparams, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                InicializaServer();
                var retc1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miparams, ref OwnerData);
                Params = "";
                return retc1;
            }
            catch (TimeoutException ee)
            {
                InicializaServer();
                var retc1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miparams, ref OwnerData);
                Params = "";
                return retc1;
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + ee.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] miData;
            if (Data is DBNull == false)
                miData = (object[])Data;
            else
                miData = new object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, miData);
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, miData);
            }            
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + ee.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }   
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + ee.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + ee.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + ee.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (System.ServiceModel.CommunicationException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + ee.Message);
            }
        }
        #endregion

        public int ProgramLogin(object p_data_in,out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] lo_data = (object[])p_data_in;
                int lnRetorno;

                lnRetorno = this.com.ProgramLogin(lo_data, out lo_data, out p_txtError);

                p_data_out = lo_data;

                return lnRetorno;
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                p_data_out = 0;
                p_txtError = ee.Message;
                return 1;//Predeterminado
            }
            catch (TimeoutException ee)
            {
                p_data_out = 0;
                p_txtError = ee.Message;
                return 1;//Predeterminado
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
        }    
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lData;
            if (pDataIN is DBNull)
                lData = new Object[] { "" };
            else
                lData = (Object[])pDataIN;
            try
            {
                Object[] lData1;
                int lnRetorno = this.com.Generic(lData, out lData1);
                pDataOUT = lData1;
                return lnRetorno;
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + ee.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                 return com.BuscarFechaServidor();

            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + ee.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + ee.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pData = (object[])pArrPrograma;
                object[] pDataOUT1;
                com.BuscarPathProgramaArreglo(pData, pStParams, pStTipUsua, pStCodUsua, out pDataOUT1);
                pDataOUT = pDataOUT1;
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + ee.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + ee.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lData = (object[])pDataIN;
                com.AsignaEmpresa(lData);
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + ee.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] pDataOUT1;
                int lnResultado = com.EjecutarSQL(pData, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return lnResultado;
            }
            catch (FaultException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.Message);
            }
            catch (CommunicationException ee)
            {
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDataOUT1;
                int lnResultado = com.EjecutarSQL(pData, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return lnResultado;
            }
            catch (TimeoutException ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + Message);
            }
            catch (Exception ee)
            {
                throw new System.Runtime.InteropServices.COMException(ee.GetType().FullName + "  " + ee.Message);
            }
        }
        # region Metodos Internos
        public KBeIncop()
        {
        }

        private void InicializaServer()
        { 
            Set_Appserver(g_Servidor,g_Servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_Servidor = pStServidor;
            g_Servicio = pStServicio;
            com= new KactusDiscovery.ServiceWrapper<ServiceReference.IKBeIncopWCF>(pStServidor, pStServicio).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            { 
                if (((System.ServiceModel.IClientChannel)(com)).State == CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)(com)).Abort();
                else
                    ((System.ServiceModel.IClientChannel)(com)).Close();
            }
        }
        #endregion
    }



}

namespace KBeIncopBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKBeIncopWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
    public interface IKBeIncopWCF
    {
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKBeIncopWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]

        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/AS_GetRecords", ReplyAction = "http://kactus/IKBeIncopWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]

        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/AS_DataRequest", ReplyAction = "http://kactus/IKBeIncopWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKBeIncopWCF/AS_GetProviderNamesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/AS_GetParams", ReplyAction = "http://kactus/IKBeIncopWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]

        object AS_GetParams(string ProviderName, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/AS_RowRequest", ReplyAction = "http://kactus/IKBeIncopWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]

        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/AS_Execute", ReplyAction = "http://kactus/IKBeIncopWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]

        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/ProgramLogin", ReplyAction = "http://kactus/IKBeIncopWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/Generic", ReplyAction = "http://kactus/IKBeIncopWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKBeIncopWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKBeIncopWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKBeIncopWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/GenerarRMT", ReplyAction = "http://kactus/IKBeIncopWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKBeIncopWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBeIncopWCF/EjecutarSQL", ReplyAction = "http://kactus/IKBeIncopWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
