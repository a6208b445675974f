namespace Rendazo.DalraNex.Services.NewsCenter {
    using System.Data;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.newsvendor.example/InfocenterWebService/", ConfigurationName="NewsCenter.NachrichtenSoap")]
    public interface NachrichtenSoap {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/HoleNachrichtenGlobal", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        System.Data.DataTable HoleNachrichtenGlobal(string Produkt, string Edition, string BSVersionString, string Kundenstatus, string WKZ, string InKategorieListe, string NotInKategorieListe, string ClientVersion, string ClientNachrichten, string TestFlag);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/HoleNachrichtenDalraNex", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        System.Data.DataTable HoleNachrichtenDalraNex(string Key, string Produkt, string Derivat, string Edition, string Kundenstatus, string WKZ, string InKategorieListe, string NotInKategorieListe, string Betriebsystem, string ClientNachrichten, string ClientVersion, string LetsTradeVersion, string BCManagerVersion, string DDBACVersion, string TestFlag, string UnitTestFlag, string BLZ, string Bankname, string BIC, string Bankengruppe, string Rechenzentrum, string BetrifftKontoeinrichtung, string ZugangsArt, string Kontoart, string HBCIVersion, string URL, string SicherheitsVerfahren, string AbweichendesSaldo, string KontoAktiv, string InMGKategorieListe, string NotInMGKategorieListe, string AusnahmslosAlleNachrichten, string AlleNachrichtenFuerDerivat, string Partner, string ClientZeit_UTC, string ZeitZone, string LetsTradeGUID, string DatenbankGuid, string LTErrGUID, string NachrichtenBezeichnung, string AktiverTASVorhanden, string UnLimited, string KursdienstAbo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/HoleNachrichtenDalraNexAsXML", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        string HoleNachrichtenDalraNexAsXML(string Key, string Produkt, string Derivat, string Edition, string Kundenstatus, string WKZ, string InKategorieListe, string NotInKategorieListe, string Betriebsystem, string ClientNachrichten, string ClientVersion, string LetsTradeVersion, string BCManagerVersion, string DDBACVersion, string TestFlag, string UnitTestFlag, string BLZ, string Bankname, string BIC, string Bankengruppe, string Rechenzentrum, string BetrifftKontoeinrichtung, string ZugangsArt, string Kontoart, string HBCIVersion, string URL, string SicherheitsVerfahren, string AbweichendesSaldo, string KontoAktiv, string InMGKategorieListe, string NotInMGKategorieListe, string AusnahmslosAlleNachrichten, string AlleNachrichtenFuerProdukt, string Partner, string ClientZeit_UTC, string ZeitZone, string LetsTradeGUID, string DatenbankGuid, string LTErrGUID, string NachrichtenBezeichnung, string AktiverTASVorhanden, string UnLimited, string KursdienstAbo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/GenerateGuid", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        string GenerateGuid();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/HoleAusgeblendeteNachrichtenIDs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        string[] HoleAusgeblendeteNachrichtenIDs();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/HoleAktuelleUhrzeit_UTC", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        System.DateTime HoleAktuelleUhrzeit_UTC();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/HoleInfocenterStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        int HoleInfocenterStatus(string Produkt);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/Newsletter_Abonniere", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        void Newsletter_Abonniere(string Key, string ClientGUID, string Produkt, string Derivat, string Edition, string Kundenstatus, string WKZ, string InKategorieListe, string NotInKategorieListe, string Betriebsystem, string ClientNachrichten, string ClientVersion, string LetsTradeVersion, string BCManagerVersion, string DDBACVersion, string TestFlag, string UnitTestFlag, string BLZ, string Bankname, string BIC, string Bankengruppe, string Rechenzentrum, string BetrifftKontoeinrichtung, string ZugangsArt, string Kontoart, string HBCIVersion, string URL, string SicherheitsVerfahren, string AbweichendesSaldo, string KontoAktiv, string InMGKategorieListe, string NotInMGKategorieListe, string AusnahmslosAlleNachrichten, string AlleNachrichtenFuerProdukt, string Partner, string ClientZeit_UTC, string ZeitZone, string LetsTradeGUID, string DatenbankGuid, string EmailAdresse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/Newsletter_AboAbbestellen", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        void Newsletter_AboAbbestellen(string ClientGUID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.newsvendor.example/InfocenterWebService/Newsletter_ClientInfosAktualisieren", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        void Newsletter_ClientInfosAktualisieren(string ClientGUID);
    }
}
