// Stand-in for the ad platform's API client: the per-account authorization sent with every call.

namespace Pro.QH360API.Common
{
    /// <summary>
    /// 接口授权头
    /// </summary>
    public class APIAuthHeader
    {
        public string accountID { get; set; }

        public string accessToken { get; set; }

        public string sessionID { get; set; }

        public APIAuthHeader()
        {
        }

        public APIAuthHeader(long aAccountID, string aAccessToken, string aSessionID)
        {
            SetValue(aAccountID.ToString(), aAccessToken, aSessionID);
        }

        public APIAuthHeader(string aAccountID, string aAccessToken, string aSessionID)
        {
            SetValue(aAccountID, aAccessToken, aSessionID);
        }

        public void SetValue(string aAccountID, string aAccessToken, string aSessionID)
        {
            this.accountID = aAccountID;
            this.accessToken = aAccessToken;
            this.sessionID = aSessionID;
        }
    }
}
