// Stand-in for the web player's Facebook bridge: login signs the account in and answers through onLogin on a
// later frame, with the page's answer as JSON.
using LitJson;

public static class FacebookPC
{
	public delegate void LoginDelegate(bool success, JsonData response);

	public static event LoginDelegate onLogin;
	public static bool isSessionValid { get; set; }
	public static SocialAccount Account = new SocialAccount();

	public static void login(string permissions)
	{
		PluginHost.Later(() =>
		{
			bool signedIn = Account.SignIn(permissions);
			JsonData response = new JsonData();
			response["status"] = signedIn ? "connected" : "not_authorized";
			if (signedIn)
			{
				response["authResponse"] = new JsonData();
				response["authResponse"]["accessToken"] = Account.Token;
				response["authResponse"]["grantedScopes"] = permissions;
			}
			onLogin?.Invoke(signedIn, response);
		});
	}

	internal static void Reset()
	{
		onLogin = null;
		isSessionValid = false;
		Account = new SocialAccount();
	}
}
