/*
 * Declares setters that choose which sign-in data to request (auth code, email, ID token, scopes,
 * account, web client id, hidden popups), FetchTokens with an int-result callback, getters for the
 * auth code, email and ID token, and sign-out.
 */
namespace GooglePlayGames
{
    using System;

    internal interface TokenClient
    {
        void AddOauthScopes(params string[] scopes);
        void FetchTokens(bool silent, Action<int> callback);
        void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback);
        string GetAuthCode();
        string GetEmail();
        string GetIdToken();
        void SetAccountName(string accountName);
        void SetHidePopups(bool flag);
        void SetRequestAuthCode(bool flag, bool forceRefresh);
        void SetRequestEmail(bool flag);
        void SetRequestIdToken(bool flag);
        void SetWebClientId(string webClientId);
        void Signout();
    }
}
