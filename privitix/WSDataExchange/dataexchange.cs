namespace privitix.WSDataExchange {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="dataexchangeSoap", Namespace="http://dataexchange.example/")]
    public class dataexchange : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ImageDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback RestaurantDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback WorkTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaleDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaleDataByCodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback RedeemSaleByCodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateSaleCodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaleDataByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback StockDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback MaxInvoiceNumberOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExportDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback TableBookingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback TableBookingOrderItemsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetTableBookingOrderItemRecievedOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetExportSucceedOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetInvoicePrintCountOperationCompleted;
        
        private System.Threading.SendOrPostCallback DayCloseExportedOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetPOSTransferDateOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteOfflineOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteAllOfflineOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendInvoiceDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendCashDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendBankTransferOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendInvoiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendInvoicesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendCancellationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendOrdersOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendDeliveryNoteOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendStockTakingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendDayCloseOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogPosHardwareInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback OpenDayCloseOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendTransferDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetPosStartedOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetPosClosedOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendContactAmountOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAmountAllEmployeeOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendUserTimeTrackOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendEventOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportEmployeeDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportCustomerOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExportBillingOperationCompleted;
        
        private System.Threading.SendOrPostCallback BillingsToSendOperationCompleted;
        
        private System.Threading.SendOrPostCallback MarkBillingSubscriptionOperationCompleted;
        
        private System.Threading.SendOrPostCallback VersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback DataBaseSetupOperationCompleted;
        
        private System.Threading.SendOrPostCallback POSSettingOperationCompleted;
        
        private System.Threading.SendOrPostCallback IsActiveOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateDoneOperationCompleted;
        
        private System.Threading.SendOrPostCallback POSPrintSettingOperationCompleted;
        
        private System.Threading.SendOrPostCallback InvoiceListOperationCompleted;
        
        private System.Threading.SendOrPostCallback PreorderOperationCompleted;
        
        private System.Threading.SendOrPostCallback PreorderPersonOperationCompleted;
        
        private System.Threading.SendOrPostCallback pickedOperationCompleted;
        
        private System.Threading.SendOrPostCallback pickedtimeOperationCompleted;
        
        private System.Threading.SendOrPostCallback OrderLocationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AllEmployeeOrdersOperationCompleted;
        
        private System.Threading.SendOrPostCallback AllProductOrdersOperationCompleted;
        
        private System.Threading.SendOrPostCallback AllProductsOnStockOperationCompleted;
        
        private System.Threading.SendOrPostCallback RotationOperationCompleted;
        
        private System.Threading.SendOrPostCallback AvailabilityOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetVendingMachinePosOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendVendingMachineDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback UploadRKSVJsonOperationCompleted;
        
        private System.Threading.SendOrPostCallback TourDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetTourStateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateVoucherOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetVoucherValueOperationCompleted;
        
        private System.Threading.SendOrPostCallback DecreaseVoucherOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCustomerBalanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCashBookBalanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCashBookLastRecordDateOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCashBookDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateCashBookDataOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public dataexchange() {
            this.Url = global::privitix.Properties.Settings.Default.privitix_WSDataExchange_dataexchange;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event ImageDataCompletedEventHandler ImageDataCompleted;
        
        public event CustomerDataCompletedEventHandler CustomerDataCompleted;
        
        public event RestaurantDataCompletedEventHandler RestaurantDataCompleted;
        
        public event UserDataCompletedEventHandler UserDataCompleted;
        
        public event WorkTypeCompletedEventHandler WorkTypeCompleted;
        
        public event SaleDataCompletedEventHandler SaleDataCompleted;
        
        public event SaleDataByCodeCompletedEventHandler SaleDataByCodeCompleted;
        
        public event RedeemSaleByCodeCompletedEventHandler RedeemSaleByCodeCompleted;
        
        public event CreateSaleCodeCompletedEventHandler CreateSaleCodeCompleted;
        
        public event SaleDataByIdCompletedEventHandler SaleDataByIdCompleted;
        
        public event StockDataCompletedEventHandler StockDataCompleted;
        
        public event MaxInvoiceNumberCompletedEventHandler MaxInvoiceNumberCompleted;
        
        public event ExportDataCompletedEventHandler ExportDataCompleted;
        
        public event TableBookingsCompletedEventHandler TableBookingsCompleted;
        
        public event TableBookingOrderItemsCompletedEventHandler TableBookingOrderItemsCompleted;
        
        public event SetTableBookingOrderItemRecievedCompletedEventHandler SetTableBookingOrderItemRecievedCompleted;
        
        public event SetExportSucceedCompletedEventHandler SetExportSucceedCompleted;
        
        public event SetInvoicePrintCountCompletedEventHandler SetInvoicePrintCountCompleted;
        
        public event DayCloseExportedCompletedEventHandler DayCloseExportedCompleted;
        
        public event SetPOSTransferDateCompletedEventHandler SetPOSTransferDateCompleted;
        
        public event DeleteOfflineCompletedEventHandler DeleteOfflineCompleted;
        
        public event DeleteAllOfflineCompletedEventHandler DeleteAllOfflineCompleted;
        
        public event SendInvoiceDataCompletedEventHandler SendInvoiceDataCompleted;
        
        public event SendCashDataCompletedEventHandler SendCashDataCompleted;
        
        public event SendBankTransferCompletedEventHandler SendBankTransferCompleted;
        
        public event SendInvoiceCompletedEventHandler SendInvoiceCompleted;
        
        public event SendInvoicesCompletedEventHandler SendInvoicesCompleted;
        
        public event SendCancellationsCompletedEventHandler SendCancellationsCompleted;
        
        public event SendOrdersCompletedEventHandler SendOrdersCompleted;
        
        public event SendDeliveryNoteCompletedEventHandler SendDeliveryNoteCompleted;
        
        public event SendStockTakingsCompletedEventHandler SendStockTakingsCompleted;
        
        public event SendDayCloseCompletedEventHandler SendDayCloseCompleted;
        
        public event LogPosHardwareInfoCompletedEventHandler LogPosHardwareInfoCompleted;
        
        public event OpenDayCloseCompletedEventHandler OpenDayCloseCompleted;
        
        public event SendTransferDetailsCompletedEventHandler SendTransferDetailsCompleted;
        
        public event SetPosStartedCompletedEventHandler SetPosStartedCompleted;
        
        public event SetPosClosedCompletedEventHandler SetPosClosedCompleted;
        
        public event SendContactAmountCompletedEventHandler SendContactAmountCompleted;
        
        public event GetAmountAllEmployeeCompletedEventHandler GetAmountAllEmployeeCompleted;
        
        public event SendUserTimeTrackCompletedEventHandler SendUserTimeTrackCompleted;
        
        public event SendEventCompletedEventHandler SendEventCompleted;
        
        public event ImportEmployeeDataCompletedEventHandler ImportEmployeeDataCompleted;
        
        public event ImportCustomerCompletedEventHandler ImportCustomerCompleted;
        
        public event ExportBillingCompletedEventHandler ExportBillingCompleted;
        
        public event BillingsToSendCompletedEventHandler BillingsToSendCompleted;
        
        public event MarkBillingSubscriptionCompletedEventHandler MarkBillingSubscriptionCompleted;
        
        public event VersionCompletedEventHandler VersionCompleted;
        
        public event DataBaseSetupCompletedEventHandler DataBaseSetupCompleted;
        
        public event POSSettingCompletedEventHandler POSSettingCompleted;
        
        public event IsActiveCompletedEventHandler IsActiveCompleted;
        
        public event UpdateDoneCompletedEventHandler UpdateDoneCompleted;
        
        public event POSPrintSettingCompletedEventHandler POSPrintSettingCompleted;
        
        public event InvoiceListCompletedEventHandler InvoiceListCompleted;
        
        public event PreorderCompletedEventHandler PreorderCompleted;
        
        public event PreorderPersonCompletedEventHandler PreorderPersonCompleted;
        
        public event pickedCompletedEventHandler pickedCompleted;
        
        public event pickedtimeCompletedEventHandler pickedtimeCompleted;
        
        public event OrderLocationsCompletedEventHandler OrderLocationsCompleted;
        
        public event AllEmployeeOrdersCompletedEventHandler AllEmployeeOrdersCompleted;
        
        public event AllProductOrdersCompletedEventHandler AllProductOrdersCompleted;
        
        public event AllProductsOnStockCompletedEventHandler AllProductsOnStockCompleted;
        
        public event RotationCompletedEventHandler RotationCompleted;
        
        public event AvailabilityCompletedEventHandler AvailabilityCompleted;
        
        public event GetVendingMachinePosCompletedEventHandler GetVendingMachinePosCompleted;
        
        public event SendVendingMachineDataCompletedEventHandler SendVendingMachineDataCompleted;
        
        public event UploadRKSVJsonCompletedEventHandler UploadRKSVJsonCompleted;
        
        public event TourDataCompletedEventHandler TourDataCompleted;
        
        public event SetTourStateCompletedEventHandler SetTourStateCompleted;
        
        public event CreateVoucherCompletedEventHandler CreateVoucherCompleted;
        
        public event GetVoucherValueCompletedEventHandler GetVoucherValueCompleted;
        
        public event DecreaseVoucherCompletedEventHandler DecreaseVoucherCompleted;
        
        public event GetCustomerBalanceCompletedEventHandler GetCustomerBalanceCompleted;
        
        public event GetCashBookBalanceCompletedEventHandler GetCashBookBalanceCompleted;
        
        public event GetCashBookLastRecordDateCompletedEventHandler GetCashBookLastRecordDateCompleted;
        
        public event GetCashBookDataCompletedEventHandler GetCashBookDataCompleted;
        
        public event UpdateCashBookDataCompletedEventHandler UpdateCashBookDataCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/ImageData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet ImageData(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion) {
            object[] results = this.Invoke("ImageData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW,
                        DBVersion});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void ImageDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion) {
            this.ImageDataAsync(Location, POSNr, POSKey, TransferAll, MinChangeDate, strUser, strPW, DBVersion, null);
        }
        
        public void ImageDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion, object userState) {
            if ((this.ImageDataOperationCompleted == null)) {
                this.ImageDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnImageDataOperationCompleted);
            }
            this.InvokeAsync("ImageData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW,
                        DBVersion}, this.ImageDataOperationCompleted, userState);
        }
        
        private void OnImageDataOperationCompleted(object arg) {
            if ((this.ImageDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ImageDataCompleted(this, new ImageDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/CustomerData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet CustomerData(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion) {
            object[] results = this.Invoke("CustomerData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW,
                        DBVersion});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void CustomerDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion) {
            this.CustomerDataAsync(Location, POSNr, POSKey, TransferAll, MinChangeDate, strUser, strPW, DBVersion, null);
        }
        
        public void CustomerDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion, object userState) {
            if ((this.CustomerDataOperationCompleted == null)) {
                this.CustomerDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerDataOperationCompleted);
            }
            this.InvokeAsync("CustomerData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW,
                        DBVersion}, this.CustomerDataOperationCompleted, userState);
        }
        
        private void OnCustomerDataOperationCompleted(object arg) {
            if ((this.CustomerDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomerDataCompleted(this, new CustomerDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/RestaurantData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet RestaurantData(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion) {
            object[] results = this.Invoke("RestaurantData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW,
                        DBVersion});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void RestaurantDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion) {
            this.RestaurantDataAsync(Location, POSNr, POSKey, TransferAll, MinChangeDate, strUser, strPW, DBVersion, null);
        }
        
        public void RestaurantDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion, object userState) {
            if ((this.RestaurantDataOperationCompleted == null)) {
                this.RestaurantDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRestaurantDataOperationCompleted);
            }
            this.InvokeAsync("RestaurantData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW,
                        DBVersion}, this.RestaurantDataOperationCompleted, userState);
        }
        
        private void OnRestaurantDataOperationCompleted(object arg) {
            if ((this.RestaurantDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RestaurantDataCompleted(this, new RestaurantDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/UserData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet UserData(int Location, string Key) {
            object[] results = this.Invoke("UserData", new object[] {
                        Location,
                        Key});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void UserDataAsync(int Location, string Key) {
            this.UserDataAsync(Location, Key, null);
        }
        
        public void UserDataAsync(int Location, string Key, object userState) {
            if ((this.UserDataOperationCompleted == null)) {
                this.UserDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUserDataOperationCompleted);
            }
            this.InvokeAsync("UserData", new object[] {
                        Location,
                        Key}, this.UserDataOperationCompleted, userState);
        }
        
        private void OnUserDataOperationCompleted(object arg) {
            if ((this.UserDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UserDataCompleted(this, new UserDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/WorkType", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet WorkType(int Location, string Key) {
            object[] results = this.Invoke("WorkType", new object[] {
                        Location,
                        Key});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void WorkTypeAsync(int Location, string Key) {
            this.WorkTypeAsync(Location, Key, null);
        }
        
        public void WorkTypeAsync(int Location, string Key, object userState) {
            if ((this.WorkTypeOperationCompleted == null)) {
                this.WorkTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWorkTypeOperationCompleted);
            }
            this.InvokeAsync("WorkType", new object[] {
                        Location,
                        Key}, this.WorkTypeOperationCompleted, userState);
        }
        
        private void OnWorkTypeOperationCompleted(object arg) {
            if ((this.WorkTypeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WorkTypeCompleted(this, new WorkTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SaleData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SaleData(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion) {
            object[] results = this.Invoke("SaleData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW,
                        DBVersion});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void SaleDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion) {
            this.SaleDataAsync(Location, POSNr, POSKey, TransferAll, MinChangeDate, strUser, strPW, DBVersion, null);
        }
        
        public void SaleDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, int DBVersion, object userState) {
            if ((this.SaleDataOperationCompleted == null)) {
                this.SaleDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaleDataOperationCompleted);
            }
            this.InvokeAsync("SaleData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW,
                        DBVersion}, this.SaleDataOperationCompleted, userState);
        }
        
        private void OnSaleDataOperationCompleted(object arg) {
            if ((this.SaleDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaleDataCompleted(this, new SaleDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SaleDataByCode", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SaleDataByCode(int Location, int POSNr, string POSKey, string Code, string strUser, string strPW) {
            object[] results = this.Invoke("SaleDataByCode", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        Code,
                        strUser,
                        strPW});
            return ((System.Data.DataTable)(results[0]));
        }
        
        public void SaleDataByCodeAsync(int Location, int POSNr, string POSKey, string Code, string strUser, string strPW) {
            this.SaleDataByCodeAsync(Location, POSNr, POSKey, Code, strUser, strPW, null);
        }
        
        public void SaleDataByCodeAsync(int Location, int POSNr, string POSKey, string Code, string strUser, string strPW, object userState) {
            if ((this.SaleDataByCodeOperationCompleted == null)) {
                this.SaleDataByCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaleDataByCodeOperationCompleted);
            }
            this.InvokeAsync("SaleDataByCode", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        Code,
                        strUser,
                        strPW}, this.SaleDataByCodeOperationCompleted, userState);
        }
        
        private void OnSaleDataByCodeOperationCompleted(object arg) {
            if ((this.SaleDataByCodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaleDataByCodeCompleted(this, new SaleDataByCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/RedeemSaleByCode", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RedeemSaleByCode(int Location, int POSNr, string POSKey, string Code, int RedeemCount, string strUser, string strPW) {
            object[] results = this.Invoke("RedeemSaleByCode", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        Code,
                        RedeemCount,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void RedeemSaleByCodeAsync(int Location, int POSNr, string POSKey, string Code, int RedeemCount, string strUser, string strPW) {
            this.RedeemSaleByCodeAsync(Location, POSNr, POSKey, Code, RedeemCount, strUser, strPW, null);
        }
        
        public void RedeemSaleByCodeAsync(int Location, int POSNr, string POSKey, string Code, int RedeemCount, string strUser, string strPW, object userState) {
            if ((this.RedeemSaleByCodeOperationCompleted == null)) {
                this.RedeemSaleByCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRedeemSaleByCodeOperationCompleted);
            }
            this.InvokeAsync("RedeemSaleByCode", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        Code,
                        RedeemCount,
                        strUser,
                        strPW}, this.RedeemSaleByCodeOperationCompleted, userState);
        }
        
        private void OnRedeemSaleByCodeOperationCompleted(object arg) {
            if ((this.RedeemSaleByCodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RedeemSaleByCodeCompleted(this, new RedeemSaleByCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/CreateSaleCode", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateSaleCode(int Location, int POSNr, string POSKey, int SaleId, string strUser, string strPW) {
            object[] results = this.Invoke("CreateSaleCode", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        SaleId,
                        strUser,
                        strPW});
            return ((string)(results[0]));
        }
        
        public void CreateSaleCodeAsync(int Location, int POSNr, string POSKey, int SaleId, string strUser, string strPW) {
            this.CreateSaleCodeAsync(Location, POSNr, POSKey, SaleId, strUser, strPW, null);
        }
        
        public void CreateSaleCodeAsync(int Location, int POSNr, string POSKey, int SaleId, string strUser, string strPW, object userState) {
            if ((this.CreateSaleCodeOperationCompleted == null)) {
                this.CreateSaleCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateSaleCodeOperationCompleted);
            }
            this.InvokeAsync("CreateSaleCode", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        SaleId,
                        strUser,
                        strPW}, this.CreateSaleCodeOperationCompleted, userState);
        }
        
        private void OnCreateSaleCodeOperationCompleted(object arg) {
            if ((this.CreateSaleCodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateSaleCodeCompleted(this, new CreateSaleCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SaleDataById", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SaleDataById(int Location, int POSNr, string POSKey, int SaleId, string strUser, string strPW) {
            object[] results = this.Invoke("SaleDataById", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        SaleId,
                        strUser,
                        strPW});
            return ((System.Data.DataTable)(results[0]));
        }
        
        public void SaleDataByIdAsync(int Location, int POSNr, string POSKey, int SaleId, string strUser, string strPW) {
            this.SaleDataByIdAsync(Location, POSNr, POSKey, SaleId, strUser, strPW, null);
        }
        
        public void SaleDataByIdAsync(int Location, int POSNr, string POSKey, int SaleId, string strUser, string strPW, object userState) {
            if ((this.SaleDataByIdOperationCompleted == null)) {
                this.SaleDataByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaleDataByIdOperationCompleted);
            }
            this.InvokeAsync("SaleDataById", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        SaleId,
                        strUser,
                        strPW}, this.SaleDataByIdOperationCompleted, userState);
        }
        
        private void OnSaleDataByIdOperationCompleted(object arg) {
            if ((this.SaleDataByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaleDataByIdCompleted(this, new SaleDataByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/StockData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet StockData(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW) {
            object[] results = this.Invoke("StockData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void StockDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW) {
            this.StockDataAsync(Location, POSNr, POSKey, TransferAll, MinChangeDate, strUser, strPW, null);
        }
        
        public void StockDataAsync(int Location, int POSNr, string POSKey, bool TransferAll, System.DateTime MinChangeDate, string strUser, string strPW, object userState) {
            if ((this.StockDataOperationCompleted == null)) {
                this.StockDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStockDataOperationCompleted);
            }
            this.InvokeAsync("StockData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TransferAll,
                        MinChangeDate,
                        strUser,
                        strPW}, this.StockDataOperationCompleted, userState);
        }
        
        private void OnStockDataOperationCompleted(object arg) {
            if ((this.StockDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StockDataCompleted(this, new StockDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/MaxInvoiceNumber", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long MaxInvoiceNumber(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            object[] results = this.Invoke("MaxInvoiceNumber", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW});
            return ((long)(results[0]));
        }
        
        public void MaxInvoiceNumberAsync(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            this.MaxInvoiceNumberAsync(Location, POSNr, POSKey, strUser, strPW, null);
        }
        
        public void MaxInvoiceNumberAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, object userState) {
            if ((this.MaxInvoiceNumberOperationCompleted == null)) {
                this.MaxInvoiceNumberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMaxInvoiceNumberOperationCompleted);
            }
            this.InvokeAsync("MaxInvoiceNumber", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW}, this.MaxInvoiceNumberOperationCompleted, userState);
        }
        
        private void OnMaxInvoiceNumberOperationCompleted(object arg) {
            if ((this.MaxInvoiceNumberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MaxInvoiceNumberCompleted(this, new MaxInvoiceNumberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/ExportData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet ExportData(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            object[] results = this.Invoke("ExportData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void ExportDataAsync(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            this.ExportDataAsync(Location, POSNr, POSKey, strUser, strPW, null);
        }
        
        public void ExportDataAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, object userState) {
            if ((this.ExportDataOperationCompleted == null)) {
                this.ExportDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExportDataOperationCompleted);
            }
            this.InvokeAsync("ExportData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW}, this.ExportDataOperationCompleted, userState);
        }
        
        private void OnExportDataOperationCompleted(object arg) {
            if ((this.ExportDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ExportDataCompleted(this, new ExportDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/TableBookings", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet TableBookings(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            object[] results = this.Invoke("TableBookings", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void TableBookingsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            this.TableBookingsAsync(Location, POSNr, POSKey, strUser, strPW, null);
        }
        
        public void TableBookingsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, object userState) {
            if ((this.TableBookingsOperationCompleted == null)) {
                this.TableBookingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTableBookingsOperationCompleted);
            }
            this.InvokeAsync("TableBookings", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW}, this.TableBookingsOperationCompleted, userState);
        }
        
        private void OnTableBookingsOperationCompleted(object arg) {
            if ((this.TableBookingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TableBookingsCompleted(this, new TableBookingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/TableBookingOrderItems", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet TableBookingOrderItems(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            object[] results = this.Invoke("TableBookingOrderItems", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void TableBookingOrderItemsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            this.TableBookingOrderItemsAsync(Location, POSNr, POSKey, strUser, strPW, null);
        }
        
        public void TableBookingOrderItemsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, object userState) {
            if ((this.TableBookingOrderItemsOperationCompleted == null)) {
                this.TableBookingOrderItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTableBookingOrderItemsOperationCompleted);
            }
            this.InvokeAsync("TableBookingOrderItems", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW}, this.TableBookingOrderItemsOperationCompleted, userState);
        }
        
        private void OnTableBookingOrderItemsOperationCompleted(object arg) {
            if ((this.TableBookingOrderItemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TableBookingOrderItemsCompleted(this, new TableBookingOrderItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SetTableBookingOrderItemRecieved", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SetTableBookingOrderItemRecieved(int Location, int TableBookingId, int POSNr, string POSKey, string strUser, string strPW) {
            object[] results = this.Invoke("SetTableBookingOrderItemRecieved", new object[] {
                        Location,
                        TableBookingId,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void SetTableBookingOrderItemRecievedAsync(int Location, int TableBookingId, int POSNr, string POSKey, string strUser, string strPW) {
            this.SetTableBookingOrderItemRecievedAsync(Location, TableBookingId, POSNr, POSKey, strUser, strPW, null);
        }
        
        public void SetTableBookingOrderItemRecievedAsync(int Location, int TableBookingId, int POSNr, string POSKey, string strUser, string strPW, object userState) {
            if ((this.SetTableBookingOrderItemRecievedOperationCompleted == null)) {
                this.SetTableBookingOrderItemRecievedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetTableBookingOrderItemRecievedOperationCompleted);
            }
            this.InvokeAsync("SetTableBookingOrderItemRecieved", new object[] {
                        Location,
                        TableBookingId,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW}, this.SetTableBookingOrderItemRecievedOperationCompleted, userState);
        }
        
        private void OnSetTableBookingOrderItemRecievedOperationCompleted(object arg) {
            if ((this.SetTableBookingOrderItemRecievedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetTableBookingOrderItemRecievedCompleted(this, new SetTableBookingOrderItemRecievedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SetExportSucceed", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SetExportSucceed(int Location, int POSNr, string POSKey, int DayCloseId, string strUser, string strPW) {
            object[] results = this.Invoke("SetExportSucceed", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DayCloseId,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void SetExportSucceedAsync(int Location, int POSNr, string POSKey, int DayCloseId, string strUser, string strPW) {
            this.SetExportSucceedAsync(Location, POSNr, POSKey, DayCloseId, strUser, strPW, null);
        }
        
        public void SetExportSucceedAsync(int Location, int POSNr, string POSKey, int DayCloseId, string strUser, string strPW, object userState) {
            if ((this.SetExportSucceedOperationCompleted == null)) {
                this.SetExportSucceedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetExportSucceedOperationCompleted);
            }
            this.InvokeAsync("SetExportSucceed", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DayCloseId,
                        strUser,
                        strPW}, this.SetExportSucceedOperationCompleted, userState);
        }
        
        private void OnSetExportSucceedOperationCompleted(object arg) {
            if ((this.SetExportSucceedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetExportSucceedCompleted(this, new SetExportSucceedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SetInvoicePrintCount", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SetInvoicePrintCount(int Location, int POSNr, string POSKey, long InvoiceId, int PrintCount, string strUser, string strPW) {
            object[] results = this.Invoke("SetInvoicePrintCount", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        InvoiceId,
                        PrintCount,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void SetInvoicePrintCountAsync(int Location, int POSNr, string POSKey, long InvoiceId, int PrintCount, string strUser, string strPW) {
            this.SetInvoicePrintCountAsync(Location, POSNr, POSKey, InvoiceId, PrintCount, strUser, strPW, null);
        }
        
        public void SetInvoicePrintCountAsync(int Location, int POSNr, string POSKey, long InvoiceId, int PrintCount, string strUser, string strPW, object userState) {
            if ((this.SetInvoicePrintCountOperationCompleted == null)) {
                this.SetInvoicePrintCountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetInvoicePrintCountOperationCompleted);
            }
            this.InvokeAsync("SetInvoicePrintCount", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        InvoiceId,
                        PrintCount,
                        strUser,
                        strPW}, this.SetInvoicePrintCountOperationCompleted, userState);
        }
        
        private void OnSetInvoicePrintCountOperationCompleted(object arg) {
            if ((this.SetInvoicePrintCountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetInvoicePrintCountCompleted(this, new SetInvoicePrintCountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/DayCloseExported", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DayCloseExported(int Location, int POSNr, string POSKey, int DayCloseId, string strUser, string strPW) {
            object[] results = this.Invoke("DayCloseExported", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DayCloseId,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void DayCloseExportedAsync(int Location, int POSNr, string POSKey, int DayCloseId, string strUser, string strPW) {
            this.DayCloseExportedAsync(Location, POSNr, POSKey, DayCloseId, strUser, strPW, null);
        }
        
        public void DayCloseExportedAsync(int Location, int POSNr, string POSKey, int DayCloseId, string strUser, string strPW, object userState) {
            if ((this.DayCloseExportedOperationCompleted == null)) {
                this.DayCloseExportedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDayCloseExportedOperationCompleted);
            }
            this.InvokeAsync("DayCloseExported", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DayCloseId,
                        strUser,
                        strPW}, this.DayCloseExportedOperationCompleted, userState);
        }
        
        private void OnDayCloseExportedOperationCompleted(object arg) {
            if ((this.DayCloseExportedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DayCloseExportedCompleted(this, new DayCloseExportedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SetPOSTransferDate", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetPOSTransferDate(int TransferType, int Location, int POSNR, string strUser, string strPW) {
            this.Invoke("SetPOSTransferDate", new object[] {
                        TransferType,
                        Location,
                        POSNR,
                        strUser,
                        strPW});
        }
        
        public void SetPOSTransferDateAsync(int TransferType, int Location, int POSNR, string strUser, string strPW) {
            this.SetPOSTransferDateAsync(TransferType, Location, POSNR, strUser, strPW, null);
        }
        
        public void SetPOSTransferDateAsync(int TransferType, int Location, int POSNR, string strUser, string strPW, object userState) {
            if ((this.SetPOSTransferDateOperationCompleted == null)) {
                this.SetPOSTransferDateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetPOSTransferDateOperationCompleted);
            }
            this.InvokeAsync("SetPOSTransferDate", new object[] {
                        TransferType,
                        Location,
                        POSNR,
                        strUser,
                        strPW}, this.SetPOSTransferDateOperationCompleted, userState);
        }
        
        private void OnSetPOSTransferDateOperationCompleted(object arg) {
            if ((this.SetPOSTransferDateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetPOSTransferDateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/DeleteOffline", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteOffline(int[] OD, int Location, string strUser, string strPW) {
            object[] results = this.Invoke("DeleteOffline", new object[] {
                        OD,
                        Location,
                        strUser,
                        strPW});
            return ((int)(results[0]));
        }
        
        public void DeleteOfflineAsync(int[] OD, int Location, string strUser, string strPW) {
            this.DeleteOfflineAsync(OD, Location, strUser, strPW, null);
        }
        
        public void DeleteOfflineAsync(int[] OD, int Location, string strUser, string strPW, object userState) {
            if ((this.DeleteOfflineOperationCompleted == null)) {
                this.DeleteOfflineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteOfflineOperationCompleted);
            }
            this.InvokeAsync("DeleteOffline", new object[] {
                        OD,
                        Location,
                        strUser,
                        strPW}, this.DeleteOfflineOperationCompleted, userState);
        }
        
        private void OnDeleteOfflineOperationCompleted(object arg) {
            if ((this.DeleteOfflineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteOfflineCompleted(this, new DeleteOfflineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/DeleteAllOffline", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeleteAllOffline(int Location, string strUser, string strPW) {
            object[] results = this.Invoke("DeleteAllOffline", new object[] {
                        Location,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void DeleteAllOfflineAsync(int Location, string strUser, string strPW) {
            this.DeleteAllOfflineAsync(Location, strUser, strPW, null);
        }
        
        public void DeleteAllOfflineAsync(int Location, string strUser, string strPW, object userState) {
            if ((this.DeleteAllOfflineOperationCompleted == null)) {
                this.DeleteAllOfflineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteAllOfflineOperationCompleted);
            }
            this.InvokeAsync("DeleteAllOffline", new object[] {
                        Location,
                        strUser,
                        strPW}, this.DeleteAllOfflineOperationCompleted, userState);
        }
        
        private void OnDeleteAllOfflineOperationCompleted(object arg) {
            if ((this.DeleteAllOfflineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteAllOfflineCompleted(this, new DeleteAllOfflineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendInvoiceData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SendInvoiceData(int Location, string strUser, string strPW, System.Data.DataSet dsOD) {
            object[] results = this.Invoke("SendInvoiceData", new object[] {
                        Location,
                        strUser,
                        strPW,
                        dsOD});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void SendInvoiceDataAsync(int Location, string strUser, string strPW, System.Data.DataSet dsOD) {
            this.SendInvoiceDataAsync(Location, strUser, strPW, dsOD, null);
        }
        
        public void SendInvoiceDataAsync(int Location, string strUser, string strPW, System.Data.DataSet dsOD, object userState) {
            if ((this.SendInvoiceDataOperationCompleted == null)) {
                this.SendInvoiceDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendInvoiceDataOperationCompleted);
            }
            this.InvokeAsync("SendInvoiceData", new object[] {
                        Location,
                        strUser,
                        strPW,
                        dsOD}, this.SendInvoiceDataOperationCompleted, userState);
        }
        
        private void OnSendInvoiceDataOperationCompleted(object arg) {
            if ((this.SendInvoiceDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendInvoiceDataCompleted(this, new SendInvoiceDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendCashData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SendCashData(int Location, string strUser, string strPW, System.Data.DataSet dsOD) {
            object[] results = this.Invoke("SendCashData", new object[] {
                        Location,
                        strUser,
                        strPW,
                        dsOD});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void SendCashDataAsync(int Location, string strUser, string strPW, System.Data.DataSet dsOD) {
            this.SendCashDataAsync(Location, strUser, strPW, dsOD, null);
        }
        
        public void SendCashDataAsync(int Location, string strUser, string strPW, System.Data.DataSet dsOD, object userState) {
            if ((this.SendCashDataOperationCompleted == null)) {
                this.SendCashDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendCashDataOperationCompleted);
            }
            this.InvokeAsync("SendCashData", new object[] {
                        Location,
                        strUser,
                        strPW,
                        dsOD}, this.SendCashDataOperationCompleted, userState);
        }
        
        private void OnSendCashDataOperationCompleted(object arg) {
            if ((this.SendCashDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendCashDataCompleted(this, new SendCashDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendBankTransfer", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SendBankTransfer(int Location, string CashBookUID, string CoinsXML, string EWSNumber, System.DateTime RecordDate, string UserName, string strUser, string strPW) {
            object[] results = this.Invoke("SendBankTransfer", new object[] {
                        Location,
                        CashBookUID,
                        CoinsXML,
                        EWSNumber,
                        RecordDate,
                        UserName,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void SendBankTransferAsync(int Location, string CashBookUID, string CoinsXML, string EWSNumber, System.DateTime RecordDate, string UserName, string strUser, string strPW) {
            this.SendBankTransferAsync(Location, CashBookUID, CoinsXML, EWSNumber, RecordDate, UserName, strUser, strPW, null);
        }
        
        public void SendBankTransferAsync(int Location, string CashBookUID, string CoinsXML, string EWSNumber, System.DateTime RecordDate, string UserName, string strUser, string strPW, object userState) {
            if ((this.SendBankTransferOperationCompleted == null)) {
                this.SendBankTransferOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendBankTransferOperationCompleted);
            }
            this.InvokeAsync("SendBankTransfer", new object[] {
                        Location,
                        CashBookUID,
                        CoinsXML,
                        EWSNumber,
                        RecordDate,
                        UserName,
                        strUser,
                        strPW}, this.SendBankTransferOperationCompleted, userState);
        }
        
        private void OnSendBankTransferOperationCompleted(object arg) {
            if ((this.SendBankTransferCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendBankTransferCompleted(this, new SendBankTransferCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendInvoice", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendInvoice(int Location, int POSNr, int InvoiceNr, string POSKey, string strUser, string strPW, string XMLInvoice) {
            object[] results = this.Invoke("SendInvoice", new object[] {
                        Location,
                        POSNr,
                        InvoiceNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLInvoice});
            return ((int)(results[0]));
        }
        
        public void SendInvoiceAsync(int Location, int POSNr, int InvoiceNr, string POSKey, string strUser, string strPW, string XMLInvoice) {
            this.SendInvoiceAsync(Location, POSNr, InvoiceNr, POSKey, strUser, strPW, XMLInvoice, null);
        }
        
        public void SendInvoiceAsync(int Location, int POSNr, int InvoiceNr, string POSKey, string strUser, string strPW, string XMLInvoice, object userState) {
            if ((this.SendInvoiceOperationCompleted == null)) {
                this.SendInvoiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendInvoiceOperationCompleted);
            }
            this.InvokeAsync("SendInvoice", new object[] {
                        Location,
                        POSNr,
                        InvoiceNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLInvoice}, this.SendInvoiceOperationCompleted, userState);
        }
        
        private void OnSendInvoiceOperationCompleted(object arg) {
            if ((this.SendInvoiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendInvoiceCompleted(this, new SendInvoiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendInvoices", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SendInvoices(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLInvoice) {
            object[] results = this.Invoke("SendInvoices", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLInvoice});
            return ((System.Data.DataTable)(results[0]));
        }
        
        public void SendInvoicesAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLInvoice) {
            this.SendInvoicesAsync(Location, POSNr, POSKey, strUser, strPW, XMLInvoice, null);
        }
        
        public void SendInvoicesAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLInvoice, object userState) {
            if ((this.SendInvoicesOperationCompleted == null)) {
                this.SendInvoicesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendInvoicesOperationCompleted);
            }
            this.InvokeAsync("SendInvoices", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLInvoice}, this.SendInvoicesOperationCompleted, userState);
        }
        
        private void OnSendInvoicesOperationCompleted(object arg) {
            if ((this.SendInvoicesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendInvoicesCompleted(this, new SendInvoicesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendCancellations", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SendCancellations(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable Canceled) {
            object[] results = this.Invoke("SendCancellations", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        Canceled});
            return ((System.Data.DataTable)(results[0]));
        }
        
        public void SendCancellationsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable Canceled) {
            this.SendCancellationsAsync(Location, POSNr, POSKey, strUser, strPW, Canceled, null);
        }
        
        public void SendCancellationsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable Canceled, object userState) {
            if ((this.SendCancellationsOperationCompleted == null)) {
                this.SendCancellationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendCancellationsOperationCompleted);
            }
            this.InvokeAsync("SendCancellations", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        Canceled}, this.SendCancellationsOperationCompleted, userState);
        }
        
        private void OnSendCancellationsOperationCompleted(object arg) {
            if ((this.SendCancellationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendCancellationsCompleted(this, new SendCancellationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendOrders", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SendOrders(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLOrder) {
            object[] results = this.Invoke("SendOrders", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLOrder});
            return ((System.Data.DataTable)(results[0]));
        }
        
        public void SendOrdersAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLOrder) {
            this.SendOrdersAsync(Location, POSNr, POSKey, strUser, strPW, XMLOrder, null);
        }
        
        public void SendOrdersAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLOrder, object userState) {
            if ((this.SendOrdersOperationCompleted == null)) {
                this.SendOrdersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendOrdersOperationCompleted);
            }
            this.InvokeAsync("SendOrders", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLOrder}, this.SendOrdersOperationCompleted, userState);
        }
        
        private void OnSendOrdersOperationCompleted(object arg) {
            if ((this.SendOrdersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendOrdersCompleted(this, new SendOrdersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendDeliveryNote", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SendDeliveryNote(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLDeliveryNote) {
            object[] results = this.Invoke("SendDeliveryNote", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLDeliveryNote});
            return ((System.Data.DataTable)(results[0]));
        }
        
        public void SendDeliveryNoteAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLDeliveryNote) {
            this.SendDeliveryNoteAsync(Location, POSNr, POSKey, strUser, strPW, XMLDeliveryNote, null);
        }
        
        public void SendDeliveryNoteAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLDeliveryNote, object userState) {
            if ((this.SendDeliveryNoteOperationCompleted == null)) {
                this.SendDeliveryNoteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendDeliveryNoteOperationCompleted);
            }
            this.InvokeAsync("SendDeliveryNote", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLDeliveryNote}, this.SendDeliveryNoteOperationCompleted, userState);
        }
        
        private void OnSendDeliveryNoteOperationCompleted(object arg) {
            if ((this.SendDeliveryNoteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendDeliveryNoteCompleted(this, new SendDeliveryNoteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendStockTakings", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SendStockTakings(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLStockTaking) {
            object[] results = this.Invoke("SendStockTakings", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLStockTaking});
            return ((System.Data.DataTable)(results[0]));
        }
        
        public void SendStockTakingsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLStockTaking) {
            this.SendStockTakingsAsync(Location, POSNr, POSKey, strUser, strPW, XMLStockTaking, null);
        }
        
        public void SendStockTakingsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, System.Data.DataTable XMLStockTaking, object userState) {
            if ((this.SendStockTakingsOperationCompleted == null)) {
                this.SendStockTakingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendStockTakingsOperationCompleted);
            }
            this.InvokeAsync("SendStockTakings", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        XMLStockTaking}, this.SendStockTakingsOperationCompleted, userState);
        }
        
        private void OnSendStockTakingsOperationCompleted(object arg) {
            if ((this.SendStockTakingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendStockTakingsCompleted(this, new SendStockTakingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendDayClose", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendDayClose(int Location, int POSNr, string POSKey, int ID_DayClose, string DayCloseUser, System.DateTime DayCloseDate, string DayCloseInvoices, string strUser, string strPW, string DayCloseUID) {
            object[] results = this.Invoke("SendDayClose", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        ID_DayClose,
                        DayCloseUser,
                        DayCloseDate,
                        DayCloseInvoices,
                        strUser,
                        strPW,
                        DayCloseUID});
            return ((int)(results[0]));
        }
        
        public void SendDayCloseAsync(int Location, int POSNr, string POSKey, int ID_DayClose, string DayCloseUser, System.DateTime DayCloseDate, string DayCloseInvoices, string strUser, string strPW, string DayCloseUID) {
            this.SendDayCloseAsync(Location, POSNr, POSKey, ID_DayClose, DayCloseUser, DayCloseDate, DayCloseInvoices, strUser, strPW, DayCloseUID, null);
        }
        
        public void SendDayCloseAsync(int Location, int POSNr, string POSKey, int ID_DayClose, string DayCloseUser, System.DateTime DayCloseDate, string DayCloseInvoices, string strUser, string strPW, string DayCloseUID, object userState) {
            if ((this.SendDayCloseOperationCompleted == null)) {
                this.SendDayCloseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendDayCloseOperationCompleted);
            }
            this.InvokeAsync("SendDayClose", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        ID_DayClose,
                        DayCloseUser,
                        DayCloseDate,
                        DayCloseInvoices,
                        strUser,
                        strPW,
                        DayCloseUID}, this.SendDayCloseOperationCompleted, userState);
        }
        
        private void OnSendDayCloseOperationCompleted(object arg) {
            if ((this.SendDayCloseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendDayCloseCompleted(this, new SendDayCloseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/LogPosHardwareInfo", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool LogPosHardwareInfo(int Location, int POSNr, string POSKey, string strUser, string strPW, string HardwareJson) {
            object[] results = this.Invoke("LogPosHardwareInfo", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        HardwareJson});
            return ((bool)(results[0]));
        }
        
        public void LogPosHardwareInfoAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, string HardwareJson) {
            this.LogPosHardwareInfoAsync(Location, POSNr, POSKey, strUser, strPW, HardwareJson, null);
        }
        
        public void LogPosHardwareInfoAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, string HardwareJson, object userState) {
            if ((this.LogPosHardwareInfoOperationCompleted == null)) {
                this.LogPosHardwareInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogPosHardwareInfoOperationCompleted);
            }
            this.InvokeAsync("LogPosHardwareInfo", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        HardwareJson}, this.LogPosHardwareInfoOperationCompleted, userState);
        }
        
        private void OnLogPosHardwareInfoOperationCompleted(object arg) {
            if ((this.LogPosHardwareInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogPosHardwareInfoCompleted(this, new LogPosHardwareInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/OpenDayClose", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string OpenDayClose(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            object[] results = this.Invoke("OpenDayClose", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW});
            return ((string)(results[0]));
        }
        
        public void OpenDayCloseAsync(int Location, int POSNr, string POSKey, string strUser, string strPW) {
            this.OpenDayCloseAsync(Location, POSNr, POSKey, strUser, strPW, null);
        }
        
        public void OpenDayCloseAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, object userState) {
            if ((this.OpenDayCloseOperationCompleted == null)) {
                this.OpenDayCloseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnOpenDayCloseOperationCompleted);
            }
            this.InvokeAsync("OpenDayClose", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW}, this.OpenDayCloseOperationCompleted, userState);
        }
        
        private void OnOpenDayCloseOperationCompleted(object arg) {
            if ((this.OpenDayCloseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.OpenDayCloseCompleted(this, new OpenDayCloseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendTransferDetails", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendTransferDetails(int Location, int POSNr, string POSKey, string strUser, string strPW, int TransferType, string XMLDetails) {
            object[] results = this.Invoke("SendTransferDetails", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        TransferType,
                        XMLDetails});
            return ((int)(results[0]));
        }
        
        public void SendTransferDetailsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, int TransferType, string XMLDetails) {
            this.SendTransferDetailsAsync(Location, POSNr, POSKey, strUser, strPW, TransferType, XMLDetails, null);
        }
        
        public void SendTransferDetailsAsync(int Location, int POSNr, string POSKey, string strUser, string strPW, int TransferType, string XMLDetails, object userState) {
            if ((this.SendTransferDetailsOperationCompleted == null)) {
                this.SendTransferDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendTransferDetailsOperationCompleted);
            }
            this.InvokeAsync("SendTransferDetails", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        strUser,
                        strPW,
                        TransferType,
                        XMLDetails}, this.SendTransferDetailsOperationCompleted, userState);
        }
        
        private void OnSendTransferDetailsOperationCompleted(object arg) {
            if ((this.SendTransferDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendTransferDetailsCompleted(this, new SendTransferDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SetPosStarted", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetPosStarted(int Location, int POSNr, string POSKey, int DBVersion, string CurrentVersion, System.DateTime Started, string strUser, string strPW) {
            this.Invoke("SetPosStarted", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DBVersion,
                        CurrentVersion,
                        Started,
                        strUser,
                        strPW});
        }
        
        public void SetPosStartedAsync(int Location, int POSNr, string POSKey, int DBVersion, string CurrentVersion, System.DateTime Started, string strUser, string strPW) {
            this.SetPosStartedAsync(Location, POSNr, POSKey, DBVersion, CurrentVersion, Started, strUser, strPW, null);
        }
        
        public void SetPosStartedAsync(int Location, int POSNr, string POSKey, int DBVersion, string CurrentVersion, System.DateTime Started, string strUser, string strPW, object userState) {
            if ((this.SetPosStartedOperationCompleted == null)) {
                this.SetPosStartedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetPosStartedOperationCompleted);
            }
            this.InvokeAsync("SetPosStarted", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DBVersion,
                        CurrentVersion,
                        Started,
                        strUser,
                        strPW}, this.SetPosStartedOperationCompleted, userState);
        }
        
        private void OnSetPosStartedOperationCompleted(object arg) {
            if ((this.SetPosStartedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetPosStartedCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SetPosClosed", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetPosClosed(int Location, int POSNr, string POSKey, int DBVersion, string CurrentVersion, System.DateTime Closed, string strUser, string strPW) {
            this.Invoke("SetPosClosed", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DBVersion,
                        CurrentVersion,
                        Closed,
                        strUser,
                        strPW});
        }
        
        public void SetPosClosedAsync(int Location, int POSNr, string POSKey, int DBVersion, string CurrentVersion, System.DateTime Closed, string strUser, string strPW) {
            this.SetPosClosedAsync(Location, POSNr, POSKey, DBVersion, CurrentVersion, Closed, strUser, strPW, null);
        }
        
        public void SetPosClosedAsync(int Location, int POSNr, string POSKey, int DBVersion, string CurrentVersion, System.DateTime Closed, string strUser, string strPW, object userState) {
            if ((this.SetPosClosedOperationCompleted == null)) {
                this.SetPosClosedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetPosClosedOperationCompleted);
            }
            this.InvokeAsync("SetPosClosed", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DBVersion,
                        CurrentVersion,
                        Closed,
                        strUser,
                        strPW}, this.SetPosClosedOperationCompleted, userState);
        }
        
        private void OnSetPosClosedOperationCompleted(object arg) {
            if ((this.SetPosClosedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetPosClosedCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendContactAmount", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendContactAmount(int Location, int POSNr, string POSKey, int ID_ContactAmount, int ID_Person, decimal amount, System.DateTime cDate, string cUser, string strUser, string strPW, string IncreaseType) {
            object[] results = this.Invoke("SendContactAmount", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        ID_ContactAmount,
                        ID_Person,
                        amount,
                        cDate,
                        cUser,
                        strUser,
                        strPW,
                        IncreaseType});
            return ((int)(results[0]));
        }
        
        public void SendContactAmountAsync(int Location, int POSNr, string POSKey, int ID_ContactAmount, int ID_Person, decimal amount, System.DateTime cDate, string cUser, string strUser, string strPW, string IncreaseType) {
            this.SendContactAmountAsync(Location, POSNr, POSKey, ID_ContactAmount, ID_Person, amount, cDate, cUser, strUser, strPW, IncreaseType, null);
        }
        
        public void SendContactAmountAsync(int Location, int POSNr, string POSKey, int ID_ContactAmount, int ID_Person, decimal amount, System.DateTime cDate, string cUser, string strUser, string strPW, string IncreaseType, object userState) {
            if ((this.SendContactAmountOperationCompleted == null)) {
                this.SendContactAmountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendContactAmountOperationCompleted);
            }
            this.InvokeAsync("SendContactAmount", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        ID_ContactAmount,
                        ID_Person,
                        amount,
                        cDate,
                        cUser,
                        strUser,
                        strPW,
                        IncreaseType}, this.SendContactAmountOperationCompleted, userState);
        }
        
        private void OnSendContactAmountOperationCompleted(object arg) {
            if ((this.SendContactAmountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendContactAmountCompleted(this, new SendContactAmountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/GetAmountAllEmployee", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetAmountAllEmployee(int Location, string strUser, string strPW) {
            object[] results = this.Invoke("GetAmountAllEmployee", new object[] {
                        Location,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetAmountAllEmployeeAsync(int Location, string strUser, string strPW) {
            this.GetAmountAllEmployeeAsync(Location, strUser, strPW, null);
        }
        
        public void GetAmountAllEmployeeAsync(int Location, string strUser, string strPW, object userState) {
            if ((this.GetAmountAllEmployeeOperationCompleted == null)) {
                this.GetAmountAllEmployeeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAmountAllEmployeeOperationCompleted);
            }
            this.InvokeAsync("GetAmountAllEmployee", new object[] {
                        Location,
                        strUser,
                        strPW}, this.GetAmountAllEmployeeOperationCompleted, userState);
        }
        
        private void OnGetAmountAllEmployeeOperationCompleted(object arg) {
            if ((this.GetAmountAllEmployeeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAmountAllEmployeeCompleted(this, new GetAmountAllEmployeeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendUserTimeTrack", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendUserTimeTrack(int Location, int POSNr, string POSKey, string TrackUID, int ID_User, System.DateTime TrackDay, System.DateTime TrackStart, System.DateTime TrackEnd, int TrackCount, [System.Xml.Serialization.XmlElementAttribute("WorkType")] int WorkType1, int WorkBreak, string strUser, string strPW) {
            object[] results = this.Invoke("SendUserTimeTrack", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TrackUID,
                        ID_User,
                        TrackDay,
                        TrackStart,
                        TrackEnd,
                        TrackCount,
                        WorkType1,
                        WorkBreak,
                        strUser,
                        strPW});
            return ((int)(results[0]));
        }
        
        public void SendUserTimeTrackAsync(int Location, int POSNr, string POSKey, string TrackUID, int ID_User, System.DateTime TrackDay, System.DateTime TrackStart, System.DateTime TrackEnd, int TrackCount, int WorkType1, int WorkBreak, string strUser, string strPW) {
            this.SendUserTimeTrackAsync(Location, POSNr, POSKey, TrackUID, ID_User, TrackDay, TrackStart, TrackEnd, TrackCount, WorkType1, WorkBreak, strUser, strPW, null);
        }
        
        public void SendUserTimeTrackAsync(int Location, int POSNr, string POSKey, string TrackUID, int ID_User, System.DateTime TrackDay, System.DateTime TrackStart, System.DateTime TrackEnd, int TrackCount, int WorkType1, int WorkBreak, string strUser, string strPW, object userState) {
            if ((this.SendUserTimeTrackOperationCompleted == null)) {
                this.SendUserTimeTrackOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendUserTimeTrackOperationCompleted);
            }
            this.InvokeAsync("SendUserTimeTrack", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        TrackUID,
                        ID_User,
                        TrackDay,
                        TrackStart,
                        TrackEnd,
                        TrackCount,
                        WorkType1,
                        WorkBreak,
                        strUser,
                        strPW}, this.SendUserTimeTrackOperationCompleted, userState);
        }
        
        private void OnSendUserTimeTrackOperationCompleted(object arg) {
            if ((this.SendUserTimeTrackCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendUserTimeTrackCompleted(this, new SendUserTimeTrackCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendEvent", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendEvent(int Location, string Subject, string Note, int Category, System.DateTime EventDateTime, string strUser, string strPW) {
            object[] results = this.Invoke("SendEvent", new object[] {
                        Location,
                        Subject,
                        Note,
                        Category,
                        EventDateTime,
                        strUser,
                        strPW});
            return ((int)(results[0]));
        }
        
        public void SendEventAsync(int Location, string Subject, string Note, int Category, System.DateTime EventDateTime, string strUser, string strPW) {
            this.SendEventAsync(Location, Subject, Note, Category, EventDateTime, strUser, strPW, null);
        }
        
        public void SendEventAsync(int Location, string Subject, string Note, int Category, System.DateTime EventDateTime, string strUser, string strPW, object userState) {
            if ((this.SendEventOperationCompleted == null)) {
                this.SendEventOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendEventOperationCompleted);
            }
            this.InvokeAsync("SendEvent", new object[] {
                        Location,
                        Subject,
                        Note,
                        Category,
                        EventDateTime,
                        strUser,
                        strPW}, this.SendEventOperationCompleted, userState);
        }
        
        private void OnSendEventOperationCompleted(object arg) {
            if ((this.SendEventCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendEventCompleted(this, new SendEventCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/ImportEmployeeData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet ImportEmployeeData(System.Data.DataSet dsEmployee, string strUser, string strPW) {
            object[] results = this.Invoke("ImportEmployeeData", new object[] {
                        dsEmployee,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void ImportEmployeeDataAsync(System.Data.DataSet dsEmployee, string strUser, string strPW) {
            this.ImportEmployeeDataAsync(dsEmployee, strUser, strPW, null);
        }
        
        public void ImportEmployeeDataAsync(System.Data.DataSet dsEmployee, string strUser, string strPW, object userState) {
            if ((this.ImportEmployeeDataOperationCompleted == null)) {
                this.ImportEmployeeDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnImportEmployeeDataOperationCompleted);
            }
            this.InvokeAsync("ImportEmployeeData", new object[] {
                        dsEmployee,
                        strUser,
                        strPW}, this.ImportEmployeeDataOperationCompleted, userState);
        }
        
        private void OnImportEmployeeDataOperationCompleted(object arg) {
            if ((this.ImportEmployeeDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ImportEmployeeDataCompleted(this, new ImportEmployeeDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/ImportCustomer", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ImportCustomer(int CompanyId, int LocationId, string CustomerGroup, string LastName, string FirstName, string CustomerNumber, string IdentityNr, string UserName, string Password, string Email, string Salutation, string Street, string City, string PostalCode, string Country, string strUser, string strPW) {
            object[] results = this.Invoke("ImportCustomer", new object[] {
                        CompanyId,
                        LocationId,
                        CustomerGroup,
                        LastName,
                        FirstName,
                        CustomerNumber,
                        IdentityNr,
                        UserName,
                        Password,
                        Email,
                        Salutation,
                        Street,
                        City,
                        PostalCode,
                        Country,
                        strUser,
                        strPW});
            return ((int)(results[0]));
        }
        
        public void ImportCustomerAsync(int CompanyId, int LocationId, string CustomerGroup, string LastName, string FirstName, string CustomerNumber, string IdentityNr, string UserName, string Password, string Email, string Salutation, string Street, string City, string PostalCode, string Country, string strUser, string strPW) {
            this.ImportCustomerAsync(CompanyId, LocationId, CustomerGroup, LastName, FirstName, CustomerNumber, IdentityNr, UserName, Password, Email, Salutation, Street, City, PostalCode, Country, strUser, strPW, null);
        }
        
        public void ImportCustomerAsync(int CompanyId, int LocationId, string CustomerGroup, string LastName, string FirstName, string CustomerNumber, string IdentityNr, string UserName, string Password, string Email, string Salutation, string Street, string City, string PostalCode, string Country, string strUser, string strPW, object userState) {
            if ((this.ImportCustomerOperationCompleted == null)) {
                this.ImportCustomerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnImportCustomerOperationCompleted);
            }
            this.InvokeAsync("ImportCustomer", new object[] {
                        CompanyId,
                        LocationId,
                        CustomerGroup,
                        LastName,
                        FirstName,
                        CustomerNumber,
                        IdentityNr,
                        UserName,
                        Password,
                        Email,
                        Salutation,
                        Street,
                        City,
                        PostalCode,
                        Country,
                        strUser,
                        strPW}, this.ImportCustomerOperationCompleted, userState);
        }
        
        private void OnImportCustomerOperationCompleted(object arg) {
            if ((this.ImportCustomerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ImportCustomerCompleted(this, new ImportCustomerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/ExportBilling", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet ExportBilling(int ID_BillingExport, int TimeOut, string strUser, string strPW) {
            object[] results = this.Invoke("ExportBilling", new object[] {
                        ID_BillingExport,
                        TimeOut,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void ExportBillingAsync(int ID_BillingExport, int TimeOut, string strUser, string strPW) {
            this.ExportBillingAsync(ID_BillingExport, TimeOut, strUser, strPW, null);
        }
        
        public void ExportBillingAsync(int ID_BillingExport, int TimeOut, string strUser, string strPW, object userState) {
            if ((this.ExportBillingOperationCompleted == null)) {
                this.ExportBillingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExportBillingOperationCompleted);
            }
            this.InvokeAsync("ExportBilling", new object[] {
                        ID_BillingExport,
                        TimeOut,
                        strUser,
                        strPW}, this.ExportBillingOperationCompleted, userState);
        }
        
        private void OnExportBillingOperationCompleted(object arg) {
            if ((this.ExportBillingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ExportBillingCompleted(this, new ExportBillingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/BillingsToSend", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet BillingsToSend(string strUser, string strPW) {
            object[] results = this.Invoke("BillingsToSend", new object[] {
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void BillingsToSendAsync(string strUser, string strPW) {
            this.BillingsToSendAsync(strUser, strPW, null);
        }
        
        public void BillingsToSendAsync(string strUser, string strPW, object userState) {
            if ((this.BillingsToSendOperationCompleted == null)) {
                this.BillingsToSendOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBillingsToSendOperationCompleted);
            }
            this.InvokeAsync("BillingsToSend", new object[] {
                        strUser,
                        strPW}, this.BillingsToSendOperationCompleted, userState);
        }
        
        private void OnBillingsToSendOperationCompleted(object arg) {
            if ((this.BillingsToSendCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BillingsToSendCompleted(this, new BillingsToSendCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/MarkBillingSubscription", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool MarkBillingSubscription(int ID_BillingSubscription, string strUser, string strPW) {
            object[] results = this.Invoke("MarkBillingSubscription", new object[] {
                        ID_BillingSubscription,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void MarkBillingSubscriptionAsync(int ID_BillingSubscription, string strUser, string strPW) {
            this.MarkBillingSubscriptionAsync(ID_BillingSubscription, strUser, strPW, null);
        }
        
        public void MarkBillingSubscriptionAsync(int ID_BillingSubscription, string strUser, string strPW, object userState) {
            if ((this.MarkBillingSubscriptionOperationCompleted == null)) {
                this.MarkBillingSubscriptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMarkBillingSubscriptionOperationCompleted);
            }
            this.InvokeAsync("MarkBillingSubscription", new object[] {
                        ID_BillingSubscription,
                        strUser,
                        strPW}, this.MarkBillingSubscriptionOperationCompleted, userState);
        }
        
        private void OnMarkBillingSubscriptionOperationCompleted(object arg) {
            if ((this.MarkBillingSubscriptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MarkBillingSubscriptionCompleted(this, new MarkBillingSubscriptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/Version", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Version(string strUser, string strPW) {
            object[] results = this.Invoke("Version", new object[] {
                        strUser,
                        strPW});
            return ((int)(results[0]));
        }
        
        public void VersionAsync(string strUser, string strPW) {
            this.VersionAsync(strUser, strPW, null);
        }
        
        public void VersionAsync(string strUser, string strPW, object userState) {
            if ((this.VersionOperationCompleted == null)) {
                this.VersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVersionOperationCompleted);
            }
            this.InvokeAsync("Version", new object[] {
                        strUser,
                        strPW}, this.VersionOperationCompleted, userState);
        }
        
        private void OnVersionOperationCompleted(object arg) {
            if ((this.VersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VersionCompleted(this, new VersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/DataBaseSetup", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet DataBaseSetup(string strUser, string strPW) {
            object[] results = this.Invoke("DataBaseSetup", new object[] {
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void DataBaseSetupAsync(string strUser, string strPW) {
            this.DataBaseSetupAsync(strUser, strPW, null);
        }
        
        public void DataBaseSetupAsync(string strUser, string strPW, object userState) {
            if ((this.DataBaseSetupOperationCompleted == null)) {
                this.DataBaseSetupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDataBaseSetupOperationCompleted);
            }
            this.InvokeAsync("DataBaseSetup", new object[] {
                        strUser,
                        strPW}, this.DataBaseSetupOperationCompleted, userState);
        }
        
        private void OnDataBaseSetupOperationCompleted(object arg) {
            if ((this.DataBaseSetupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DataBaseSetupCompleted(this, new DataBaseSetupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/POSSetting", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet POSSetting(int LocationId, int PosNr, string PosKey, string strUser, string strPW) {
            object[] results = this.Invoke("POSSetting", new object[] {
                        LocationId,
                        PosNr,
                        PosKey,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void POSSettingAsync(int LocationId, int PosNr, string PosKey, string strUser, string strPW) {
            this.POSSettingAsync(LocationId, PosNr, PosKey, strUser, strPW, null);
        }
        
        public void POSSettingAsync(int LocationId, int PosNr, string PosKey, string strUser, string strPW, object userState) {
            if ((this.POSSettingOperationCompleted == null)) {
                this.POSSettingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPOSSettingOperationCompleted);
            }
            this.InvokeAsync("POSSetting", new object[] {
                        LocationId,
                        PosNr,
                        PosKey,
                        strUser,
                        strPW}, this.POSSettingOperationCompleted, userState);
        }
        
        private void OnPOSSettingOperationCompleted(object arg) {
            if ((this.POSSettingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.POSSettingCompleted(this, new POSSettingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/IsActive", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsActive(int LocationId, int PosNr, string PosKey, string strUser, string strPW) {
            object[] results = this.Invoke("IsActive", new object[] {
                        LocationId,
                        PosNr,
                        PosKey,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void IsActiveAsync(int LocationId, int PosNr, string PosKey, string strUser, string strPW) {
            this.IsActiveAsync(LocationId, PosNr, PosKey, strUser, strPW, null);
        }
        
        public void IsActiveAsync(int LocationId, int PosNr, string PosKey, string strUser, string strPW, object userState) {
            if ((this.IsActiveOperationCompleted == null)) {
                this.IsActiveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsActiveOperationCompleted);
            }
            this.InvokeAsync("IsActive", new object[] {
                        LocationId,
                        PosNr,
                        PosKey,
                        strUser,
                        strPW}, this.IsActiveOperationCompleted, userState);
        }
        
        private void OnIsActiveOperationCompleted(object arg) {
            if ((this.IsActiveCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsActiveCompleted(this, new IsActiveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/UpdateDone", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateDone(int LocationId, int PosNr, string PosKey, [System.Xml.Serialization.XmlElementAttribute("Version")] string Version1, string strUser, string strPW) {
            this.Invoke("UpdateDone", new object[] {
                        LocationId,
                        PosNr,
                        PosKey,
                        Version1,
                        strUser,
                        strPW});
        }
        
        public void UpdateDoneAsync(int LocationId, int PosNr, string PosKey, string Version1, string strUser, string strPW) {
            this.UpdateDoneAsync(LocationId, PosNr, PosKey, Version1, strUser, strPW, null);
        }
        
        public void UpdateDoneAsync(int LocationId, int PosNr, string PosKey, string Version1, string strUser, string strPW, object userState) {
            if ((this.UpdateDoneOperationCompleted == null)) {
                this.UpdateDoneOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateDoneOperationCompleted);
            }
            this.InvokeAsync("UpdateDone", new object[] {
                        LocationId,
                        PosNr,
                        PosKey,
                        Version1,
                        strUser,
                        strPW}, this.UpdateDoneOperationCompleted, userState);
        }
        
        private void OnUpdateDoneOperationCompleted(object arg) {
            if ((this.UpdateDoneCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateDoneCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/POSPrintSetting", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet POSPrintSetting(int LocationId, int PosNr, string PosKey, string strUser, string strPW) {
            object[] results = this.Invoke("POSPrintSetting", new object[] {
                        LocationId,
                        PosNr,
                        PosKey,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void POSPrintSettingAsync(int LocationId, int PosNr, string PosKey, string strUser, string strPW) {
            this.POSPrintSettingAsync(LocationId, PosNr, PosKey, strUser, strPW, null);
        }
        
        public void POSPrintSettingAsync(int LocationId, int PosNr, string PosKey, string strUser, string strPW, object userState) {
            if ((this.POSPrintSettingOperationCompleted == null)) {
                this.POSPrintSettingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPOSPrintSettingOperationCompleted);
            }
            this.InvokeAsync("POSPrintSetting", new object[] {
                        LocationId,
                        PosNr,
                        PosKey,
                        strUser,
                        strPW}, this.POSPrintSettingOperationCompleted, userState);
        }
        
        private void OnPOSPrintSettingOperationCompleted(object arg) {
            if ((this.POSPrintSettingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.POSPrintSettingCompleted(this, new POSPrintSettingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/InvoiceList", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet InvoiceList(int CustomerId, int PaymentCategoryId, System.DateTime StartDate, System.DateTime EndDate, int LocationId, int PosNr, string PosKey, string strUser, string strPW) {
            object[] results = this.Invoke("InvoiceList", new object[] {
                        CustomerId,
                        PaymentCategoryId,
                        StartDate,
                        EndDate,
                        LocationId,
                        PosNr,
                        PosKey,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void InvoiceListAsync(int CustomerId, int PaymentCategoryId, System.DateTime StartDate, System.DateTime EndDate, int LocationId, int PosNr, string PosKey, string strUser, string strPW) {
            this.InvoiceListAsync(CustomerId, PaymentCategoryId, StartDate, EndDate, LocationId, PosNr, PosKey, strUser, strPW, null);
        }
        
        public void InvoiceListAsync(int CustomerId, int PaymentCategoryId, System.DateTime StartDate, System.DateTime EndDate, int LocationId, int PosNr, string PosKey, string strUser, string strPW, object userState) {
            if ((this.InvoiceListOperationCompleted == null)) {
                this.InvoiceListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInvoiceListOperationCompleted);
            }
            this.InvokeAsync("InvoiceList", new object[] {
                        CustomerId,
                        PaymentCategoryId,
                        StartDate,
                        EndDate,
                        LocationId,
                        PosNr,
                        PosKey,
                        strUser,
                        strPW}, this.InvoiceListOperationCompleted, userState);
        }
        
        private void OnInvoiceListOperationCompleted(object arg) {
            if ((this.InvoiceListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InvoiceListCompleted(this, new InvoiceListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/Preorder", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet Preorder(int Location, string strUser, string strPW) {
            object[] results = this.Invoke("Preorder", new object[] {
                        Location,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void PreorderAsync(int Location, string strUser, string strPW) {
            this.PreorderAsync(Location, strUser, strPW, null);
        }
        
        public void PreorderAsync(int Location, string strUser, string strPW, object userState) {
            if ((this.PreorderOperationCompleted == null)) {
                this.PreorderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPreorderOperationCompleted);
            }
            this.InvokeAsync("Preorder", new object[] {
                        Location,
                        strUser,
                        strPW}, this.PreorderOperationCompleted, userState);
        }
        
        private void OnPreorderOperationCompleted(object arg) {
            if ((this.PreorderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PreorderCompleted(this, new PreorderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/PreorderPerson", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet PreorderPerson(int Location, string IdentityNr, string strUser, string strPW) {
            object[] results = this.Invoke("PreorderPerson", new object[] {
                        Location,
                        IdentityNr,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void PreorderPersonAsync(int Location, string IdentityNr, string strUser, string strPW) {
            this.PreorderPersonAsync(Location, IdentityNr, strUser, strPW, null);
        }
        
        public void PreorderPersonAsync(int Location, string IdentityNr, string strUser, string strPW, object userState) {
            if ((this.PreorderPersonOperationCompleted == null)) {
                this.PreorderPersonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPreorderPersonOperationCompleted);
            }
            this.InvokeAsync("PreorderPerson", new object[] {
                        Location,
                        IdentityNr,
                        strUser,
                        strPW}, this.PreorderPersonOperationCompleted, userState);
        }
        
        private void OnPreorderPersonOperationCompleted(object arg) {
            if ((this.PreorderPersonCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PreorderPersonCompleted(this, new PreorderPersonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/picked", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool picked(int Location, int intPerson, string strUser, string strPW) {
            object[] results = this.Invoke("picked", new object[] {
                        Location,
                        intPerson,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void pickedAsync(int Location, int intPerson, string strUser, string strPW) {
            this.pickedAsync(Location, intPerson, strUser, strPW, null);
        }
        
        public void pickedAsync(int Location, int intPerson, string strUser, string strPW, object userState) {
            if ((this.pickedOperationCompleted == null)) {
                this.pickedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnpickedOperationCompleted);
            }
            this.InvokeAsync("picked", new object[] {
                        Location,
                        intPerson,
                        strUser,
                        strPW}, this.pickedOperationCompleted, userState);
        }
        
        private void OnpickedOperationCompleted(object arg) {
            if ((this.pickedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.pickedCompleted(this, new pickedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/pickedtime", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool pickedtime(int Location, int intPerson, [System.Xml.Serialization.XmlElementAttribute("pickedtime")] System.DateTime pickedtime1, string strUser, string strPW) {
            object[] results = this.Invoke("pickedtime", new object[] {
                        Location,
                        intPerson,
                        pickedtime1,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void pickedtimeAsync(int Location, int intPerson, System.DateTime pickedtime1, string strUser, string strPW) {
            this.pickedtimeAsync(Location, intPerson, pickedtime1, strUser, strPW, null);
        }
        
        public void pickedtimeAsync(int Location, int intPerson, System.DateTime pickedtime1, string strUser, string strPW, object userState) {
            if ((this.pickedtimeOperationCompleted == null)) {
                this.pickedtimeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnpickedtimeOperationCompleted);
            }
            this.InvokeAsync("pickedtime", new object[] {
                        Location,
                        intPerson,
                        pickedtime1,
                        strUser,
                        strPW}, this.pickedtimeOperationCompleted, userState);
        }
        
        private void OnpickedtimeOperationCompleted(object arg) {
            if ((this.pickedtimeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.pickedtimeCompleted(this, new pickedtimeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/OrderLocations", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet OrderLocations(string UserName, string PassWord) {
            object[] results = this.Invoke("OrderLocations", new object[] {
                        UserName,
                        PassWord});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void OrderLocationsAsync(string UserName, string PassWord) {
            this.OrderLocationsAsync(UserName, PassWord, null);
        }
        
        public void OrderLocationsAsync(string UserName, string PassWord, object userState) {
            if ((this.OrderLocationsOperationCompleted == null)) {
                this.OrderLocationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnOrderLocationsOperationCompleted);
            }
            this.InvokeAsync("OrderLocations", new object[] {
                        UserName,
                        PassWord}, this.OrderLocationsOperationCompleted, userState);
        }
        
        private void OnOrderLocationsOperationCompleted(object arg) {
            if ((this.OrderLocationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.OrderLocationsCompleted(this, new OrderLocationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/AllEmployeeOrders", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet AllEmployeeOrders(string UserName, string PassWord) {
            object[] results = this.Invoke("AllEmployeeOrders", new object[] {
                        UserName,
                        PassWord});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void AllEmployeeOrdersAsync(string UserName, string PassWord) {
            this.AllEmployeeOrdersAsync(UserName, PassWord, null);
        }
        
        public void AllEmployeeOrdersAsync(string UserName, string PassWord, object userState) {
            if ((this.AllEmployeeOrdersOperationCompleted == null)) {
                this.AllEmployeeOrdersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAllEmployeeOrdersOperationCompleted);
            }
            this.InvokeAsync("AllEmployeeOrders", new object[] {
                        UserName,
                        PassWord}, this.AllEmployeeOrdersOperationCompleted, userState);
        }
        
        private void OnAllEmployeeOrdersOperationCompleted(object arg) {
            if ((this.AllEmployeeOrdersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AllEmployeeOrdersCompleted(this, new AllEmployeeOrdersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/AllProductOrders", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet AllProductOrders(string UserName, string PassWord) {
            object[] results = this.Invoke("AllProductOrders", new object[] {
                        UserName,
                        PassWord});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void AllProductOrdersAsync(string UserName, string PassWord) {
            this.AllProductOrdersAsync(UserName, PassWord, null);
        }
        
        public void AllProductOrdersAsync(string UserName, string PassWord, object userState) {
            if ((this.AllProductOrdersOperationCompleted == null)) {
                this.AllProductOrdersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAllProductOrdersOperationCompleted);
            }
            this.InvokeAsync("AllProductOrders", new object[] {
                        UserName,
                        PassWord}, this.AllProductOrdersOperationCompleted, userState);
        }
        
        private void OnAllProductOrdersOperationCompleted(object arg) {
            if ((this.AllProductOrdersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AllProductOrdersCompleted(this, new AllProductOrdersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/AllProductsOnStock", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet AllProductsOnStock(string UserName, string PassWord) {
            object[] results = this.Invoke("AllProductsOnStock", new object[] {
                        UserName,
                        PassWord});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void AllProductsOnStockAsync(string UserName, string PassWord) {
            this.AllProductsOnStockAsync(UserName, PassWord, null);
        }
        
        public void AllProductsOnStockAsync(string UserName, string PassWord, object userState) {
            if ((this.AllProductsOnStockOperationCompleted == null)) {
                this.AllProductsOnStockOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAllProductsOnStockOperationCompleted);
            }
            this.InvokeAsync("AllProductsOnStock", new object[] {
                        UserName,
                        PassWord}, this.AllProductsOnStockOperationCompleted, userState);
        }
        
        private void OnAllProductsOnStockOperationCompleted(object arg) {
            if ((this.AllProductsOnStockCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AllProductsOnStockCompleted(this, new AllProductsOnStockCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/Rotation", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet Rotation(int Location, string UserName, string PassWord) {
            object[] results = this.Invoke("Rotation", new object[] {
                        Location,
                        UserName,
                        PassWord});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void RotationAsync(int Location, string UserName, string PassWord) {
            this.RotationAsync(Location, UserName, PassWord, null);
        }
        
        public void RotationAsync(int Location, string UserName, string PassWord, object userState) {
            if ((this.RotationOperationCompleted == null)) {
                this.RotationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRotationOperationCompleted);
            }
            this.InvokeAsync("Rotation", new object[] {
                        Location,
                        UserName,
                        PassWord}, this.RotationOperationCompleted, userState);
        }
        
        private void OnRotationOperationCompleted(object arg) {
            if ((this.RotationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RotationCompleted(this, new RotationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/Availability", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Availability(string UserName, string PassWord) {
            object[] results = this.Invoke("Availability", new object[] {
                        UserName,
                        PassWord});
            return ((int)(results[0]));
        }
        
        public void AvailabilityAsync(string UserName, string PassWord) {
            this.AvailabilityAsync(UserName, PassWord, null);
        }
        
        public void AvailabilityAsync(string UserName, string PassWord, object userState) {
            if ((this.AvailabilityOperationCompleted == null)) {
                this.AvailabilityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAvailabilityOperationCompleted);
            }
            this.InvokeAsync("Availability", new object[] {
                        UserName,
                        PassWord}, this.AvailabilityOperationCompleted, userState);
        }
        
        private void OnAvailabilityOperationCompleted(object arg) {
            if ((this.AvailabilityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AvailabilityCompleted(this, new AvailabilityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/GetVendingMachinePos", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetVendingMachinePos(int Location, string strUser, string strPW) {
            object[] results = this.Invoke("GetVendingMachinePos", new object[] {
                        Location,
                        strUser,
                        strPW});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetVendingMachinePosAsync(int Location, string strUser, string strPW) {
            this.GetVendingMachinePosAsync(Location, strUser, strPW, null);
        }
        
        public void GetVendingMachinePosAsync(int Location, string strUser, string strPW, object userState) {
            if ((this.GetVendingMachinePosOperationCompleted == null)) {
                this.GetVendingMachinePosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetVendingMachinePosOperationCompleted);
            }
            this.InvokeAsync("GetVendingMachinePos", new object[] {
                        Location,
                        strUser,
                        strPW}, this.GetVendingMachinePosOperationCompleted, userState);
        }
        
        private void OnGetVendingMachinePosOperationCompleted(object arg) {
            if ((this.GetVendingMachinePosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetVendingMachinePosCompleted(this, new GetVendingMachinePosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SendVendingMachineData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendVendingMachineData([System.Xml.Serialization.XmlElementAttribute("Version")] string Version1, int Location, string FileName, string ImportLine, string Delimiter, int LineNumber, string strUser, string strPW) {
            object[] results = this.Invoke("SendVendingMachineData", new object[] {
                        Version1,
                        Location,
                        FileName,
                        ImportLine,
                        Delimiter,
                        LineNumber,
                        strUser,
                        strPW});
            return ((int)(results[0]));
        }
        
        public void SendVendingMachineDataAsync(string Version1, int Location, string FileName, string ImportLine, string Delimiter, int LineNumber, string strUser, string strPW) {
            this.SendVendingMachineDataAsync(Version1, Location, FileName, ImportLine, Delimiter, LineNumber, strUser, strPW, null);
        }
        
        public void SendVendingMachineDataAsync(string Version1, int Location, string FileName, string ImportLine, string Delimiter, int LineNumber, string strUser, string strPW, object userState) {
            if ((this.SendVendingMachineDataOperationCompleted == null)) {
                this.SendVendingMachineDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendVendingMachineDataOperationCompleted);
            }
            this.InvokeAsync("SendVendingMachineData", new object[] {
                        Version1,
                        Location,
                        FileName,
                        ImportLine,
                        Delimiter,
                        LineNumber,
                        strUser,
                        strPW}, this.SendVendingMachineDataOperationCompleted, userState);
        }
        
        private void OnSendVendingMachineDataOperationCompleted(object arg) {
            if ((this.SendVendingMachineDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendVendingMachineDataCompleted(this, new SendVendingMachineDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/UploadRKSVJson", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UploadRKSVJson(int Location, string FileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] Content, string strUser, string strPW) {
            object[] results = this.Invoke("UploadRKSVJson", new object[] {
                        Location,
                        FileName,
                        Content,
                        strUser,
                        strPW});
            return ((bool)(results[0]));
        }
        
        public void UploadRKSVJsonAsync(int Location, string FileName, byte[] Content, string strUser, string strPW) {
            this.UploadRKSVJsonAsync(Location, FileName, Content, strUser, strPW, null);
        }
        
        public void UploadRKSVJsonAsync(int Location, string FileName, byte[] Content, string strUser, string strPW, object userState) {
            if ((this.UploadRKSVJsonOperationCompleted == null)) {
                this.UploadRKSVJsonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadRKSVJsonOperationCompleted);
            }
            this.InvokeAsync("UploadRKSVJson", new object[] {
                        Location,
                        FileName,
                        Content,
                        strUser,
                        strPW}, this.UploadRKSVJsonOperationCompleted, userState);
        }
        
        private void OnUploadRKSVJsonOperationCompleted(object arg) {
            if ((this.UploadRKSVJsonCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UploadRKSVJsonCompleted(this, new UploadRKSVJsonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/TourData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet TourData(int Location, int POSNr, string POSKey, System.DateTime DeliveryDate, string User, string Password) {
            object[] results = this.Invoke("TourData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DeliveryDate,
                        User,
                        Password});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void TourDataAsync(int Location, int POSNr, string POSKey, System.DateTime DeliveryDate, string User, string Password) {
            this.TourDataAsync(Location, POSNr, POSKey, DeliveryDate, User, Password, null);
        }
        
        public void TourDataAsync(int Location, int POSNr, string POSKey, System.DateTime DeliveryDate, string User, string Password, object userState) {
            if ((this.TourDataOperationCompleted == null)) {
                this.TourDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTourDataOperationCompleted);
            }
            this.InvokeAsync("TourData", new object[] {
                        Location,
                        POSNr,
                        POSKey,
                        DeliveryDate,
                        User,
                        Password}, this.TourDataOperationCompleted, userState);
        }
        
        private void OnTourDataOperationCompleted(object arg) {
            if ((this.TourDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TourDataCompleted(this, new TourDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/SetTourState", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetTourState(int Location, int TourId, int TourState, int POSNr, string POSKey, System.DateTime DeliveryDate, string User, string Password) {
            this.Invoke("SetTourState", new object[] {
                        Location,
                        TourId,
                        TourState,
                        POSNr,
                        POSKey,
                        DeliveryDate,
                        User,
                        Password});
        }
        
        public void SetTourStateAsync(int Location, int TourId, int TourState, int POSNr, string POSKey, System.DateTime DeliveryDate, string User, string Password) {
            this.SetTourStateAsync(Location, TourId, TourState, POSNr, POSKey, DeliveryDate, User, Password, null);
        }
        
        public void SetTourStateAsync(int Location, int TourId, int TourState, int POSNr, string POSKey, System.DateTime DeliveryDate, string User, string Password, object userState) {
            if ((this.SetTourStateOperationCompleted == null)) {
                this.SetTourStateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetTourStateOperationCompleted);
            }
            this.InvokeAsync("SetTourState", new object[] {
                        Location,
                        TourId,
                        TourState,
                        POSNr,
                        POSKey,
                        DeliveryDate,
                        User,
                        Password}, this.SetTourStateOperationCompleted, userState);
        }
        
        private void OnSetTourStateOperationCompleted(object arg) {
            if ((this.SetTourStateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetTourStateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/CreateVoucher", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateVoucher(int Location, long InvoiceId, decimal VoucherValue, string POSKey, string PosIdentifier, string User, string Password) {
            object[] results = this.Invoke("CreateVoucher", new object[] {
                        Location,
                        InvoiceId,
                        VoucherValue,
                        POSKey,
                        PosIdentifier,
                        User,
                        Password});
            return ((string)(results[0]));
        }
        
        public void CreateVoucherAsync(int Location, long InvoiceId, decimal VoucherValue, string POSKey, string PosIdentifier, string User, string Password) {
            this.CreateVoucherAsync(Location, InvoiceId, VoucherValue, POSKey, PosIdentifier, User, Password, null);
        }
        
        public void CreateVoucherAsync(int Location, long InvoiceId, decimal VoucherValue, string POSKey, string PosIdentifier, string User, string Password, object userState) {
            if ((this.CreateVoucherOperationCompleted == null)) {
                this.CreateVoucherOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateVoucherOperationCompleted);
            }
            this.InvokeAsync("CreateVoucher", new object[] {
                        Location,
                        InvoiceId,
                        VoucherValue,
                        POSKey,
                        PosIdentifier,
                        User,
                        Password}, this.CreateVoucherOperationCompleted, userState);
        }
        
        private void OnCreateVoucherOperationCompleted(object arg) {
            if ((this.CreateVoucherCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateVoucherCompleted(this, new CreateVoucherCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/GetVoucherValue", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal GetVoucherValue(int Location, string VoucherCode, string POSKey, string PosIdentifier, string User, string Password) {
            object[] results = this.Invoke("GetVoucherValue", new object[] {
                        Location,
                        VoucherCode,
                        POSKey,
                        PosIdentifier,
                        User,
                        Password});
            return ((decimal)(results[0]));
        }
        
        public void GetVoucherValueAsync(int Location, string VoucherCode, string POSKey, string PosIdentifier, string User, string Password) {
            this.GetVoucherValueAsync(Location, VoucherCode, POSKey, PosIdentifier, User, Password, null);
        }
        
        public void GetVoucherValueAsync(int Location, string VoucherCode, string POSKey, string PosIdentifier, string User, string Password, object userState) {
            if ((this.GetVoucherValueOperationCompleted == null)) {
                this.GetVoucherValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetVoucherValueOperationCompleted);
            }
            this.InvokeAsync("GetVoucherValue", new object[] {
                        Location,
                        VoucherCode,
                        POSKey,
                        PosIdentifier,
                        User,
                        Password}, this.GetVoucherValueOperationCompleted, userState);
        }
        
        private void OnGetVoucherValueOperationCompleted(object arg) {
            if ((this.GetVoucherValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetVoucherValueCompleted(this, new GetVoucherValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/DecreaseVoucher", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal DecreaseVoucher(int Location, string VoucherCode, long InvoiceId, decimal DecreaseValue, string POSKey, string PosIdentifier, string User, string Password) {
            object[] results = this.Invoke("DecreaseVoucher", new object[] {
                        Location,
                        VoucherCode,
                        InvoiceId,
                        DecreaseValue,
                        POSKey,
                        PosIdentifier,
                        User,
                        Password});
            return ((decimal)(results[0]));
        }
        
        public void DecreaseVoucherAsync(int Location, string VoucherCode, long InvoiceId, decimal DecreaseValue, string POSKey, string PosIdentifier, string User, string Password) {
            this.DecreaseVoucherAsync(Location, VoucherCode, InvoiceId, DecreaseValue, POSKey, PosIdentifier, User, Password, null);
        }
        
        public void DecreaseVoucherAsync(int Location, string VoucherCode, long InvoiceId, decimal DecreaseValue, string POSKey, string PosIdentifier, string User, string Password, object userState) {
            if ((this.DecreaseVoucherOperationCompleted == null)) {
                this.DecreaseVoucherOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDecreaseVoucherOperationCompleted);
            }
            this.InvokeAsync("DecreaseVoucher", new object[] {
                        Location,
                        VoucherCode,
                        InvoiceId,
                        DecreaseValue,
                        POSKey,
                        PosIdentifier,
                        User,
                        Password}, this.DecreaseVoucherOperationCompleted, userState);
        }
        
        private void OnDecreaseVoucherOperationCompleted(object arg) {
            if ((this.DecreaseVoucherCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DecreaseVoucherCompleted(this, new DecreaseVoucherCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/GetCustomerBalance", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetCustomerBalance(int Location, int CustomerId, string POSKey, string PosIdentifier, string User, string Password) {
            object[] results = this.Invoke("GetCustomerBalance", new object[] {
                        Location,
                        CustomerId,
                        POSKey,
                        PosIdentifier,
                        User,
                        Password});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetCustomerBalanceAsync(int Location, int CustomerId, string POSKey, string PosIdentifier, string User, string Password) {
            this.GetCustomerBalanceAsync(Location, CustomerId, POSKey, PosIdentifier, User, Password, null);
        }
        
        public void GetCustomerBalanceAsync(int Location, int CustomerId, string POSKey, string PosIdentifier, string User, string Password, object userState) {
            if ((this.GetCustomerBalanceOperationCompleted == null)) {
                this.GetCustomerBalanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCustomerBalanceOperationCompleted);
            }
            this.InvokeAsync("GetCustomerBalance", new object[] {
                        Location,
                        CustomerId,
                        POSKey,
                        PosIdentifier,
                        User,
                        Password}, this.GetCustomerBalanceOperationCompleted, userState);
        }
        
        private void OnGetCustomerBalanceOperationCompleted(object arg) {
            if ((this.GetCustomerBalanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCustomerBalanceCompleted(this, new GetCustomerBalanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/GetCashBookBalance", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal GetCashBookBalance(int Location, System.DateTime KeyDate, string UserName, int PaymentCategory, int PosNr, string POSKey, string User, string Password) {
            object[] results = this.Invoke("GetCashBookBalance", new object[] {
                        Location,
                        KeyDate,
                        UserName,
                        PaymentCategory,
                        PosNr,
                        POSKey,
                        User,
                        Password});
            return ((decimal)(results[0]));
        }
        
        public void GetCashBookBalanceAsync(int Location, System.DateTime KeyDate, string UserName, int PaymentCategory, int PosNr, string POSKey, string User, string Password) {
            this.GetCashBookBalanceAsync(Location, KeyDate, UserName, PaymentCategory, PosNr, POSKey, User, Password, null);
        }
        
        public void GetCashBookBalanceAsync(int Location, System.DateTime KeyDate, string UserName, int PaymentCategory, int PosNr, string POSKey, string User, string Password, object userState) {
            if ((this.GetCashBookBalanceOperationCompleted == null)) {
                this.GetCashBookBalanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCashBookBalanceOperationCompleted);
            }
            this.InvokeAsync("GetCashBookBalance", new object[] {
                        Location,
                        KeyDate,
                        UserName,
                        PaymentCategory,
                        PosNr,
                        POSKey,
                        User,
                        Password}, this.GetCashBookBalanceOperationCompleted, userState);
        }
        
        private void OnGetCashBookBalanceOperationCompleted(object arg) {
            if ((this.GetCashBookBalanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCashBookBalanceCompleted(this, new GetCashBookBalanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/GetCashBookLastRecordDate", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.DateTime GetCashBookLastRecordDate(int Location, int PosNr, string POSKey, string User, string Password) {
            object[] results = this.Invoke("GetCashBookLastRecordDate", new object[] {
                        Location,
                        PosNr,
                        POSKey,
                        User,
                        Password});
            return ((System.DateTime)(results[0]));
        }
        
        public void GetCashBookLastRecordDateAsync(int Location, int PosNr, string POSKey, string User, string Password) {
            this.GetCashBookLastRecordDateAsync(Location, PosNr, POSKey, User, Password, null);
        }
        
        public void GetCashBookLastRecordDateAsync(int Location, int PosNr, string POSKey, string User, string Password, object userState) {
            if ((this.GetCashBookLastRecordDateOperationCompleted == null)) {
                this.GetCashBookLastRecordDateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCashBookLastRecordDateOperationCompleted);
            }
            this.InvokeAsync("GetCashBookLastRecordDate", new object[] {
                        Location,
                        PosNr,
                        POSKey,
                        User,
                        Password}, this.GetCashBookLastRecordDateOperationCompleted, userState);
        }
        
        private void OnGetCashBookLastRecordDateOperationCompleted(object arg) {
            if ((this.GetCashBookLastRecordDateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCashBookLastRecordDateCompleted(this, new GetCashBookLastRecordDateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/GetCashBookData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetCashBookData(int Location, System.DateTime StartDate, System.DateTime EndDate, string UserName, int PaymentCategory, int PosNr, string POSKey, string User, string Password) {
            object[] results = this.Invoke("GetCashBookData", new object[] {
                        Location,
                        StartDate,
                        EndDate,
                        UserName,
                        PaymentCategory,
                        PosNr,
                        POSKey,
                        User,
                        Password});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetCashBookDataAsync(int Location, System.DateTime StartDate, System.DateTime EndDate, string UserName, int PaymentCategory, int PosNr, string POSKey, string User, string Password) {
            this.GetCashBookDataAsync(Location, StartDate, EndDate, UserName, PaymentCategory, PosNr, POSKey, User, Password, null);
        }
        
        public void GetCashBookDataAsync(int Location, System.DateTime StartDate, System.DateTime EndDate, string UserName, int PaymentCategory, int PosNr, string POSKey, string User, string Password, object userState) {
            if ((this.GetCashBookDataOperationCompleted == null)) {
                this.GetCashBookDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCashBookDataOperationCompleted);
            }
            this.InvokeAsync("GetCashBookData", new object[] {
                        Location,
                        StartDate,
                        EndDate,
                        UserName,
                        PaymentCategory,
                        PosNr,
                        POSKey,
                        User,
                        Password}, this.GetCashBookDataOperationCompleted, userState);
        }
        
        private void OnGetCashBookDataOperationCompleted(object arg) {
            if ((this.GetCashBookDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCashBookDataCompleted(this, new GetCashBookDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dataexchange.example/UpdateCashBookData", RequestNamespace="http://dataexchange.example/", ResponseNamespace="http://dataexchange.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateCashBookData(int Id, int Location, System.DateTime RecordDate, string RecordDesc, decimal Amount, decimal Tax, int PaymentCategory, string UserName, bool CalcDayDiff, int PosNr, string POSKey, string User, string Password) {
            object[] results = this.Invoke("UpdateCashBookData", new object[] {
                        Id,
                        Location,
                        RecordDate,
                        RecordDesc,
                        Amount,
                        Tax,
                        PaymentCategory,
                        UserName,
                        CalcDayDiff,
                        PosNr,
                        POSKey,
                        User,
                        Password});
            return ((int)(results[0]));
        }
        
        public void UpdateCashBookDataAsync(int Id, int Location, System.DateTime RecordDate, string RecordDesc, decimal Amount, decimal Tax, int PaymentCategory, string UserName, bool CalcDayDiff, int PosNr, string POSKey, string User, string Password) {
            this.UpdateCashBookDataAsync(Id, Location, RecordDate, RecordDesc, Amount, Tax, PaymentCategory, UserName, CalcDayDiff, PosNr, POSKey, User, Password, null);
        }
        
        public void UpdateCashBookDataAsync(int Id, int Location, System.DateTime RecordDate, string RecordDesc, decimal Amount, decimal Tax, int PaymentCategory, string UserName, bool CalcDayDiff, int PosNr, string POSKey, string User, string Password, object userState) {
            if ((this.UpdateCashBookDataOperationCompleted == null)) {
                this.UpdateCashBookDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateCashBookDataOperationCompleted);
            }
            this.InvokeAsync("UpdateCashBookData", new object[] {
                        Id,
                        Location,
                        RecordDate,
                        RecordDesc,
                        Amount,
                        Tax,
                        PaymentCategory,
                        UserName,
                        CalcDayDiff,
                        PosNr,
                        POSKey,
                        User,
                        Password}, this.UpdateCashBookDataOperationCompleted, userState);
        }
        
        private void OnUpdateCashBookDataOperationCompleted(object arg) {
            if ((this.UpdateCashBookDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateCashBookDataCompleted(this, new UpdateCashBookDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
