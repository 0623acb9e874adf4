namespace KNmFuelaBD.ServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmFuelaWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmFuelaWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmFuelaWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(
                    string ProviderName, 
                    object Delta, 
                    int MaxErrors, 
                    out int ErrorCount, 
                    ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmFuelaWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(
                    string ProviderName, 
                    int Count, 
                    out int RecsOut, 
                    int Options, 
                    string CommandText, 
                    ref object[] Params, 
                    ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmFuelaWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmFuelaWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/AS_GetParams", ReplyAction="http://kactus/IKNmFuelaWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmFuelaWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(
                    string ProviderName, 
                    object Row, 
                    int RequestType, 
                    ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/AS_Execute", ReplyAction="http://kactus/IKNmFuelaWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(
                    string ProviderName, 
                    string CommandText, 
                    ref object Params, 
                    ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/ProgramLogin", ReplyAction="http://kactus/IKNmFuelaWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(
                    object[] pDataIN, 
                    out object[] pDataOUT, 
                    out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/Generic", ReplyAction="http://kactus/IKNmFuelaWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmFuelaWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmFuelaWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmFuelaWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(
                    object[] pArrPrograma, 
                    string pStParams, 
                    string pStTipUsua, 
                    string pStCodUsua, 
                    out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/GenerarRMT", ReplyAction="http://kactus/IKNmFuelaWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmFuelaWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmFuelaWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmFuelaWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
