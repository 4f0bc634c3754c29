using System;
using System.Linq.Expressions;
namespace SQLite4Unity3d
{
	[Flags]
	public enum SQLiteOpenFlags
	{
		/// <summary>
		/// Values follow the SQLite C open flags and are passed on as bits; combine with |, e.g.
		/// ReadWrite | Create = 0x6.
		/// </summary>
		ReadOnly = 0x00000001,
		ReadWrite = 0x00000002,
		Create = 0x00000004,
		NoMutex = 0x00008000,
		FullMutex = 0x00010000,
		SharedCache = 0x00020000,
		PrivateCache = 0x00040000,
		/// <summary>
		/// Protection values share one field and are not separate bits: 0x300000 equals the two
		/// before it OR'd, so test them by masking with 0x700000 and comparing, not with HasFlag.
		/// </summary>
		ProtectionComplete = 0x00100000,
		ProtectionCompleteUnlessOpen = 0x00200000,
		ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
		ProtectionNone = 0x00400000
	}

	[Flags]
	public enum CreateFlags
	{
		None = 0,
		ImplicitPK = 0x1,    // create a primary key for field called 'Id' (Orm.ImplicitPkName)
		ImplicitIndex = 0x2,    // create an index for fields ending in 'Id' (Orm.ImplicitIndexSuffix)
		/// <summary>
		/// Equals ImplicitPK | ImplicitIndex (0x1 | 0x2).
		/// </summary>
		AllImplicit = 0x3,    // do both above

		AutoIncPK = 0x4     // force PK field to be auto inc
	}}
