/*
 * Drives a PBX switchboard through one PBXIntercom instance, turning PBXCommands values into calls
 * on it and copying back its connection flag, error status, extension lists and responses. Start
 * creates the instance, connects, and only on success loads paging groups and then accounts.
 * CallMethod runs one command and first recreates the instance if End dropped it. Each command
 * method calls PBXIntercom with _hasErrors false and reads its status; a non-zero status goes to
 * ReprocessMethod, which calls the same method again with _hasErrors true while the shared attempt
 * counter allows. Most methods log exceptions instead of throwing them.
 */
namespace TORDABEX.Intercom.API
{
    using TORDABEX.Intercom.API.Classes;
    using TORDABEX.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TORDABEX.Intercom.API.Interfaces;
    using TORDABEX.Intercom.API.Definitions;
    public class PBXIntercomManager : IGrandStreamManager
    {        
        /// <summary>
        /// Retry ceiling for ReprocessMethod. The check is &lt;= before the increment, so counts 0,
        /// 1, 2 and 3 each allow one more retry. A command that keeps failing therefore runs five
        /// times, once plus four retries, and the error is logged when the count reaches 4.
        /// </summary>
        public const int MAX_COUNT_CONNECT_ATTEMPTS = 3;        

        /// <summary>
        /// Shared by every command; Start and CallMethod set it back to 0, so each command has its
        /// own retry budget.
        /// </summary>
        private int? _internalExectionAttempts;
        public int? InternalExectionAttempts
        {
            get { return _internalExectionAttempts; }
            set { _internalExectionAttempts = value; }
        }        
        
        #region PrivateProperties

        /// <summary>
        /// CreateInstance creates this lazily and End sets it to null. Every private command method
        /// checks it for null and does nothing when it is missing.
        /// </summary>
        private PBXIntercom _pbxIntercom;
        public PBXIntercom PbxIntercom
        {
            get { return _pbxIntercom; }
            set { _pbxIntercom = value; }
        }

        private string _extensionFilterBy = String.Empty;
        public string ExtensionFilterBy
        {
            get { return _extensionFilterBy; }
            set { _extensionFilterBy = value; }
        }        

        /// <summary>
        /// GetAllGroups assigns PbxIntercom's list reference here instead of copying its items, so
        /// afterwards this property and PbxIntercom share one list object.
        /// </summary>
        List<string> _groupExtensionsList = new List<string>();
        public List<string> GroupExtensionsList
        {
            get { return _groupExtensionsList; }
            set { _groupExtensionsList = value; }
        }

        /// <summary>
        /// Both GetAllExtensions and GetAllGroups write this, each taking PbxIntercom's list
        /// reference. After Start, it holds the list as it stands after the account fetch.
        /// </summary>
        List<string> _accountExtensionsList = new List<string>();
        public List<string> AccountExtensionsList
        {
            get { return _accountExtensionsList; }
            set { _accountExtensionsList = value; }
        }

        /// <summary>
        /// These four keep the last non-null answer: the command methods copy a response only when
        /// PbxIntercom's is not null, so a call that yields none leaves the previous answer in
        /// place.
        /// </summary>
        public GetPaginggroupResponse ItemResponseGetPaginggroup { get; set; }
        public SIPAccountResponse ItemResponseGetSIPAccount { get; set; }
        public ListBridgedChannelsResponse ItemResponseListBridgedChannels { get; set; }
        public ListUnBridgedChannelsResponse ItemResponseListUnbridgedChannels { get; set; }

        /// <summary>
        /// Copied from PbxIntercom after each call. Null or 0 means no retry, and any other value
        /// sends the command to ReprocessMethod.
        /// </summary>
        private int? _returnedErrorStatusValue;
        public int? ReturnedErrorStatusValue
        {
            get { return _returnedErrorStatusValue; }
            set { _returnedErrorStatusValue = value; }
        }
        /// <summary>
        /// Refreshed from PbxIntercom by Conectar and at the end of CallMethod; Start loads groups
        /// and accounts only when it is true.
        /// </summary>
        public bool SwitchboardIsConnected { get; set; }
        public int MaxCountConectAttempts { get; set; } = MAX_COUNT_CONNECT_ATTEMPTS;

        #endregion PrivateProperties

        #region PrivateVariables

        private string _IpAddress;
        /// <summary>
        /// The IP address, port, user name and password are stored only by the four-argument
        /// constructor and passed unchanged to the PBXIntercom constructor.
        /// </summary>
        private int _Port;
        private string _Username;
        private string _Password;

        #endregion PrivateVariables
        #region PublicMethods

        /// <summary>
        /// Resets the filter, both lists and the attempt counter. The HasValue check passes on
        /// construction because the nullable field starts null.
        /// </summary>
        public PBXIntercomManager()
        {
            this.ExtensionFilterBy = String.Empty;
            this.AccountExtensionsList = new List<string>();
            this.GroupExtensionsList = new List<string>();

            if (!this.InternalExectionAttempts.HasValue)
            {
                this.InternalExectionAttempts = 0;
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, so lists and counter are ready. No PBXIntercom
        /// is created here; CreateInstance does that later from Start or CallMethod.
        /// </summary>
        public PBXIntercomManager(string ip, string port, string user, string password)
            :this()
        {
            this._IpAddress = ip;
            int newPort;
            // A port that is not an integer, such as "abc" or null, falls back to
            // PBXIntercom._paramPort; "8443" becomes 8443.
            this._Port = int.TryParse(port, out newPort) ? newPort : PBXIntercom._paramPort;
            this._Username = user;
            this._Password = password;
        }

        /// <summary>
        /// Order matters: the instance must exist before Conectar, and the lists load only after a
        /// successful connect.
        /// </summary>
        public void Start()
        {            
            try
            {                
                this.CreateInstance();
                this.Conectar();

                if (this.SwitchboardIsConnected)
                {
                    this.InternalExectionAttempts = 0;
                    this.GetAllGroups();
                    this.InternalExectionAttempts = 0;
                    // GetAllGroups also sets AccountExtensionsList, which this call then
                    // overwrites with the account fetch's list.
                    this.GetAllExtensions();
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        /// <summary>
        /// Only clears the reference; the next Start or CallMethod builds a new PBXIntercom from
        /// the stored settings.
        /// </summary>
        public void End()
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom = null;
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        /// <summary>
        /// For dialExtension and dialRinggroup, _paramSearchItem must be "caller;callee"; for
        /// getPaginggroup and getSIPAccount it is the extension to look up. The other commands take
        /// their parameters the same way, separated by ';': updateSIPAccount "extension;permission",
        /// MulticastPaging "caller;pagingnum", MulticastPagingHangup "pagingnum", addPaginggroup
        /// "extension;name;type;members", updatePaginggroup "extension;members;type",
        /// playPromptByOrg "channel;variable;type", dialOubound "caller;outbound", dialOutboundTwo
        /// "outcaller;outcallee", and Hangup, hold, unhold, acceptCall, refuseCall, mute, unmute
        /// "channel"; their answers stay in PbxIntercom's ItemResponse properties.
        /// </summary>
        public void CallMethod(PBXCommands _pbxCommands, string _paramSearchItem = "")
        {
            // Recreates the instance after End. The second check keeps the switch from running
            // with no instance.
            if (this.PbxIntercom == null)
            {
                this.CreateInstance();
            }

            if(this.PbxIntercom != null)
            {                         
                this.InternalExectionAttempts = 0;
                switch (_pbxCommands)
                {
                    case PBXCommands.challenge:
                        // Passes true for _challenge and false for _token and _cookie, while login
                        // gets true for all three through the defaults. Neither path retries.
                        this.Conectar(true, false, false);
                        break;

                    case PBXCommands.login:                        
                        this.Conectar();
                        break;

                    case PBXCommands.listPaginggroup:                        
                        this.GetAllGroups();
                        break;

                    case PBXCommands.listAccount:                        
                        this.GetAllExtensions();
                        break;

                    case PBXCommands.getPaginggroup:                        
                        this.GetPagingGroup(_paramSearchItem);
                        break;

                    case PBXCommands.getSIPAccount:                        
                        this.GetSIPAccount(_paramSearchItem);
                        break;

                    case PBXCommands.dialExtension:     
                        this.DialExtension(_paramSearchItem);
                        break;

                    case PBXCommands.dialRinggroup:
                        this.DialRingGroup(_paramSearchItem);
                        break;

                    case PBXCommands.listBridgedChannels:
                        this.ListBridgedChannels();
                        break;

                    case PBXCommands.listUnBridgedChannels:
                        this.ListUnbridgedChannels();
                        break;

                    // These commands all go through ExecuteCommand, which splits _paramSearchItem
                    // itself. An enum value with no case here reaches default, and only the
                    // connection flag is refreshed.
                    case PBXCommands.getSystemStatus: case PBXCommands.getSystemGeneralStatus: case PBXCommands.updateSIPAccount:
                    case PBXCommands.listOutboundRoute: case PBXCommands.MulticastPaging: case PBXCommands.MulticastPagingHangup:
                    case PBXCommands.addPaginggroup: case PBXCommands.updatePaginggroup: case PBXCommands.playPromptByOrg:
                    case PBXCommands.Hangup: case PBXCommands.hold: case PBXCommands.unhold: case PBXCommands.dialOubound:
                    case PBXCommands.dialOutboundTwo: case PBXCommands.acceptCall: case PBXCommands.refuseCall: case PBXCommands.mute:
                    case PBXCommands.unmute: case PBXCommands.applyChanges: case PBXCommands.listExtensionGroup: case PBXCommands.listPinSets:
                        this.ExecuteCommand(_pbxCommands, _paramSearchItem);
                        break;

                    default:
                        break;
                }

                // Copied after every command, including ones that never connect, so the flag
                // follows PbxIntercom's latest state.
                this.SwitchboardIsConnected = this.PbxIntercom.SwitchboardIsConnected;
            }
        }
        #endregion PublicMethods

        #region PrivateMethods

        #region CreateInstance        

        /// <summary>
        /// Builds PBXIntercom only when none exists, so repeated Start or CallMethod calls reuse
        /// the same instance.
        /// </summary>
        private void CreateInstance()
        {
            if (this.PbxIntercom == null)
            {
                this.PbxIntercom = new PBXIntercom(this._IpAddress, this._Port, this._Username, this._Password);
            }
        }


        #endregion CreateInstance

        #region ConnectionAndAuthentication        

        /// <summary>
        /// Passes the three flags straight to PbxIntercom.Conectar, then copies its connected flag
        /// and error status. It never retries, whatever status comes back.
        /// </summary>
        private void Conectar(bool _challenge = true, bool _token = true, bool _cookie = true)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom.Conectar(_challenge, _token, _cookie);
                    this.SwitchboardIsConnected = this.PbxIntercom.SwitchboardIsConnected;
                    this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        #endregion ConnectionAndAuthentication

        #region GettersAndSetters

        /// <summary>
        /// Fetches accounts with _hasErrors marking a retry, then copies the list and logs its
        /// count. On a non-zero status, ReprocessMethod calls this method again with true, so
        /// retries recurse until the status is 0 or the counter is spent.
        /// </summary>
        private void GetAllExtensions(bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom.GetListAccount(_hasErrors);
                    this.AccountExtensionsList = this.PbxIntercom.AccountExtensionsList;

                    Logger.LogDebug(this.GetType(), $"Extensiones reportadas por la centralita: {this.AccountExtensionsList.Count}");

                    this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;

                    if (this.ReturnedErrorStatusValue.HasValue)
                    {
                        if (this.ReturnedErrorStatusValue.Value != 0)
                        {

                            ReprocessMethod(PBXCommands.listAccount, this.ReturnedErrorStatusValue.Value);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        private void GetAllGroups(bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom.ListPaginggroup(_hasErrors);
                    
                    // Takes both lists from PbxIntercom, so a group listing also refreshes
                    // AccountExtensionsList.
                    this.GroupExtensionsList = this.PbxIntercom.GroupExtensionsList;
                    this.AccountExtensionsList = this.PbxIntercom.AccountExtensionsList;

                    this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;

                    if (this.ReturnedErrorStatusValue.HasValue)
                    {
                        if (this.ReturnedErrorStatusValue.Value != 0)
                        {                            
                            ReprocessMethod(PBXCommands.listPaginggroup, this.ReturnedErrorStatusValue.Value);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        private void GetSIPAccount(string _extension, bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    // The extension reaches PbxIntercom through ParamSIPAccount, not as an
                    // argument, so it must be set before GetSIPAccount. A retry passes _extension
                    // back in, so the same value is set again.
                    this.PbxIntercom.ParamSIPAccount = _extension;                    
                    this.PbxIntercom.GetSIPAccount(_hasErrors);

                    if(this.PbxIntercom.ItemResponseSIPAccount != null) { this.ItemResponseGetSIPAccount = this.PbxIntercom.ItemResponseSIPAccount; }

                    this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;

                    if (this.ReturnedErrorStatusValue.HasValue)
                    {
                        if (this.ReturnedErrorStatusValue.Value != 0)
                        {                            
                            ReprocessMethod(PBXCommands.getSIPAccount, this.ReturnedErrorStatusValue.Value, _extension);
                        }
                    }                    
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        /// <summary>
        /// Expects "caller;callee": "101;102" makes 101 the caller and 102 the callee, and any
        /// further parts are ignored. Both values are cleared first, so a malformed string never
        /// reuses the previous call's numbers. With "101;" or "101", no dial happens and the error
        /// status is not refreshed.
        /// </summary>
        private void DialExtension(string _paramExtensionsCallerCallee = null, bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom.ParamExtensionCaller = null;
                    this.PbxIntercom.ParamExtensionCallee = null;

                    if (!String.IsNullOrWhiteSpace(_paramExtensionsCallerCallee) &&
                        _paramExtensionsCallerCallee.Length > 1 && _paramExtensionsCallerCallee.Contains(";"))
                    {
                        this.PbxIntercom.ParamExtensionCaller = _paramExtensionsCallerCallee.Split(';')[0];
                        this.PbxIntercom.ParamExtensionCallee = _paramExtensionsCallerCallee.Split(';')[1];
                    }

                    if (!String.IsNullOrWhiteSpace(this.PbxIntercom.ParamExtensionCaller) &&
                        !String.IsNullOrWhiteSpace(this.PbxIntercom.ParamExtensionCallee))
                    {
                        this.PbxIntercom.DialExtension(_hasErrors);

                        this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;
                        if (this.ReturnedErrorStatusValue.HasValue)
                        {
                            if (this.ReturnedErrorStatusValue.Value != 0)
                            {
                                ReprocessMethod(PBXCommands.dialExtension, this.ReturnedErrorStatusValue.Value, _paramExtensionsCallerCallee);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        /// <summary>
        /// Parses and checks its input exactly like DialExtension; "101;600" makes 101 the caller
        /// and 600 the callee. The dial goes through DialRinggroup and retries as dialRinggroup.
        /// </summary>
        private void DialRingGroup(string _paramExtensionsCallerCallee = null, bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom.ParamExtensionCaller = null;
                    this.PbxIntercom.ParamExtensionCallee = null;

                    if (!String.IsNullOrWhiteSpace(_paramExtensionsCallerCallee) &&
                        _paramExtensionsCallerCallee.Length > 1 && _paramExtensionsCallerCallee.Contains(";"))
                    {
                        this.PbxIntercom.ParamExtensionCaller = _paramExtensionsCallerCallee.Split(';')[0];
                        this.PbxIntercom.ParamExtensionCallee = _paramExtensionsCallerCallee.Split(';')[1];
                    }

                    if (!String.IsNullOrWhiteSpace(this.PbxIntercom.ParamExtensionCaller) &&
                        !String.IsNullOrWhiteSpace(this.PbxIntercom.ParamExtensionCallee))
                    {
                        this.PbxIntercom.DialRinggroup(_hasErrors);

                        this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;
                        if (this.ReturnedErrorStatusValue.HasValue)
                        {
                            if (this.ReturnedErrorStatusValue.Value != 0)
                            {
                                ReprocessMethod(PBXCommands.dialRinggroup, this.ReturnedErrorStatusValue.Value, _paramExtensionsCallerCallee);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        /// <summary>
        /// Works like GetSIPAccount, but the extension travels in ParamPaginggroup and the answer
        /// is copied to ItemResponseGetPaginggroup.
        /// </summary>
        private void GetPagingGroup(string _extension, bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom.ParamPaginggroup = _extension;
                    this.PbxIntercom.GetPaginggroup(_hasErrors);

                    if (this.PbxIntercom.ItemResponseGetPaginggroup != null) { this.ItemResponseGetPaginggroup = this.PbxIntercom.ItemResponseGetPaginggroup; }

                    this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;

                    if (this.ReturnedErrorStatusValue.HasValue)
                    {
                        if (this.ReturnedErrorStatusValue.Value != 0)
                        {
                            ReprocessMethod(PBXCommands.getPaginggroup, this.ReturnedErrorStatusValue.Value, _extension);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        /// <summary>
        /// Takes no parameter. A non-null result is copied, and a non-zero status retries the
        /// listing with _hasErrors true.
        /// </summary>
        private void ListBridgedChannels(bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom.ListBridgedChannels(_hasErrors);

                    if (this.PbxIntercom.ItemResponseListBridgedChannels != null) { this.ItemResponseListBridgedChannels = this.PbxIntercom.ItemResponseListBridgedChannels; }

                    this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;

                    if (this.ReturnedErrorStatusValue.HasValue)
                    {
                        if (this.ReturnedErrorStatusValue.Value != 0)
                        {
                            this.ReprocessMethod(PBXCommands.listBridgedChannels, this.ReturnedErrorStatusValue.Value);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        /// <summary>
        /// Mirrors ListBridgedChannels for unbridged channels, reading
        /// ItemResponseListUnBridgedChannels.
        /// </summary>
        private void ListUnbridgedChannels(bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    this.PbxIntercom.ListUnBridgedChannels(_hasErrors);

                    if (this.PbxIntercom.ItemResponseListUnBridgedChannels != null) { this.ItemResponseListUnbridgedChannels = this.PbxIntercom.ItemResponseListUnBridgedChannels; }

                    this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;

                    if (this.ReturnedErrorStatusValue.HasValue)
                    {
                        if (this.ReturnedErrorStatusValue.Value != 0)
                        {
                            ReprocessMethod(PBXCommands.listUnBridgedChannels, this.ReturnedErrorStatusValue.Value);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        /// <summary>
        /// Runs the commands whose answers are read from PbxIntercom's ItemResponse properties;
        /// _paramSearchItem holds their parameters as CallMethod describes.
        /// </summary>
        private void ExecuteCommand(PBXCommands _pbxCommands, string _paramSearchItem = "", bool _hasErrors = false)
        {
            try
            {
                if (this.PbxIntercom != null)
                {
                    // Splits on ';', trims each part and appends four empty strings, so indexes 0
                    // to 3 always exist. For example, "201 ; 5" gives "201", "5" and four empties,
                    // and null or "" gives five empties.
                    string[] _params = (_paramSearchItem ?? String.Empty).Split(';').Select(p => p.Trim()).Concat(Enumerable.Repeat(String.Empty, 4)).ToArray();

                    switch (_pbxCommands)
                    {
                        case PBXCommands.getSystemStatus: this.PbxIntercom.GetSystemStatus(_hasErrors); break;
                        case PBXCommands.getSystemGeneralStatus: this.PbxIntercom.GetSystemGeneralStatus(_hasErrors); break;
                        case PBXCommands.updateSIPAccount:
                            this.PbxIntercom.ParamSIPAccount = _params[0];
                            this.PbxIntercom.ParamPermission = _params[1];
                            // UpdateSIPAccount gets the extension both through ParamSIPAccount and
                            // as an argument.
                            this.PbxIntercom.UpdateSIPAccount(_params[0], _hasErrors);
                            break;
                        case PBXCommands.listOutboundRoute: this.PbxIntercom.ListOutboundRoute(_hasErrors); break;
                        case PBXCommands.MulticastPaging:
                            this.PbxIntercom.ParamExtensionCaller = _params[0];
                            this.PbxIntercom.ParamPaginggroup = _params[1];
                            this.PbxIntercom.MulticastPaging(_hasErrors);
                            break;
                        case PBXCommands.MulticastPagingHangup:
                            this.PbxIntercom.ParamPaginggroup = _params[0];
                            this.PbxIntercom.MulticastPagingHangup(_hasErrors);
                            break;
                        case PBXCommands.addPaginggroup:
                            // Slot order differs between the two group commands: addPaginggroup
                            // reads extension, name, type, members, while updatePaginggroup reads
                            // extension, members, type.
                            this.PbxIntercom.ParamPaginggroup = _params[0];
                            this.PbxIntercom.PaginggroupName = _params[1];
                            this.PbxIntercom.ParamPaginggroupType = _params[2];
                            this.PbxIntercom.ParamMembers = _params[3];
                            this.PbxIntercom.AddPaginggroup(_hasErrors);
                            break;
                        case PBXCommands.updatePaginggroup:
                            this.PbxIntercom.ParamPaginggroup = _params[0];
                            this.PbxIntercom.ParamMembers = _params[1];
                            this.PbxIntercom.ParamPaginggroupType = _params[2];
                            this.PbxIntercom.UpdatePaginggroup(_params[0], _hasErrors);
                            break;
                        case PBXCommands.playPromptByOrg:
                            this.PbxIntercom.ParamChannel = _params[0];
                            this.PbxIntercom.ParamPromptVariable = _params[1];
                            this.PbxIntercom.ParamPromptType = _params[2];
                            this.PbxIntercom.PlayPromptByOrg(_hasErrors);
                            break;
                        case PBXCommands.dialOubound:
                        case PBXCommands.dialOutboundTwo:
                            this.PbxIntercom.ParamExtensionCaller = _params[0];
                            this.PbxIntercom.ParamExtensionCallee = _params[1];
                            // Both dial commands fill the same caller and callee and differ only
                            // in the PbxIntercom method called. Unlike DialExtension, blank values
                            // are not rejected here.
                            if (_pbxCommands == PBXCommands.dialOubound) { this.PbxIntercom.DialOutbound(_hasErrors); } else { this.PbxIntercom.DialOutboundTwo(_hasErrors); }
                            break;
                        case PBXCommands.applyChanges: this.PbxIntercom.ApplyChanges(_hasErrors); break;
                        case PBXCommands.listExtensionGroup: this.PbxIntercom.ListExtensionGroup(_hasErrors); break;
                        case PBXCommands.listPinSets: this.PbxIntercom.ListPinSets(_hasErrors); break;
                        case PBXCommands.Hangup: this.PbxIntercom.ParamChannel = _params[0]; this.PbxIntercom.Hangup(_hasErrors); break;
                        case PBXCommands.hold: this.PbxIntercom.ParamChannel = _params[0]; this.PbxIntercom.Hold(_hasErrors); break;
                        case PBXCommands.unhold: this.PbxIntercom.ParamChannel = _params[0]; this.PbxIntercom.Unhold(_hasErrors); break;
                        case PBXCommands.acceptCall: this.PbxIntercom.ParamChannel = _params[0]; this.PbxIntercom.AcceptCall(_hasErrors); break;
                        case PBXCommands.refuseCall: this.PbxIntercom.ParamChannel = _params[0]; this.PbxIntercom.RefuseCall(_hasErrors); break;
                        case PBXCommands.mute: this.PbxIntercom.ParamChannel = _params[0]; this.PbxIntercom.Mute(_hasErrors); break;
                        case PBXCommands.unmute: this.PbxIntercom.ParamChannel = _params[0]; this.PbxIntercom.Unmute(_hasErrors); break;
                    }

                    this.ReturnedErrorStatusValue = this.PbxIntercom.ReturnedErrorStatusValue;

                    // One retry path serves every command here. The original _paramSearchItem, not
                    // the split array, is passed on, so the retry splits it again.
                    if (this.ReturnedErrorStatusValue.HasValue && this.ReturnedErrorStatusValue.Value != 0)
                    {
                        this.ReprocessMethod(_pbxCommands, this.ReturnedErrorStatusValue.Value, _paramSearchItem);
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }

        #endregion GettersAndSetters        

        #region PrivateHelpersMethos                

        /// <summary>
        /// Retries a failed command by calling its method again with _hasErrors true; that method
        /// may call back here, so the retries recurse. The counter is shared and not reset on this
        /// path, so every failed retry moves it one step closer to the limit.
        /// </summary>
        private void ReprocessMethod(PBXCommands reprocesssMethodName, int? _statusMethodReturned, string _paramSearchItem = "")
        {
            try
            {
                // A null status counts as 0 and resets the counter instead of retrying. The
                // callers in this class pass only non-zero values.
                int statusReturned = _statusMethodReturned.HasValue ? _statusMethodReturned.Value : 0;

                if (statusReturned == 0)
                {
                    this.InternalExectionAttempts = 0;
                }
                else
                {
                    statusReturned = (statusReturned < 0 ? (statusReturned * -1) : statusReturned);

                    // Logs only once the counter passes the constant, which happens at 4 after
                    // four retries. From then on, the next check stops any further retry.
                    if (this.InternalExectionAttempts > MAX_COUNT_CONNECT_ATTEMPTS)
                    {
                        Logger.LogError(this.GetType(), $"Error: Error reprocessing the method: {reprocesssMethodName.ToString()}. Attempts: {this.InternalExectionAttempts}");
                    }

                    if (this.InternalExectionAttempts <= MAX_COUNT_CONNECT_ATTEMPTS)
                    {
                        // The increment comes before the retry call, so the nested ReprocessMethod
                        // inside that call already sees the new count. Incrementing after the call
                        // would let a persistent failure recurse without bound.
                        this.InternalExectionAttempts = this.InternalExectionAttempts + 1;

                        // Same mapping as CallMethod except challenge and login, which have no
                        // case here and so are never retried.
                        switch (reprocesssMethodName)
                        {
                            case PBXCommands.listPaginggroup:
                                this.GetAllGroups(true);
                                break;

                            case PBXCommands.listAccount:
                                this.GetAllExtensions(true);
                                break;

                            case PBXCommands.getPaginggroup:
                                this.GetPagingGroup(_paramSearchItem, true);
                                break;

                            case PBXCommands.getSIPAccount:
                                this.GetSIPAccount(_paramSearchItem, true);
                                break;

                            case PBXCommands.dialExtension:
                                this.DialExtension(_paramSearchItem, true);
                                break;

                            case PBXCommands.dialRinggroup:
                                this.DialRingGroup(_paramSearchItem, true);
                                break;

                            case PBXCommands.listBridgedChannels:
                                this.ListBridgedChannels(true);
                                break;

                            case PBXCommands.listUnBridgedChannels:
                                this.ListUnbridgedChannels(true);
                                break;

                            case PBXCommands.getSystemStatus: case PBXCommands.getSystemGeneralStatus: case PBXCommands.updateSIPAccount:
                            case PBXCommands.listOutboundRoute: case PBXCommands.MulticastPaging: case PBXCommands.MulticastPagingHangup:
                            case PBXCommands.addPaginggroup: case PBXCommands.updatePaginggroup: case PBXCommands.playPromptByOrg:
                            case PBXCommands.Hangup: case PBXCommands.hold: case PBXCommands.unhold: case PBXCommands.dialOubound:
                            case PBXCommands.dialOutboundTwo: case PBXCommands.acceptCall: case PBXCommands.refuseCall: case PBXCommands.mute:
                            case PBXCommands.unmute: case PBXCommands.applyChanges: case PBXCommands.listExtensionGroup: case PBXCommands.listPinSets:
                                this.ExecuteCommand(reprocesssMethodName, _paramSearchItem, true);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.LogException(this.GetType(), ex, false); }
        }               

        #endregion PrivateHelpersMethos

        #endregion PrivateMethods
    }
}
