/*
 * Builds an API authentication header for an account looked up by its ID, which can be given as a
 * number or as text. Both overloads return null instead of throwing: for a zero or empty ID, for
 * an account that is not found, and after logging any exception from the lookup. The header is
 * made from the account's AccID and AccessToken, with an empty third argument.
 */
using Privonex.MainSDK.Models;
using Pro.Common;
using Pro.QH360API.Common;
using System;

namespace Editor.BLL.Factory
{
    public class AuthHeaderFactory
    {
        public static APIAuthHeader GetAuthHeaderByID(Int64 aID)
        {
            if (aID == 0)
            {
                return null;
            }
            try
            {
                ResGetAccList tInfo = AccountManager.GetAccountByID(aID);
                if (tInfo != null)
                {
                    return new APIAuthHeader(tInfo.AccID, tInfo.AccessToken, "");
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exce)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exce);
                return null;
            }
        }

        public static APIAuthHeader GetAuthHeaderByID(String aID)
        {
            if (string.IsNullOrEmpty(aID))
            {
                return null;
            }
            try
            {
                // The converted value is not checked for zero here, unlike in the numeric
                // overload, so it goes straight to the account lookup.
                long tTarget = MyConvert.ToLong(aID);
                ResGetAccList tInfo = AccountManager.GetAccountByID(tTarget);
                if (tInfo != null)
                {
                    return new APIAuthHeader(tInfo.AccID, tInfo.AccessToken, "");
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exce)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exce);
                return null;
            }
        }
    }
}
