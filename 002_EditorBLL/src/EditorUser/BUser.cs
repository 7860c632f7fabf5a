using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.EditorUser;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorUser;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Privonex.MainSDK.Models;

namespace Editor.BLL.EditorUser
{
    /// <summary>
    /// 单机用户（编辑器用户数据库的 JW_User 表）
    /// </summary>
    public class BUser
    {
        private static IUser userDal = Factory.DalFactory.EditorUser.User;

        /// <summary>
        /// 用户数据库（按类型一个文件）
        /// </summary>
        private static DBKey UserKey
        {
            get { return new DBKey() { DBType = EDBType.EditorUser, Key = EDBType.EditorUser.ToString() }; }
        }

        private static MUser ToModel(ResGetAccList aAccount)
        {
            return new MUser() { ID = aAccount.AccID, AccessToken = aAccount.AccessToken, AccountName = aAccount.AccName, LoginName = aAccount.LName, AgentName = aAccount.PA_Name };
        }

        /// <summary>
        /// 全部单机用户；失败为 null
        /// </summary>
        public static List<MUser> GetList()
        {
            try
            {
                var _Helper = new Factory.DBHelper(UserKey);
                List<MUser> _List = new List<MUser>();
                var _Comm = userDal.GetSelectCommand(_Helper.Conn, null, null, null);
                using (DbDataReader _Reader = userDal.ExecuteReader(_Comm))
                {
                    while (_Reader.Read())
                    {
                        _List.Add(new MUser()
                        {
                            ID = Convert.ToInt64(_Reader[JW_User.ID]),
                            AccessToken = _Reader[JW_User.AccessToken] as string,
                            AccountName = _Reader[JW_User.AccountName] as string,
                            LoginName = _Reader[JW_User.LoginName] as string,
                            AgentName = _Reader[JW_User.AgentName] as string,
                        });
                    }
                }
                return _List;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 添加单机用户
        /// </summary>
        public static bool AddUserData(ResGetAccList aAccount)
        {
            try
            {
                var _Helper = new Factory.DBHelper(UserKey);
                var _Comm = userDal.GetInsertCommand(_Helper.Conn);
                userDal.SetParameter(_Comm, ToModel(aAccount));
                return userDal.ExecuteNonQuery(_Comm) > 0;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 按账户ID更新单机用户
        /// </summary>
        public static bool UpdateUserData(ResGetAccList aAccount)
        {
            try
            {
                var _Helper = new Factory.DBHelper(UserKey);
                List<SqlWhere> _Wheres = new List<SqlWhere>() { userDal.GetWhereEqual(ESqlConnectionSign.And, JW_User.ID, aAccount.AccID) };
                string[] _Columns = new string[] { JW_User.AccessToken, JW_User.AccountName, JW_User.LoginName, JW_User.AgentName };
                var _Comm = userDal.GetUpdateCommand(_Helper.Conn, _Wheres, _Columns);
                userDal.SetParameter(_Comm, ToModel(aAccount), _Columns);
                return userDal.ExecuteNonQuery(_Comm) > 0;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 删除单机用户
        /// </summary>
        public static bool DeleteUserData(long aID)
        {
            return DeleteUserData(new List<long>() { aID });
        }

        /// <summary>
        /// 删除多个单机用户
        /// </summary>
        public static bool DeleteUserData(List<long> aIDs)
        {
            try
            {
                var _Helper = new Factory.DBHelper(UserKey);
                List<SqlWhere> _Wheres = new List<SqlWhere>() { userDal.GetWhereContain(ESqlConnectionSign.And, JW_User.ID, aIDs) };
                var _Comm = userDal.GetDeleteCommand(_Helper.Conn, _Wheres);
                userDal.ExecuteNonQuery(_Comm);
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
    }
}
