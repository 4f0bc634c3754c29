// Stand-in for the SpriteStudio player: SsShaderManager.ToSerial, the place of a shader type in a
// part image's material list (src/SsImageFile.cs).
public static class SsShaderManager
{
	// Colour operation (0-4), then alpha operation (0-4), material colour (0-1) and mask (0-1),
	// each field a digit of a mixed-radix number: MixColor|MixAlpha (0x11) is 1 + 1*5 = 6.
	public static int ToSerial(SsShaderType t)
	{
		int v = (int)t;
		int color = v & (int)SsShaderType.ColorMask;
		int alpha = (v & (int)SsShaderType.AlphaMask) >> (int)SsShaderType.AlphaShift;
		int matColor = (v & (int)SsShaderType.MatColMask) >> (int)SsShaderType.MatColShift;
		int mask = (v & (int)SsShaderType.UseMaskMask) >> (int)SsShaderType.UseMaskShift;
		return ((mask * 2 + matColor) * 5 + alpha) * 5 + color;
	}
}
