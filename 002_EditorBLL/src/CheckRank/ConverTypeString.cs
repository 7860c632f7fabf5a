/*
 * Turns a real-time ranking result into a short text giving the position and the rank.
 * GetRankByResultAPI checks left, then right, then bottom, and takes the first slot whose ranking
 * is above zero. Mobile results go to ConvertType, which maps the position to a Chinese label and
 * appends the rank; other types use the position's GetAttachBinderData text plus the rank.
 */
using Editor.Domain.CommEnum;
using Pro.Common;
using Pro.QH360API.Model.Response.ToolResponse;
using System;
namespace Editor.BLL.CheckRank
{
    public class ConverTypeString
    {
        public static string GetRankByResultAPI(RealTimeQueryResultType aRealTimeRank, string type)
        {
            try
            {

                // Stays None with rank 0 when no slot has a ranking above zero, so both branches
                // give only the position text with no number.
                EPostionType aposType = EPostionType.None;
                int arank = 0;
                if (aRealTimeRank.left != null && aRealTimeRank.left.ranking > 0)
                {
                    aposType = EPostionType.Left;
                    arank = aRealTimeRank.left.ranking;
                }
                else if (aRealTimeRank.right != null && aRealTimeRank.right.ranking > 0)
                {
                    aposType = EPostionType.Right;
                    arank = aRealTimeRank.right.ranking;
                }
                else if (aRealTimeRank.bottom != null && aRealTimeRank.bottom.ranking > 0)
                {
                    // A bottom ranking is reported with the Right position, the same as a
                    // right-side one.
                    aposType = EPostionType.Right;
                    arank = aRealTimeRank.bottom.ranking;
                }
                else
                {
                    aposType = EPostionType.None;
                }
               
                if (type == PublicEnum.MOBILE)
                {

                    return ConvertType(aposType, arank);
                }
                else
                {
                    // A rank of 0 adds nothing to the text; Left with rank 2 gives the Left binder
                    // text followed by "2".
                    return aposType.GetAttachBinderData() + (arank == 0 ? "" : arank.ToString());

                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null result object, is logged and gives null
                // here, while ConvertType gives an empty string.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("GetRankByResultAPI", ex);
                return null;
            }
        }


        public static string ConvertType(EPostionType apos, int arank)
        {
            try
            {
                string xresult = apos.ToString();
                // Positions that no case matches keep their enum name as the label.
                switch (apos.ToString())
                {
                    case "Left":
                        xresult = "左";
                        break;
                    case "Right":
                        xresult = "右";
                        break;
                    case "None":
                        xresult = "";
                        break;
                    case "Rightbottompost":
                        xresult = "右下";
                        break;
                }
                // For example, Left with rank 3 gives "左3", and None with rank 0 gives an empty
                // string.
                if (arank != 0)
                {
                    xresult += arank.ToString();
                }
                return xresult;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("ConvertType", ex);
                return "";
            }
        }

      
    }
}
