using Pro.Common;

namespace Editor.Domain.CommEnum
{
	/// <summary>
	/// Keyword match type. Declaration order gives none=0, so an unset or unparsed value reads as
	/// none.
	/// </summary>
	public enum EMatchType
	{
		/// <summary>
		/// 未知匹配类型
		/// </summary>
		[AttachBinderData("未知类型")]
		none,

		/// <summary>
		/// 高级精确匹配
		/// </summary>
		[AttachBinderData("精确匹配")]
		exact,

		/// <summary>
		/// 短语精确匹
		/// </summary>
		[AttachBinderData("短语匹配")]
		phrase,

		/// <summary>
		/// 广泛匹配
		/// </summary>
		[AttachBinderData("广泛匹配")]
		broad,

		/// <summary>
		/// 智能短语匹
		/// </summary>
		[AttachBinderData("智能短语匹配")]
		phrase_intelligence
	}
}
