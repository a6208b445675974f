using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Rendazo.DalraNex.Services.NewsCenter {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NachrichtenSoapClient : System.ServiceModel.ClientBase<NachrichtenSoap>, NachrichtenSoap {
        
        public NachrichtenSoapClient() {
        }
        
        public NachrichtenSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NachrichtenSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NachrichtenSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NachrichtenSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Data.DataTable HoleNachrichtenGlobal(string Produkt, string Edition, string BSVersionString, string Kundenstatus, string WKZ,
            string InKategorieListe, string NotInKategorieListe,
            string ClientVersion, string ClientNachrichten, string TestFlag) {
            return base.Channel.HoleNachrichtenGlobal(Produkt, Edition, BSVersionString, Kundenstatus, WKZ,
                InKategorieListe, NotInKategorieListe,
                ClientVersion, ClientNachrichten, TestFlag);
        }
        
        public System.Data.DataTable HoleNachrichtenDalraNex(string Key, string Produkt, string Derivat, string Edition, string Kundenstatus, string WKZ,
            string InKategorieListe, string NotInKategorieListe, string Betriebsystem, string ClientNachrichten, string ClientVersion,
            string LetsTradeVersion, string BCManagerVersion, string DDBACVersion, string TestFlag, string UnitTestFlag, string BLZ, string Bankname,
            string BIC, string Bankengruppe, string Rechenzentrum, string BetrifftKontoeinrichtung, string ZugangsArt, string Kontoart, string HBCIVersion, string URL,
            string SicherheitsVerfahren, string AbweichendesSaldo, string KontoAktiv,
            string InMGKategorieListe, string NotInMGKategorieListe, string AusnahmslosAlleNachrichten, string AlleNachrichtenFuerDerivat, string Partner,
            string ClientZeit_UTC, string ZeitZone, string LetsTradeGUID, string DatenbankGuid, string LTErrGUID,
            string NachrichtenBezeichnung, string AktiverTASVorhanden, string UnLimited, string KursdienstAbo) {
            return base.Channel.HoleNachrichtenDalraNex(Key, Produkt, Derivat, Edition, Kundenstatus, WKZ,
                InKategorieListe, NotInKategorieListe, Betriebsystem, ClientNachrichten, ClientVersion,
                LetsTradeVersion, BCManagerVersion, DDBACVersion, TestFlag, UnitTestFlag, BLZ, Bankname,
                BIC, Bankengruppe, Rechenzentrum, BetrifftKontoeinrichtung, ZugangsArt, Kontoart, HBCIVersion, URL,
                SicherheitsVerfahren, AbweichendesSaldo, KontoAktiv,
                InMGKategorieListe, NotInMGKategorieListe, AusnahmslosAlleNachrichten, AlleNachrichtenFuerDerivat, Partner,
                ClientZeit_UTC,
                ZeitZone, LetsTradeGUID, DatenbankGuid, LTErrGUID,
                NachrichtenBezeichnung, AktiverTASVorhanden, UnLimited, KursdienstAbo);
        }
        
        public string HoleNachrichtenDalraNexAsXML(string Key, string Produkt, string Derivat, string Edition, string Kundenstatus, string WKZ,
            string InKategorieListe, string NotInKategorieListe, string Betriebsystem, string ClientNachrichten, string ClientVersion, string LetsTradeVersion, string BCManagerVersion, string DDBACVersion,
            string TestFlag, string UnitTestFlag, string BLZ, string Bankname, string BIC, string Bankengruppe, string Rechenzentrum, string BetrifftKontoeinrichtung, string ZugangsArt, string Kontoart, string HBCIVersion,string URL,
            string SicherheitsVerfahren, string AbweichendesSaldo, string KontoAktiv,
            string InMGKategorieListe, string NotInMGKategorieListe, string AusnahmslosAlleNachrichten, string AlleNachrichtenFuerProdukt, string Partner,
            string ClientZeit_UTC,
            string ZeitZone, string LetsTradeGUID, string DatenbankGuid, string LTErrGUID,
            string NachrichtenBezeichnung, string AktiverTASVorhanden, string UnLimited, string KursdienstAbo) {
            return base.Channel.HoleNachrichtenDalraNexAsXML(Key, Produkt, Derivat, Edition, Kundenstatus, WKZ,
                InKategorieListe, NotInKategorieListe, Betriebsystem, ClientNachrichten, ClientVersion, LetsTradeVersion, BCManagerVersion, DDBACVersion,
                TestFlag, UnitTestFlag, BLZ, Bankname, BIC, Bankengruppe, Rechenzentrum, BetrifftKontoeinrichtung, ZugangsArt, Kontoart, HBCIVersion, URL,
                SicherheitsVerfahren, AbweichendesSaldo, KontoAktiv,
                InMGKategorieListe, NotInMGKategorieListe, AusnahmslosAlleNachrichten, AlleNachrichtenFuerProdukt, Partner,
                ClientZeit_UTC,
                ZeitZone, LetsTradeGUID, DatenbankGuid, LTErrGUID,
                NachrichtenBezeichnung, AktiverTASVorhanden, UnLimited, KursdienstAbo);
        }
        
        public string GenerateGuid() {
            return base.Channel.GenerateGuid();
        }
        
        public string[] HoleAusgeblendeteNachrichtenIDs() {
            return base.Channel.HoleAusgeblendeteNachrichtenIDs();
        }
        
        public System.DateTime HoleAktuelleUhrzeit_UTC() {
            return base.Channel.HoleAktuelleUhrzeit_UTC();
        }
        
        public int HoleInfocenterStatus(string Produkt) {
            return base.Channel.HoleInfocenterStatus(Produkt);
        }
        
        public void Newsletter_Abonniere(string Key, string ClientGUID, string Produkt, string Derivat, string Edition, string Kundenstatus, string WKZ,
            string InKategorieListe, string NotInKategorieListe, string Betriebsystem, string ClientNachrichten, string ClientVersion, string LetsTradeVersion, string BCManagerVersion, string DDBACVersion,
            string TestFlag, string UnitTestFlag, string BLZ, string Bankname, string BIC, string Bankengruppe, string Rechenzentrum, string BetrifftKontoeinrichtung, string ZugangsArt, string Kontoart, string HBCIVersion,string URL,
            string SicherheitsVerfahren, string AbweichendesSaldo, string KontoAktiv,
            string InMGKategorieListe, string NotInMGKategorieListe, string AusnahmslosAlleNachrichten, string AlleNachrichtenFuerProdukt, string Partner,
            string ClientZeit_UTC, string ZeitZone,
            string LetsTradeGUID, string DatenbankGuid, string EmailAdresse) {
            base.Channel.Newsletter_Abonniere(Key, ClientGUID, Produkt, Derivat, Edition, Kundenstatus, WKZ,
                InKategorieListe, NotInKategorieListe, Betriebsystem, ClientNachrichten, ClientVersion, LetsTradeVersion, BCManagerVersion, DDBACVersion,
                TestFlag, UnitTestFlag, BLZ, Bankname, BIC, Bankengruppe, Rechenzentrum, BetrifftKontoeinrichtung, ZugangsArt, Kontoart, HBCIVersion, URL,
                SicherheitsVerfahren, AbweichendesSaldo, KontoAktiv,
                InMGKategorieListe, NotInMGKategorieListe, AusnahmslosAlleNachrichten, AlleNachrichtenFuerProdukt, Partner,
                ClientZeit_UTC, ZeitZone,
                LetsTradeGUID, DatenbankGuid, EmailAdresse);
        }
        
        public void Newsletter_AboAbbestellen(string ClientGUID) {
            base.Channel.Newsletter_AboAbbestellen(ClientGUID);
        }
        
        public void Newsletter_ClientInfosAktualisieren(string ClientGUID) {
            base.Channel.Newsletter_ClientInfosAktualisieren(ClientGUID);
        }
    }
}
