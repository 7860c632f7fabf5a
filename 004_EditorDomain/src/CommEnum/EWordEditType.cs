/*
 * Three enums for word editing: the edit kind, the insert position (start, end or both), and the
 * replace options (case, whole word, both or none).
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
	public enum EWordEditType
	{
		[AttachBinderData("插入")]
		Insert,
		[AttachBinderData("替换")]
		Replace,
		[AttachBinderData("统一设置")]
		Common,
		[AttachBinderData("删除")]
		Delete
	}

	public enum EWordInsertPost
	{
		Start,
		End,
		Both
	}

	public enum EWordReplaceOpt
	{
		Case,
		MatchWord,
		Both,
		None
	}
}
