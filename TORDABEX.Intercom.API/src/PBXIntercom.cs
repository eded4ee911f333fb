using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Classes;
using TORDABEX.Intercom.API.Definitions;
using TORDABEX.Intercom.API.Entities;
using TORDABEX.Intercom.API.Interfaces;
using TORDABEX.Utils;

namespace TORDABEX.Intercom.API
{
    /// <summary>
    /// Each public command method catches and logs its own exceptions and returns void. A caller
    /// therefore never sees a failure as an exception and has to read the state properties after
    /// every call to know what happened.
    /// </summary>
    public class PBXIntercom : IGrandStream
    {
        #region Atributos
        public const string _paramWAN = "203.0.113.10";          //Constante. IP pública del servidor PBX  
        /// <summary>
        /// Default host that the constructor uses when ip is null. It is read only there, where it
        /// is written into PbxUrl.
        /// </summary>
        public const string _paramLAN = "192.168.1.232";         //Constante. IP de red local del servidor PBX  
        public const string _paramDOMAIN = "pbx-host.example";   //Constante. Dominio Web de la derección IP de red pública del servidor PBX  
        /// <summary>
        /// Default port that the constructor uses when port is null. It is placed in an https URL,
        /// so the API has to answer with TLS on this port.
        /// </summary>
        public const int _paramPort = 8089;                      //SSL Port de conexion a la central  
        /// <summary>
        /// Default for PbxVersion, which goes out as the Version field of the challenge request.
        /// CreateItemRequest refuses to build the challenge when PbxVersion is empty.
        /// </summary>
        public const string _paramVersion = "1.0";               //Constante. Version de la API de Gandstream  
        /// <summary>
        /// Default for PbxUser when the constructor gets null. The user name travels in both the
        /// challenge and the login request, so it has to be the account whose password is in
        /// PbxPassword.
        /// </summary>
        public const string _paramUser = "cdrapi";               //Constante. Usuario de conexion a la central  
        /// <summary>
        /// Default for PbxPassword when the constructor gets null. The password itself is never
        /// serialized into any request: it only enters CreateToken, where it is appended to the
        /// challenge before hashing.
        /// </summary>
        public const string _paramPassword = "YOUR_PBX_PASSWORD"; //Constante. Contraseña de acceso de conexion a la central  
        /// <summary>
        /// Default for PbxContentType. CreateWebRequest and CreateWebResponse each stop with a
        /// logged error when that property is empty, so clearing it disables every command, the
        /// connection steps included.
        /// </summary>
        public const string _paramContentType = "application/json";     //Constante. ContentType que aceptan los objeto request y response  
        public const string _ExtensionCaller = "1005";
        public const string _ExtensionCallee = "6408";
        /// <summary>
        /// Read only in the constructor, where it is copied into PbxUrl. Setting it afterwards does
        /// not change the address that requests go to.
        /// </summary>
        public string PbxIpAddress { get { return this._pbxIpAddress; } set { this._pbxIpAddress = value; } }  //IP para aplicar en la conexion
        /// <summary>
        /// Like PbxIpAddress, only the constructor reads it, so a later change has no effect on
        /// PbxUrl. The constructor always leaves it with a value.
        /// </summary>
        public int? PbxPort { get { return this._pbxPort; } set { this._pbxPort = value; } }                  //Puerto para aplicar en la onexion  
        /// <summary>
        /// Single endpoint for every command: each call posts to this same URL, and commands are
        /// told apart only by the Action field in the JSON body. It is also copied into the login
        /// request. An empty value makes CreateWebRequest log and give up before any request object
        /// exists.
        /// </summary>
        public string PbxUrl { get { return this._pbxUrl; } set { this._pbxUrl = value; } }             //URL para utilizar en la conexion  
        /// <summary>
        /// Sent as User in the challenge and the login request. CreateItemRequest refuses to build
        /// either of them while it is empty.
        /// </summary>
        public string PbxUser { get { return this._pbxUser ; } set { this._pbxUser = value; } }         //Usuario de conexion  
        /// <summary>
        /// Assigned to every outgoing request. Its emptiness is checked twice, once before the body
        /// is written and once before the response is read.
        /// </summary>
        public string PbxContentType { get { return this._pbxContentType; } set { this._pbxContentType = value; } }  //ContentType que acepta el objeto de request y response  
        /// <summary>
        /// Concatenated after PbxChallenge and hashed by CreateToken. An empty password leaves
        /// Token empty, so the login that follows is never built.
        /// </summary>
        public string PbxPassword { get { return this._pbxPassword; } set { this._pbxPassword = value; } }       //Contraseña de la conexion, la cual es usada par hacer el encriptado  
        /// <summary>
        /// Sent only in the challenge request, and required there.
        /// </summary>
        public string PbxVersion { get { return this._pbxVersion; } set { this._pbxVersion = value; } }          //Versión de API de Gandstream con la que es posible conectar  
        /// <summary>
        /// Replaced by a new request at the start of every CreateWebRequest and read by the
        /// CreateWebResponse that follows. The two halves of a command therefore have to run back
        /// to back on this instance, because a command started in between would replace the request
        /// whose response is awaited.
        /// </summary>
        public HttpWebRequest PbxWebRequest { get { return this._pbxWebRequest; } set { this._pbxWebRequest = value; } }   //request que se enviará a la central
        /// <summary>
        /// Object that CreateWebRequest serializes with Newtonsoft.Json as the body.
        /// CreateItemRequest sets it to null first and assigns it only when the command's inputs
        /// pass their checks, so a null here after CreateWebRequest means no request was built for
        /// the current command.
        /// </summary>
        public object PbxItemRequest { get { return this._pbxItemRequest; } set { this._pbxItemRequest = value; } }         //réplica del objeto request a enviar a la cebtral   
        /// <summary>
        /// Runtime type of PbxItemRequest, assigned at the same places as PbxItemRequest whenever a
        /// request is accepted.
        /// </summary>
        public Type PbxItemRequestType { get { return this._pbxItemRequestType; } set { this._pbxItemRequestType = value; } }  //Tipo de objeto que tiene el request almacenado en PbxItemRequest   
        /// <summary>
        /// Group number sent by getPaginggroup (as Paginggroup), by MulticastPaging and
        /// MulticastPagingHangup (as Pagingnum), by addPaginggroup (as Extension) and by
        /// updatePaginggroup (as Paginggroup). Each of them refuses to build its request while it
        /// is empty. A listPaginggroup response overwrites it with a composite value, as explained
        /// in CreateItemResponse.
        /// </summary>
        public string ParamPaginggroup { get { return this._paramPaginggroup; } set { this._paramPaginggroup = value; } }    //Parámetro de los listados de pagging group  
        /// <summary>
        /// Extension number sent by getSIPAccount and updateSIPAccount, both of which refuse to
        /// build their request while it is empty. UpdateSIPAccount replaces it only when it is
        /// given a non-empty argument.
        /// </summary>
        public string ParamSIPAccount { get { return this._paramSIPAccount; } set { this._paramSIPAccount = value; } }        //Parámetro de los listados de sip group     
        /// <summary>
        /// Sent as Paginggroup_Name by addPaginggroup, which requires it. A listPaginggroup
        /// response sets it to the name of the last group in the list.
        /// </summary>
        public string PaginggroupName { get { return this._paginggroupName; } set { this._paginggroupName = value; } }       //Nombre del pagging group  
        /// <summary>
        /// Sent as Paginggroup_Type by addPaginggroup and updatePaginggroup, with no emptiness
        /// check. A listPaginggroup response sets it to the last listed group's type.
        /// </summary>
        public string ParamPaginggroupType { get { return this._paramPaginggroupType; } set { this._paramPaginggroupType = value; } }        //Tipo del pagging group: "Page", "Paging", "Group" o "intercom"  
        /// <summary>
        /// Calling side of a call. It is sent as Caller by dialExtension, MulticastPaging and
        /// dialOutbound, and as Outcaller by dialRinggroup and dialOutboundTwo. Every one of those
        /// commands requires it to be non-empty.
        /// </summary>
        public string ParamExtensionCaller { get { return this._paramExtensionCaller; } set { this._paramExtensionCaller = value; } }           //Parámetro del número de extensión que organiza la llamada  
        /// <summary>
        /// Called side of a call. It is sent as Callee by dialExtension, as Ringgroup by
        /// dialRinggroup, as Outbound by dialOutbound and as Outcallee by dialOutboundTwo. Every
        /// one of them requires it to be non-empty.
        /// </summary>
        public string ParamExtensionCallee { get { return this._paramExtensionCallee; } set { this._paramExtensionCallee = value; } }           //Parámetro del número de extensión que será requerida en la llamada  
        /// <summary>
        /// Status of the last parsed response, or null when none was parsed. CreateWebRequest and
        /// CreateItemResponse both reset it, so a failed send, an empty body or a body that
        /// deserializes to null leaves it null. The code treats 0 as success and any other value as
        /// an error.
        /// </summary>
        public int? ReturnedErrorStatusValue { get { return this._returnedErrorStatusValue; } set { this._returnedErrorStatusValue = value; } }    //status devuelto en el response  
        /// <summary>
        /// Name of the PBXCommands member being run, taken from ToString in CreateItemRequest. It
        /// is sent verbatim as the Action field, so every enum member name has to match the API's
        /// action name exactly, including case.
        /// </summary>
        public string PbxCommandExecute { get { return this._pbxCommandExecute; } set { this._pbxCommandExecute = value; } }    //Método a ejecutar de la API de Grandstream centralita MyPBX u1000  
        /// <summary>
        /// Challenge text from the last challenge response. CreateToken needs it, and Conectar
        /// requires it to be non-empty before it sets SwitchboardIsConnected.
        /// </summary>
        public string PbxChallenge { get { return this._pbxchallenge; } set { this._pbxchallenge = value; } }                    //Challenge para aplicar en el proceso de encriptado del Token  
        /// <summary>
        /// MD5 token made by CreateToken. The login request is built only when the token is
        /// non-empty, and it is empty whenever the challenge or the password was empty at the time
        /// of hashing.
        /// </summary>
        public string Token { get { return this._token; } set { this._token = value; } }          //Token de conexión  
        /// <summary>
        /// Session cookie from the last login response. Every command other than challenge and
        /// login requires it, and SetItemRequest logs and drops any request while it is empty.
        /// </summary>
        public string Cookie { get { return this._cookie; } set { this._cookie = value; } }       //Cookie de conexión que se asignará a todos los request que se envien a la central              
        /// <summary>
        /// Holds the JSON of the request just sent once CreateWebRequest returns, and the raw
        /// response body once CreateWebResponse has read it. CreateItemResponse and
        /// ReadItemResponse deserialize from it. When the response cannot be read it still holds
        /// the request JSON.
        /// </summary>
        public string JsonOutput { get { return this._jsonOutput; } set { this._jsonOutput = value; } }  //Almacena el contenido JSON del request o response antes de deserializar      
        /// <summary>
        /// Sorted collection of group extensions gathered from listPaginggroup responses. Entries
        /// are added without duplicates, and only the constructor empties it, so it grows across
        /// calls.
        /// </summary>
        public List<string> GroupExtensionsList { get { return this._groupExtensionsList; } set { this._groupExtensionsList = value; } } //Lista de extensiones de un grupo          
        /// <summary>
        /// Sorted collection of extensions fed both by the members of listed paging groups and by
        /// listAccount results. It holds no duplicates and is only emptied by the constructor, so
        /// the two sources mix in it.
        /// </summary>
        public List<string> AccountExtensionsList { get { return this._accountExtensionsList; } set { this._accountExtensionsList = value; } } //Lista de extensiones de una cuenta  
        /// <summary>
        /// Channel argument for Hangup, hold, unhold, mute, unmute, acceptCall, refuseCall and
        /// playPromptByOrg. Each of these refuses to build its request while the value is empty.
        /// </summary>
        public string ParamChannel { get { return this._paramChannel; } set { this._paramChannel = value; } }          //Parámetro del canal de la llamada (hangup, hold, unhold, mute, unmute, acceptCall, refuseCall, playPromptByOrg)  
        /// <summary>
        /// Sent as Members by addPaginggroup and updatePaginggroup. Neither command checks it for
        /// emptiness.
        /// </summary>
        public string ParamMembers { get { return this._paramMembers; } set { this._paramMembers = value; } }          //Parámetro de los miembros de un pagging group (addPaginggroup, updatePaginggroup)  
        /// <summary>
        /// Sent as Permission by updateSIPAccount, which refuses to build its request while it is
        /// empty.
        /// </summary>
        public string ParamPermission { get { return this._paramPermission; } set { this._paramPermission = value; } }    //Parámetro del permiso de una cuenta SIP (updateSIPAccount)  
        /// <summary>
        /// Sent as Type by playPromptByOrg without an emptiness check.
        /// </summary>
        public string ParamPromptType { get { return this._paramPromptType; } set { this._paramPromptType = value; } }    //Parámetro del tipo del prompt (playPromptByOrg)  
        /// <summary>
        /// Sent as Variable by playPromptByOrg, which requires it together with ParamChannel.
        /// </summary>
        public string ParamPromptVariable { get { return this._paramPromptVariable; } set { this._paramPromptVariable = value; } }    //Parámetro de la variable del prompt (playPromptByOrg)  
        #region "Atributos privados"
        /// <summary>
        /// Backing fields. Most start as empty strings and the constructor sets them again, so the
        /// getters return empty strings, not null, unless a caller assigns null explicitly.
        /// </summary>
        private string _pbxIpAddress = String.Empty;                //Almacena la ip para aplicar en la conexion
        /// <summary>
        /// Nullable, but the constructor always assigns it a value, so PbxPort.Value does not throw
        /// when the constructor builds PbxUrl.
        /// </summary>
        private int? _pbxPort;                                      //Almacena el puerto para aplicar en la onexion  
        private string _pbxUrl = String.Empty;                      //Almacena la url para utilizar en la conexion  
        private string _pbxContentType = String.Empty;              //Almacena el ContentType que acepta el objeto de request y response  
        private string _pbxUser = String.Empty;                     //Almacena el usuario de conexion  
        private string _pbxPassword = String.Empty;                 //Almacena la contraseña de la conexion, la cual es usada par hacer el encriptados  
        private string _pbxVersion = String.Empty;                  //Almacena la Versión de API de Gandstream con la que es posible conectar  
        private HttpWebRequest _pbxWebRequest;                      //AlmacenaEl request que se enviará a la central
        private object _pbxItemRequest;                             //Almacena una réplica del objeto request a enviar a la cebtral  
        private Type _pbxItemRequestType;                           //Almacena el tipo de objeto que tiene el request almacenado en PbxItemRequest   
        private string _paramPaginggroup = String.Empty;            //Almacena el parámetro de los listados de pagging group  
        private string _paramSIPAccount = String.Empty;             //Almacena el parámetro de los listados de sip group     
        private string _paginggroupName = String.Empty;             //Almacena el nombre del pagging group  
        private string _paramPaginggroupType = String.Empty;        //Almacena el tipo del pagging group: "Page", "Paging", "Group" o "intercom"  
        private string _paramExtensionCaller = String.Empty;        //Almacena el parámetro del número de extensión que organiza la llamada  
        private string _paramExtensionCallee = String.Empty;        //Almacena el parámetro del número de extensión que será requerida en la llamada  
        private int? _returnedErrorStatusValue;                     //Almacena el status devuelto en el response  
        /// <summary>
        /// Public field, not a property. Only Conectar writes it, setting it true when the
        /// challenge, token and cookie are all non-empty. Every command method checks it and does
        /// nothing while it is false, so a new instance has to go through Conectar, directly or
        /// through reprocess, before any command runs.
        /// </summary>
        public bool SwitchboardIsConnected;                         //Indica si es siguen vigente los datos de conexion derivados del challenge, Token y password
        private string _pbxCommandExecute = String.Empty;           //Almacena el método a ejecutar de la API de Grandstream centralita MyPBX u1000  
        private string _pbxchallenge = String.Empty;                //Almacena el challenge para aplicar en el proceso de encriptado del Token  
        private string _token = String.Empty;                       //Almacena el oken de conexión  
        private string _cookie = String.Empty;                      //Almacena la cookie de conexión que se asignará a todos los request que se envien a la central              
        private string _jsonOutput = String.Empty;                  //Almacena almacena el contenido JSON del request o response antes de deserializar   
        /// <summary>
        /// The constructor replaces this list with a new one, and AddItemIntoGroupExtensionsList
        /// creates a new one if a caller has set the property to null.
        /// </summary>
        private List<string> _groupExtensionsList = new List<string>();  //Almacena la lista de extensiones de los grupos  
        /// <summary>
        /// Same as the group list: the constructor replaces it, and
        /// AddItemIntoAccountExtensionsList creates a new one when the property is null.
        /// </summary>
        private List<string> _accountExtensionsList = new List<string>(); //Almacena la lista de extensiones de las cuentas que tienen extensiones SIP 
        private string _paramChannel = String.Empty;                //Almacena el parámetro del canal de la llamada  
        private string _paramMembers = String.Empty;                //Almacena el parámetro de los miembros de un pagging group  
        private string _paramPermission = String.Empty;             //Almacena el parámetro del permiso de una cuenta SIP  
        private string _paramPromptType = String.Empty;             //Almacena el parámetro del tipo del prompt  
        private string _paramPromptVariable = String.Empty;         //Almacena el parámetro de la variable del prompt  
        #endregion
        //Clases de uso
        #region"Clases de conexion"
        private ChallengeRequest _itemRequestChallenge;        //Clase para almacenar el request de la petición challenge   
        /// <summary>
        /// Request and response holders for the ten commands handled case by case in
        /// CreateItemRequest and CreateItemResponse. Request holders are created on first use and
        /// then reused, each accepted call overwriting the fields it sends. Response holders are
        /// replaced by every deserialization, and CleanAllUnnecessaryProperties sets them all to
        /// null.
        /// </summary>
        private ChallengeResponse _itemResponseChallenge;      //Clase para almacenar el response de la petición challenge   

        /// <summary>
        /// The login request holder keeps the last Action, Url, Token and User between calls. A
        /// later accepted login rewrites all four before the holder is serialized again.
        /// </summary>
        private LoginRequest _itemRequestLogin;               //Clase para almacenar el request de la petición login   
        private LoginResponse _itemResponseLogin;             //Clase para almacenar el response de la petición login   
        #endregion
        #region"Clases de gestion de cuentas"
        private ListPaginggroupRequest _itemRequestListPaginggroup;       //Clase para almacenar el request de la petición ListPaginggroup   
        private ListPaginggroupResponse _itemResponseListPaginggroup;     //Clase para almacenar el response de la petición ListPaginggroup   

        private ListAccountRequest _itemRequestListAccount;      //Clase para almacenar el request de la petición ListAccount   
        private ListAccountResponse _itemResponseListAccount;    //Clase para almacenar el response de la petición ListAccount   

        /// <summary>
        /// The GetPaginggroup request holder keeps the last group number it sent. It is overwritten
        /// from ParamPaginggroup on each accepted call.
        /// </summary>
        private GetPaginggroupRequest _itemRequestGetPaginggroup;              //Clase para almacenar el request de la petición GetPaginggroup   
        private GetPaginggroupResponse _itemResponseGetPaginggroup;            //Clase para almacenar el response de la petición GetPaginggroup  

        private SIPAccountRequest _itemRequestSIPAccount;       //Clase para almacenar el request de la petición SIPAccount   
        private SIPAccountResponse _itemResponseSIPAccount;     //Clase para almacenar el response de la petición SIPAccount   

        private DialExtensionRequest _itemRequestDialExtension;       //Clase para almacenar el request de la petición dialExtension   
        private DialExtensionResponse _itemResponseDialExtension;     //Clase para almacenar el response de la petición dialExtension   

        private DialRinggroupRequest _itemRequestDialRinggroup;       //Clase para almacenar el request de la petición dialRinggroup   
        private DialRinggroupResponse _itemResponseDialRinggroup;     //Clase para almacenar el response de la petición dialRinggroup   

        private ListBridgedChannelsRequest _itemRequestListBridgedChannels;       //Clase para almacenar el request de la petición ListBridgedChannels   
        private ListBridgedChannelsResponse _itemResponseListBridgedChannels;     //Clase para almacenar el response de la petición ListBridgedChannels   

        private ListUnBridgedChannelsRequest _itemRequestListUnBridgedChannels;       //Clase para almacenar el request de la petición ListUnBridgedChannels   
        private ListUnBridgedChannelsResponse _itemResponseListUnBridgedChannels;     //Clase para almacenar el response de la petición ListUnBridgedChannels   
        #endregion
        //Propiedades de la clase
        public ChallengeRequest ItemRequestChallenge { get { return this._itemRequestChallenge; } set { this._itemRequestChallenge = value; } }                 //Clase de la item resquest de la petición challenge
        /// <summary>
        /// Replaced by every parsed challenge response, including an unsuccessful one, so it
        /// reflects the latest reply and not the latest success.
        /// </summary>
        public ChallengeResponse ItemResponseChallenge { get { return _itemResponseChallenge; } set { this._itemResponseChallenge = value; } }                //Clase de la item response de la petición challenge

        public LoginRequest ItemRequestLogin { get { return this._itemRequestLogin; } set { this._itemRequestLogin = value; } }           //Clase de la item resquest de la petición login   
        /// <summary>
        /// Login response from the latest parse. Its Cookie is copied into the Cookie property
        /// whether or not the status was 0.
        /// </summary>
        public LoginResponse ItemResponseLogin { get { return _itemResponseLogin; } set { this._itemResponseLogin = value; } }            //Clase de la item response de la petición login   

        public ListPaginggroupRequest ItemRequestListPaginggroup { get { return this._itemRequestListPaginggroup; } set { this._itemRequestListPaginggroup = value; } }         //Clase de la item request de la petición ListPaginggroup
        /// <summary>
        /// Last listPaginggroup response. Parsing it also fed both extension lists and the three
        /// paging Param* values.
        /// </summary>
        public ListPaginggroupResponse ItemResponseListPaginggroup { get { return this._itemResponseListPaginggroup; } set { this._itemResponseListPaginggroup = value; } }     //Clase de la item response de la petición ListPaginggroup

        public ListAccountRequest ItemRequestListAccount { get { return this._itemRequestListAccount; } set { this._itemRequestListAccount = value; } }             //Clase de la item request de la petición ListAccount
        /// <summary>
        /// Last listAccount response. Its Extension values have been merged into
        /// AccountExtensionsList.
        /// </summary>
        public ListAccountResponse ItemResponseListAccount { get { return this._itemResponseListAccount; } set { this._itemResponseListAccount = value; } }         //Clase de la item response de la petición ListAccount

        public GetPaginggroupRequest ItemRequestGetPaginggroup { get { return this._itemRequestGetPaginggroup; } set { this._itemRequestGetPaginggroup = value; } }               //Clase de la item request de la petición GetPaginggroup
        /// <summary>
        /// Last getPaginggroup response. Unlike the listing, parsing it changes no other property
        /// besides the status.
        /// </summary>
        public GetPaginggroupResponse ItemResponseGetPaginggroup { get { return this._itemResponseGetPaginggroup; } set { this._itemResponseGetPaginggroup = value; } }           //Clase de la item response de la petición GetPaginggroup

        public SIPAccountRequest ItemRequestSIPAccount { get { return this._itemRequestSIPAccount; } set { this._itemRequestSIPAccount = value; } }             //Clase de la item request de la petición SIPAccount
        /// <summary>
        /// Last getSIPAccount response, with Extension, Cti_Feature_Privilege,
        /// Sip_Presence_Settings and voicemail sub-objects, any of which can be null.
        /// </summary>
        public SIPAccountResponse ItemResponseSIPAccount { get { return this._itemResponseSIPAccount; } set { this._itemResponseSIPAccount = value; } }         //Clase de la item response de la petición SIPAccount

        public DialExtensionRequest ItemRequestDialExtension { get { return this._itemRequestDialExtension; } set { this._itemRequestDialExtension = value; } }             //Clase de la item request de la petición dialExtension
        /// <summary>
        /// Last dialExtension response. Its Status is also copied to ReturnedErrorStatusValue.
        /// </summary>
        public DialExtensionResponse ItemResponseDialExtension { get { return this._itemResponseDialExtension; } set { this._itemResponseDialExtension = value; } }         //Clase de la item response de la petición dialExtension

        public DialRinggroupRequest ItemRequestDialRinggroup { get { return this._itemRequestDialRinggroup; } set { this._itemRequestDialRinggroup = value; } }           //Clase de la item request de la petición dialRinggroup
        /// <summary>
        /// DialRinggroup checks this right after the call. When the call fails before the body is
        /// deserialized, it still holds the previous call's response.
        /// </summary>
        public DialRinggroupResponse ItemResponseDialRinggroup { get { return this._itemResponseDialRinggroup; } set { this._itemResponseDialRinggroup = value; } }       //Clase de la item response de la petición dialRinggroup

        public ListBridgedChannelsRequest ItemRequestListBridgedChannels { get { return this._itemRequestListBridgedChannels; } set { this._itemRequestListBridgedChannels = value; } }                       //Clase de la item request de la petición ListBridgedChannels   
        /// <summary>
        /// Last listBridgedChannels response: one entry per bridged pair of channels, plus the
        /// Page, Total_Item and Total_Page counters.
        /// </summary>
        public ListBridgedChannelsResponse ItemResponseListBridgedChannels { get { return this._itemResponseListBridgedChannels; } set { this._itemResponseListBridgedChannels = value; } }                   //Clase de la item response de la petición ListBridgedChannels   

        public ListUnBridgedChannelsRequest ItemRequestListUnBridgedChannels { get { return this._itemRequestListUnBridgedChannels; } set { this._itemRequestListUnBridgedChannels = value; } }                         //Clase de la item request de la petición ListUnBridgedChannels   
        /// <summary>
        /// Last listUnBridgedChannels response: one entry per unbridged channel, plus the same
        /// paging counters as the bridged list.
        /// </summary>
        public ListUnBridgedChannelsResponse ItemResponseListUnBridgedChannels { get { return this._itemResponseListUnBridgedChannels; } set { this._itemResponseListUnBridgedChannels = value; } }                     //Clase de la item response de la petición ListUnBridgedChannels   

        /// <summary>
        /// Response holders for the commands routed through ReadItemResponse. Each is assigned
        /// whatever that method deserialized, which can be null, and keeps that value until the
        /// same command parses another body. CleanAllUnnecessaryProperties does not clear them.
        /// </summary>
        public SystemStatusResponse ItemResponseSystemStatus { get; set; }                         //Clase de la item response de la petición getSystemStatus
        public SystemGeneralStatusResponse ItemResponseSystemGeneralStatus { get; set; }           //Clase de la item response de la petición getSystemGeneralStatus
        public UpdateSIPAccountResponse ItemResponseUpdateSIPAccount { get; set; }                 //Clase de la item response de la petición updateSIPAccount
        public ListOutboundRouteResponse ItemResponseListOutboundRoute { get; set; }               //Clase de la item response de la petición listOutboundRoute
        public MulticastPagingResponse ItemResponseMulticastPaging { get; set; }                   //Clase de la item response de la petición MulticastPaging
        public MulticastPagingHangupResponse ItemResponseMulticastPagingHangup { get; set; }       //Clase de la item response de la petición MulticastPagingHangup
        public AddPaginggroupResponse ItemResponseAddPaginggroup { get; set; }                     //Clase de la item response de la petición addPaginggroup
        public UpdatePaginggroupResponse ItemResponseUpdatePaginggroup { get; set; }               //Clase de la item response de la petición updatePaginggroup
        public PlayPromptByOrgResponse ItemResponsePlayPromptByOrg { get; set; }                   //Clase de la item response de la petición playPromptByOrg
        public HangupResponse ItemResponseHangup { get; set; }                                     //Clase de la item response de la petición Hangup
        /// <summary>
        /// hold is parsed with the UnholdResponse type but stored in its own property, so hold and
        /// unhold results do not overwrite each other.
        /// </summary>
        public UnholdResponse ItemResponseHold { get; set; }                                       //Clase de la item response de la petición hold (misma forma que unhold)
        public UnholdResponse ItemResponseUnhold { get; set; }                                     //Clase de la item response de la petición unhold
        public DialOutboundResponse ItemResponseDialOutbound { get; set; }                         //Clase de la item response de la petición dialOutbound
        public DialOutboundTwoResponse ItemResponseDialOutboundTwo { get; set; }                   //Clase de la item response de la petición dialOutboundTwo
        public AcceptCallResponse ItemResponseAcceptCall { get; set; }                             //Clase de la item response de la petición acceptCall
        public RefuseCallResponse ItemResponseRefuseCall { get; set; }                             //Clase de la item response de la petición refuseCall
        public MuteResponse ItemResponseMute { get; set; }                                         //Clase de la item response de la petición mute
        public UnmuteResponse ItemResponseUnmute { get; set; }                                     //Clase de la item response de la petición unmute
        public ApplyChangesResponse ItemResponseApplyChanges { get; set; }                         //Clase de la item response de la petición applyChanges
        public ListExtensionGroupResponse ItemResponseListExtensionGroup { get; set; }             //Clase de la item response de la petición listExtensionGroup
        public ListPinSetsResponse ItemResponseListPinSets { get; set; }                           //Clase de la item response de la petición listPinSets
        #endregion

        #region Constructor
        /// <summary>
        /// Fills in defaults for every argument left null, clears all per-command state and builds
        /// PbxUrl once. Only null triggers a default, so an empty user or password is kept as
        /// given, and it later makes the challenge or token step fail.
        /// </summary>
        public PBXIntercom(string ip = null, int? port = null, string user = null, string password = null)   //constructor de la clodase
        {
            this.PbxContentType = _paramContentType;
            // A port of 0 is kept as given; only null is replaced by the default.
            this.PbxPort = (port == null) ? _paramPort : port;
            this.PbxUser = (user == null) ? _paramUser : user;
            this.PbxPassword = (password == null) ? _paramPassword : password;
            this.PbxVersion = _paramVersion;
            // The host is inserted unchanged into the URL, so it can be a name or a numeric
            // address.
            this.PbxIpAddress = (ip == null) ? _paramLAN : ip;
            // Connection state starts empty, so SwitchboardIsConnected stays false until Conectar
            // has filled all three values.
            this.PbxChallenge = String.Empty;
            this.Token = String.Empty;
            this.Cookie = String.Empty;
            this.PbxCommandExecute = String.Empty;
            this.PbxWebRequest = null;
            this.PbxItemRequest = null;
            this.PbxItemRequestType = null;
            this.ParamPaginggroup = String.Empty;
            this.PaginggroupName = String.Empty;
            this.ParamPaginggroupType = String.Empty;
            this.JsonOutput = String.Empty;
            this.AccountExtensionsList = new List<string>();
            this.GroupExtensionsList = new List<string>();
            // Sets the request and response holders of the ten dedicated commands to null.
            // CreateItemRequest recreates each request holder the first time its command runs.
            this.CleanAllUnnecessaryProperties();
            this.PbxUrl = String.Format("https://{0}:{1}/api", this.PbxIpAddress, this.PbxPort.Value);

        }
        #endregion

        #region Métodos Privados
        #region"Gestión del WebRequest"
        /// <summary>
        /// First half of every command: creates a fresh HttpWebRequest for PbxUrl, has
        /// CreateItemRequest build the command's request object, and writes that object as JSON in
        /// a POST body. Every exception raised here, including the ones this method throws itself
        /// for missing settings, is caught by its own handlers and logged, so callers are never
        /// interrupted by it.
        /// </summary>
        private void CreateWebRequest(PBXCommands _pbxCommands)
        {
            Exception _exception = default(Exception);
            // Cleared so that, after this method, JsonOutput holds only this request's JSON.
            this.JsonOutput = String.Empty;
            this.ReturnedErrorStatusValue = null;   //Una petición fallida no deja el status de la anterior
            try
            {
                // Without a URL no request can be created. The exception thrown here is caught by
                // the general handler at the end, so it is logged twice and never reaches the
                // caller.
                if (String.IsNullOrEmpty(this.PbxUrl))
                {
                    _exception = new System.Exception(String.Format("[CreateWebRequest]: Method: {0}, the property PbxUrl is null.", _pbxCommands));
                    if (_exception != null) { Logger.LogException(this.GetType(), _exception); throw _exception; }
                }
                if (!String.IsNullOrEmpty(this.PbxUrl))
                {
                    // A URL that cannot be parsed throws here and ends in the general handler. In
                    // that case CreateItemRequest never runs, so PbxItemRequest keeps whatever the
                    // previous command left in it.
                    this.PbxWebRequest = (HttpWebRequest)WebRequest.Create(this.PbxUrl);
                    if (this.PbxWebRequest != null)
                    {
                        // The request object has to exist before the body is written below.
                        // CreateItemRequest also sets PbxCommandExecute, which the error messages
                        // further down in this method use.
                        this.CreateItemRequest(_pbxCommands);
                        // Attaches the certificate-validation callback to this request before
                        // GetRequestStream opens the connection.
                        this.ServerCertificateValidationCallback(_pbxCommands);
                        if (String.IsNullOrEmpty(this.PbxContentType))
                        {
                            _exception = new System.Exception(String.Format("[CreateWebRequest]: Method: {0}, the property PbxContentType is null.", _pbxCommands));
                            // When this throws, the request object has already been built and the
                            // callback set, but the connection has not been opened yet.
                            if (_exception != null) { Logger.LogException(this.GetType(), _exception); throw _exception; }
                        }
                        if (!String.IsNullOrEmpty(this.PbxContentType))
                        {
                            this.PbxWebRequest.ContentType = this.PbxContentType;
                            // The API takes every command as a POST to the same URL; the action
                            // travels inside the JSON body.
                            this.PbxWebRequest.Method = "POST";
                            // GetRequestStream opens the connection to the server. A network or
                            // TLS failure throws a WebException here, which is handled at the end
                            // of the method.
                            if (this.PbxWebRequest.GetRequestStream() != Stream.Null)
                            {
                                // Disposing the writer closes the request stream and completes the
                                // body before CreateWebResponse calls GetResponse.
                                using (StreamWriter _writer = new System.IO.StreamWriter(this.PbxWebRequest.GetRequestStream()))
                                {
                                    // PbxItemRequest is null when CreateItemRequest refused the
                                    // command because a cookie, token or parameter was missing. In
                                    // that case the request stream is closed without any content.
                                    if (this.PbxItemRequest != null && _writer != StreamWriter.Null)
                                    {
                                        // Serialized with Newtonsoft.Json's default settings.
                                        // JsonOutput was cleared at the start, so after += it
                                        // holds exactly this JSON.
                                        this.JsonOutput += Newtonsoft.Json.JsonConvert.SerializeObject(this.PbxItemRequest);
                                        _writer.Write(this.JsonOutput);
                                    }
                                    else
                                    {
                                        // This exception is caught by the handler at the end of
                                        // the method, logged a second time and not rethrown.
                                        _exception = new System.Exception("[CreateWebRequest]: Method: " + this.PbxCommandExecute + ", the property PbxItemRequest is null.");
                                        if (_exception != null) { Logger.LogException(this.GetType(), _exception); throw _exception; }
                                    }
                                }
                            }
                            else
                            {
                                _exception = new System.Exception("[CreateWebRequest]: Method: " + this.PbxCommandExecute + ", the object PbxWebRequest.GetRequestStream is null.");
                                if (_exception != null) { Logger.LogException(this.GetType(), _exception); throw _exception; }
                            }
                        }
                    }
                }
            }
            catch (System.Net.WebException We)
            {
                // Only the WebException's message is kept in the log entry.
                _exception = new System.Exception("[CreateWebRequest]: " + We.Message);
                Logger.LogException(this.GetType(), _exception);
            }
            catch (Exception ex)
            {
                // Receives the exceptions thrown above and any exception rethrown by
                // CreateItemRequest. Nothing propagates to the caller.
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Second half of every command: obtains the HTTP response to the request prepared by
        /// CreateWebRequest, reads the whole body into JsonOutput and passes it to
        /// CreateItemResponse for the same command. All failures are logged and swallowed, leaving
        /// ReturnedErrorStatusValue at the null that CreateWebRequest set.
        /// </summary>
        private void CreateWebResponse(PBXCommands _pbxCommands)
        {
            Exception _exception = default(Exception);
            try
            {
                // A null PbxWebRequest means CreateWebRequest never created one, for example
                // because PbxUrl was empty. The method then returns without logging anything.
                if (this.PbxWebRequest != null)
                {
                    if (String.IsNullOrEmpty(this.PbxContentType))
                    {
                        // Same content-type guard as in CreateWebRequest, so the response is not
                        // read when the property was cleared between the two halves.
                        _exception = new System.Exception(String.Format("[CreateWebRequest]: Method: {0}, the property PbxContentType is null.", _pbxCommands));
                        if (_exception != null) { Logger.LogException(this.GetType(), _exception); throw _exception; }
                    }
                    if (!String.IsNullOrEmpty(this.PbxContentType))
                    {
                        // GetResponse sends the request and waits for the reply. For an HTTP error
                        // status it throws a WebException, handled at the end of the method, so
                        // only successful HTTP replies reach the JSON parsing.
                        if (this.PbxWebRequest.GetResponse() != null)
                        {
                            this.ServerCertificateValidationCallback(_pbxCommands, false);
                            this.PbxWebRequest.ContentType = this.PbxContentType;
                            this.PbxWebRequest.Method = "GET";
                            // The nested using blocks dispose the reader, the stream and the
                            // response in that order, so the connection is released even when
                            // parsing fails.
                            using (HttpWebResponse _response = (HttpWebResponse)this.PbxWebRequest.GetResponse())
                            {
                                if (_response != null)
                                {
                                    if (_response.GetResponseStream()!= Stream.Null)
                                    {
                                        using (Stream _dataStream = _response.GetResponseStream())
                                        {
                                            if (_dataStream != Stream.Null)
                                            {
                                                using (StreamReader _reader = new StreamReader(_dataStream))
                                                {
                                                    if (_reader != StreamReader.Null)
                                                    {
                                                        // Reads the body as text using StreamReader's
                                                        // default UTF-8 decoding and replaces the request
                                                        // JSON that JsonOutput held until now.
                                                        this.JsonOutput = _reader.ReadToEnd();
                                                        // An empty body is only logged. CreateItemResponse
                                                        // is skipped, so no status is set and no status
                                                        // lookup runs for this command.
                                                        if (!String.IsNullOrEmpty(this.JsonOutput))
                                                        {
                                                            CreateItemResponse(_pbxCommands);
                                                        }
                                                        else
                                                        {
                                                            _exception = new System.Exception("[CreateWebResponse]: Method: " + this.PbxCommandExecute + ", the propperty JsonOutput is null.");
                                                            if (_exception != null) { Logger.LogException(this.GetType(), _exception); }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        _exception = new System.Exception("[CreateWebResponse]: Method: " + this.PbxCommandExecute + ", the object reader is null.");
                                                        if (_exception != null) { Logger.LogException(this.GetType(), _exception); }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                _exception = new System.Exception("[CreateWebResponse]: Method: "+ this.PbxCommandExecute +", the object stream is null.");
                                                if (_exception != null) { Logger.LogException(this.GetType(), _exception); }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        _exception = new System.Exception("[CreateWebResponse]: Method: "+ this.PbxCommandExecute +", the object response.GetResponseStream is null.");
                                        if (_exception != null) { Logger.LogException(this.GetType(), _exception); }
                                    }
                                }
                                else
                                {
                                    _exception = new System.Exception("[CreateWebResponse]: Method: "+ this.PbxCommandExecute +", the object response is null.");
                                    if (_exception != null) { Logger.LogException(this.GetType(), _exception); }
                                }
                            }
                        }
                        else
                        {
                            _exception = new System.Exception("[CreateWebResponse]: Method: "+ this.PbxCommandExecute +", the object PbxItemRequest.GetResponse is null.");
                            if (_exception != null) { Logger.LogException(this.GetType(), _exception); }
                        }
                    }
                }
            }
            catch (System.Net.WebException We)
            {
                // As in CreateWebRequest, a network error is reduced to its message. The caller
                // notices the failure only because ReturnedErrorStatusValue stays null.
                _exception = new System.Exception("CreateWebResponse: " + We.Message);
                Logger.LogException(this.GetType(), _exception);
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }
        #endregion
        #region"Gestión de CreateItemRequest()"
        /// <summary>
        /// Builds the request object for one command from the instance's properties and stores it
        /// in PbxItemRequest; it sends nothing. The ten dedicated commands each check their inputs
        /// in place, log which inputs were missing and leave PbxItemRequest null when a check
        /// fails. The remaining commands go through SetItemRequest with the parameters they
        /// require.
        /// </summary>
        private void CreateItemRequest(PBXCommands _pbxCommands)
        {
            // The enum name becomes the Action of the request; for example,
            // PBXCommands.listAccount gives "listAccount".
            PbxCommandExecute = _pbxCommands.ToString();
            // Cleared first, so a refused command never leaves the previous command's request in
            // place to be serialized.
            PbxItemRequest = null;
            Exception _exception = default(Exception);
            string _exceptionDetails = String.Empty;
            string className = String.Empty;
            try
            {
                className = "CreateItemRequest";
                switch (_pbxCommands)
                {
                    case PBXCommands.challenge:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase ChallengeRequest
                        if (this.ItemRequestChallenge == null) { this.ItemRequestChallenge = new ChallengeRequest(); }
                        //Cumplimentar el objeto de la clase con los parámetros necesarios para llevar a cabo la petición challenge
                        if (this.ItemRequestChallenge != null && this.ItemRequestChallenge.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute)
                            && !String.IsNullOrEmpty(this.PbxUser) && !String.IsNullOrEmpty(this.PbxVersion))
                        {
                            // Only Action, User and Version go into the challenge request.
                            this.ItemRequestChallenge.request.Action = this.PbxCommandExecute;
                            this.ItemRequestChallenge.request.User = this.PbxUser;
                            this.ItemRequestChallenge.request.Version = this.PbxVersion;
                            this.PbxItemRequestType = this.ItemRequestChallenge.GetType();
                            this.PbxItemRequest = ItemRequestChallenge;
                        }
                        else
                        {
                            // When the check above fails, the holder has just been created, so
                            // these lines only collect which inputs were empty; an empty user, for
                            // example, adds " The property PbxUser is empty."
                            if (this.ItemRequestChallenge == null) { _exceptionDetails = "The property ItemRequestChallenge is null."; }
                            if (this.ItemRequestChallenge.request == null) { _exceptionDetails = "The property ItemRequestChallenge.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.PbxUser)) { _exceptionDetails += " The property PbxUser is empty."; }
                            if (String.IsNullOrEmpty(this.PbxVersion)) { _exceptionDetails += " The property PbxVersion is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                // Logged, not thrown. The method still returns normally with
                                // PbxItemRequest null, and CreateWebRequest then reports the
                                // missing request object itself.
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // The login requires a Token, so CreateToken has to have run after a
                    // successful challenge; otherwise this case only logs.
                    case PBXCommands.login:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase LoginRequest
                        if (this.ItemRequestLogin == null) { this.ItemRequestLogin = new LoginRequest(); }
                        //Cumplimentar el objeto de la clase con los parámetros necesarios para llevar a cabo la petición login
                        if (this.ItemRequestLogin != null && this.ItemRequestLogin.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute)
                            && !String.IsNullOrEmpty(this.PbxUrl) && !String.IsNullOrEmpty(this.Token)
                            && !String.IsNullOrEmpty(this.PbxUser))
                        {
                            this.ItemRequestLogin.request.Action = this.PbxCommandExecute;
                            // The API URL itself is also carried in the login body.
                            this.ItemRequestLogin.request.Url = this.PbxUrl;
                            // The token, not the password, is what the login request presents.
                            this.ItemRequestLogin.request.Token = this.Token;
                            this.ItemRequestLogin.request.User = this.PbxUser;
                            this.PbxItemRequestType = this.ItemRequestLogin.GetType();
                            this.PbxItemRequest = ItemRequestLogin;
                        }
                        else
                        {
                            if (this.ItemRequestLogin == null) { _exceptionDetails = "The property ItemRequestLogin is null."; }
                            if (this.ItemRequestLogin.request == null) { _exceptionDetails = "The property ItemRequestLogin.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.PbxUrl)) { _exceptionDetails += " The property PbxUrl is empty."; }
                            if (String.IsNullOrEmpty(this.Token)) { _exceptionDetails += " The property Token is empty."; }
                            if (String.IsNullOrEmpty(this.PbxUser)) { _exceptionDetails += " The property PbxUser is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // Listing paging groups needs only the action and the session cookie.
                    case PBXCommands.listPaginggroup:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase ListPaginggroupRequest
                        if (this.ItemRequestListPaginggroup == null) { this.ItemRequestListPaginggroup = new ListPaginggroupRequest(); }
                        //Cumplimentar el objeto de la clase con los parámetros necesarios para llevar a cabo la petición ListPaginggroup
                        if (this.ItemRequestListPaginggroup != null && this.ItemRequestListPaginggroup.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute) && !String.IsNullOrEmpty(this.Cookie))
                        {
                            this.ItemRequestListPaginggroup.request.Action = this.PbxCommandExecute;
                            this.ItemRequestListPaginggroup.request.Cookie = this.Cookie;
                            this.PbxItemRequestType = this.ItemRequestListPaginggroup.GetType();
                            this.PbxItemRequest = ItemRequestListPaginggroup;
                        }
                        else
                        {
                            if (this.ItemRequestListPaginggroup == null) { _exceptionDetails = "The property ItemRequestListPaginggroup is null."; }
                            if (this.ItemRequestListPaginggroup.request == null) { _exceptionDetails = "The property ItemRequestListPaginggroup.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.Cookie)) { _exceptionDetails += " The property Cookie is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // Same inputs as listPaginggroup: the action and the cookie.
                    case PBXCommands.listAccount:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase ListAccountRequest
                        if (this.ItemRequestListAccount == null) { this.ItemRequestListAccount = new ListAccountRequest(); }
                        //Cumplimentar el objeto de la clase con los parámetros necesarios para llevar a cabo la petición ListAccount
                        if (this.ItemRequestListAccount != null && this.ItemRequestListAccount.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute) && !String.IsNullOrEmpty(this.Cookie))
                        {
                            this.ItemRequestListAccount.request.Action = this.PbxCommandExecute;
                            this.ItemRequestListAccount.request.Cookie = this.Cookie;
                            this.PbxItemRequestType = this.ItemRequestListAccount.GetType();
                            this.PbxItemRequest = ItemRequestListAccount;
                        }
                        else
                        {
                            if (this.ItemRequestListAccount == null) { _exceptionDetails = "The property ItemRequestListAccount is null."; }
                            if (this.ItemRequestListAccount.request == null) { _exceptionDetails = "The property ItemRequestListAccount.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.Cookie)) { _exceptionDetails += " The property Cookie is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // Requires ParamPaginggroup. A preceding ListPaginggroup call replaces that
                    // value with a composite of the last group's members, tmp, name and type, so
                    // after a listing the group sent here is that composite string unless the
                    // caller sets the property again.
                    case PBXCommands.getPaginggroup:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase GetPaginggroupRequest
                        if (this.ItemRequestGetPaginggroup == null) { this.ItemRequestGetPaginggroup = new GetPaginggroupRequest(); }
                        if (this.ItemRequestGetPaginggroup != null && this.ItemRequestGetPaginggroup.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute) && !String.IsNullOrEmpty(this.Cookie)
                            && !String.IsNullOrEmpty(this.ParamPaginggroup))
                        {
                            this.ItemRequestGetPaginggroup.request.Action = this.PbxCommandExecute;
                            this.ItemRequestGetPaginggroup.request.Cookie = this.Cookie;
                            this.ItemRequestGetPaginggroup.request.Paginggroup = this.ParamPaginggroup;
                            this.PbxItemRequestType = this.ItemRequestGetPaginggroup.GetType();
                            this.PbxItemRequest = ItemRequestGetPaginggroup;
                        }
                        else
                        {
                            if (this.ItemRequestGetPaginggroup == null) { _exceptionDetails = "The property ItemRequestGetPaginggroup is null."; }
                            if (this.ItemRequestGetPaginggroup.request == null) { _exceptionDetails = "The property ItemRequestGetPaginggroup.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.Cookie)) { _exceptionDetails += " The property Cookie is empty."; }
                            if (String.IsNullOrEmpty(this.ParamPaginggroup)) { _exceptionDetails += " The property ParamPaginggroup is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // ParamSIPAccount is sent as the Extension whose settings are requested.
                    case PBXCommands.getSIPAccount:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase SIPAccountRequest
                        if (this.ItemRequestSIPAccount == null) { this.ItemRequestSIPAccount = new SIPAccountRequest(); }
                        if (this.ItemRequestSIPAccount != null && this.ItemRequestSIPAccount.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute) && !String.IsNullOrEmpty(this.Cookie)
                            && !String.IsNullOrEmpty(this.ParamSIPAccount))
                        {
                            this.ItemRequestSIPAccount.request.Action = this.PbxCommandExecute;
                            this.ItemRequestSIPAccount.request.Cookie = this.Cookie;
                            this.ItemRequestSIPAccount.request.Extension = this.ParamSIPAccount;
                            this.PbxItemRequestType = this.ItemRequestSIPAccount.GetType();
                            this.PbxItemRequest = ItemRequestSIPAccount;
                        }
                        else
                        {
                            if (this.ItemRequestSIPAccount == null) { _exceptionDetails = "The property ItemRequestSIPAccount is null."; }
                            if (this.ItemRequestSIPAccount.request == null) { _exceptionDetails = "The property ItemRequestSIPAccount.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.Cookie)) { _exceptionDetails += " The property Cookie is empty."; }
                            if (String.IsNullOrEmpty(this.ParamSIPAccount)) { _exceptionDetails += " The property ParamSIPAccount is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // dialExtension sends ParamExtensionCaller as Caller and ParamExtensionCallee
                    // as Callee, and both are required.
                    case PBXCommands.dialExtension:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase DialExtensionRequest
                        if (this.ItemRequestDialExtension == null) { this.ItemRequestDialExtension = new DialExtensionRequest(); }
                        //Cumplimentar el objeto de la clase con los parámetros necesarios para llevar a cabo la petición DialExtension
                        if (this.ItemRequestDialExtension != null && this.ItemRequestDialExtension.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute) && !String.IsNullOrEmpty(this.Cookie)
                            && !String.IsNullOrEmpty(this.ParamExtensionCaller) && !String.IsNullOrEmpty(this.ParamExtensionCallee))
                        {
                            this.ItemRequestDialExtension.request.Action = this.PbxCommandExecute;
                            this.ItemRequestDialExtension.request.Cookie = this.Cookie;
                            this.ItemRequestDialExtension.request.Caller = this.ParamExtensionCaller;
                            this.ItemRequestDialExtension.request.Callee = this.ParamExtensionCallee;
                            this.PbxItemRequestType = this.ItemRequestDialExtension.GetType();
                            this.PbxItemRequest = ItemRequestDialExtension;
                        }
                        else
                        {
                            if (this.ItemRequestDialExtension == null) { _exceptionDetails = "The property ItemRequestSIPAccount is null."; }
                            if (this.ItemRequestDialExtension.request == null) { _exceptionDetails = "The property ItemRequestDialExtension.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.Cookie)) { _exceptionDetails += " The property Cookie is empty."; }
                            if (String.IsNullOrEmpty(this.ParamExtensionCaller)) { _exceptionDetails += " The property ParamExtensionCaller is empty."; }
                            if (String.IsNullOrEmpty(this.ParamExtensionCallee)) { _exceptionDetails += " The property ParamExtensionCallee is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // Same checks as dialExtension, but the two parameters are sent under
                    // different names, shown below.
                    case PBXCommands.dialRinggroup:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase DialRinggroupRequest
                        if (this.ItemRequestDialRinggroup == null) { this.ItemRequestDialRinggroup = new DialRinggroupRequest(); }
                        //Cumplimentar el objeto de la clase con los parámetros necesarios para llevar a cabo la petición DialRinggroup
                        if (this.ItemRequestDialRinggroup != null && this.ItemRequestDialRinggroup.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute) && !String.IsNullOrEmpty(this.Cookie)
                            && !String.IsNullOrEmpty(this.ParamExtensionCaller) && !String.IsNullOrEmpty(this.ParamExtensionCallee))
                        {
                            this.ItemRequestDialRinggroup.request.Action = this.PbxCommandExecute;
                            this.ItemRequestDialRinggroup.request.Cookie = this.Cookie;
                            // For ring groups the callee parameter carries the ring group number,
                            // and the caller parameter goes out as Outcaller.
                            this.ItemRequestDialRinggroup.request.Ringgroup = this.ParamExtensionCallee;
                            this.ItemRequestDialRinggroup.request.Outcaller = this.ParamExtensionCaller;
                            this.PbxItemRequestType = this.ItemRequestDialRinggroup.GetType();
                            this.PbxItemRequest = ItemRequestDialRinggroup;
                        }
                        else
                        {
                            if (this.ItemRequestDialRinggroup == null) { _exceptionDetails = "The property ItemRequestDialRinggroup is null."; }
                            if (this.ItemRequestDialRinggroup.request == null) { _exceptionDetails = "The property ItemRequestDialRinggroup.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.Cookie)) { _exceptionDetails += " The property Cookie is empty."; }
                            if (String.IsNullOrEmpty(this.ParamExtensionCaller)) { _exceptionDetails += " The property ParamExtensionCaller is empty."; }
                            if (String.IsNullOrEmpty(this.ParamExtensionCallee)) { _exceptionDetails += " The property ParamExtensionCallee is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // Listing bridged channels needs only the action and the cookie.
                    case PBXCommands.listBridgedChannels:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase ListBridgedChannelsRequest
                        if (this.ItemRequestListBridgedChannels == null) { this.ItemRequestListBridgedChannels = new ListBridgedChannelsRequest(); }
                        //Cumplimentar el objeto de la clase con los parámetros necesarios para llevar a cabo la petición ListBridgedChannels
                        if (this.ItemRequestListBridgedChannels != null && this.ItemRequestListBridgedChannels.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute) && !String.IsNullOrEmpty(this.Cookie))
                        {
                            this.ItemRequestListBridgedChannels.request.Action = this.PbxCommandExecute;
                            this.ItemRequestListBridgedChannels.request.Cookie = this.Cookie;
                            this.PbxItemRequestType = this.ItemRequestListBridgedChannels.GetType();
                            this.PbxItemRequest = ItemRequestListBridgedChannels;
                        }
                        else
                        {
                            if (this.ItemRequestListBridgedChannels == null) { _exceptionDetails = "The property ItemRequestListBridgedChannels is null."; }
                            if (this.ItemRequestListBridgedChannels.request == null) { _exceptionDetails = "The property ItemRequestListBridgedChannels.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.Cookie)) { _exceptionDetails += " The property Cookie is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // Listing unbridged channels needs only the action and the cookie.
                    case PBXCommands.listUnBridgedChannels:
                        _exceptionDetails = String.Empty;
                        //Inicializar la clase ListUnBridgedChannelsRequest
                        if (this.ItemRequestListUnBridgedChannels == null) { this.ItemRequestListUnBridgedChannels = new ListUnBridgedChannelsRequest(); }
                        //Cumplimentar el objeto de la clase con los parámetros necesarios para llevar a cabo la petición ListUnBridgedChannels
                        if (this.ItemRequestListUnBridgedChannels != null && this.ItemRequestListUnBridgedChannels.request != null
                            && !String.IsNullOrEmpty(this.PbxCommandExecute) && !String.IsNullOrEmpty(this.Cookie))
                        {
                            this.ItemRequestListUnBridgedChannels.request.Action = this.PbxCommandExecute;
                            this.ItemRequestListUnBridgedChannels.request.Cookie = this.Cookie;
                            this.PbxItemRequestType = this.ItemRequestListUnBridgedChannels.GetType();
                            this.PbxItemRequest = ItemRequestListUnBridgedChannels;
                        }
                        else
                        {
                            if (this.ItemRequestListUnBridgedChannels == null) { _exceptionDetails = "The property ItemRequestListUnBridgedChannels is null."; }
                            if (this.ItemRequestListUnBridgedChannels.request == null) { _exceptionDetails = "The property ItemRequestListUnBridgedChannels.request is null."; }
                            if (String.IsNullOrEmpty(this.PbxCommandExecute)) { _exceptionDetails += " The property PbxCommandExecute is empty."; }
                            if (String.IsNullOrEmpty(this.Cookie)) { _exceptionDetails += " The property Cookie is empty."; }
                            if (!String.IsNullOrEmpty(_exceptionDetails))
                            {
                                _exception = new System.Exception("[" + className + "] --> " + this.PbxCommandExecute + ": " + _exceptionDetails);
                                Logger.LogException(this.GetType(), _exception);
                            }
                        }
                        break;
                    // From here on each request is built inline. The nested initializer request =
                    // { ... } sets members on the request object that the class's own constructor
                    // created; if that object were null, the assignment would throw a
                    // NullReferenceException, which the catch at the end rethrows. For commands
                    // given no extra parameters, SetItemRequest checks only the cookie.
                    case PBXCommands.getSystemStatus:
                        this.SetItemRequest(new SystemStatusRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie } });
                        break;
                    case PBXCommands.getSystemGeneralStatus:
                        this.SetItemRequest(new SystemGeneralStatusRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie } });
                        break;
                    case PBXCommands.updateSIPAccount:
                        // updateSIPAccount requires both the extension and ParamPermission. If
                        // either is missing, SetItemRequest logs it and stores nothing.
                        this.SetItemRequest(new UpdateSIPAccountRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Extension = this.ParamSIPAccount, Permission = this.ParamPermission } }, this.ParamSIPAccount, this.ParamPermission);
                        break;
                    case PBXCommands.listOutboundRoute:
                        this.SetItemRequest(new ListOutboundRouteRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie } });
                        break;
                    case PBXCommands.MulticastPaging:
                        // Sends ParamExtensionCaller as Caller and ParamParamPaginggroup as
                        // Pagingnum; both are required.
                        this.SetItemRequest(new MulticastPagingRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Caller = this.ParamExtensionCaller, Pagingnum = this.ParamPaginggroup } }, this.ParamExtensionCaller, this.ParamPaginggroup);
                        break;
                    case PBXCommands.MulticastPagingHangup:
                        // Only Pagingnum, taken from ParamPaginggroup, is required.
                        this.SetItemRequest(new MulticastPagingHangupRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Pagingnum = this.ParamPaginggroup } }, this.ParamPaginggroup);
                        break;
                    case PBXCommands.addPaginggroup:
                        // ParamPaginggroup goes out as Extension here. The name is required, while
                        // members and type are sent even when empty.
                        this.SetItemRequest(new AddPaginggroupRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Extension = this.ParamPaginggroup, Members = this.ParamMembers, Paginggroup_Name = this.PaginggroupName, Paginggroup_Type = this.ParamPaginggroupType } }, this.ParamPaginggroup, this.PaginggroupName);
                        break;
                    case PBXCommands.updatePaginggroup:
                        // The group is identified by ParamPaginggroup, sent as Paginggroup.
                        // Members and type are sent as they stand, including when they are empty.
                        this.SetItemRequest(new UpdatePaginggroupRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Paginggroup = this.ParamPaginggroup, Members = this.ParamMembers, Paginggroup_Type = this.ParamPaginggroupType } }, this.ParamPaginggroup);
                        break;
                    case PBXCommands.playPromptByOrg:
                        // Channel and Variable are required; the prompt Type is sent even when
                        // empty.
                        this.SetItemRequest(new PlayPromptByOrgRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Channel = this.ParamChannel, Type = this.ParamPromptType, Variable = this.ParamPromptVariable } }, this.ParamChannel, this.ParamPromptVariable);
                        break;
                    case PBXCommands.Hangup:
                        // Hangup and the channel commands after it send only the action, the
                        // cookie and ParamChannel, which has to be non-empty.
                        this.SetItemRequest(new HangupRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Channel = this.ParamChannel } }, this.ParamChannel);
                        break;
                    // The Action still differs between the two: PbxCommandExecute is "hold" or
                    // "unhold" according to the enum member.
                    case PBXCommands.hold:
                    case PBXCommands.unhold:
                        //hold no tiene clases propias: su petición tiene la misma forma que la de unhold
                        this.SetItemRequest(new UnholdRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Channel = this.ParamChannel } }, this.ParamChannel);
                        break;
                    case PBXCommands.dialOubound:
                        // Sends ParamExtensionCaller as Caller and ParamExtensionCallee as
                        // Outbound; both are required.
                        this.SetItemRequest(new DialOutboundRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Caller = this.ParamExtensionCaller, Outbound = this.ParamExtensionCallee } }, this.ParamExtensionCaller, this.ParamExtensionCallee);
                        break;
                    case PBXCommands.dialOutboundTwo:
                        // Sends both parties under outbound names, Outcaller and Outcallee; both
                        // are required.
                        this.SetItemRequest(new DialOutboundTwoRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Outcaller = this.ParamExtensionCaller, Outcallee = this.ParamExtensionCallee } }, this.ParamExtensionCaller, this.ParamExtensionCallee);
                        break;
                    // acceptCall, refuseCall, mute and unmute follow the same channel-only pattern
                    // as Hangup.
                    case PBXCommands.acceptCall:
                        this.SetItemRequest(new AcceptCallRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Channel = this.ParamChannel } }, this.ParamChannel);
                        break;
                    case PBXCommands.refuseCall:
                        this.SetItemRequest(new RefuseCallRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Channel = this.ParamChannel } }, this.ParamChannel);
                        break;
                    case PBXCommands.mute:
                        this.SetItemRequest(new MuteRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Channel = this.ParamChannel } }, this.ParamChannel);
                        break;
                    case PBXCommands.unmute:
                        this.SetItemRequest(new UnmuteRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie, Channel = this.ParamChannel } }, this.ParamChannel);
                        break;
                    // applyChanges, listExtensionGroup and listPinSets need nothing beyond the
                    // cookie.
                    case PBXCommands.applyChanges:
                        this.SetItemRequest(new ApplyChangesRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie } });
                        break;
                    case PBXCommands.listExtensionGroup:
                        this.SetItemRequest(new ListExtensionGroupRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie } });
                        break;
                    case PBXCommands.listPinSets:
                        this.SetItemRequest(new ListPinSetsRequest { request = { Action = this.PbxCommandExecute, Cookie = this.Cookie } });
                        break;
                }
            }
            catch (Exception ex)
            {
                // Rethrows to CreateWebRequest, whose general handler logs the exception; nothing
                // here is logged first.
                throw ex;
            }
        }

        //Guarda el request de los comandos que solo llevan action, cookie y sus parámetros; sin cookie o sin un parámetro obligatorio no hay request
        private void SetItemRequest(object _itemRequest, params string[] _requiredParams)
        {
            // Accepts the request only when Cookie and every listed parameter are non-empty. All
            // over an empty params array is true, so commands with no parameters need only the
            // cookie. For example, MulticastPaging with a caller of "1001" and an empty
            // ParamPaginggroup fails this check: one generic message is logged, PbxItemRequest
            // stays null, and ExecuteCommand does not ask for a response.
            if (!String.IsNullOrEmpty(this.Cookie) && _requiredParams.All(p => !String.IsNullOrEmpty(p)))
            {
                this.PbxItemRequestType = _itemRequest.GetType();
                this.PbxItemRequest = _itemRequest;
            }
            else
            {
                // The message does not say which input was empty, so the Param* values have to be
                // inspected to find it.
                Logger.LogException(this.GetType(), new System.Exception("[CreateItemRequest] --> " + this.PbxCommandExecute + ": The property Cookie or a parameter of the request is empty."));
            }
        }
        #endregion
        #region"Gestión de CreateItemResponse()"
        /// <summary>
        /// Turns JsonOutput into the command's response object, stores it in the matching property,
        /// and copies its status both into ReturnedErrorStatusValue and into a string used for the
        /// status lookup. For challenge and login it also captures PbxChallenge and Cookie, and for
        /// the listing commands it feeds the extension lists. On every exit the finally block
        /// passes the status string to ShowStatusResponse, which does nothing when that string is
        /// empty.
        /// </summary>
        private void CreateItemResponse(PBXCommands _pbxCommands)
        {
            string _lineLogValue = String.Empty;
            string sreturnedErrorStatusValue = String.Empty;
            string className = String.Empty;
            string methodName = String.Empty;
            string itemName = String.Empty;
            // Reset so that a response which cannot be deserialized leaves null here instead of
            // the previous command's status.
            this.ReturnedErrorStatusValue = null;
            Exception _exception = default(Exception);
            string _returnedExceptionDetails = String.Empty;
            try
            {
                className = "CreateItemRequest";
                methodName = _pbxCommands.ToString();
                if (!String.IsNullOrEmpty(this.JsonOutput))
                {
                    // Any PBXCommands value that is not named in this switch falls to default,
                    // leaving no response object and no status.
                    switch (_pbxCommands)
                    {
                        case PBXCommands.challenge:
                            _returnedExceptionDetails = String.Empty;
                            //Obtener el ItemResuest del challenge
                            this.ItemResponseChallenge = JsonConvert.DeserializeObject<ChallengeResponse>(this.JsonOutput);
                            // A body that Newtonsoft.Json reads as null, such as the literal null,
                            // lands in the else branch. Malformed JSON throws instead and is
                            // logged by the catch at the end.
                            if (this.ItemResponseChallenge != null)
                            {
                                if (this.ItemResponseChallenge.response != null)
                                {
                                    // Success requires both a non-empty challenge and Status 0.
                                    if (!String.IsNullOrEmpty(this.ItemResponseChallenge.response.Challenge) && this.ItemResponseChallenge.Status == 0)
                                    {
                                        _lineLogValue = String.Empty;
                                        _lineLogValue += "itemResponse.response.Challenge: '" + this.ItemResponseChallenge.response.Challenge + "' - ";
                                        _lineLogValue += String.Format("itemResponse.Status: '{0}'", this.ItemResponseChallenge.Status);
                                        this.PbxChallenge = this.ItemResponseChallenge.response.Challenge ?? ""; //Si el resultado en NULL, se devuelve una cadena vacía
                                        sreturnedErrorStatusValue = this.ItemResponseChallenge.Status.ToString();
                                        this.ReturnedErrorStatusValue = this.ItemResponseChallenge.Status;
                                    }
                                    else
                                    {
                                        ///Fijate que si el resultado en NULL, se devuelve una cadena vacía
                                        ///Además PbxChallenge es el dato que se necesita, por ello se obtiene aun cuando dataProcess.Challenge es
                                        ///null o vacía
                                        this.PbxChallenge = this.ItemResponseChallenge.response.Challenge ?? "";  //Si el resultado en NULL, se devuelve una cadena va
                                        sreturnedErrorStatusValue = this.ItemResponseChallenge.Status.ToString(); //No se afecte el nombre de la cariable usada en todo el procesarmiento
                                        // Because PbxChallenge is overwritten in this branch too,
                                        // a failed reply without a challenge leaves it empty, and
                                        // Conectar then reports not connected.
                                        this.ReturnedErrorStatusValue = this.ItemResponseChallenge.Status;
                                        //Se sigue
                                        if (String.IsNullOrEmpty(this.ItemResponseChallenge.response.Challenge)){ _returnedExceptionDetails += " The property ItemResponseChallenge.response.Challenge is null."; }
                                        // Each failing condition adds its own sentence, so a reply
                                        // with a non-zero status and no challenge logs both in one
                                        // message.
                                        if (this.ItemResponseChallenge.Status != 0) { _returnedExceptionDetails += " The property ItemResponseChallenge.Status it has not a zero status."; }
                                        if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                        {
                                            _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                            Logger.LogException(this.GetType(), _exception);
                                        }
                                    }
                                }
                                else
                                {
                                    // Status is not read in this branch, so
                                    // ReturnedErrorStatusValue stays null and the status lookup is
                                    // skipped.
                                    _returnedExceptionDetails = "The property ItemResponseChallenge.response is null.";
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseChallenge is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.login:
                            _returnedExceptionDetails = String.Empty;
                            //Obtener el ItemResuest
                            this.ItemResponseLogin = JsonConvert.DeserializeObject<LoginResponse>(this.JsonOutput);
                            if (this.ItemResponseLogin != null)
                            {
                                if (this.ItemResponseLogin.response != null)
                                {
                                    // Success requires a non-empty cookie and Status 0, the same
                                    // pattern as the challenge case.
                                    if (!String.IsNullOrEmpty(this.ItemResponseLogin.response.Cookie) && this.ItemResponseLogin.Status == 0)
                                    {
                                        _lineLogValue = String.Empty;
                                        _lineLogValue += "itemResponse.response.Cookie: '" + this.ItemResponseLogin.response.Cookie + "' - ";
                                        _lineLogValue += String.Format("iitemResponse.Status: '{0}'", this.ItemResponseLogin.Status);
                                        this.Cookie = this.ItemResponseLogin.response.Cookie ?? "";//Si el resultado en NULL, se devuelve una cadena vacía
                                        sreturnedErrorStatusValue = this.ItemResponseLogin.Status.ToString();
                                        this.ReturnedErrorStatusValue = this.ItemResponseLogin.Status;
                                    }
                                    else
                                    {
                                        ///Fijate que si el resultado en NULL, se devuelve una cadena vacía
                                        this.Cookie = this.ItemResponseLogin.response.Cookie ?? ""; //Si el resultado en NULL, se devuelve una cadena va
                                        sreturnedErrorStatusValue = this.ItemResponseLogin.Status.ToString(); //No se afecte el nombre de la cariable usada en todo el procesarmiento
                                        // A failed login replaces the stored Cookie with whatever
                                        // came back, an empty string when it is absent, so the
                                        // cookie check of later commands fails until a new login
                                        // succeeds.
                                        this.ReturnedErrorStatusValue = this.ItemResponseLogin.Status;
                                        //Se sigue
                                        if (String.IsNullOrEmpty(this.ItemResponseLogin.response.Cookie)) { _returnedExceptionDetails += " The property ItemResponseLogin.response.Cookie is null."; }
                                        if (this.ItemResponseLogin.Status != 0) { _returnedExceptionDetails += " The property ItemResponseLogin.Status it has not a zero status."; }
                                        if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                        {
                                            _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                            Logger.LogException(this.GetType(), _exception);
                                        }
                                    }
                                }
                                else
                                {
                                    _returnedExceptionDetails = "The property ItemResponseLogin.response is null.";
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseLogin is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.listPaginggroup:
                            _returnedExceptionDetails = String.Empty;
                            itemName = "this.ItemResponseListPaginggroup.response.Paginggroup";
                            //Obtener el ItemResuest
                            this.ItemResponseListPaginggroup = JsonConvert.DeserializeObject<ListPaginggroupResponse>(this.JsonOutput);
                            if (this.ItemResponseListPaginggroup != null )
                            {
                                if (this.ItemResponseListPaginggroup.response != null )
                                {
                                    // An empty but non-null group array counts as success: the
                                    // loop adds nothing and leaves the paging Param* values
                                    // untouched.
                                    if (this.ItemResponseListPaginggroup.response.Paginggroup != null && this.ItemResponseListPaginggroup.Status == 0)
                                    {
                                        _lineLogValue = String.Empty;
                                        _lineLogValue += String.Format("this.ItemResponseListPaginggroup: '{0}' \n", this.ItemResponseListPaginggroup);
                                        _lineLogValue += String.Format("this.ItemResponseListPaginggroup.response: '{0}' \n", this.ItemResponseListPaginggroup.response);
                                        // Each listed group rewrites ParamPaginggroup,
                                        // PaginggroupName and ParamPaginggroupType, so after the
                                        // loop they describe the last group in the list, while
                                        // both extension lists accumulate across all groups.
                                        foreach (PaginggroupBase item in this.ItemResponseListPaginggroup.response.Paginggroup)
                                        {
                                            _lineLogValue += itemName + ".Action: '" + item.Action + "' \n";
                                            _lineLogValue += itemName + ".Custom_Date : '" + item.Custom_Date + "' \n";
                                            _lineLogValue += String.Format("{0}.Custom_Prompt : '{1}' \n", itemName, item.Custom_Prompt);
                                            _lineLogValue += itemName + ".Enable: '" + item.Enable + "' \n";
                                            _lineLogValue += itemName + ".Extension: '" + item.Extension + "' \n";
                                            _lineLogValue += String.Format("{0}.Holiday: '{1}' \n", itemName, item.Holiday);
                                            _lineLogValue += String.Format("{0}.Limitime: '{1}' \n", itemName, item.Limitime);
                                            _lineLogValue += itemName + ".members: '" + item.Members + "' \n";
                                            _lineLogValue += itemName + ".Multicast_Ip: '" + item.Multicast_Ip + "' \n";
                                            _lineLogValue += itemName + ".Multicast_Port: '" + item.Multicast_Port + "' \n";
                                            _lineLogValue += itemName + ".Paginggroup_Name: '" + item.Paginggroup_Name + "' \n";
                                            _lineLogValue += itemName + ".Paginggroup_Type: '" + item.Paginggroup_Type + "' \n";
                                            _lineLogValue += itemName + ".Replace_Caller_Id: '" + item.Replace_Caller_Id + "' \n";
                                            _lineLogValue += itemName + ".Time: '" + item.Time + "' \n";
                                            _lineLogValue += itemName + ".Tmp: '" + item.Tmp + "' \n";
                                            // Composite of four fields joined by '|'. For example,
                                            // members "1001,1002", tmp "x", name "Lobby" and type
                                            // "page" give "1001,1002|x|Lobby|page". This replaces
                                            // any group number the caller had set, and every later
                                            // command that sends ParamPaginggroup sends this
                                            // string.
                                            this.ParamPaginggroup = item.Members + "|" + item.Tmp + "|" + item.Paginggroup_Name + "|" + item.Paginggroup_Type; //Se almacena el último valor recogido en el parámetro del objeto itemResponse
                                            this.PaginggroupName = item.Paginggroup_Name ?? ""; //Se utiliza en el caso de un Get de un pagging group en concreto
                                            this.ParamPaginggroupType = item.Paginggroup_Type ?? ""; //Se utiliza en el caso de un Get de un pagging group en concreto
                                            // The group's own extension goes into
                                            // GroupExtensionsList.
                                            this.AddItemIntoGroupExtensionsList(item.Extension);
                                            // Members is a comma-separated string, and each member
                                            // becomes an entry in AccountExtensionsList.
                                            this.AddItemIntoAccountExtensionsList(item.Members);
                                        }
                                        _lineLogValue += String.Format("itemResponse.response.Page: '{0}' \n", this.ItemResponseListPaginggroup.response.Page);
                                        _lineLogValue += String.Format("itemResponse.response.Total_Item: '{0}' \n", this.ItemResponseListPaginggroup.response.Total_Item);
                                        _lineLogValue += String.Format("itemResponse.response.Total_Page: '{0}' \n", this.ItemResponseListPaginggroup.response.Total_Page);
                                        _lineLogValue += String.Format("itemResponse.Status: '{0}'", this.ItemResponseListPaginggroup.Status);
                                        sreturnedErrorStatusValue = this.ItemResponseListPaginggroup.Status.ToString();
                                        // The status is stored only after the loop, so an
                                        // exception inside it leaves ReturnedErrorStatusValue null
                                        // even though the reply was parsed.
                                        this.ReturnedErrorStatusValue = this.ItemResponseListPaginggroup.Status;
                                    }
                                    else
                                    {
                                        sreturnedErrorStatusValue = this.ItemResponseListPaginggroup.Status.ToString();//No se afecte el nombre de la cariable usada en todo el procesarmiento
                                        this.ReturnedErrorStatusValue = this.ItemResponseListPaginggroup.Status;
                                        //Se sigue
                                        if (this.ItemResponseListPaginggroup.response.Paginggroup == null) {_returnedExceptionDetails += " The property ItemResponseListPaginggroup.response.Paginggroup is null."; }
                                        if (this.ItemResponseListPaginggroup.Status != 0) { _returnedExceptionDetails += " The property ItemResponseListPaginggroup.Status it has not a zero status."; }
                                        if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                        {
                                            _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                            Logger.LogException(this.GetType(), _exception);
                                        }
                                    }
                                }
                                else
                                {
                                    _returnedExceptionDetails = "The property ItemResponseListPaginggroup.response is null.";
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseListPaginggroup is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.listAccount:
                            _returnedExceptionDetails = String.Empty;
                            //Obtener el ItemResuest
                            this.ItemResponseListAccount = JsonConvert.DeserializeObject<ListAccountResponse>(this.JsonOutput);
                            if (this.ItemResponseListAccount != null)
                            {
                                if (this.ItemResponseListAccount.response != null )
                                {
                                    // Success requires a non-null Account array and Status 0. An
                                    // empty array is a success that adds nothing.
                                    if ( this.ItemResponseListAccount.response.Account != null && this.ItemResponseListAccount.Status == 0)
                                    {
                                        _lineLogValue = String.Empty;
                                        _lineLogValue += "itemResponse.response.Account: \n";
                                        // Each account's extension is merged into
                                        // AccountExtensionsList, the same list that holds
                                        // paging-group members, so it ends up as the union of both
                                        // sources.
                                        foreach (AccountResponseBase item in this.ItemResponseListAccount.response.Account)
                                        {
                                            _lineLogValue += "  |-- item.Account_Type: '" + item.Account_Type + "' \n";
                                            _lineLogValue += "  |-- item.Addr: '" + item.Addr + "' \n";
                                            _lineLogValue += "  |-- item.Extension: '" + item.Extension + "' \n";
                                            _lineLogValue += String.Format("  |-- item.Fullname: '{0}' \n", item.Fullname);
                                            _lineLogValue += "  |-- item.Status: '" + item.Status + "' \n";
                                            this.AddItemIntoAccountExtensionsList(item.Extension);
                                        }
                                        _lineLogValue += String.Format("itemResponse.response.Page: '{0}' \n", this.ItemResponseListAccount.response.Page);
                                        _lineLogValue += String.Format("itemResponse.response.Total_Item: '{0}' \n", this.ItemResponseListAccount.response.Total_Item);
                                        _lineLogValue += String.Format("itemResponse.response.Total_Page: '{0}' \n", this.ItemResponseListAccount.response.Total_Page);
                                        _lineLogValue += String.Format("itemResponse.Status: '{0}'", this.ItemResponseListAccount.Status);
                                        sreturnedErrorStatusValue = this.ItemResponseListAccount.Status.ToString();//No se afecte el nombre de la cariable usada en todo el procesarmiento
                                        this.ReturnedErrorStatusValue = this.ItemResponseListAccount.Status;
                                    }
                                    else
                                    {
                                        sreturnedErrorStatusValue = this.ItemResponseListAccount.Status.ToString();
                                        this.ReturnedErrorStatusValue = this.ItemResponseListAccount.Status;
                                        //Se sigue
                                        if (this.ItemResponseListAccount.response.Account== null) {_returnedExceptionDetails += " The property ItemResponseListAccount.response.Account is null."; }
                                        if (this.ItemResponseListAccount.Status != 0) { _returnedExceptionDetails += " The property ItemResponseListAccount.Status it has not a zero status."; }
                                        if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                        {
                                            _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                            Logger.LogException(this.GetType(), _exception);
                                        }
                                    }
                                }
                                else
                                {
                                    _returnedExceptionDetails = "The property ItemResponseListAccount.response is null.";
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseListAccount is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.getPaginggroup:
                            _returnedExceptionDetails = String.Empty;
                            itemName = "this.ItemResponseGetPaginggroup.response.Paginggroup";
                            //Obtener el ItemResuest
                            this.ItemResponseGetPaginggroup = JsonConvert.DeserializeObject<GetPaginggroupResponse>(this.JsonOutput);
                            if (this.ItemResponseGetPaginggroup != null )
                            {
                                if (this.ItemResponseGetPaginggroup.response != null )
                                {
                                    // Only the response is stored. Unlike the listing, this case
                                    // does not change ParamPaginggroup or the extension lists.
                                    if (this.ItemResponseGetPaginggroup.response.Paginggroup != null && this.ItemResponseGetPaginggroup.Status == 0)
                                    {
                                        _lineLogValue = String.Empty;
                                        _lineLogValue += String.Format("ItemResponseGetPaginggroup: '{0}' \n", this.ItemResponseGetPaginggroup);
                                        _lineLogValue += String.Format("ItemResponseGetPaginggroup.response: '{0}' \n", this.ItemResponseGetPaginggroup.response);
                                        _lineLogValue += itemName + ".Action: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Action + "' \n";
                                        _lineLogValue += itemName + ".Custom_Date : '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Custom_Date + "' \n";
                                        _lineLogValue += String.Format("{0}.Custom_Prompt : '{1}' \n", itemName, this.ItemResponseGetPaginggroup.response.Paginggroup.Custom_Prompt);
                                        _lineLogValue += itemName + ".Enable: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Enable + "' \n";
                                        _lineLogValue += itemName + ".Extension: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Extension + "' \n";
                                        _lineLogValue += String.Format("{0}.Holiday: '{1}' \n", itemName, this.ItemResponseGetPaginggroup.response.Paginggroup.Holiday);
                                        _lineLogValue += String.Format("{0}.Limitime : '{1}' \n", itemName, this.ItemResponseGetPaginggroup.response.Paginggroup.Limitime);
                                        _lineLogValue += itemName + ".members: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Members + "' \n";
                                        _lineLogValue += itemName + ".Multicast_Ip: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Multicast_Ip + "' \n";
                                        _lineLogValue += itemName + ".Multicast_Port: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Multicast_Port + "' \n";
                                        _lineLogValue += itemName + ".Paginggroup_Name: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Paginggroup_Name + "' \n";
                                        _lineLogValue += itemName + ".Paginggroup_Type: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Paginggroup_Type + "' \n";
                                        _lineLogValue += itemName + ".Replace_Caller_Id: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Replace_Caller_Id + "' \n";
                                        _lineLogValue += itemName + ".Time: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Time + "' \n";
                                        _lineLogValue += itemName + ".Tmp: '" + this.ItemResponseGetPaginggroup.response.Paginggroup.Tmp + "' \n";
                                        _lineLogValue += String.Format("itemResponse.Status: '{0}'", this.ItemResponseGetPaginggroup.Status);
                                        sreturnedErrorStatusValue = this.ItemResponseGetPaginggroup.Status.ToString();
                                        this.ReturnedErrorStatusValue = this.ItemResponseGetPaginggroup.Status;
                                    }
                                    else
                                    {
                                        sreturnedErrorStatusValue = this.ItemResponseGetPaginggroup.Status.ToString();//No se afecte el nombre de la cariable usada en todo el procesarmiento
                                        this.ReturnedErrorStatusValue = this.ItemResponseGetPaginggroup.Status;
                                        //Se sigue
                                        if (this.ItemResponseGetPaginggroup.response.Paginggroup == null) { _returnedExceptionDetails = "The property ItemResponseGetPaginggroup.response.Paginggroup is null."; }
                                        if (this.ItemResponseGetPaginggroup.Status != 0) { _returnedExceptionDetails += " The property ItemResponseGetPaginggroup.Status it has not a zero status."; }
                                        if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                        {
                                            _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                            Logger.LogException(this.GetType(), _exception);
                                        }
                                    }
                                }
                                else
                                {
                                    _returnedExceptionDetails = "The property ItemResponseGetPaginggroup.response is null.";
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseGetPaginggroup is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.getSIPAccount:
                            _returnedExceptionDetails = String.Empty;
                            itemName = "this.ItemResponseSIPAccount.response.Extension";
                            //Obtener el ItemResuest
                            this.ItemResponseSIPAccount = JsonConvert.DeserializeObject<SIPAccountResponse>(this.JsonOutput);
                            if (this.ItemResponseSIPAccount != null )
                            {
                                // Response and status are checked together here. The sub-objects
                                // are then checked one by one, and a missing one is logged without
                                // stopping the others.
                                if (this.ItemResponseSIPAccount.response != null && this.ItemResponseSIPAccount.Status == 0)
                                {
                                    _lineLogValue = String.Empty;
                                    // A missing Cti_Feature_Privilege, Sip_Presence_Settings or
                                    // Extension sub-object produces its own logged exception, but
                                    // parsing goes on with the next sub-object.
                                    if (this.ItemResponseSIPAccount.response.Cti_Feature_Privilege != null)
                                    {
                                        itemName = "this.ItemResponseSIPAccount.response.Cti_Feature_Privilege";
                                        _lineLogValue += String.Format("{0}: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Cti_Feature_Privilege);
                                        _lineLogValue += itemName + ".Extension_Status: '" + this.ItemResponseSIPAccount.response.Cti_Feature_Privilege.Extension_Status + "' \n";
                                        _lineLogValue += itemName + ".Active_Call: '" + this.ItemResponseSIPAccount.response.Cti_Feature_Privilege.Active_Call + "' \n";
                                        _lineLogValue += itemName + ".Hangup: '" + this.ItemResponseSIPAccount.response.Cti_Feature_Privilege.Hangup + "' \n";
                                        _lineLogValue += itemName + ".Callbarge: '" + this.ItemResponseSIPAccount.response.Cti_Feature_Privilege.Callbarge + "' \n";
                                    }
                                    else
                                    {
                                        _returnedExceptionDetails = "The property ItemResponseSIPAccount.response.Cti_Feature_Privilege is null.";
                                        if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                        {
                                            _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                            Logger.LogException(this.GetType(), _exception);
                                        }
                                    }
                                    if (this.ItemResponseSIPAccount.response.Sip_Presence_Settings != null)
                                    {
                                        foreach (SipPresenceSettingResponseBase item in this.ItemResponseSIPAccount.response.Sip_Presence_Settings)
                                        {
                                            _lineLogValue += String.Format("  |-- item.Cfb: '{0}' \n", item.Cfb);
                                            _lineLogValue += String.Format("  |-- item.Cfn: '{0}' \n", item.Cfn);
                                            _lineLogValue += String.Format("  |-- item.Cfu: '{0}' \n", item.Cfu);
                                            _lineLogValue += String.Format("  |-- item.Cfb_Timetype: '{0}' \n", item.Cfb_Timetype);
                                            _lineLogValue += String.Format("  |-- item.Cfn_Timetype: '{0}' \n", item.Cfn_Timetype);
                                            _lineLogValue += String.Format("  |-- item.Cfu_Timetype: '{0}' \n", item.Cfu_Timetype);
                                            _lineLogValue += "  |-- item.Cfb_Destination_Type: '" + item.Cfb_Destination_Type + "' \n";
                                            _lineLogValue += "  |-- item.Cfn_Destination_Type: '" + item.Cfn_Destination_Type + "' \n";
                                            _lineLogValue += "  |-- item.Cfu_Destination_Type: '" + item.Cfu_Destination_Type + "' \n";
                                            _lineLogValue += "  |-- item.Presence_Status: '" + item.Presence_Status + "' \n";
                                        }
                                    }
                                    else
                                    {
                                        _returnedExceptionDetails = "The property ItemResponseSIPAccount.response.Sip_Presence_Settings is null.";
                                        if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                        {
                                            _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                            Logger.LogException(this.GetType(), _exception);
                                        }
                                    }
                                    if (this.ItemResponseSIPAccount.response.Extension != null)
                                    {
                                        itemName = "this.ItemResponseSIPAccount.response.Extension";
                                        _lineLogValue += itemName + ".Account_Type: '" + this.ItemResponseSIPAccount.response.Extension.Account_Type + "' \n";
                                        _lineLogValue += itemName + ".Fullname: '" + this.ItemResponseSIPAccount.response.Extension.Fullname + "' \n";
                                        _lineLogValue += itemName + ".Hasvoicemail: '" + this.ItemResponseSIPAccount.response.Extension.Hasvoicemail + "' \n";
                                        _lineLogValue += itemName + ".Cidnumber: '" + this.ItemResponseSIPAccount.response.Extension.Cidnumber + "' \n";
                                        _lineLogValue += itemName + ".Secret: '" + this.ItemResponseSIPAccount.response.Extension.Secret + "' \n";
                                        _lineLogValue += itemName + ".Vmsecret: '" + this.ItemResponseSIPAccount.response.Extension.Vmsecret + "' \n";
                                        _lineLogValue += itemName + ".Skip_Vmsecret: '" + this.ItemResponseSIPAccount.response.Extension.Skip_Vmsecret + "' \n";
                                        _lineLogValue += String.Format("{0}.Ring_Timeout: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Ring_Timeout);
                                        _lineLogValue += itemName + ".Auto_Record: '" + this.ItemResponseSIPAccount.response.Extension.Auto_Record + "' \n";
                                        _lineLogValue += itemName + ".Encryption: '" + this.ItemResponseSIPAccount.response.Extension.Encryption + "' \n";
                                        _lineLogValue += itemName + ".Faxdetect: '" + this.ItemResponseSIPAccount.response.Extension.Faxdetect + "' \n";
                                        _lineLogValue += itemName + ".Fax_Gateway: '" + this.ItemResponseSIPAccount.response.Extension.Fax_Gateway + "' \n";
                                        _lineLogValue += itemName + ".Sendtofax: '" + this.ItemResponseSIPAccount.response.Extension.Sendtofax + "' \n";
                                        _lineLogValue += String.Format("{0}.Strategy_Ipacl: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Strategy_Ipacl);
                                        _lineLogValue += String.Format("{0}.Local_Network1: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network1);
                                        _lineLogValue += String.Format("{0}.Local_Network2: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network2);
                                        _lineLogValue += String.Format("{0}.Local_Network3: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network3);
                                        _lineLogValue += String.Format("{0}.Local_Network4: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network4);
                                        _lineLogValue += String.Format("{0}.Local_Network5: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network5);
                                        _lineLogValue += String.Format("{0}.Local_Network6: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network6);
                                        _lineLogValue += String.Format("{0}.Local_Network7: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network7);
                                        _lineLogValue += String.Format("{0}.Local_Network8: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network8);
                                        _lineLogValue += String.Format("{0}.Local_Network9: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network9);
                                        _lineLogValue += String.Format("{0}.Local_Network10: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Local_Network10);
                                        _lineLogValue += String.Format("{0}.Specific_Ip: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Specific_Ip);
                                        _lineLogValue += itemName + ".Allow: '" + this.ItemResponseSIPAccount.response.Extension.Allow + "' \n";
                                        _lineLogValue += itemName + ".Dnd: '" + this.ItemResponseSIPAccount.response.Extension.Dnd + "' \n";
                                        _lineLogValue += String.Format("{0}.Dnd_Timetype: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Dnd_Timetype);
                                        _lineLogValue += itemName + ".Permission: '" + this.ItemResponseSIPAccount.response.Extension.Permission + "' \n";
                                        _lineLogValue += itemName + ".Nat: '" + this.ItemResponseSIPAccount.response.Extension.Nat + "' \n";
                                        _lineLogValue += itemName + ".Bypass_Outrt_Auth: '" + this.ItemResponseSIPAccount.response.Extension.Bypass_Outrt_Auth + "' \n";
                                        _lineLogValue += String.Format("{0}.Skip_Auth_Timetype: '{1}' \n", itemName,this.ItemResponseSIPAccount.response.Extension.Skip_Auth_Timetype);
                                        _lineLogValue += itemName + ".T38_Udptl: '" + this.ItemResponseSIPAccount.response.Extension.T38_Udptl + "' \n";
                                        _lineLogValue += itemName + ".Directmedia: '" + this.ItemResponseSIPAccount.response.Extension.Directmedia + "' \n";
                                        _lineLogValue += itemName + ".Dtmfmode: '" + this.ItemResponseSIPAccount.response.Extension.Dtmfmode + "' \n";
                                        _lineLogValue += itemName + ".Enable_Qualify: '" + this.ItemResponseSIPAccount.response.Extension.Enable_Qualify + "' \n";
                                        _lineLogValue += String.Format("{0}.Qualify: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Qualify);
                                        _lineLogValue += String.Format("{0}.Qualifyfreq: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Qualifyfreq);
                                        _lineLogValue += itemName + ".Authid: '" + this.ItemResponseSIPAccount.response.Extension.Authid + "' \n";
                                        _lineLogValue += itemName + ".Tel_Uri: '" + this.ItemResponseSIPAccount.response.Extension.Tel_Uri + "' \n";
                                        _lineLogValue += itemName + ".Enablehotdesk: '" + this.ItemResponseSIPAccount.response.Extension.Enablehotdesk + "' \n";
                                        _lineLogValue += String.Format("{0}.User_Outrt_Passwd: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.User_Outrt_Passwd);
                                        _lineLogValue += itemName + ".Out_Of_Service: '" + this.ItemResponseSIPAccount.response.Extension.Out_Of_Service + "' \n";
                                        _lineLogValue += itemName + ".Mohsuggest: '" + this.ItemResponseSIPAccount.response.Extension.Mohsuggest + "' \n";
                                        _lineLogValue += itemName + ".Cc_Agent_Policy: '" + this.ItemResponseSIPAccount.response.Extension.Cc_Agent_Policy + "' \n";
                                        _lineLogValue += itemName + ".Cc_Monitor_Policy: '" + this.ItemResponseSIPAccount.response.Extension.Cc_Monitor_Policy + "' \n";
                                        _lineLogValue += String.Format("{0}.Cc_Max_Agents: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Cc_Max_Agents);
                                        _lineLogValue += String.Format("{0}.Cc_Max_Monitors: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Cc_Max_Monitors);
                                        _lineLogValue += itemName + ".En_Ringboth: '" + this.ItemResponseSIPAccount.response.Extension.En_Ringboth + "' \n";
                                        _lineLogValue += String.Format("{0}.External_Number: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.External_Number);
                                        _lineLogValue += itemName + ".Use_Callee_Dod_On_Fwd_Rb: '" + this.ItemResponseSIPAccount.response.Extension.Use_Callee_Dod_On_Fwd_Rb + "' \n";
                                        _lineLogValue += itemName + ".Use_Callee_Dod_On_Fm: '" + this.ItemResponseSIPAccount.response.Extension.Use_Callee_Dod_On_Fm + "' \n";
                                        _lineLogValue += String.Format("{0}.Ringboth_Timetype: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Ringboth_Timetype);
                                        _lineLogValue += itemName + ".Enable_Ldap: '" + this.ItemResponseSIPAccount.response.Extension.Enable_Ldap + "' \n";
                                        _lineLogValue += String.Format("{0}.Max_Contacts: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Max_Contacts);
                                        _lineLogValue += itemName + ".Custom_Autoanswer: '" + this.ItemResponseSIPAccount.response.Extension.Custom_Autoanswer + "' \n";
                                        _lineLogValue += String.Format("{0}.Presence_Def_Script: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Presence_Def_Script);
                                        _lineLogValue += itemName + ".Sca_Enable: '" + this.ItemResponseSIPAccount.response.Extension.Sca_Enable + "' \n";
                                        _lineLogValue += itemName + ".Call_Waiting: '" + this.ItemResponseSIPAccount.response.Extension.Call_Waiting + "' \n";
                                        _lineLogValue += String.Format("{0}.Cmergcidnumber: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Cmergcidnumber);
                                        _lineLogValue += itemName + ".Presence_Status: '" + this.ItemResponseSIPAccount.response.Extension.Presence_Status + "' \n";
                                        _lineLogValue += itemName + ".Enable_Webrtc: '" + this.ItemResponseSIPAccount.response.Extension.Enable_Webrtc + "' \n";
                                        _lineLogValue += itemName + ".Use_Avpf: '" + this.ItemResponseSIPAccount.response.Extension.Use_Avpf + "' \n";
                                        _lineLogValue += itemName + ".Ice_Support: '" + this.ItemResponseSIPAccount.response.Extension.Ice_Support + "' \n";
                                        _lineLogValue += itemName + ".Media_Encryption: '" + this.ItemResponseSIPAccount.response.Extension.Media_Encryption + "' \n";
                                        _lineLogValue += itemName + ".Intranet_Ip_Filter: '" + this.ItemResponseSIPAccount.response.Extension.Intranet_Ip_Filter + "' \n";
                                        _lineLogValue += String.Format("{0}.Alertinfo: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Alertinfo);
                                        _lineLogValue += itemName + ".Limitime: '" + this.ItemResponseSIPAccount.response.Extension.Limitime + "' \n";
                                        _lineLogValue += String.Format("{0}.Fwdwhitelist: '{1}' \n", itemName, this.ItemResponseSIPAccount.response.Extension.Fwdwhitelist);
                                        _lineLogValue += itemName + ".Missed_Call: '" + this.ItemResponseSIPAccount.response.Extension.Missed_Call + "' \n";
                                        _lineLogValue += itemName + ".Callbarging_Monitor: '" + this.ItemResponseSIPAccount.response.Extension.Callbarging_Monitor + "' \n";
                                        _lineLogValue += itemName + ".Dndwhitelist: '" + this.ItemResponseSIPAccount.response.Extension.Dndwhitelist + "' \n";
                                        _lineLogValue += itemName + ".Seamless_Transfer_Members: '" + this.ItemResponseSIPAccount.response.Extension.Seamless_Transfer_Members + "' \n";
                                        _lineLogValue += itemName + ".extension: '" + this.ItemResponseSIPAccount.response.Extension.extension + "' \n";
                                    }
                                    else
                                    {
                                        _returnedExceptionDetails = "The property ItemResponseSIPAccount.response.Extension is null.";
                                        if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                        {
                                            _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                            Logger.LogException(this.GetType(), _exception);
                                        }
                                    }
                                    // When voicemail is absent, the dereference below throws a
                                    // NullReferenceException. The catch at the end logs it, and
                                    // because the status is stored only after these lines,
                                    // ReturnedErrorStatusValue stays null and no status lookup
                                    // runs.
                                    itemName = "this.ItemResponseSIPAccount.response.voicemail";
                                    _lineLogValue +=  String.Format("{0}: '{1}' \n", itemName,this.ItemResponseSIPAccount.response.voicemail);
                                    _lineLogValue +=  String.Format("{0}.Vm_Attach: '{1}' \n", itemName,this.ItemResponseSIPAccount.response.voicemail.Vm_Attach);
                                    _lineLogValue +=  String.Format("{0}.Vm_Reserve : '{1}' \n", itemName,this.ItemResponseSIPAccount.response.voicemail.Vm_Reserve);
                                    _lineLogValue +=  String.Format("this.ItemResponseSIPAccount.Status: '{0}'", this.ItemResponseSIPAccount.Status);
                                    sreturnedErrorStatusValue = this.ItemResponseSIPAccount.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseSIPAccount.Status;
                                }
                                else
                                {
                                    // The status is recorded even when response is null, so a
                                    // non-zero code still reaches ShowStatusResponse.
                                    sreturnedErrorStatusValue = this.ItemResponseSIPAccount.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseSIPAccount.Status;
                                    //Se sigue
                                    if (this.ItemResponseSIPAccount.response == null) { _returnedExceptionDetails += " The property ItemResponseSIPAccount.response is null."; }
                                    if (this.ItemResponseSIPAccount.Status != 0) { _returnedExceptionDetails += " The property ItemResponseSIPAccount.Status it has not a zero status."; }
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseSIPAccount is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.dialExtension:
                            _returnedExceptionDetails = String.Empty;
                            //Obtener el ItemResuest
                            this.ItemResponseDialExtension = JsonConvert.DeserializeObject<DialExtensionResponse>(this.JsonOutput);
                            if (this.ItemResponseDialExtension != null)
                            {
                                // Success means a non-null response with Status 0. Callers tell
                                // success from failure by ReturnedErrorStatusValue or
                                // ItemResponseDialExtension.Status.
                                if (this.ItemResponseDialExtension.response != null && this.ItemResponseDialExtension.Status == 0)
                                {
                                    _lineLogValue = String.Empty;
                                    _lineLogValue += String.Format("this.ItemResponseDialExtension: '{0}' \n", this.ItemResponseDialExtension);
                                    _lineLogValue += String.Format("this.ItemResponseDialExtension.response: '{0}' \n", this.ItemResponseDialExtension.response);
                                    _lineLogValue += "this.ItemResponseDialExtension.response.Need_Apply: '" + this.ItemResponseDialExtension.response.Need_Apply + "' \n";
                                    _lineLogValue += String.Format("this.ItemResponseDialExtension.Status: '{0}'", this.ItemResponseDialExtension.Status);
                                    sreturnedErrorStatusValue = this.ItemResponseDialExtension.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseDialExtension.Status;
                                }
                                else
                                {
                                    sreturnedErrorStatusValue = this.ItemResponseDialExtension.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseDialExtension.Status;
                                    //Se sigue
                                    if (this.ItemResponseDialExtension.response == null) { _returnedExceptionDetails += " The property ItemResponseDialExtension is null."; }
                                    if (this.ItemResponseDialExtension.Status != 0) { _returnedExceptionDetails += " The property ItemResponseDialExtension.Status it has not a zero status."; }
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseDialExtension is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.dialRinggroup:
                            _returnedExceptionDetails = String.Empty;
                            //Obtener el ItemResuest
                            this.ItemResponseDialRinggroup = JsonConvert.DeserializeObject<DialRinggroupResponse>(this.JsonOutput);
                            if (this.ItemResponseDialRinggroup != null)
                            {
                                // Same success rule as dialExtension: a non-null response and
                                // Status 0.
                                if (this.ItemResponseDialRinggroup.response != null && this.ItemResponseDialRinggroup.Status == 0)
                                {
                                    _lineLogValue = String.Empty;
                                    _lineLogValue += String.Format("this.ItemResponseDialRinggroup: '{0}' \n", this.ItemResponseDialRinggroup);
                                    _lineLogValue += String.Format("this.ItemResponseDialRinggroup.response: '{0}' \n", this.ItemResponseDialRinggroup.response);
                                    _lineLogValue += "this.ItemResponseDItemResponseDialRinggroupialExtension.response.Need_Apply: '" + this.ItemResponseDialRinggroup.response.Need_Apply + "' \n";
                                    _lineLogValue += String.Format("this.ItemResponseDialRinggroup.Status: '{0}'", this.ItemResponseDialRinggroup.Status);
                                    sreturnedErrorStatusValue = this.ItemResponseDialRinggroup.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseDialRinggroup.Status;
                                }
                                else
                                {
                                    sreturnedErrorStatusValue = this.ItemResponseDialRinggroup.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseDialRinggroup.Status;
                                    //Se sigue
                                    if (this.ItemResponseDialRinggroup.response == null) { _returnedExceptionDetails += " The property ItemResponseDialRinggroup.response is null."; }
                                    if (this.ItemResponseDialRinggroup.Status != 0) { _returnedExceptionDetails += " The property ItemResponseDialRinggroup.Status it has not a zero status."; }
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseDialRinggroup is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.listBridgedChannels:
                            _returnedExceptionDetails = String.Empty;
                            itemName = "this.ItemResponseListBridgedChannels.response";
                            //Obtener el ItemResuest
                            this.ItemResponseListBridgedChannels = JsonConvert.DeserializeObject<ListBridgedChannelsResponse>(this.JsonOutput);
                            if (this.ItemResponseListBridgedChannels != null)
                            {
                                if (this.ItemResponseListBridgedChannels.response != null && this.ItemResponseListBridgedChannels.Status == 0)
                                {
                                    _lineLogValue = String.Empty;
                                    _lineLogValue += String.Format("this.ItemResponseListBridgedChannels: '{0}' \n", this.ItemResponseListBridgedChannels);
                                    _lineLogValue += String.Format("{0}: '{1}' \n", itemName, this.ItemResponseListBridgedChannels.response);
                                    itemName = "this.ItemResponseListBridgedChannels.response.Channel";
                                    _lineLogValue += String.Format("{0}: '{1}' \n", itemName, this.ItemResponseListBridgedChannels.response.Channel);
                                    // A successful reply whose Channel list is null throws at this
                                    // foreach, ending in the catch with no status recorded.
                                    foreach (BridgedChannelResponseBase item in this.ItemResponseListBridgedChannels.response.Channel)
                                    {
                                        _lineLogValue += itemName + ".Bridge_Id: '" + item.Bridge_Id + "' \n";
                                        _lineLogValue += itemName + ".Bridge_Time: '" + item.Bridge_Time + "' \n";
                                        _lineLogValue += itemName + ".Callerid1: '" + item.Callerid1 + "' \n";
                                        _lineLogValue += itemName + ".Callerid2: '" + item.Callerid2 + "' \n";
                                        _lineLogValue += itemName + ".Channel1: '" + item.Channel1 + " \n";
                                        _lineLogValue += itemName + ".Channel2: '" + item.Channel2 + "' \n";
                                        _lineLogValue += String.Format("{0}.Have_Send: '{1}' \n", itemName, item.Have_Send);
                                        _lineLogValue += itemName + ".Inbound_Trunk_Name: '" + item.Inbound_Trunk_Name + "' \n";
                                        _lineLogValue += itemName + ".Channel.Name1: '" + item.Name1 + "' \n";
                                        _lineLogValue += itemName + ".Name2: '" + item.Name2 + "' \n";
                                        _lineLogValue += itemName + ".Outbound_Trunk_Name: '" + item.Outbound_Trunk_Name + "' \n";
                                        _lineLogValue += itemName + ".Uniqueid1: '" + item.Uniqueid1 + "' \n";
                                        _lineLogValue += itemName + ".Uniqueid2: '" + item.Uniqueid2 + "' \n";
                                    }
                                    itemName = "this.ItemResponseListBridgedChannels.response";
                                    _lineLogValue += String.Format("{0}.Page: '{1}' \n", itemName, this.ItemResponseListBridgedChannels.response.Page);
                                    _lineLogValue += String.Format("{0}.Total_Item: '{1}' \n", itemName, this.ItemResponseListBridgedChannels.response.Total_Item);
                                    _lineLogValue += String.Format("{0}.Total_Page: '{1}' \n", itemName, this.ItemResponseListBridgedChannels.response.Total_Page);
                                    _lineLogValue += String.Format("this.ItemResponseListUnBridgedChannels.Status: '{0}'", this.ItemResponseListBridgedChannels.Status);
                                    sreturnedErrorStatusValue = this.ItemResponseListBridgedChannels.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseListBridgedChannels.Status;
                                }
                                else
                                {
                                    sreturnedErrorStatusValue = this.ItemResponseListBridgedChannels.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseListBridgedChannels.Status;
                                    //Se sigue
                                    if (this.ItemResponseListBridgedChannels.response == null) { _returnedExceptionDetails += " The property ItemResponseListBridgedChannels.response is null."; }
                                    if (this.ItemResponseListBridgedChannels.Status != 0) { _returnedExceptionDetails += " The property ItemResponseListBridgedChannels.Status it has not a zero status."; }
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseListBridgedChannels is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        case PBXCommands.listUnBridgedChannels:
                            _returnedExceptionDetails = String.Empty;
                            itemName = "this.ItemResponseListUnBridgedChannels.response";
                            //Obtener el ItemResuest
                            this.ItemResponseListUnBridgedChannels = JsonConvert.DeserializeObject<ListUnBridgedChannelsResponse>(this.JsonOutput);
                            if (this.ItemResponseListUnBridgedChannels != null)
                            {
                                if (this.ItemResponseListUnBridgedChannels.response != null && this.ItemResponseListUnBridgedChannels.Status == 0)
                                {
                                    _lineLogValue = String.Empty;
                                    _lineLogValue += String.Format("this.ItemResponseListUnBridgedChannels: '{0}' \n", this.ItemResponseListUnBridgedChannels);
                                    _lineLogValue += String.Format("{0}: '{1}' \n", itemName, this.ItemResponseListUnBridgedChannels.response);
                                    itemName = "this.ItemResponseListUnBridgedChannels.response.Channel";
                                    _lineLogValue += String.Format("{0}: '{1}' \n", itemName, this.ItemResponseListUnBridgedChannels.response.Channel);
                                    // Same as the bridged list: a null Channel list throws here
                                    // before the status is stored.
                                    foreach (UnbridgedChannelResponseBase item in this.ItemResponseListUnBridgedChannels.response.Channel)
                                    {
                                        _lineLogValue += itemName + ".UniqueId: '" + item.UniqueId + "' \n";
                                        _lineLogValue += itemName + ".LinkedId: '" + item.LinkedId + "' \n";
                                        _lineLogValue += itemName + ".Channel: '" + item.Channel + "' \n";
                                        _lineLogValue += itemName + ".State: '" + item.State + "' \n";
                                        _lineLogValue += itemName + ".Service: '" + item.Service + " \n";
                                        _lineLogValue += itemName + ".CallerName: '" + item.CallerName + "' \n";
                                        _lineLogValue += itemName + ".CallerNum: '" + item.CallerNum + "' \n";
                                        _lineLogValue += itemName + ".Alloc_Time: '" + item.Alloc_Time + "' \n";
                                        _lineLogValue += itemName + ".CallId: '" + item.CallId + "' \n";
                                        _lineLogValue += itemName + ".Inbound_Trunk_Name: '" + item.Inbound_Trunk_Name + "' \n";
                                        _lineLogValue += itemName + ".Outbound_Trunk_Name: '" + item.Outbound_Trunk_Name + "' \n";
                                    }
                                    itemName = "this.ItemResponseListUnBridgedChannels.response";
                                    _lineLogValue += String.Format("{0}.Page: '{1}' \n", itemName, this.ItemResponseListUnBridgedChannels.response.Page);
                                    _lineLogValue += String.Format("{0}.Total_Item: '{1}' \n", itemName, this.ItemResponseListUnBridgedChannels.response.Total_Item);
                                    _lineLogValue += String.Format("{0}.Total_Page: '{1}' \n", itemName, this.ItemResponseListUnBridgedChannels.response.Total_Page);
                                    _lineLogValue += String.Format("this.ItemResponseListUnBridgedChannels.Status: '{0}'", this.ItemResponseListUnBridgedChannels.Status);
                                    sreturnedErrorStatusValue = this.ItemResponseListUnBridgedChannels.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseListUnBridgedChannels.Status;
                                }
                                else
                                {
                                    sreturnedErrorStatusValue = this.ItemResponseListUnBridgedChannels.Status.ToString();
                                    this.ReturnedErrorStatusValue = this.ItemResponseListUnBridgedChannels.Status;
                                    //Se sigue
                                    if (this.ItemResponseListUnBridgedChannels.response == null) { _returnedExceptionDetails += " The property ItemResponseListUnBridgedChannels.response is null."; }
                                    if (this.ItemResponseListUnBridgedChannels.Status != 0) { _returnedExceptionDetails += " The property ItemResponseListUnBridgedChannels.Status it has not a zero status."; }
                                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                    {
                                        _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                        Logger.LogException(this.GetType(), _exception);
                                    }
                                }
                            }
                            else
                            {
                                _returnedExceptionDetails = "The property ItemResponseListUnBridgedChannels is null.";
                                if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                                {
                                    _exception = new System.Exception("[" + className + "] --> " + methodName + ": " + _returnedExceptionDetails);
                                    Logger.LogException(this.GetType(), _exception);
                                }
                            }
                            break;
                        // The remaining commands share ReadItemResponse, which deserializes into
                        // the given type, stores the status and logs a non-zero or missing result.
                        // The ref argument hands the status string back for the finally block.
                        case PBXCommands.getSystemStatus: this.ItemResponseSystemStatus = this.ReadItemResponse<SystemStatusResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.getSystemGeneralStatus: this.ItemResponseSystemGeneralStatus = this.ReadItemResponse<SystemGeneralStatusResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.updateSIPAccount: this.ItemResponseUpdateSIPAccount = this.ReadItemResponse<UpdateSIPAccountResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.listOutboundRoute: this.ItemResponseListOutboundRoute = this.ReadItemResponse<ListOutboundRouteResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.MulticastPaging: this.ItemResponseMulticastPaging = this.ReadItemResponse<MulticastPagingResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.MulticastPagingHangup: this.ItemResponseMulticastPagingHangup = this.ReadItemResponse<MulticastPagingHangupResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.addPaginggroup: this.ItemResponseAddPaginggroup = this.ReadItemResponse<AddPaginggroupResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.updatePaginggroup: this.ItemResponseUpdatePaginggroup = this.ReadItemResponse<UpdatePaginggroupResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.playPromptByOrg: this.ItemResponsePlayPromptByOrg = this.ReadItemResponse<PlayPromptByOrgResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.Hangup: this.ItemResponseHangup = this.ReadItemResponse<HangupResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        // hold is parsed with the UnholdResponse type, matching the request type
                        // that CreateItemRequest used for it.
                        case PBXCommands.hold: this.ItemResponseHold = this.ReadItemResponse<UnholdResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.unhold: this.ItemResponseUnhold = this.ReadItemResponse<UnholdResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.dialOubound: this.ItemResponseDialOutbound = this.ReadItemResponse<DialOutboundResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.dialOutboundTwo: this.ItemResponseDialOutboundTwo = this.ReadItemResponse<DialOutboundTwoResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.acceptCall: this.ItemResponseAcceptCall = this.ReadItemResponse<AcceptCallResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.refuseCall: this.ItemResponseRefuseCall = this.ReadItemResponse<RefuseCallResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.mute: this.ItemResponseMute = this.ReadItemResponse<MuteResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.unmute: this.ItemResponseUnmute = this.ReadItemResponse<UnmuteResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.applyChanges: this.ItemResponseApplyChanges = this.ReadItemResponse<ApplyChangesResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.listExtensionGroup: this.ItemResponseListExtensionGroup = this.ReadItemResponse<ListExtensionGroupResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        case PBXCommands.listPinSets: this.ItemResponseListPinSets = this.ReadItemResponse<ListPinSetsResponse>(methodName, ref sreturnedErrorStatusValue); break;
                        // Any other PBXCommands value leaves the body unparsed and the status
                        // null.
                        default:
                            break;
                    }
                }
                else
                {
                    _returnedExceptionDetails = String.Empty;
                    _returnedExceptionDetails += "The property JsonOutput is empty.";
                    if (!String.IsNullOrEmpty(_returnedExceptionDetails))
                    {
                        _exception = new System.Exception(String.Format("[CreateItemResponse] --> {0}: {1}", _pbxCommands, _returnedExceptionDetails));
                        Logger.LogException(this.GetType(), _exception);
                    }
                }
                // The finally block runs after both returns, so ShowStatusResponse also receives
                // whatever status was recorded before an exception, or an empty string if none
                // was.
                return;
            }
            catch (Exception ex)
            {
                // Catches deserialization errors and dereferences of absent sub-objects. The
                // method then returns normally, and the caller sees only the null status.
                Logger.LogException(this.GetType(), ex);
                return;
            }
            finally
            {
                // Runs on every exit path. sreturnedErrorStatusValue is empty unless some branch
                // recorded a status.
                ShowStatusResponse(sreturnedErrorStatusValue);
            }
        }

        //Lee el response de los comandos que solo devuelven su status y su objeto response
        private T ReadItemResponse<T>(string methodName, ref string sreturnedErrorStatusValue) where T : StatusResponseBase
        {
            // Shared path for commands whose response needs no extra handling; T has to derive
            // from StatusResponseBase so that Status is available. A null result clears both
            // status outputs and is logged, a non-zero Status is stored and logged, and a 0 is
            // stored without logging. Malformed JSON throws out to the catch in
            // CreateItemResponse.
            T _itemResponse = JsonConvert.DeserializeObject<T>(this.JsonOutput);
            this.ReturnedErrorStatusValue = (_itemResponse != null) ? _itemResponse.Status : (int?)null;
            // This string copy is what ShowStatusResponse looks up; an empty string means no
            // lookup.
            sreturnedErrorStatusValue = (_itemResponse != null) ? _itemResponse.Status.ToString() : String.Empty;
            if (_itemResponse == null || _itemResponse.Status != 0)
            {
                Logger.LogException(this.GetType(), new System.Exception("[CreateItemRequest] --> " + methodName + ": " + (_itemResponse == null ? "The property ItemResponse is null." : "The property Status it has not a zero status.")));
            }
            return _itemResponse;
        }
        #endregion
        #region"gestion de campos de extensiones"
        /// <summary>
        /// Adds one group extension to GroupExtensionsList after trimming it, skipping blanks and
        /// values already present, and re-sorts the list after each addition. The sort uses the
        /// default string comparer, so numbers are ordered as text: "1001" sorts before "200". A
        /// null argument throws at Trim, and the catch logs it.
        /// </summary>
        private void AddItemIntoGroupExtensionsList(string _extensionGroup)
        {
            try
            {
                if (this.GroupExtensionsList == null) { this.GroupExtensionsList = new List<string>(); }
                string extension = String.Empty;
                bool addItemIntoList = false;
                extension = _extensionGroup.Trim();
                if (!String.IsNullOrWhiteSpace(extension))
                {
                    // Add when absent. Contains compares strings exactly and case-sensitively, so
                    // "A1" and "a1" would both be kept.
                    addItemIntoList = ((this.GroupExtensionsList.Count == 0) || (this.GroupExtensionsList.Count > 0 && !this.GroupExtensionsList.Contains(extension)));
                }
                if (addItemIntoList)
                {
                    this.GroupExtensionsList.Add(extension);
                    this.GroupExtensionsList.Sort();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Splits a comma-separated member string into extensions and merges them into
        /// AccountExtensionsList without duplicates, sorting once at the end with the same text
        /// ordering as the group list. Null or blank input is ignored.
        /// </summary>
        private void AddItemIntoAccountExtensionsList(string _extensionAccounts)
        {
            try
            {
                if (this.AccountExtensionsList == null){ this.AccountExtensionsList = new List<string>(); }
                string list = String.Empty;
                list = _extensionAccounts;
                if (!String.IsNullOrWhiteSpace(list))
                {
                    list = list.Trim();
                    // A single value gets a trailing comma so that it goes through the same split:
                    // "1001" becomes "1001," and splits into "1001" and an empty string, which is
                    // skipped.
                    if (!list.Contains(",")) { list += ","; }
                    // All spaces are removed, so "1001 , 1002" becomes "1001,1002", and a value
                    // with inner spaces such as "10 01" turns into "1001".
                    if (!String.IsNullOrWhiteSpace(list) && list.Length > 1) { list = list.Replace(" ", String.Empty); }
                    if (list.Contains(","))
                    {
                        // For example, "1001,1002,1001" adds 1001 and 1002 once each, and the
                        // empty pieces that ",," produces are skipped.
                        string[] arrayList = list.Split(',');
                        string item = String.Empty;
                        bool addItemIntoList = false;
                        foreach (string itemArray in arrayList)
                        {
                            item = itemArray.Trim();
                            addItemIntoList = false;
                            if (!String.IsNullOrWhiteSpace(item)){
                                addItemIntoList =((this.AccountExtensionsList.Count == 0 ) || (this.AccountExtensionsList.Count > 0 && !this.AccountExtensionsList.Contains(item)));}
                            if (addItemIntoList) { this.AccountExtensionsList.Add(item); }
                        }
                        if (this.AccountExtensionsList.Count > 0) { this.AccountExtensionsList.Sort(); }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }
        #endregion
        #region"gestión del certificado"
        /// <summary>
        /// Attaches certificate-validation handlers to the current PbxWebRequest for the given
        /// command. _isRequest selects a branch, but in every case both branches run the same two
        /// statements: subtract a handler that returns false, then add one that returns true. A
        /// combined delegate returns the result of its last handler, so the one added here decides.
        /// A command that is not listed leaves the callback as it was.
        /// </summary>
        private void ServerCertificateValidationCallback(PBXCommands _pbxCommands, bool _isRequest = true)
        {
            switch (_pbxCommands)
            {
                case PBXCommands.challenge:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.login:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.listPaginggroup:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.listAccount:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.getPaginggroup:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.getSIPAccount:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.dialExtension:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.dialRinggroup:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.listBridgedChannels:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                case PBXCommands.listUnBridgedChannels:
                    if (_isRequest)
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    else
                    {
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                        this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    }
                    break;
                // The generic commands get the same two statements, without the request/response
                // branches.
                case PBXCommands.getSystemStatus: case PBXCommands.getSystemGeneralStatus: case PBXCommands.updateSIPAccount: case PBXCommands.listOutboundRoute:
                case PBXCommands.MulticastPaging: case PBXCommands.MulticastPagingHangup: case PBXCommands.addPaginggroup: case PBXCommands.updatePaginggroup:
                case PBXCommands.playPromptByOrg: case PBXCommands.Hangup: case PBXCommands.hold: case PBXCommands.unhold: case PBXCommands.dialOubound:
                case PBXCommands.dialOutboundTwo: case PBXCommands.acceptCall: case PBXCommands.refuseCall: case PBXCommands.mute: case PBXCommands.unmute:
                case PBXCommands.applyChanges: case PBXCommands.listExtensionGroup: case PBXCommands.listPinSets:
                    this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback - ((sender, cert, chain, sslPolicyErrors) => { return false; }));
                    this.PbxWebRequest.ServerCertificateValidationCallback = (this.PbxWebRequest.ServerCertificateValidationCallback + ((sender, cert, chain, sslPolicyErrors) => { return true; }));
                    break;
            }
        }
        #endregion
        #region"Gestnión de clases request y response"
        /// <summary>
        /// Resets the holders of the ten dedicated commands by running the per-command reset for
        /// each one. The ItemResponse* auto-properties of the other commands are not cleared. Only
        /// the constructor calls it.
        /// </summary>
        private void CleanAllUnnecessaryProperties()
        {
            CleanAllUnnecessaryProperties(PBXCommands.challenge);
            CleanAllUnnecessaryProperties(PBXCommands.login);
            CleanAllUnnecessaryProperties(PBXCommands.listPaginggroup);
            CleanAllUnnecessaryProperties(PBXCommands.listAccount);
            CleanAllUnnecessaryProperties(PBXCommands.getPaginggroup);
            CleanAllUnnecessaryProperties(PBXCommands.getSIPAccount);
            CleanAllUnnecessaryProperties(PBXCommands.dialExtension);
            CleanAllUnnecessaryProperties(PBXCommands.dialRinggroup);
            CleanAllUnnecessaryProperties(PBXCommands.listBridgedChannels);
            CleanAllUnnecessaryProperties(PBXCommands.listUnBridgedChannels);
        }

        /// <summary>
        /// Sets the request and response holder pair of one dedicated command to null; any other
        /// command reaches default and changes nothing. A request holder set to null is recreated
        /// by CreateItemRequest the next time its command runs.
        /// </summary>
        private void CleanAllUnnecessaryProperties(PBXCommands _pbxCommands)
        {
            switch (_pbxCommands)
            {
                case PBXCommands.challenge:
                    this.ItemRequestChallenge = null;
                    this.ItemResponseChallenge = null;
                    break;
                case PBXCommands.login:
                    this.ItemRequestLogin = null;
                    this.ItemResponseLogin = null;
                    break;
                case PBXCommands.listPaginggroup:
                    this.ItemRequestListPaginggroup = null;
                    this.ItemResponseListPaginggroup = null;
                    break;
                case PBXCommands.listAccount:
                    this.ItemRequestListAccount = null;
                    this.ItemResponseListAccount = null;
                    break;
                case PBXCommands.getPaginggroup:
                    this.ItemRequestGetPaginggroup = null;
                    this.ItemResponseGetPaginggroup = null;
                    break;
                case PBXCommands.getSIPAccount:
                    this.ItemRequestSIPAccount = null;
                    this.ItemResponseSIPAccount = null;
                    break;
                case PBXCommands.dialExtension:
                    this.ItemRequestDialExtension = null;
                    this.ItemResponseDialExtension = null;
                    break;
                case PBXCommands.dialRinggroup:
                    this.ItemRequestDialRinggroup = null;
                    this.ItemResponseDialRinggroup = null;
                    break;
                case PBXCommands.listBridgedChannels:
                    this.ItemRequestListBridgedChannels = null;
                    this.ItemResponseListBridgedChannels = null;
                    break;
                case PBXCommands.listUnBridgedChannels:
                    this.ItemRequestListUnBridgedChannels = null;
                    this.ItemResponseListUnBridgedChannels = null;
                    break;
                default:
                    break;
            }
        }

        #endregion
        #region"gestión de estados de respuesta"             
        /// <summary>
        /// Looks up a returned status code with Error.findErrorBy. When an entry is found and its
        /// Code is not "0", it writes "errorFound.Code: … - errorFound.Description: …" to both the
        /// info log and the error log. An empty code skips the lookup, and an unknown code produces
        /// no message. Exceptions from the lookup are logged and swallowed.
        /// </summary>
        private void ShowStatusResponse(string _code)
        {
            Error error = null;
            ErrorBase errorFound = null;
            string _returnedMessage = String.Empty;
            try
            {
                if (!String.IsNullOrEmpty(_code))
                {
                    if (error == null) { error = new Error(); }
                    if (error != null && errorFound == null) { errorFound = error.findErrorBy(_code); }
                    if (errorFound != null) { _returnedMessage = "errorFound.Code: " + errorFound.Code + " - errorFound.Description: " + errorFound.Description; }
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
                return;
            }
            finally
            {
                // _returnedMessage is non-empty only when errorFound was found, so reading
                // errorFound.Code here cannot hit null. A success code of "0" stays out of the
                // logs.
                if (!String.IsNullOrEmpty(_returnedMessage) && errorFound.Code != "0")
                {
                    Logger.LogInfo(this.GetType(), _returnedMessage);
                    Logger.LogError(this.GetType(), _returnedMessage);
                }
                if (error != null) { error = null; }
                if (errorFound != null) { errorFound = null; }
            }
        }
        #endregion
        #endregion

        #region Métodos Comunes parala gestión del Objeto
        #region”Coencciones al Swicht Board”
        /// <summary>
        /// Derives the login token: the MD5 of the ASCII bytes of PbxChallenge followed by
        /// PbxPassword, written as lowercase hex. Each of the 16 hash bytes becomes two digits
        /// through "X2" (a byte 0xAB gives "AB", then "ab"), so the token has 32 characters.
        /// Characters outside ASCII are encoded as '?' before hashing. With an empty challenge or
        /// password, or when hashing throws, Token becomes empty.
        /// </summary>
        private void CreateToken()
        {
            string returnToken = String.Empty;
            StringBuilder md5Sb = null;
            try
            {
                if (!String.IsNullOrEmpty(this.PbxChallenge) && !String.IsNullOrEmpty(this.PbxPassword))
                {
                    //Construir en una variable la cadena a transformar en MD5
                    string md5Param = this.PbxChallenge + this.PbxPassword;
                    //Creal el objeto de tipo MD5 que va a codificar la cadena
                    using (MD5 md5Hash = MD5.Create())
                    {
                        //Obtener los bytes de la cadena
                        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(md5Param);
                        //Crval cadena MD5 a partir de la cadena existente
                        byte[] hashBytes = md5Hash.ComputeHash(bytes);
                        //Crear el objeto de utilidad StringBuilder
                        if (md5Sb == null) { md5Sb = new StringBuilder(); }
                        //Iterar sobre cada byte de la colección devuelta para así realizar un reconstruido de las cadena codificada
                        for (int i = 0; i < hashBytes.Length; i++) { md5Sb.Append(hashBytes[i].ToString("X2")); } //Astrign.append para añadir cadena a cadena
                        //Obtener cadena hash devuelta tranformada en miniscula
                        returnToken = md5Sb.ToString().ToLower();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
            finally
            {
                if (md5Sb != null)
                {
                    md5Sb.Clear();
                    md5Sb = null;
                }

            }
            // Assigned after the try block, so a failure or an empty input clears any previous
            // token instead of keeping it.
            this.Token = returnToken;
        }
        #endregion
        #region"Implementación de métodos publicos"
        #region”Conexión”
        /// <summary>
        /// Runs the three connection steps in dependency order: Challenge fills PbxChallenge,
        /// CreateToken hashes it with the password into Token, and Login sends Token to obtain
        /// Cookie. A step runs when its flag is true or its value is still empty, so with the
        /// defaults every step runs. Each step fails quietly, so the connected flag set at the end
        /// is the only result.
        /// </summary>
        public void Conectar(bool _challenge = true, bool _token = true, bool _cookie = true)
        {
            try
            {
                //Rehace cada paso pedido, o el que no esté relleno, así un reproceso no reenvía una cookie caducada
                if (_challenge || String.IsNullOrEmpty(this.PbxChallenge)) { this.Challenge(); } //Obtiene el crhallenge
                // Passing _challenge = false while _token stays true re-hashes the stored
                // challenge; the token step makes no network call.
                if (_token || String.IsNullOrEmpty(this.Token)) { this.CreateToken(); }  //Aplica o recalcula el token si fuése conveniente
                // On a parsed reply Login replaces Cookie. When the send itself fails, the earlier
                // cookie stays in place.
                if (_cookie || String.IsNullOrEmpty(this.Cookie)) { this.Login(); } //Se conecta para obtener la cookie si fuése necesario
                // The flag checks emptiness only. After a network failure the earlier challenge
                // and cookie are still stored, because they are overwritten only inside
                // CreateItemResponse, so the flag can be true with values from a previous session.
                this.SwitchboardIsConnected = (!String.IsNullOrEmpty(this.PbxChallenge) && !String.IsNullOrEmpty(this.Token) && !String.IsNullOrEmpty(this.Cookie));
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Sends the challenge request, and on a parsed reply replaces PbxChallenge. It does not
        /// check SwitchboardIsConnected, so it works on a new instance.
        /// </summary>
        public void Challenge()
        {
            try
            {
                this.CreateWebRequest(PBXCommands.challenge);
                this.CreateWebResponse(PBXCommands.challenge);
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Sends the login request built from Token, so CreateToken has to have produced a token
        /// first; otherwise CreateItemRequest refuses the request. On a parsed reply Cookie is
        /// replaced.
        /// </summary>
        public void Login()
        {
            try
            {
                this.CreateWebRequest(PBXCommands.login);
                this.CreateWebResponse(PBXCommands.login);
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }
        #endregion
        #region”Gestión de sistema”
        /// <summary>
        /// Like every ExecuteCommand-based method, reprocess = true reconnects first; without it
        /// the call does nothing unless the instance is already connected. The result lands in
        /// ItemResponseSystemStatus.
        /// </summary>
        public void GetSystemStatus(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.getSystemStatus, reprocess);
        }

        /// <summary>
        /// Result lands in ItemResponseSystemGeneralStatus.
        /// </summary>
        public void GetSystemGeneralStatus(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.getSystemGeneralStatus, reprocess);
        }
        #endregion
        #region”Gestión de cuentas”
        /// <summary>
        /// Lists accounts and merges their extensions into AccountExtensionsList. Unlike the
        /// ExecuteCommand path, it reads a response even when the request was refused.
        /// </summary>
        public void GetListAccount(bool reprocess = false)
        {
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {
                    this.CreateWebRequest(PBXCommands.listAccount);
                    this.CreateWebResponse(PBXCommands.listAccount);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Reads the settings of extension ParamSIPAccount into ItemResponseSIPAccount, so
        /// ParamSIPAccount has to be set beforehand.
        /// </summary>
        public void GetSIPAccount(bool reprocess = false)
        {
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {                   
                    this.CreateWebRequest(PBXCommands.getSIPAccount);
                    this.CreateWebResponse(PBXCommands.getSIPAccount);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }

        }

        /// <summary>
        /// Sets ParamSIPAccount only when _extension is non-empty; an empty argument keeps the
        /// previous value. It then sends updateSIPAccount, which also requires ParamPermission.
        /// </summary>
        public void UpdateSIPAccount(string _extension, bool reprocess = false)
        {
            if (!String.IsNullOrEmpty(_extension)) { this.ParamSIPAccount = _extension; }
            this.ExecuteCommand(PBXCommands.updateSIPAccount, reprocess);
        }

        /// <summary>
        /// Result lands in ItemResponseListOutboundRoute.
        /// </summary>
        public void ListOutboundRoute(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.listOutboundRoute, reprocess);
        }

        /// <summary>
        /// Lists paging groups. As a side effect it overwrites ParamPaginggroup, PaginggroupName
        /// and ParamPaginggroupType with values from the last group and extends both extension
        /// lists.
        /// </summary>
        public void ListPaginggroup(bool reprocess = false)
        {
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {
                    this.CreateWebRequest(PBXCommands.listPaginggroup);
                    this.CreateWebResponse(PBXCommands.listPaginggroup);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Requires ParamExtensionCaller and ParamPaginggroup to be set beforehand; the result
        /// lands in ItemResponseMulticastPaging.
        /// </summary>
        public void MulticastPaging(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.MulticastPaging, reprocess);
        }

        /// <summary>
        /// Fetches the group named by ParamPaginggroup into ItemResponseGetPaginggroup.
        /// </summary>
        public void GetPaginggroup(bool reprocess = false)
        {
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {
                    CreateWebRequest(PBXCommands.getPaginggroup);
                    this.CreateWebResponse(PBXCommands.getPaginggroup);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// A non-empty _extension replaces ParamPaginggroup, while the default empty one keeps the
        /// current value. ParamMembers and ParamPaginggroupType are then sent as they stand.
        /// </summary>
        public void UpdatePaginggroup(string _extension = "", bool reprocess = false)
        {
            if (!String.IsNullOrEmpty(_extension)) { this.ParamPaginggroup = _extension; }
            this.ExecuteCommand(PBXCommands.updatePaginggroup, reprocess);
        }

        /// <summary>
        /// Sends MulticastPagingHangup for ParamPaginggroup; the result lands in
        /// ItemResponseMulticastPagingHangup.
        /// </summary>
        public void MulticastPagingHangup(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.MulticastPagingHangup, reprocess);
        }

        /// <summary>
        /// Needs ParamPaginggroup and PaginggroupName, and sends ParamMembers and
        /// ParamPaginggroupType with them.
        /// </summary>
        public void AddPaginggroup(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.addPaginggroup, reprocess);
        }

        /// <summary>
        /// Needs ParamChannel and ParamPromptVariable; ParamPromptType is sent even when empty.
        /// </summary>
        public void PlayPromptByOrg(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.playPromptByOrg, reprocess);
        }

        /// <summary>
        /// Result lands in ItemResponseListBridgedChannels; no other state changes beyond the
        /// status.
        /// </summary>
        public void ListBridgedChannels(bool reprocess = false)
        {
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {
                    this.CreateWebRequest(PBXCommands.listBridgedChannels);
                    this.CreateWebResponse(PBXCommands.listBridgedChannels);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Result lands in ItemResponseListUnBridgedChannels; no other state changes beyond the
        /// status.
        /// </summary>
        public void ListUnBridgedChannels(bool reprocess = false)
        {
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {
                    this.CreateWebRequest(PBXCommands.listUnBridgedChannels);
                    this.CreateWebResponse(PBXCommands.listUnBridgedChannels);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Hangup, Hold, Unhold, Mute, Unmute, AcceptCall and RefuseCall all act on ParamChannel
        /// and refuse to build their request while it is empty.
        /// </summary>
        public void Hangup(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.Hangup, reprocess);
        }

        /// <summary>
        /// Sent with the unhold request shape but the "hold" action; the result lands in
        /// ItemResponseHold.
        /// </summary>
        public void Hold(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.hold, reprocess);
        }

        /// <summary>
        /// Result lands in ItemResponseUnhold.
        /// </summary>
        public void Unhold(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.unhold, reprocess);
        }

        /// <summary>
        /// Dials a ring group, with ParamExtensionCallee as the ring group and ParamExtensionCaller
        /// as the outside caller. Afterwards it logs an extra error line when the response is
        /// missing or non-zero.
        /// </summary>
        public void DialRinggroup(bool reprocess = false)
        {
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {
                    this.CreateWebRequest(PBXCommands.dialRinggroup);
                    this.CreateWebResponse(PBXCommands.dialRinggroup);
                    // ItemResponseDialRinggroup is replaced only when a body is parsed, so after a
                    // failed send these checks report on the previous call's response.
                    if (this.ItemResponseDialRinggroup == null) { Logger.LogError(this.GetType(), "Error - ItemResponseDialRinggroup is null"); }
                    if (this.ItemResponseDialRinggroup != null && this.ItemResponseDialRinggroup.Status != 0) { Logger.LogError(this.GetType(), String.Format("Error -  {0}", this.ItemResponseDialRinggroup.Status)); }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Sends ParamExtensionCaller and ParamExtensionCallee as Outcaller and Outcallee.
        /// </summary>
        public void DialOutboundTwo(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.dialOutboundTwo, reprocess);
        }

        /// <summary>
        /// Acts on ParamChannel; the result lands in ItemResponseRefuseCall.
        /// </summary>
        public void RefuseCall(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.refuseCall, reprocess);
        }

        /// <summary>
        /// Acts on ParamChannel; the result lands in ItemResponseAcceptCall.
        /// </summary>
        public void AcceptCall(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.acceptCall, reprocess);
        }

        /// <summary>
        /// Connects ParamExtensionCaller to ParamExtensionCallee; the result lands in
        /// ItemResponseDialExtension.
        /// </summary>
        public void DialExtension(bool reprocess = false)
        {
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {
                    this.CreateWebRequest(PBXCommands.dialExtension);
                    this.CreateWebResponse(PBXCommands.dialExtension);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }

        /// <summary>
        /// Sends ParamExtensionCaller as Caller and ParamExtensionCallee as Outbound.
        /// </summary>
        public void DialOutbound(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.dialOubound, reprocess);
        }

        /// <summary>
        /// Acts on ParamChannel; the result lands in ItemResponseMute.
        /// </summary>
        public void Mute(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.mute, reprocess);
        }

        /// <summary>
        /// Acts on ParamChannel; the result lands in ItemResponseUnmute.
        /// </summary>
        public void Unmute(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.unmute, reprocess);
        }

        /// <summary>
        /// Needs only the cookie; the result lands in ItemResponseApplyChanges.
        /// </summary>
        public void ApplyChanges(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.applyChanges, reprocess);
        }

        /// <summary>
        /// Needs only the cookie; the result lands in ItemResponseListExtensionGroup.
        /// </summary>
        public void ListExtensionGroup(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.listExtensionGroup, reprocess);
        }

        /// <summary>
        /// Needs only the cookie; the result lands in ItemResponseListPinSets.
        /// </summary>
        public void ListPinSets(bool reprocess = false)
        {
            this.ExecuteCommand(PBXCommands.listPinSets, reprocess);
        }

        //Cuerpo común de los comandos que solo envían su request y leen su response
        private void ExecuteCommand(PBXCommands _pbxCommands, bool reprocess)
        {
            // Shared body of the simple commands: an optional reconnect, then the connected check,
            // then the request and the response. When SetItemRequest refused the request,
            // PbxItemRequest is null and no response is read, so ReturnedErrorStatusValue keeps
            // the null that CreateWebRequest set.
            try
            {
                //Forza reprocesar los datos y claves de conexión
                if (reprocess) { this.Conectar(); }
                if (this.SwitchboardIsConnected)
                {
                    // CreateWebRequest never throws to this point, so the PbxItemRequest check
                    // that follows is the only sign that a request object was built.
                    this.CreateWebRequest(_pbxCommands);
                    //Sin request (falta la cookie o un parámetro) no se envía nada
                    if (this.PbxItemRequest != null) { this.CreateWebResponse(_pbxCommands); }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this.GetType(), ex);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
