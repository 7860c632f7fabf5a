/*
 * Stores three name-and-UUID pairs, for an account, a plan and a group, as plain properties over
 * private fields. No value is checked, and unlike MPlanDefRegion no change event is raised, so
 * views must re-read the object to see updates.
 */
namespace Editor.Domain.Common
{
    public class NavigateBarModel
    {
        /// <summary>
        /// No constructor sets these fields, so names start as null and UUIDs as 0 until they are
        /// assigned.
        /// </summary>
        private string sAccountName;
        private long lAccountUUID;
        private string sPlanName;
        private long lPlanUUID;
        private string sGroupName;
        private long lGroupUUID;

        /// <summary>
        /// 账户名称
        /// </summary>
        public string AccountName
        {
            get
            {
                return this.sAccountName;
            }
            set
            {
               // The setters store values as given, including null or empty names.
               this.sAccountName = value;
            }
        }
        /// <summary>
        /// 账户的UUID
        /// </summary>
        public long AccountUUID
        {
            get
            {
                return this.lAccountUUID;
            }
            set
            {
                // Any long is accepted here, including 0 and negative numbers.
                this.lAccountUUID = value;
            }
        }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string PlanName
        {
            get
            {
                return this.sPlanName;
            }
            set
            {
                this.sPlanName = value;
            }
        }
        /// <summary>
        /// 项目UUID
        /// </summary>
        public long PlanUUID
        {
            get
            {
                return this.lPlanUUID;
            }
            set
            {
                this.lPlanUUID = value;
            }
        }
        /// <summary>
        /// 组包名称
        /// </summary>
        public string GroupName
        {
            get
            {
                return this.sGroupName;
            }
            set
            {
                // The group fields are independent of the plan fields; setting one pair does not
                // clear or update another.
                this.sGroupName = value;
            }
        }
        /// <summary>
        /// 组包UUID
        /// </summary>
        public long GroupUUID
        {
            get
            {
                return this.lGroupUUID;
            }
            set
            {
                this.lGroupUUID = value;
            }
        }
    }
}
