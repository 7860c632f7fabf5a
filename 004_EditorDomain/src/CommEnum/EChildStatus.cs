using Pro.Common;

namespace Editor.Domain.CommEnum
{
	/// <summary>
	/// 子集状态
	/// </summary>
	public enum EChildStatus
	{
		/// <summary>
		/// 默认
		/// </summary>
		[AttachBinderData("默认")]
		Default,
		/// <summary>
		/// 已修改
		/// </summary>
		[AttachBinderData("已修改")]
		Changed
	}
}
