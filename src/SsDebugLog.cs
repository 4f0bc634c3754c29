/*
 * Every method has an empty body, so calls compile but print nothing and Close does nothing.
 */
using UnityEngine;

// IOS向けにログのサイズが大きいとビルドエラーになってしまうのを避けるためにデバッグログの出力を変更できるようにラップするクラス
public static class SsDebugLog
{
	public static void Close()
	{
	}

	public static void Printf( string format, params object[] objs )
	{
	}

	public static void Print( string str )
	{
	}

	public static void PrintLn( string str )
	{
	}
}
