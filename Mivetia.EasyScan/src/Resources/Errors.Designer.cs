namespace Mivetia.EasyScan.Resources {
    /// <summary>
    ///   Klasa zasobu silnie określonego typu do wyszukiwania zlokalizowanych ciągów itd.
    /// </summary>
    // Ta klasa została wygenerowana automatycznie za pomocą klasy StronglyTypedResourceBuilder
    // narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć składową, edytuj plik ResX, a następnie ponownie uruchom narzędzie ResGen
    // z opcją /str lub ponownie utwórz projekt programu VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Errors {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Errors() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie elementu ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivetia.EasyScan.Resources.Errors", typeof(Errors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobu za pomocą tej klasy zasobu silnie określonego typu.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Accepted voucher cannot be null or empty..
        /// </summary>
        public static string AddContractAcceptedVoucherNullOrEmpty {
            get {
                return ResourceManager.GetString("AddContractAcceptedVoucherNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Contract ID cannot be null or empty..
        /// </summary>
        public static string AddContractIdNullOrEmpty {
            get {
                return ResourceManager.GetString("AddContractIdNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Cannot add an empty Contract.
        /// </summary>
        public static string AddEmptyContract {
            get {
                return ResourceManager.GetString("AddEmptyContract", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Cannot add an existing contract.
        /// </summary>
        public static string AddExistingContract {
            get {
                return ResourceManager.GetString("AddExistingContract", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do A contract with the same voucher product has already been defined..
        /// </summary>
        public static string AddExistingProductType {
            get {
                return ResourceManager.GetString("AddExistingProductType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Error getting vouchers from Dll..
        /// </summary>
        public static string AddVoucherDllError {
            get {
                return ResourceManager.GetString("AddVoucherDllError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Cannot add a null voucher.
        /// </summary>
        public static string AddVoucherNull {
            get {
                return ResourceManager.GetString("AddVoucherNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do File path cannot be null or empty.
        /// </summary>
        public static string AddVouchersFilePathNullOrEmpty {
            get {
                return ResourceManager.GetString("AddVouchersFilePathNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The voucher product of this contract cannot be fetch from the master voucher list..
        /// </summary>
        public static string AddWrongProductType {
            get {
                return ResourceManager.GetString("AddWrongProductType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Error when trying to clear previous jobs..
        /// </summary>
        public static string ClearOldJobsError {
            get {
                return ResourceManager.GetString("ClearOldJobsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The jobs of the day were not closed..
        /// </summary>
        public static string CloseJobError {
            get {
                return ResourceManager.GetString("CloseJobError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do There is already one job for this date in the current users settings..
        /// </summary>
        public static string CloseJobExists {
            get {
                return ResourceManager.GetString("CloseJobExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Company name cannot be null or empty..
        /// </summary>
        public static string CompanyNameNullOrEmpty {
            get {
                return ResourceManager.GetString("CompanyNameNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The entity of type {0} is null..
        /// </summary>
        public static string EntityCantBeNull {
            get {
                return ResourceManager.GetString("EntityCantBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The entity id of type {0} cannot be null..
        /// </summary>
        public static string EntityIdCantBeNullOrEmpty {
            get {
                return ResourceManager.GetString("EntityIdCantBeNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Job line string is not at the following format: {0};{1};{2};{3} .
        /// </summary>
        public static string IncorrectJobLineFormat {
            get {
                return ResourceManager.GetString("IncorrectJobLineFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Entity not valid to save..
        /// </summary>
        public static string InvalidEntitySave {
            get {
                return ResourceManager.GetString("InvalidEntitySave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Job file name cannot be null or empty..
        /// </summary>
        public static string JobFileNameCantBeNullOrEmpty {
            get {
                return ResourceManager.GetString("JobFileNameCantBeNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The job line&apos;s date cannot be greater than the Date the program started..
        /// </summary>
        public static string JobLineDateGreaterThanNow {
            get {
                return ResourceManager.GetString("JobLineDateGreaterThanNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The JobLine cannot be null..
        /// </summary>
        public static string JobLineIsNull {
            get {
                return ResourceManager.GetString("JobLineIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Job path cannot be null or empty..
        /// </summary>
        public static string JobPathIsNullOrEmpty {
            get {
                return ResourceManager.GetString("JobPathIsNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The user {0} don&apos;t exists..
        /// </summary>
        public static string JobUnknowUser {
            get {
                return ResourceManager.GetString("JobUnknowUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The job line user was null or invalid..
        /// </summary>
        public static string JobUserIsNullOrInvalid {
            get {
                return ResourceManager.GetString("JobUserIsNullOrInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do There was a problem loading up this company settings..
        /// </summary>
        public static string LoadCompanyError {
            get {
                return ResourceManager.GetString("LoadCompanyError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Problems loading the job file, possibly corrupt..
        /// </summary>
        public static string LoadJobError {
            get {
                return ResourceManager.GetString("LoadJobError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do There was a problem loading up this the master voucher list..
        /// </summary>
        public static string LoadMasterVouchersError {
            get {
                return ResourceManager.GetString("LoadMasterVouchersError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The repository of type {0} is null..
        /// </summary>
        public static string RepositoryCantBeNull {
            get {
                return ResourceManager.GetString("RepositoryCantBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do There was a problem trying to save the settings, please, try agaim..
        /// </summary>
        public static string SaveCompanyError {
            get {
                return ResourceManager.GetString("SaveCompanyError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Problems saving the job file..
        /// </summary>
        public static string SaveJobError {
            get {
                return ResourceManager.GetString("SaveJobError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Text cannot contain semi-colons..
        /// </summary>
        public static string SemiColonInsideText {
            get {
                return ResourceManager.GetString("SemiColonInsideText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Usernames cannot be bar code numbers..
        /// </summary>
        public static string UserNameAsBarcode {
            get {
                return ResourceManager.GetString("UserNameAsBarcode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Username cannot be null or empty..
        /// </summary>
        public static string UserNameNullOrEmpty {
            get {
                return ResourceManager.GetString("UserNameNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do Usernames cannot contain &quot;;&quot; characters..
        /// </summary>
        public static string UserNameWithSemiColon {
            get {
                return ResourceManager.GetString("UserNameWithSemiColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The voucher from the job doesn&apos;t contain a date..
        /// </summary>
        public static string VoucherDateRequired {
            get {
                return ResourceManager.GetString("VoucherDateRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Szuka zlokalizowanego ciągu podobnego do The voucher from the job does contain an id (serial no.)..
        /// </summary>
        public static string VoucherIdCantBeNullOrEmpty {
            get {
                return ResourceManager.GetString("VoucherIdCantBeNullOrEmpty", resourceCulture);
            }
        }
    }
}
