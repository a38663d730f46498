namespace WiFiCO2Sensor.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources_ja_JP {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources_ja_JP() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WiFiCO2Sensor.Resources.AppResources.ja-JP", typeof(AppResources_ja_JP).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string STR_OK {
            get {
                return ResourceManager.GetString("STR_OK", resourceCulture);
            }
        }
        
        internal static string STR_CANCEL {
            get {
                return ResourceManager.GetString("STR_CANCEL", resourceCulture);
            }
        }
        
        internal static string STR_CONFRIRMATION {
            get {
                return ResourceManager.GetString("STR_CONFRIRMATION", resourceCulture);
            }
        }

        internal static string STR_VERSION {
            get {
                return ResourceManager.GetString("STR_VERSION", resourceCulture);
            }
        }

        internal static string STR_SENSOR {
            get {
                return ResourceManager.GetString("STR_SENSOR", resourceCulture);
            }
        }
        
        internal static string STR_LOGIN {
            get {
                return ResourceManager.GetString("STR_LOGIN", resourceCulture);
            }
        }
        
        internal static string STR_MAILADDRESS {
            get {
                return ResourceManager.GetString("STR_MAILADDRESS", resourceCulture);
            }
        }
        
        internal static string STR_PASSWORD {
            get {
                return ResourceManager.GetString("STR_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STR_MACADDRESS {
            get {
                return ResourceManager.GetString("STR_MACADDRESS", resourceCulture);
            }
        }
        
        internal static string STR_IPADDRESS {
            get {
                return ResourceManager.GetString("STR_IPADDRESS", resourceCulture);
            }
        }
        
        internal static string STR_SAVE_MAIL_PASSWORD {
            get {
                return ResourceManager.GetString("STR_SAVE_MAIL_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STR_FORGOT_PASSWORD {
            get {
                return ResourceManager.GetString("STR_FORGOT_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STR_CREATE_ACCOUNT {
            get {
                return ResourceManager.GetString("STR_CREATE_ACCOUNT", resourceCulture);
            }
        }

        internal static string STR_NEED_LOGIN_TO_USE {
            get {
                return ResourceManager.GetString("STR_NEED_LOGIN_TO_USE", resourceCulture);
            }
        }

        internal static string STR_MAIL_NOT_INPUT {
            get {
                return ResourceManager.GetString("STR_MAIL_NOT_INPUT", resourceCulture);
            }
        }
        
        internal static string STR_PASSWORD_REQUIREMENT {
            get {
                return ResourceManager.GetString("STR_PASSWORD_REQUIREMENT", resourceCulture);
            }
        }
        
        internal static string STR_PASSWORD_ERROR {
            get {
                return ResourceManager.GetString("STR_PASSWORD_ERROR", resourceCulture);
            }
        }
        
        internal static string STR_LOGIN_PROGRESS {
            get {
                return ResourceManager.GetString("STR_LOGIN_PROGRESS", resourceCulture);
            }
        }
        
        internal static string STR_LOGOUT_PROGRESS {
            get {
                return ResourceManager.GetString("STR_LOGOUT_PROGRESS", resourceCulture);
            }
        }
        
        internal static string INVALID_LOGIN_PARAMETER {
            get {
                return ResourceManager.GetString("INVALID_LOGIN_PARAMETER", resourceCulture);
            }
        }
        
        internal static string INVALID_LOGIN_CONFIRMATION {
            get {
                return ResourceManager.GetString("INVALID_LOGIN_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string INVALID_NETWORK {
            get {
                return ResourceManager.GetString("INVALID_NETWORK", resourceCulture);
            }
        }
        
        internal static string INVALID_NETWORK_RESTART {
            get {
                return ResourceManager.GetString("INVALID_NETWORK_RESTART", resourceCulture);
            }
        }

        internal static string INVALID_NOTIFICATION_VALUE {
            get {
                return ResourceManager.GetString("INVALID_NOTIFICATION_VALUE", resourceCulture);
            }
        }
        
        internal static string INVALID_MACADDRESS_VALUE {
            get {
                return ResourceManager.GetString("INVALID_MACADDRESS_VALUE", resourceCulture);
            }
        }

        internal static string ERROR_STRING {
            get {
                return ResourceManager.GetString("ERROR_STRING", resourceCulture);
            }
        }

        internal static string ERROR_BUSY {
            get {
                return ResourceManager.GetString("ERROR_BUSY", resourceCulture);
            }
        }

        internal static string ERROR_CANT_FIND {
            get {
                return ResourceManager.GetString("ERROR_CANT_FIND", resourceCulture);
            }
        }
        
        internal static string STR_YES {
            get {
                return ResourceManager.GetString("STR_YES", resourceCulture);
            }
        }
        
        internal static string STR_NO {
            get {
                return ResourceManager.GetString("STR_NO", resourceCulture);
            }
        }
        
        internal static string STR_NEXT {
            get {
                return ResourceManager.GetString("STR_NEXT", resourceCulture);
            }
        }
        
        internal static string STR_USER_REGISTRATION_TITLE {
            get {
                return ResourceManager.GetString("STR_USER_REGISTRATION_TITLE", resourceCulture);
            }
        }
        
        internal static string STR_USER_REGISTRATION_NOTE {
            get {
                return ResourceManager.GetString("STR_USER_REGISTRATION_NOTE", resourceCulture);
            }
        }
        
        internal static string STR_LOGIN_GOOGLE_OR_APPLEID {
            get {
                return ResourceManager.GetString("STR_LOGIN_GOOGLE_OR_APPLEID", resourceCulture);
            }
        }
        
        internal static string STR_USER_REGISTRATION_EMAIL {
            get {
                return ResourceManager.GetString("STR_USER_REGISTRATION_EMAIL", resourceCulture);
            }
        }
        
        internal static string STR_USER_REGISTRATION_PASSWORD {
            get {
                return ResourceManager.GetString("STR_USER_REGISTRATION_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STR_USER_REGISTRATION_PASSWORD_NOTE {
            get {
                return ResourceManager.GetString("STR_USER_REGISTRATION_PASSWORD_NOTE", resourceCulture);
            }
        }

        internal static string STR_USER_REGISTRATION_BUTTON {
            get {
                return ResourceManager.GetString("STR_USER_REGISTRATION_BUTTON", resourceCulture);
            }
        }
        
        internal static string STR_USER_REGISTRATION_ALREADY_DONE {
            get {
                return ResourceManager.GetString("STR_USER_REGISTRATION_ALREADY_DONE", resourceCulture);
            }
        }
        
        internal static string STR_CONFIRM_NUMBER {
            get {
                return ResourceManager.GetString("STR_CONFIRM_NUMBER", resourceCulture);
            }
        }
        
        internal static string STR_CONFIRM_NUMBER_NOTE {
            get {
                return ResourceManager.GetString("STR_CONFIRM_NUMBER_NOTE", resourceCulture);
            }
        }
        
        internal static string STR_CONFIRM_NUMBER_LOGIN_BUTTON {
            get {
                return ResourceManager.GetString("STR_CONFIRM_NUMBER_LOGIN_BUTTON", resourceCulture);
            }
        }
        internal static string STR_INPUT_SENSOR_NAME {
            get {
                return ResourceManager.GetString("STR_INPUT_SENSOR_NAME", resourceCulture);
            }
        }
        
        internal static string STR_APP_MENU_TITLE {
            get {
                return ResourceManager.GetString("STR_APP_MENU_TITLE", resourceCulture);
            }
        }
        
        internal static string STR_INPUT_CORRECT_SENSOR_NAME {
            get {
                return ResourceManager.GetString("STR_INPUT_CORRECT_SENSOR_NAME", resourceCulture);
            }
        }

        internal static string STR_LED_SETTING {
            get {
                return ResourceManager.GetString("STR_LED_SETTING", resourceCulture);
            }
        }

        internal static string STR_LED_SETTING_NONE {
            get {
                return ResourceManager.GetString("STR_LED_SETTING_NONE", resourceCulture);
            }
        }

        internal static string STR_UNSETTLED {
            get {
                return ResourceManager.GetString("STR_UNSETTLED", resourceCulture);
            }
        }

        internal static string STR_NOTIFICATION_SETTINGS {
            get {
                return ResourceManager.GetString("STR_NOTIFICATION_SETTINGS", resourceCulture);
            }
        }

        internal static string STR_DESCRIPTION_NOTIFICATION_SETTINGS {
            get {
                return ResourceManager.GetString("STR_DESCRIPTION_NOTIFICATION_SETTINGS", resourceCulture);
            }
        }

        internal static string STR_FIRMWARE_VERSION {
            get {
                return ResourceManager.GetString("STR_FIRMWARE_VERSION", resourceCulture);
            }
        }
        
        internal static string STR_FIRMWARE_UPDATE {
            get {
                return ResourceManager.GetString("STR_FIRMWARE_UPDATE", resourceCulture);
            }
        }

        internal static string STR_DO_YOU_UPDATE_FIRMWARE {
            get {
                return ResourceManager.GetString("STR_DO_YOU_UPDATE_FIRMWARE", resourceCulture);
            }
        }

        internal static string STR_UPDATE_INFO {
            get {
                return ResourceManager.GetString("STR_UPDATE_INFO", resourceCulture);
            }
        }

        internal static string STR_GETTING_FIRMWARE_VERSION {
            get {
                return ResourceManager.GetString("STR_GETTING_FIRMWARE_VERSION", resourceCulture);
            }
        }
        
        internal static string STR_FIRMWARE_UPDATING {
            get {
                return ResourceManager.GetString("STR_FIRMWARE_UPDATING", resourceCulture);
            }
        }
        
        internal static string STR_FIRMWARE_UPDATE_FAIL {
            get {
                return ResourceManager.GetString("STR_FIRMWARE_UPDATE_FAIL", resourceCulture);
            }
        }
        
        internal static string STR_INITIALIZE_SENSOR {
            get {
                return ResourceManager.GetString("STR_INITIALIZE_SENSOR", resourceCulture);
            }
        }

        internal static string STR_INITIALIZING_SENSOR {
            get {
                return ResourceManager.GetString("STR_INITIALIZING_SENSOR", resourceCulture);
            }
        }

        internal static string STR_DELETE_SENSOR {
            get {
                return ResourceManager.GetString("STR_DELETE_SENSOR", resourceCulture);
            }
        }
        
        internal static string STR_INITIALIZE_SENSOR_DESCRIPTION {
            get {
                return ResourceManager.GetString("STR_INITIALIZE_SENSOR_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string STR_DELETE_SENSOR_DESCRIPTION {
            get {
                return ResourceManager.GetString("STR_DELETE_SENSOR_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_INITIALIZE_CONFIRMATION {
            get {
                return ResourceManager.GetString("STR_SENSOR_INITIALIZE_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_DELETE_CONFIRMATION {
            get {
                return ResourceManager.GetString("STR_SENSOR_DELETE_CONFIRMATION", resourceCulture);
            }
        }

        internal static string STR_SENSOR_INITIALIZE_FAIL {
            get {
                return ResourceManager.GetString("STR_SENSOR_INITIALIZE_FAIL", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_INITIALIZE_COMPLETE {
            get {
                return ResourceManager.GetString("STR_SENSOR_INITIALIZE_COMPLETE", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_DELETE_COMPLETE {
            get {
                return ResourceManager.GetString("STR_SENSOR_DELETE_COMPLETE", resourceCulture);
            }
        }

        internal static string STR_SENSOR_INITIALIZE_COMPLETE_TITLE {
            get {
                return ResourceManager.GetString("STR_SENSOR_INITIALIZE_COMPLETE_TITLE", resourceCulture);
            }
        }

        internal static string STR_CONNECT_TO_SENSOR {
            get {
                return ResourceManager.GetString("STR_CONNECT_TO_SENSOR", resourceCulture);
            }
        }

        internal static string STR_CONNECT_SENSOR_MACADDRESS1 {
            get {
                return ResourceManager.GetString("STR_CONNECT_SENSOR_MACADDRESS1", resourceCulture);
            }
        }
        
        internal static string STR_CONNECT_SENSOR_MACADDRESS2 {
            get {
                return ResourceManager.GetString("STR_CONNECT_SENSOR_MACADDRESS2", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_CONNECTION_ESTABLISHING {
            get {
                return ResourceManager.GetString("STR_SENSOR_CONNECTION_ESTABLISHING", resourceCulture);
            }
        }

        internal static string STR_SENSOR_CONNECTION_COMPLETE_TITLE {
            get {
                return ResourceManager.GetString("STR_SENSOR_CONNECTION_COMPLETE_TITLE", resourceCulture);
            }
        }

        internal static string STR_SENSOR_MOVE_TO_TOP {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE_TO_TOP", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_GETTING_SSID {
            get {
                return ResourceManager.GetString("STR_SENSOR_GETTING_SSID", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_GETSSID_ERROR {
            get {
                return ResourceManager.GetString("STR_SENSOR_GETSSID_ERROR", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_CONNECT_ROUTER_ERROR {
            get {
                return ResourceManager.GetString("STR_SENSOR_CONNECT_ROUTER_ERROR", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_CONNECT_SENSOR_ERROR {
            get {
                return ResourceManager.GetString("STR_SENSOR_CONNECT_SENSOR_ERROR", resourceCulture);
            }
        }

        internal static string STR_ERR_GETTING_CERTIFICATE {
            get {
                return ResourceManager.GetString("STR_ERR_GETTING_CERTIFICATE", resourceCulture);
            }
        }

        internal static string STR_ERR_GETTING_IPADDRESS {
            get {
                return ResourceManager.GetString("STR_ERR_GETTING_IPADDRESS", resourceCulture);
            }
        }

        internal static string STR_GETTING_DATA {
            get {
                return ResourceManager.GetString("STR_GETTING_DATA", resourceCulture);
            }
        }
        
        internal static string STR_PREPARING {
            get {
                return ResourceManager.GetString("STR_PREPARING", resourceCulture);
            }
        }
        
        internal static string STR_SEARCHING {
            get {
                return ResourceManager.GetString("STR_SEARCHING", resourceCulture);
            }
        }
        
        internal static string STR_CONNECTING {
            get {
                return ResourceManager.GetString("STR_CONNECTING", resourceCulture);
            }
        }

        internal static string STR_CONNECTING_NETWORK {
            get {
                return ResourceManager.GetString("STR_CONNECTING_NETWORK", resourceCulture);
            }
        }

        internal static string STR_UPDATING_DATA {
            get {
                return ResourceManager.GetString("STR_UPDATING_DATA", resourceCulture);
            }
        }

        internal static string STR_UPDATING_ALL_SENSOR_DATA {
            get {
                return ResourceManager.GetString("STR_UPDATING_ALL_SENSOR_DATA", resourceCulture);
            }
        }

        internal static string STR_UPDATING_GRAPH {
            get {
                return ResourceManager.GetString("STR_UPDATING_GRAPH", resourceCulture);
            }
        }
        
        internal static string STR_CONNECTING_SENSOR {
            get {
                return ResourceManager.GetString("STR_CONNECTING_SENSOR", resourceCulture);
            }
        }
        
        internal static string STR_DETECTING_SENSOR {
            get {
                return ResourceManager.GetString("STR_DETECTING_SENSOR", resourceCulture);
            }
        }
        
        internal static string STR_CONNECTING_ROUTER {
            get {
                return ResourceManager.GetString("STR_CONNECTING_ROUTER", resourceCulture);
            }
        }

        internal static string STR_CONFIRM_CONNECTION {
            get {
                return ResourceManager.GetString("STR_CONFIRM_CONNECTION", resourceCulture);
            }
        }
        
        internal static string STR_IN_PROCESS {
            get {
                return ResourceManager.GetString("STR_IN_PROCESS", resourceCulture);
            }
        }

        internal static string STR_NO_MORE_DATA {
            get {
                return ResourceManager.GetString("STR_NO_MORE_DATA", resourceCulture);
            }
        }

        internal static string STR_INPUT_MAIL_ADDRESS_CHANGE_PASSWORD {
            get {
                return ResourceManager.GetString("STR_INPUT_MAIL_ADDRESS_CHANGE_PASSWORD", resourceCulture);
            }
        }

        internal static string STR_FAILED_CHANGE_PASSWORD {
            get {
                return ResourceManager.GetString("STR_FAILED_CHANGE_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STR_COMPLETE_CHANGE_PASSWORD {
            get {
                return ResourceManager.GetString("STR_COMPLETE_CHANGE_PASSWORD", resourceCulture);
            }
        }

        internal static string STR_COMPLETE_CHANGE_PASSWORD_TITLE {
            get {
                return ResourceManager.GetString("STR_COMPLETE_CHANGE_PASSWORD_TITLE", resourceCulture);
            }
        }
        
        internal static string STR_FAILED_UPDATE_FIRMWARE {
            get {
                return ResourceManager.GetString("STR_FAILED_UPDATE_FIRMWARE", resourceCulture);
            }
        }
        
        internal static string STR_COMPLETE_UPDATE_FIRMWARE {
            get {
                return ResourceManager.GetString("STR_COMPLETE_UPDATE_FIRMWARE", resourceCulture);
            }
        }

        internal static string STR_ALL {
            get {
                return ResourceManager.GetString("STR_ALL", resourceCulture);
            }
        }

        internal static string STR_TEMP {
            get {
                return ResourceManager.GetString("STR_TEMP", resourceCulture);
            }
        }

        internal static string STR_UNIT_TEMP {
            get {
                return ResourceManager.GetString("STR_UNIT_TEMP", resourceCulture);
            }
        }

        internal static string STR_HUMID {
            get {
                return ResourceManager.GetString("STR_HUMID", resourceCulture);
            }
        }
        
        internal static string STR_HUMIDITY {
            get {
                return ResourceManager.GetString("STR_HUMIDITY", resourceCulture);
            }
        }

        internal static string STR_CO2 {
            get {
                return ResourceManager.GetString("STR_CO2", resourceCulture);
            }
        }
        
        internal static string STR_UNIT_CO2 {
            get {
                return ResourceManager.GetString("STR_UNIT_CO2", resourceCulture);
            }
        }

        internal static string STR_ADVISER {
            get {
                return ResourceManager.GetString("STR_ADVISER", resourceCulture);
            }
        }
        
        internal static string STR_UPDATE_TIME {
            get {
                return ResourceManager.GetString("STR_UPDATE_TIME", resourceCulture);
            }
        }

        internal static string STR_COMFORTABLE_ZONE {
            get {
                return ResourceManager.GetString("STR_COMFORTABLE_ZONE", resourceCulture);
            }
        }

        internal static string STR_COMFORTABLE {
            get {
                return ResourceManager.GetString("STR_COMFORTABLE", resourceCulture);
            }
        }
        
        internal static string STR_UNCOMFORTABLE_ZONE {
            get {
                return ResourceManager.GetString("STR_UNCOMFORTABLE_ZONE", resourceCulture);
            }
        }
        
        internal static string STR_HEAT_STROKE {
            get {
                return ResourceManager.GetString("STR_HEAT_STROKE", resourceCulture);
            }
        }

        internal static string STR_HEAT_STROKE_ZONE {
            get {
                return ResourceManager.GetString("STR_HEAT_STROKE_ZONE", resourceCulture);
            }
        }
        
        internal static string STR_DEHYDRATION {
            get {
                return ResourceManager.GetString("STR_DEHYDRATION", resourceCulture);
            }
        }
        
        internal static string STR_DEHYDRATION_ZONE {
            get {
                return ResourceManager.GetString("STR_DEHYDRATION_ZONE", resourceCulture);
            }
        }
        
        internal static string STR_RHEUMATISM {
            get {
                return ResourceManager.GetString("STR_RHEUMATISM", resourceCulture);
            }
        }
        
        internal static string STR_RHEUMATISM_ZONE {
            get {
                return ResourceManager.GetString("STR_RHEUMATISM_ZONE", resourceCulture);
            }
        }
        
        internal static string STR_RESPIRATORY {
            get {
                return ResourceManager.GetString("STR_RESPIRATORY", resourceCulture);
            }
        }
        
        internal static string STR_RESPIRATORY_ZONE {
            get {
                return ResourceManager.GetString("STR_RESPIRATORY_ZONE", resourceCulture);
            }
        }

        internal static string STR_ADD_SENSOR {
            get {
                return ResourceManager.GetString("STR_ADD_SENSOR", resourceCulture);
            }
        }
        
        internal static string STR_APP_SETTING {
            get {
                return ResourceManager.GetString("STR_APP_SETTING", resourceCulture);
            }
        }
        
        internal static string STR_WEB_MANUAL {
            get {
                return ResourceManager.GetString("STR_WEB_MANUAL", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_SETTING {
            get {
                return ResourceManager.GetString("STR_SENSOR_SETTING", resourceCulture);
            }
        }

        internal static string STR_COULD_NOT_CONNECT {
            get {
                return ResourceManager.GetString("STR_COULD_NOT_CONNECT", resourceCulture);
            }
        }
        
        internal static string STR_NO_DATA {
            get {
                return ResourceManager.GetString("STR_NO_DATA", resourceCulture);
            }
        }
        
        internal static string STR_NO_CONNECTION_RETRY {
            get {
                return ResourceManager.GetString("STR_NO_CONNECTION_RETRY", resourceCulture);
            }
        }

        internal static string STR_LOGOUT {
            get {
                return ResourceManager.GetString("STR_LOGOUT", resourceCulture);
            }
        }

        internal static string STR_ASK_LOGOUT {
            get {
                return ResourceManager.GetString("STR_ASK_LOGOUT", resourceCulture);
            }
        }

        internal static string STR_SENSOR_MOVE_COPY {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE_COPY", resourceCulture);
            }
        }

        internal static string STR_SENSOR_MOVE_COPY_DESCRIPTION {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE_COPY_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_RECEIVE {
            get {
                return ResourceManager.GetString("STR_SENSOR_RECEIVE", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_RECEIVE_DESCRIPTION {
            get {
                return ResourceManager.GetString("STR_SENSOR_RECEIVE_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_READ_QRCODE {
            get {
                return ResourceManager.GetString("STR_SENSOR_READ_QRCODE", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_MOVE {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_COPY {
            get {
                return ResourceManager.GetString("STR_SENSOR_COPY", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_COPY_DESCRIPTION {
            get {
                return ResourceManager.GetString("STR_SENSOR_COPY_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_COPY_DESCRIPTION_WARNING1 {
            get {
                return ResourceManager.GetString("STR_SENSOR_COPY_DESCRIPTION_WARNING1", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_COPY_DESCRIPTION_WARNING2 {
            get {
                return ResourceManager.GetString("STR_SENSOR_COPY_DESCRIPTION_WARNING2", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_COPY_DESCRIPTION_WARNING3 {
            get {
                return ResourceManager.GetString("STR_SENSOR_COPY_DESCRIPTION_WARNING3", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_COPY_DESCRIPTION_QR {
            get {
                return ResourceManager.GetString("STR_SENSOR_COPY_DESCRIPTION_QR", resourceCulture);
            }
        }

        internal static string STR_SENSOR_MOVE_DESCRIPTION {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE_DESCRIPTION", resourceCulture);
            }
        }

        internal static string STR_SENSOR_MOVE_DESCRIPTION_WARNING1 {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE_DESCRIPTION_WARNING1", resourceCulture);
            }
        }

        internal static string STR_SENSOR_MOVE_DESCRIPTION_WARNING2 {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE_DESCRIPTION_WARNING2", resourceCulture);
            }
        }

        internal static string STR_SENSOR_MOVE_DESCRIPTION_WARNING3 {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE_DESCRIPTION_WARNING3", resourceCulture);
            }
        }

        internal static string STR_SENSOR_MOVE_DESCRIPTION_QR {
            get {
                return ResourceManager.GetString("STR_SENSOR_MOVE_DESCRIPTION_QR", resourceCulture);
            }
        }

        internal static string STR_PUBLISH_QRCODE {
            get {
                return ResourceManager.GetString("STR_PUBLISH_QRCODE", resourceCulture);
            }
        }

        internal static string STR_NO_SENSOR {
            get {
                return ResourceManager.GetString("STR_NO_SENSOR", resourceCulture);
            }
        }
        
        internal static string STR_READ_QR_SENSOR_TRANSFER {
            get {
                return ResourceManager.GetString("STR_READ_QR_SENSOR_TRANSFER", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_TRANSFER_COMPLETE {
            get {
                return ResourceManager.GetString("STR_SENSOR_TRANSFER_COMPLETE", resourceCulture);
            }
        }
        
        internal static string STR_ERROR_SENSOR_TRANSFER_SAME_USER {
            get {
                return ResourceManager.GetString("STR_ERROR_SENSOR_TRANSFER_SAME_USER", resourceCulture);
            }
        }
        
        internal static string STR_APP_VERSION {
            get {
                return ResourceManager.GetString("STR_APP_VERSION", resourceCulture);
            }
        }
        
        internal static string STR_ACCOUNT_SETTINGS {
            get {
                return ResourceManager.GetString("STR_ACCOUNT_SETTINGS", resourceCulture);
            }
        }
        
        internal static string STR_OTHER {
            get {
                return ResourceManager.GetString("STR_OTHER", resourceCulture);
            }
        }

        internal static string STR_BACK_BUTTON {
            get {
                return ResourceManager.GetString("STR_BACK_BUTTON", resourceCulture);
            }
        }

        internal static string STR_DONE_BUTTON {
            get {
                return ResourceManager.GetString("STR_DONE_BUTTON", resourceCulture);
            }
        }
        
        internal static string STR_SUCCESS {
            get {
                return ResourceManager.GetString("STR_SUCCESS", resourceCulture);
            }
        }
        
        internal static string STR_COMPLETE {
            get {
                return ResourceManager.GetString("STR_COMPLETE", resourceCulture);
            }
        }
        
        internal static string STR_FAIL {
            get {
                return ResourceManager.GetString("STR_FAIL", resourceCulture);
            }
        }
        
        internal static string STR_CONNECT_POWER {
            get {
                return ResourceManager.GetString("STR_CONNECT_POWER", resourceCulture);
            }
        }

        internal static string STR_DETECT_WPS_CONNECTED {
            get {
                return ResourceManager.GetString("STR_DETECT_WPS_CONNECTED", resourceCulture);
            }
        }
        
        internal static string STR_WPS_SEARCH_SENSOR {
            get {
                return ResourceManager.GetString("STR_WPS_SEARCH_SENSOR", resourceCulture);
            }
        }

        internal static string STR_WPS_TRANPORT_SENSOR {
            get {
                return ResourceManager.GetString("STR_WPS_TRANPORT_SENSOR", resourceCulture);
            }
        }
        
        internal static string STR_WPS_INITIALIZE_SENSOR {
            get {
                return ResourceManager.GetString("STR_WPS_INITIALIZE_SENSOR", resourceCulture);
            }
        }

        internal static string STR_ADD_NEW_SENSOR {
            get {
                return ResourceManager.GetString("STR_ADD_NEW_SENSOR", resourceCulture);
            }
        }

        internal static string STR_TEMPERATURE {
            get {
                return ResourceManager.GetString("STR_TEMPERATURE", resourceCulture);
            }
        }

        internal static string STR_GRAPH_TEMP {
            get {
                return ResourceManager.GetString("STR_GRAPH_TEMP", resourceCulture);
            }
        }
        
        internal static string STR_TEMP_OVER {
            get {
                return ResourceManager.GetString("STR_TEMP_OVER", resourceCulture);
            }
        }

        internal static string STR_GRAPH_TEMP_AVG {
            get {
                return ResourceManager.GetString("STR_GRAPH_TEMP_AVG", resourceCulture);
            }
        }

        internal static string STR_GRAPH_TEMP_MAX {
            get {
                return ResourceManager.GetString("STR_GRAPH_TEMP_MAX", resourceCulture);
            }
        }
        
        internal static string STR_GRAPH_TEMP_MIN {
            get {
                return ResourceManager.GetString("STR_GRAPH_TEMP_MIN", resourceCulture);
            }
        }

        internal static string STR_GRAPH_HUMIDITY {
            get {
                return ResourceManager.GetString("STR_GRAPH_HUMIDITY", resourceCulture);
            }
        }

        internal static string STR_GRAPH_HUMIDITY_AVG {
            get {
                return ResourceManager.GetString("STR_GRAPH_HUMIDITY_AVG", resourceCulture);
            }
        }

        internal static string STR_GRAPH_HUMIDITY_MAX {
            get {
                return ResourceManager.GetString("STR_GRAPH_HUMIDITY_MAX", resourceCulture);
            }
        }
        
        internal static string STR_GRAPH_HUMIDITY_MIN {
            get {
                return ResourceManager.GetString("STR_GRAPH_HUMIDITY_MIN", resourceCulture);
            }
        }

        internal static string STR_CO2_CONCENTRATION {
            get {
                return ResourceManager.GetString("STR_CO2_CONCENTRATION", resourceCulture);
            }
        }
        
        internal static string STR_GRAPH_CO2 {
            get {
                return ResourceManager.GetString("STR_GRAPH_CO2", resourceCulture);
            }
        }
        
        internal static string STR_CO2_OVER {
            get {
                return ResourceManager.GetString("STR_CO2_OVER", resourceCulture);
            }
        }

        internal static string STR_GRAPH_CO2_AVG {
            get {
                return ResourceManager.GetString("STR_GRAPH_CO2_AVG", resourceCulture);
            }
        }
        
        internal static string STR_GRAPH_CO2_MAX {
            get {
                return ResourceManager.GetString("STR_GRAPH_CO2_MAX", resourceCulture);
            }
        }
        
        internal static string STR_GRAPH_CO2_MIN {
            get {
                return ResourceManager.GetString("STR_GRAPH_CO2_MIN", resourceCulture);
            }
        }

        internal static string STR_NOTIFICATION_TIME {
            get {
                return ResourceManager.GetString("STR_NOTIFICATION_TIME", resourceCulture);
            }
        }
        
        internal static string STR_PASSWORD_RESET {
            get {
                return ResourceManager.GetString("STR_PASSWORD_RESET", resourceCulture);
            }
        }

        internal static string STR_PASSWORD_CHANGE {
            get {
                return ResourceManager.GetString("STR_PASSWORD_CHANGE", resourceCulture);
            }
        }

        internal static string STR_RESEND_CONFIRM_CODE {
            get {
                return ResourceManager.GetString("STR_RESEND_CONFIRM_CODE", resourceCulture);
            }
        }

        internal static string STR_PASSWORD_CONFIRM {
            get {
                return ResourceManager.GetString("STR_PASSWORD_CONFIRM", resourceCulture);
            }
        }

        internal static string STR_PASSWORD_CONFIRM_TITLE {
            get {
                return ResourceManager.GetString("STR_PASSWORD_CONFIRM_TITLE", resourceCulture);
            }
        }
        
        internal static string STR_NOTIFICATION_TITLE {
            get {
                return ResourceManager.GetString("STR_NOTIFICATION_TITLE", resourceCulture);
            }
        }
        
        internal static string STR_NOTIFICATION_BODY {
            get {
                return ResourceManager.GetString("STR_NOTIFICATION_BODY", resourceCulture);
            }
        }
        
        internal static string STR_NOTIFICATION_TEMP_TITLE {
            get {
                return ResourceManager.GetString("STR_NOTIFICATION_TEMP_TITLE", resourceCulture);
            }
        }
        
        internal static string STR_NOTIFICATION_CO2_TITLE {
            get {
                return ResourceManager.GetString("STR_NOTIFICATION_CO2_TITLE", resourceCulture);
            }
        }

        internal static string STR_CURRENT_VALUE {
            get {
                return ResourceManager.GetString("STR_CURRENT_VALUE", resourceCulture);
            }
        }
        
        internal static string STR_NOTIFY_THIS_CELL {
            get {
                return ResourceManager.GetString("STR_NOTIFY_THIS_CELL", resourceCulture);
            }
        }
        
        internal static string STR_NOTIFY_NOTE {
            get {
                return ResourceManager.GetString("STR_NOTIFY_NOTE", resourceCulture);
            }
        }

        internal static string STR_READ_QR_CODE {
            get {
                return ResourceManager.GetString("STR_READ_QR_CODE", resourceCulture);
            }
        }
        
        internal static string STR_PLACE_QR_SEAL {
            get {
                return ResourceManager.GetString("STR_PLACE_QR_SEAL", resourceCulture);
            }
        }
        
        internal static string STR_READ_QR_CODE_BUTTON {
            get {
                return ResourceManager.GetString("STR_READ_QR_CODE_BUTTON", resourceCulture);
            }
        }

        internal static string STR_INPUT_MAC_ADDRESS {
            get {
                return ResourceManager.GetString("STR_INPUT_MAC_ADDRESS", resourceCulture);
            }
        }

        internal static string STR_POINT_CAMERA_QR {
            get {
                return ResourceManager.GetString("STR_POINT_CAMERA_QR", resourceCulture);
            }
        }

        internal static string STR_SAVE_NOTIFICATION_SETTING {
            get {
                return ResourceManager.GetString("STR_SAVE_NOTIFICATION_SETTING", resourceCulture);
            }
        }
        
        internal static string STR_SAVE_SENSOR_SETTING {
            get {
                return ResourceManager.GetString("STR_SAVE_SENSOR_SETTING", resourceCulture);
            }
        }

        internal static string STR_START_CONNECTION {
            get {
                return ResourceManager.GetString("STR_START_CONNECTION", resourceCulture);
            }
        }

        internal static string STR_START_CONNECTION_INPUT_SSID {
            get {
                return ResourceManager.GetString("STR_START_CONNECTION_INPUT_SSID", resourceCulture);
            }
        }

        internal static string STR_START_CONNECTION_BUTTON {
            get {
                return ResourceManager.GetString("STR_START_CONNECTION_BUTTON", resourceCulture);
            }
        }
        
        internal static string STR_CONNECTION_READ_QR_CODE {
            get {
                return ResourceManager.GetString("STR_CONNECTION_READ_QR_CODE", resourceCulture);
            }
        }
        
        internal static string STR_ENTER_MACADDRESS_ALPHABET {
            get {
                return ResourceManager.GetString("STR_ENTER_MACADDRESS_ALPHABET", resourceCulture);
            }
        }
        
        internal static string STR_ERR_ACCESS_CAMERA {
            get {
                return ResourceManager.GetString("STR_ERR_ACCESS_CAMERA", resourceCulture);
            }
        }
        
        internal static string STR_SELECT_24GHZ {
            get {
                return ResourceManager.GetString("STR_SELECT_24GHZ", resourceCulture);
            }
        }
        
        internal static string STR_MESSAGE_SETTING {
            get {
                return ResourceManager.GetString("STR_MESSAGE_SETTING", resourceCulture);
            }
        }
        
        internal static string STR_ENTER_SSID {
            get {
                return ResourceManager.GetString("STR_ENTER_SSID", resourceCulture);
            }
        }
        
        internal static string STR_INVALID_SSID_NAME {
            get {
                return ResourceManager.GetString("STR_INVALID_SSID_NAME", resourceCulture);
            }
        }
        
        internal static string STR_INPUT_PASSWORD {
            get {
                return ResourceManager.GetString("STR_INPUT_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STR_SSID_ZENKAKU_ERROR {
            get {
                return ResourceManager.GetString("STR_SSID_ZENKAKU_ERROR", resourceCulture);
            }
        }
        
        internal static string STR_MAC_ADDRESS_LENGTH_ERROR {
            get {
                return ResourceManager.GetString("STR_MAC_ADDRESS_LENGTH_ERROR", resourceCulture);
            }
        }
        
        internal static string STR_GET_SENSOR_INFO {
            get {
                return ResourceManager.GetString("STR_GET_SENSOR_INFO", resourceCulture);
            }
        }
        
        internal static string STR_ACCESS_POINT_LIST {
            get {
                return ResourceManager.GetString("STR_ACCESS_POINT_LIST", resourceCulture);
            }
        }
        
        internal static string STR_GET_ACCESS_POINT_LIST {
            get {
                return ResourceManager.GetString("STR_GET_ACCESS_POINT_LIST", resourceCulture);
            }
        }

        internal static string STR_NOTIFICATION_WHEN_ABOVE {
            get {
                return ResourceManager.GetString("STR_NOTIFICATION_WHEN_ABOVE", resourceCulture);
            }
        }
        
        internal static string STR_INPUT_CONFIRMATION_CODE {
            get {
                return ResourceManager.GetString("STR_INPUT_CONFIRMATION_CODE", resourceCulture);
            }
        }
        
        internal static string STR_CONFIRMATION_CODE {
            get {
                return ResourceManager.GetString("STR_CONFIRMATION_CODE", resourceCulture);
            }
        }
        
        internal static string STR_NEW_PASSWORD {
            get {
                return ResourceManager.GetString("STR_NEW_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STR_PASSWORD_NOTE {
            get {
                return ResourceManager.GetString("STR_PASSWORD_NOTE", resourceCulture);
            }
        }
        
        internal static string STR_BUTTON_UPDATE_PASSWORD {
            get {
                return ResourceManager.GetString("STR_BUTTON_UPDATE_PASSWORD", resourceCulture);
            }
        }

        internal static string STR_ERR {
            get {
                return ResourceManager.GetString("STR_ERR", resourceCulture);
            }
        }
        
        internal static string STR_ERR_CODE {
            get {
                return ResourceManager.GetString("STR_ERR_CODE", resourceCulture);
            }
        }

        internal static string STR_ERR_UPDATE_PASSWORD {
            get {
                return ResourceManager.GetString("STR_ERR_UPDATE_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STR_WPS_CONNECT {
            get {
                return ResourceManager.GetString("STR_WPS_CONNECT", resourceCulture);
            }
        }
        
        internal static string STR_SEARCH_CONNECTED_SENSOR {
            get {
                return ResourceManager.GetString("STR_SEARCH_CONNECTED_SENSOR", resourceCulture);
            }
        }
        
        internal static string STR_TAP_SEARCH_SENSOR_BUTTON {
            get {
                return ResourceManager.GetString("STR_TAP_SEARCH_SENSOR_BUTTON", resourceCulture);
            }
        }

        internal static string STR_WPS_CONNECTION {
            get {
                return ResourceManager.GetString("STR_WPS_CONNECTION", resourceCulture);
            }
        }
        
        internal static string STR_HOW_TO_CONNECT_VIA_WIFI {
            get {
                return ResourceManager.GetString("STR_HOW_TO_CONNECT_VIA_WIFI", resourceCulture);
            }
        }
        
        internal static string STR_BUTTON_SEARCH_FOR_SENSORS {
            get {
                return ResourceManager.GetString("STR_BUTTON_SEARCH_FOR_SENSORS", resourceCulture);
            }
        }
        
        internal static string STR_ERR_NOT_FOUND_WPS {
            get {
                return ResourceManager.GetString("STR_ERR_NOT_FOUND_WPS", resourceCulture);
            }
        }
        
        internal static string STR_ERR_NOT_FOUND_WPS_TITLE {
            get {
                return ResourceManager.GetString("STR_ERR_NOT_FOUND_WPS_TITLE", resourceCulture);
            }
        }
        
        internal static string STR_ERR_ALREADY_REGISTRED {
            get {
                return ResourceManager.GetString("STR_ERR_ALREADY_REGISTRED", resourceCulture);
            }
        }
        
        internal static string STR_UNEXPECTED_ERROR {
            get {
                return ResourceManager.GetString("STR_UNEXPECTED_ERROR", resourceCulture);
            }
        }

        internal static string STR_WPS_ERROR {
            get {
                return ResourceManager.GetString("STR_WPS_ERROR", resourceCulture);
            }
        }

        internal static string STR_DAY {
            get {
                return ResourceManager.GetString("STR_DAY", resourceCulture);
            }
        }
        
        internal static string STR_WEEK {
            get {
                return ResourceManager.GetString("STR_WEEK", resourceCulture);
            }
        }
        
        internal static string STR_MONTH {
            get {
                return ResourceManager.GetString("STR_MONTH", resourceCulture);
            }
        }
        
        internal static string HELP_ALL {
            get {
                return ResourceManager.GetString("HELP_ALL", resourceCulture);
            }
        }

        internal static string HELP_CO2 {
            get {
                return ResourceManager.GetString("HELP_CO2", resourceCulture);
            }
        }
        
        internal static string STR_ERR_INVALID_INPUT {
            get {
                return ResourceManager.GetString("STR_ERR_INVALID_INPUT", resourceCulture);
            }
        }

        internal static string STR_SETTING_WINDOW {
            get {
                return ResourceManager.GetString("STR_SETTING_WINDOW", resourceCulture);
            }
        }

        internal static string STR_ROOM_NAME {
            get {
                return ResourceManager.GetString("STR_ROOM_NAME", resourceCulture);
            }
        }

        internal static string STR_ROOM_NONE {
            get {
                return ResourceManager.GetString("STR_ROOM_NONE", resourceCulture);
            }
        }

        internal static string STR_ROOM_BEDROOM {
            get {
                return ResourceManager.GetString("STR_ROOM_BEDROOM", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_LIVING {
            get {
                return ResourceManager.GetString("STR_ROOM_LIVING", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_DINING {
            get {
                return ResourceManager.GetString("STR_ROOM_DINING", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_LIBRARY {
            get {
                return ResourceManager.GetString("STR_ROOM_LIBRARY", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_KITCHEN {
            get {
                return ResourceManager.GetString("STR_ROOM_KITCHEN", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_WASHITSU {
            get {
                return ResourceManager.GetString("STR_ROOM_WASHITSU", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_CHILDROOM {
            get {
                return ResourceManager.GetString("STR_ROOM_CHILDROOM", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_WASHROOM {
            get {
                return ResourceManager.GetString("STR_ROOM_WASHROOM", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_CLOSET {
            get {
                return ResourceManager.GetString("STR_ROOM_CLOSET", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_OFFICE {
            get {
                return ResourceManager.GetString("STR_ROOM_OFFICE", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_GUESTROOM {
            get {
                return ResourceManager.GetString("STR_ROOM_GUESTROOM", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_OPERATIONROOM {
            get {
                return ResourceManager.GetString("STR_ROOM_OPERATIONROOM", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_WAREHOUSE {
            get {
                return ResourceManager.GetString("STR_ROOM_WAREHOUSE", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_DININGHALL {
            get {
                return ResourceManager.GetString("STR_ROOM_DININGHALL", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_NONE_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_NONE_DB", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_BEDROOM_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_BEDROOM_DB", resourceCulture);
            }
        }

        internal static string STR_ROOM_LIVING_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_LIVING_DB", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_DINING_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_DINING_DB", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_LIBRARY_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_LIBRARY_DB", resourceCulture);
            }
        }

        internal static string STR_ROOM_KITCHEN_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_KITCHEN_DB", resourceCulture);
            }
        }

        internal static string STR_ROOM_WASHITSU_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_WASHITSU_DB", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_CHILDROOM_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_CHILDROOM_DB", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_WASHROOM_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_WASHROOM_DB", resourceCulture);
            }
        }

        internal static string STR_ROOM_CLOSET_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_CLOSET_DB", resourceCulture);
            }
        }

        internal static string STR_ROOM_OFFICE_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_OFFICE_DB", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_GUESTROOM_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_GUESTROOM_DB", resourceCulture);
            }
        }
        
        internal static string STR_ROOM_OPERATIONROOM_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_OPERATIONROOM_DB", resourceCulture);
            }
        }

        internal static string STR_ROOM_WAREHOUSE_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_WAREHOUSE_DB", resourceCulture);
            }
        }

        internal static string STR_ROOM_DININGHALL_DB {
            get {
                return ResourceManager.GetString("STR_ROOM_DININGHALL_DB", resourceCulture);
            }
        }

        internal static string STR_SAVE_CSV {
            get {
                return ResourceManager.GetString("STR_SAVE_CSV", resourceCulture);
            }
        }

        internal static string STR_SAVE_CSV_DESCRIPTION {
            get {
                return ResourceManager.GetString("STR_SAVE_CSV_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string STR_CSV_NODATA {
            get {
                return ResourceManager.GetString("STR_CSV_NODATA", resourceCulture);
            }
        }
        
        internal static string STR_CSV_DOWNLOADING {
            get {
                return ResourceManager.GetString("STR_CSV_DOWNLOADING", resourceCulture);
            }
        }

        internal static string STR_CSV_PERIOD {
            get {
                return ResourceManager.GetString("STR_CSV_PERIOD", resourceCulture);
            }
        }
        
        internal static string STR_CSV_START_DATE {
            get {
                return ResourceManager.GetString("STR_CSV_START_DATE", resourceCulture);
            }
        }
        
        internal static string STR_CSV_END_DATE {
            get {
                return ResourceManager.GetString("STR_CSV_END_DATE", resourceCulture);
            }
        }
        
        internal static string STR_CSV_BUTTON_DAY {
            get {
                return ResourceManager.GetString("STR_CSV_BUTTON_DAY", resourceCulture);
            }
        }
        
        internal static string STR_CSV_BUTTON_WEEK {
            get {
                return ResourceManager.GetString("STR_CSV_BUTTON_WEEK", resourceCulture);
            }
        }
        
        internal static string STR_CSV_DATE_FORMAT {
            get {
                return ResourceManager.GetString("STR_CSV_DATE_FORMAT", resourceCulture);
            }
        }
        
        internal static string STR_MEASUREMENT_DATE_FORMAT {
            get {
                return ResourceManager.GetString("STR_MEASUREMENT_DATE_FORMAT", resourceCulture);
            }
        }
        
        internal static string STR_CSV_MINI_DATE {
            get {
                return ResourceManager.GetString("STR_CSV_MINI_DATE", resourceCulture);
            }
        }
        
        internal static string STR_APP_LICENSES {
            get {
                return ResourceManager.GetString("STR_APP_LICENSES", resourceCulture);
            }
        }
        
        internal static string STR_HELP_TITLE_ALL {
            get {
                return ResourceManager.GetString("STR_HELP_TITLE_ALL", resourceCulture);
            }
        }

        internal static string STR_HELP_TITLE_CO2 {
            get {
                return ResourceManager.GetString("STR_HELP_TITLE_CO2", resourceCulture);
            }
        }
        
        internal static string STR_WARNING_SENSOR_SETTING_TITLE {
            get {
                return ResourceManager.GetString("STR_WARNING_SENSOR_SETTING_TITLE", resourceCulture);
            }
        }

        internal static string STR_WARNING_SENSOR_SETTING {
            get {
                return ResourceManager.GetString("STR_WARNING_SENSOR_SETTING", resourceCulture);
            }
        }

        internal static string STR_LOADING {
            get {
                return ResourceManager.GetString("STR_LOADING", resourceCulture);
            }
        }
        
        internal static string STR_CONFIRM_FINISH {
            get {
                return ResourceManager.GetString("STR_CONFIRM_FINISH", resourceCulture);
            }
        }

        internal static string STR_WARNING {
            get {
                return ResourceManager.GetString("STR_WARNING", resourceCulture);
            }
        }

        internal static string STR_INVALID_NETWORK {
            get {
                return ResourceManager.GetString("STR_INVALID_NETWORK", resourceCulture);
            }
        }

        internal static string STR_WARNING_CONNECT_WFCO2 {
            get {
                return ResourceManager.GetString("STR_WARNING_CONNECT_WFCO2", resourceCulture);
            }
        }
        
        internal static string STR_SENSOR_OFFLINE {
            get {
                return ResourceManager.GetString("STR_SENSOR_OFFLINE", resourceCulture);
            }
        }
        
        internal static string STR_ERR_GET_SSID {
            get {
                return ResourceManager.GetString("STR_ERR_GET_SSID", resourceCulture);
            }
        }
        
        internal static string STR_ERR_LOCATION_PERMISSION {
            get {
                return ResourceManager.GetString("STR_ERR_LOCATION_PERMISSION", resourceCulture);
            }
        }
        
        internal static string STR_ERR_LOCATION_OFF {
            get {
                return ResourceManager.GetString("STR_ERR_LOCATION_OFF", resourceCulture);
            }
        }
        
        internal static string STR_ERR_PERMISSION_OFF {
            get {
                return ResourceManager.GetString("STR_ERR_PERMISSION_OFF", resourceCulture);
            }
        }

        
        internal static string STR_RESCAN {
            get {
                return ResourceManager.GetString("STR_RESCAN", resourceCulture);
            }
        }
        
        internal static string STR_OFFLINE_WARNING {
            get {
                return ResourceManager.GetString("STR_OFFLINE_WARNING", resourceCulture);
            }
        }

        internal static string STR_ERR_CONNECTION_RETRY_AFTER_RESET {
            get {
                return ResourceManager.GetString("STR_ERR_CONNECTION_RETRY_AFTER_RESET", resourceCulture);
            }
        }
        
        internal static string STR_CONNECTION_CONFIRMATION {
            get {
                return ResourceManager.GetString("STR_CONNECTION_CONFIRMATION", resourceCulture);
            }
        }
    }
}
