/// <summary>
/// 数値の汎用関数群.
/// </summary>
public static class UtilityMath
{
	/// <summary>
	/// The number of decimal digits of value (0 has one; the sign isn't counted).
	/// </summary>
	public static int GetDexDigit( int value )
	{
		long abs = System.Math.Abs( (long)value );
		int digit = 1;
		while( abs >= 10 )
		{
			abs /= 10;
			digit++;
		}
		return digit;
	}

	/// <summary>
	/// value wrapped into [min, max): RepeatValue(3, 0, 3) is 0, RepeatValue(-1, 0, 3) is 2.
	/// </summary>
	public static int RepeatValue( int value, int min, int max )
	{
		int range = max - min;
		if( range <= 0 ) return min;
		int ret = ( value - min ) % range;
		if( ret < 0 ) ret += range;
		return min + ret;
	}
}
