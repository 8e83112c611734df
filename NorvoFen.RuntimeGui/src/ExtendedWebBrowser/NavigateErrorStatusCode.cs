namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	/// <summary>
	/// http://msdn.microsoft.com/workshop/networking/urlmoniker/statuscodes.asp
	///
	///			HTTP status codes
	///			Customized status codes
	///			Symbolics Definition
	///			0_999	The standard HTTP status codes
	///				(Other servers could support different HTTP status codes, but should return one of the Status Codes listed at http://msdn.microsoft.com/workshop/networking/urlmoniker/statuscodes.asp)
	///			0	Default Status Code. No error.
	///			400-417	HTTP response status code
	///			449	The request should be retried after performing the appropriate action.
	///			500-505	HTTP response status code
	///			1000-1999	The customized MIME based status codes:
	///			1000-1012	The standard MIME based error codes
	///			1015	The customized MIME based error codes
	///			1016	The MIME verification failed.
	///			TRUST_E_SYSTEM_ERROR 	(Map from 
	///				CRYPT_E_SECURITY_SETTINGS )	Internal trust provider error, the inability to open HKLM key, etc.
	///			INET_E_USE_EXTEND_BINDING	Extended binding - try again.
	///		<100	System Standard HRESULT errors
	///			INET_E_DATA_NOT_AVAILABLE 	( MK_E_NO_NORMALIZED )   	
	///			wininet HRESULT error codes, if any or better error code than INET_E_REDIRECT_FAILED (Some of these HRESULTs map to several http status codes)
	///			
	///		>1999
	///			Customized status codes
	/// </summary>
	public enum NavigateErrorStatusCode : uint
	{
		/// <summary>
		/// Zero means no error, matching the default status code in the summary above.
		/// </summary>
		Unknown = 0,

		HTTP_STATUS_BAD_REQUEST = 400,  // 400 Client Error Bad Request
		HTTP_STATUS_DENIED = 401,  // 401 Client Error Unauthorized
		HTTP_STATUS_PAYMENT_REQ = 402,  // 402 Client Error Payment Required
		HTTP_STATUS_FORBIDDEN = 403,  // 403 Client Error Forbidden
		HTTP_STATUS_NOT_FOUND = 404,  // 404 Client Error Not Found
		HTTP_STATUS_BAD_METHOD = 405,  // 405 Client Error Method Not Allowed
		HTTP_STATUS_NONE_ACCEPTABLE = 406,  // 406 Client Error Not Acceptable
		HTTP_STATUS_PROXY_AUTH_REQ = 407,  // 407 Client Error Proxy Authentication Required
		HTTP_STATUS_REQUEST_TIMEOUT = 408,  // 408 Client Error Request Timeout
		HTTP_STATUS_CONFLICT = 409,  // 409 Client Error Conflict
		HTTP_STATUS_GONE = 410,  // 410 Client Error Gone
		HTTP_STATUS_LENGTH_REQUIRED = 411,  // 411 Client Error Length Required
		HTTP_STATUS_PRECOND_FAILED = 412,  // 412 Client Error Precondition Failed
		HTTP_STATUS_REQUEST_TOO_LARGE = 413,  // 413 Client Error Request Entity Too Large
		HTTP_STATUS_URI_TOO_LONG = 414,  // 414 Client Error Request URI Too Long
		HTTP_STATUS_UNSUPPORTED_MEDIA = 415,  // 415 Client Error Unsupported Media Type
		//	416	Client Error Requested Range Not Satisfiable
		//	417	Client Error Expectation Failed

		HTTP_STATUS_RETRY_WITH = 449,  // 449 reserved for Microsoft extension System
		HTTP_STATUS_SERVER_ERROR = 500,  // 500 Server Error Internal Server Error
		HTTP_STATUS_NOT_SUPPORTED = 501,  // 501 Server Error Not Implemented
		HTTP_STATUS_BAD_GATEWAY = 502,  // 502 Server Error Bad Gateway
		HTTP_STATUS_SERVICE_UNAVAIL = 503,  // 503 Server Error Service Unavailable
		HTTP_STATUS_GATEWAY_TIMEOUT = 504,  // 504 Server Error Gateway Timeout
		/// <summary>
		/// The 416 and 417 codes have no members, so those values convert to this enum without a
		/// name.
		/// </summary>
		HTTP_STATUS_VERSION_NOT_SUP = 505, // 505 Server Error HTTP Version Not Supported

		//		INET_E_UNKNOWN_PROTOCOL 	The URL used an unknown protocol. 
		//		INET_E_CONNECTION_TIMEOUT 	Connection timed out. 
		//		INET_E_CANNOT_CONNECT 	The attempt to connect to the Internet has failed. 
		//		INET_E_REDIRECT_FAILED 	The request for the URL was redirected but the new URL could not be loaded. This error will occur when restricted zone settings (such as HTTPS->HTTP) prevent the redirect from loading the new content.
		//		INET_E_BAD_NEW_PASSWORD 	The password for the account is invalid, or the user mistyped it while trying to log into their account with a new password. This value is never used in URLMoniker. 	612 (decimal)
		//		INET_E_BAD_PROTOCOL 	The protocol used for the request is incorrect. 	613 (decimal)
		//		INET_E_CONNECTION_RESET 	The connection has been reset. 	614 (decimal)
		//		CRYPT_E_REVOKED 	The certificate was revoked. 	
		//		INET_E_CHANNEL_CREATE_FAILED 	The OS limit on the maximum number of connections has been reached. 	
		//		RPC_S_CALLPENDING 	A remote procedure call is pending.
		//		?	A number of codes will also be returned by the internal urlmon security code (OINet\utils\trustmgr\custom.cxx) when authentihost.dll, the "Allow/Deny" dialog, is used in response to a catalog signed java applet or ActiveX control. The known codes are:

		//			TRUST_E_SYSTEM_ERROR     0x80096001     Internal trust provider error, the inability to open HKLM key, etc.
		//			TRUST_E_NO_SIGNER_CERT      0x80096002     No SignerCert (i.e., the CTL signer cert was not found)
		//			TRUST_E_COUNTER_SIGNER   0x80096003     Counter signer rejected for non-policy reasons
		//			TRUST_E_CERT_SIGNATURE    0x80096004     Bad Signature on cert
		//			TRUST_E_FAIL                0x80096010     Various policy failures (check the crypthook.h for full list)
		//			While the wininet error codes listed below can be returned, they will not be reported as such because urlmon.dll maps all of them to INET_E_REDIRECT_FAILED, which in turn maps to no_error_http_304_not_modified

		INET_E_INVALID_URL = 0x800C0002,
		/// <summary>
		/// Each unvalued member is one more than the previous, so this is 0x800C0003 and the run
		/// continues to 0x800C0010.
		/// </summary>
		INET_E_NO_SESSION,
		INET_E_CANNOT_CONNECT,
		INET_E_RESOURCE_NOT_FOUND,
		INET_E_OBJECT_NOT_FOUND,
		INET_E_DATA_NOT_AVAILABLE,
		INET_E_DOWNLOAD_FAILURE,
		INET_E_AUTHENTICATION_REQUIRED,
		INET_E_NO_VALID_MEDIA,
		INET_E_CONNECTION_TIMEOUT,
		INET_E_INVALID_REQUEST,
		INET_E_UNKNOWN_PROTOCOL,
		INET_E_SECURITY_PROBLEM,
		INET_E_CANNOT_LOAD_DATA,
		INET_E_CANNOT_INSTANTIATE_OBJECT,
		/// <summary>
		/// The explicit value restarts the run after a gap at 0x800C0011 through 0x800C0013, and
		/// the next four members become 0x800C0015 to 0x800C0018.
		/// </summary>
		INET_E_REDIRECT_FAILED = 0x800C0014,
		INET_E_REDIRECT_TO_DIR,
		INET_E_CANNOT_LOCK_REQUEST,
		INET_E_USE_EXTEND_BINDING,
		INET_E_TERMINATED_BIND,
		/// <summary>
		/// The last three are spaced 0x100 apart and break the sequence, so a new member after them
		/// would count up from 0x800C0300.
		/// </summary>
		INET_E_CODE_DOWNLOAD_DECLINED = 0x800c0100,
		INET_E_RESULT_DISPATCHED = 0x800C0200,
		/// <summary>
		/// These HRESULT values exceed int.MaxValue, which is why the enum is based on uint rather
		/// than int.
		/// </summary>
		INET_E_CANNOT_REPLACE_SFP_FILE = 0x800C0300,
	}
}
