namespace privitix.FON.rksv {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="rkdbServiceBinding", Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class rkdbService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public rkdbService() {
            this.Url = global::privitix.classes.GlobalVars.Setting.FONRkdbUrl;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("rkdb", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("rkdbResponse", Namespace="https://finanzonline.bmf.gv.at/rkdb")]
        public rkdbResponse rkdb([System.Xml.Serialization.XmlElementAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")] rkdbRequest rkdbRequest) {
            object[] results = this.Invoke("rkdb", new object[] {
                        rkdbRequest});
            return ((rkdbResponse)(results[0]));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb", IsNullable=false)]
    public partial class rkdbRequest {
        
        private string idField;
        
        private string tidField;
        
        private string benidField;
        
        private bool erzwinge_asynchronField;
        
        private art_uebermittlung art_uebermittlungField;
        
        private object ItemField;
        
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string tid {
            get {
                return this.tidField;
            }
            set {
                this.tidField = value;
            }
        }
        
        public string benid {
            get {
                return this.benidField;
            }
            set {
                this.benidField = value;
            }
        }
        
        public bool erzwinge_asynchron {
            get {
                return this.erzwinge_asynchronField;
            }
            set {
                this.erzwinge_asynchronField = value;
            }
        }
        
        public art_uebermittlung art_uebermittlung {
            get {
                return this.art_uebermittlungField;
            }
            set {
                this.art_uebermittlungField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("rkdb", typeof(rkdb))]
        [System.Xml.Serialization.XmlElementAttribute("status_kasse", typeof(status_kasse))]
        [System.Xml.Serialization.XmlElementAttribute("status_see", typeof(status_see))]
        public object Item {
            get {
                return this.ItemField;
            }
            set {
                this.ItemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public enum art_uebermittlung {
        
        O,
        
        T,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class rkdb {
        
        private string paket_nrField;
        
        private System.DateTime ts_erstellungField;
        
        private string fastnrField;
        
        private object[] ItemsField;
        
        public string paket_nr {
            get {
                return this.paket_nrField;
            }
            set {
                this.paket_nrField = value;
            }
        }
        
        public System.DateTime ts_erstellung {
            get {
                return this.ts_erstellungField;
            }
            set {
                this.ts_erstellungField = value;
            }
        }
        
        public string fastnr {
            get {
                return this.fastnrField;
            }
            set {
                this.fastnrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ausfall_se", typeof(ausfall_se))]
        [System.Xml.Serialization.XmlElementAttribute("belegpruefung", typeof(belegpruefung))]
        [System.Xml.Serialization.XmlElementAttribute("registrierung_kasse", typeof(registrierung_kasse))]
        [System.Xml.Serialization.XmlElementAttribute("registrierung_se", typeof(registrierung_se))]
        [System.Xml.Serialization.XmlElementAttribute("wiederinbetriebnahme_se", typeof(wiederinbetriebnahme_se))]
        public object[] Items {
            get {
                return this.ItemsField;
            }
            set {
                this.ItemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class registrierung_se {
        
        private string satznrField;
        
        private art_se art_seField;
        
        private string vda_idField;
        
        private object ItemField;
        
        public string satznr {
            get {
                return this.satznrField;
            }
            set {
                this.satznrField = value;
            }
        }
        
        public art_se art_se {
            get {
                return this.art_seField;
            }
            set {
                this.art_seField = value;
            }
        }
        
        public string vda_id {
            get {
                return this.vda_idField;
            }
            set {
                this.vda_idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("zertifikatsseriennummer", typeof(zertifikatsseriennummer))]
        public object Item {
            get {
                return this.ItemField;
            }
            set {
                this.ItemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public enum art_se {
        
        SIGNATURKARTE,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class zertifikatsseriennummer {
        
        private bool hexField;
        
        private bool hexSpecifiedField;
        
        private string ValueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool hex {
            get {
                return this.hexField;
            }
            set {
                this.hexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hexSpecified {
            get {
                return this.hexSpecifiedField;
            }
            set {
                this.hexSpecifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                this.ValueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class registrierung_kasse {
        
        private string satznrField;
        
        private string kundeninfoField;
        
        private string kassenidentifikationsnummerField;
        
        private string benutzerschluesselField;
        
        private string anmerkungField;
        
        public string satznr {
            get {
                return this.satznrField;
            }
            set {
                this.satznrField = value;
            }
        }
        
        public string kundeninfo {
            get {
                return this.kundeninfoField;
            }
            set {
                this.kundeninfoField = value;
            }
        }
        
        public string kassenidentifikationsnummer {
            get {
                return this.kassenidentifikationsnummerField;
            }
            set {
                this.kassenidentifikationsnummerField = value;
            }
        }
        
        public string benutzerschluessel {
            get {
                return this.benutzerschluesselField;
            }
            set {
                this.benutzerschluesselField = value;
            }
        }
        
        public string anmerkung {
            get {
                return this.anmerkungField;
            }
            set {
                this.anmerkungField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class ausfall_se {
        
        private string satznrField;
        
        private string kundeninfoField;
        
        private zertifikatsseriennummer zertifikatsseriennummerField;
        
        private object ItemField;
        
        public string satznr {
            get {
                return this.satznrField;
            }
            set {
                this.satznrField = value;
            }
        }
        
        public string kundeninfo {
            get {
                return this.kundeninfoField;
            }
            set {
                this.kundeninfoField = value;
            }
        }
        
        public zertifikatsseriennummer zertifikatsseriennummer {
            get {
                return this.zertifikatsseriennummerField;
            }
            set {
                this.zertifikatsseriennummerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ausfall", typeof(ausfall))]
        public object Item {
            get {
                return this.ItemField;
            }
            set {
                this.ItemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class ausfall {
        
        private int begruendungField;
        
        private System.DateTime beginn_ausfallField;
        
        public int begruendung {
            get {
                return this.begruendungField;
            }
            set {
                this.begruendungField = value;
            }
        }
        
        public System.DateTime beginn_ausfall {
            get {
                return this.beginn_ausfallField;
            }
            set {
                this.beginn_ausfallField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class wiederinbetriebnahme_se {
        
        private string satznrField;
        
        private string kundeninfoField;
        
        private zertifikatsseriennummer zertifikatsseriennummerField;
        
        private System.DateTime ende_ausfallField;
        
        public string satznr {
            get {
                return this.satznrField;
            }
            set {
                this.satznrField = value;
            }
        }
        
        public string kundeninfo {
            get {
                return this.kundeninfoField;
            }
            set {
                this.kundeninfoField = value;
            }
        }
        
        public zertifikatsseriennummer zertifikatsseriennummer {
            get {
                return this.zertifikatsseriennummerField;
            }
            set {
                this.zertifikatsseriennummerField = value;
            }
        }
        
        public System.DateTime ende_ausfall {
            get {
                return this.ende_ausfallField;
            }
            set {
                this.ende_ausfallField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class belegpruefung {
        
        private string satznrField;
        
        private string belegField;
        
        public string satznr {
            get {
                return this.satznrField;
            }
            set {
                this.satznrField = value;
            }
        }
        
        public string beleg {
            get {
                return this.belegField;
            }
            set {
                this.belegField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class status_see {
        
        private string satznrField;
        
        private string paket_nrField;
        
        private System.DateTime ts_erstellungField;
        
        private zertifikatsseriennummer zertifikatsseriennummerField;
        
        public string satznr {
            get {
                return this.satznrField;
            }
            set {
                this.satznrField = value;
            }
        }
        
        public string paket_nr {
            get {
                return this.paket_nrField;
            }
            set {
                this.paket_nrField = value;
            }
        }
        
        public System.DateTime ts_erstellung {
            get {
                return this.ts_erstellungField;
            }
            set {
                this.ts_erstellungField = value;
            }
        }
        
        public zertifikatsseriennummer zertifikatsseriennummer {
            get {
                return this.zertifikatsseriennummerField;
            }
            set {
                this.zertifikatsseriennummerField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class status_kasse {
        
        private string satznrField;
        
        private string paket_nrField;
        
        private System.DateTime ts_erstellungField;
        
        private string kassenidentifikationsnummerField;
        
        public string satznr {
            get {
                return this.satznrField;
            }
            set {
                this.satznrField = value;
            }
        }
        
        public string paket_nr {
            get {
                return this.paket_nrField;
            }
            set {
                this.paket_nrField = value;
            }
        }
        
        public System.DateTime ts_erstellung {
            get {
                return this.ts_erstellungField;
            }
            set {
                this.ts_erstellungField = value;
            }
        }
        
        public string kassenidentifikationsnummer {
            get {
                return this.kassenidentifikationsnummerField;
            }
            set {
                this.kassenidentifikationsnummerField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb", IsNullable=false)]
    public partial class rkdbResponse {
        
        private string paket_nrField;
        
        private rkdbResponseResult[] resultField;
        
        public string paket_nr {
            get {
                return this.paket_nrField;
            }
            set {
                this.paket_nrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public rkdbResponseResult[] result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class rkdbResponseResult {
        
        private string satznrField;
        
        private rkdbMessage[] rkdbMessageField;
        
        private abfrage_ergebnis abfrage_ergebnisField;
        
        public string satznr {
            get {
                return this.satznrField;
            }
            set {
                this.satznrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("rkdbMessage")]
        public rkdbMessage[] rkdbMessage {
            get {
                return this.rkdbMessageField;
            }
            set {
                this.rkdbMessageField = value;
            }
        }
        
        public abfrage_ergebnis abfrage_ergebnis {
            get {
                return this.abfrage_ergebnisField;
            }
            set {
                this.abfrage_ergebnisField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class rkdbMessage {
        
        private string rcField;
        
        public string rc {
            get {
                return this.rcField;
            }
            set {
                this.rcField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public partial class abfrage_ergebnis {
        
        private abfrage_ergebnisStatus statusField;
        
        public abfrage_ergebnisStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://finanzonline.bmf.gv.at/rkdb")]
    public enum abfrage_ergebnisStatus {
        
        IN_BETRIEB,
        
        AUSFALL,
    }
}
