/*
 * Bit flags for entity operation types.
 */
using System;

namespace GarriFen.Core
{
	/// <summary>
	/// 数据库实体操作类型
	/// </summary>
	[Flags]
	public enum ModelDBOprationType
	{
		Insert = 0x0001 << 0,
		Edit = 0x0001 << 1,
		Delete = 0x0001 << 2,
		/// <summary>
		/// Combined members are ORs of single bits, for example InsertEdit is 1|2 = 3 and All is 7.
		/// </summary>
		InsertEdit = 0x0001 << 0 | 0x0001 << 1,
		InsertDelete = 0x0001 << 0 | 0x0001 << 2,
		EditDelete = 0x0001 << 1 | 0x0001 << 2,
		All = 0x0001 << 0 | 0x0001 << 1 | 0x0001 << 2,
	}
}
