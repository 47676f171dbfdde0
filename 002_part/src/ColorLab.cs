/*
 * Blends two colors by converting them from sRGB to CIE Lab, or on to polar LCh, mixing the
 * components there and converting back, with plain RGB mixing as a third mode. Lerp picks the path
 * by mode. LerpLab and LerpLch share the private RGB_to_Lab and Lab_to_RGB converters, and LerpLch
 * adds ab_to_ch and ch_to_ab between them. No state is kept between calls.
 */
using UnityEngine;
using System.Runtime.InteropServices;


/* Library to interpolate colors in CIE LAB space, providing more natural color transitions than RGB space.
 * Useful for smooth gradients.
 * Google "CIE LAB" may help if something is unclear. */
public static class ColorLab {

	public enum LerpMode {Lab, Lch, RGB};

	/// <summary>
	/// Its arguments and result use the packing built and unpacked in LerpLab_Win32.
	/// </summary>
	[DllImport("ColorLab", EntryPoint = "LerpLAB")]
	private static extern uint LerpDLL(uint a32, uint b32, float f);



	//Lerp with LAB through the native library
	private static Color LerpLab_Win32(Color a, Color b, float factor) {
		// Each channel is truncated to one byte, red highest and alpha lowest, so opaque red packs
		// as 0xFF0000FF and 0.5 becomes 127; the lines below unpack the same layout back to 0..1.
		uint a32 = (uint)(a.r * 255) << 24 | (uint)(a.g * 255) << 16 | (uint)(a.b * 255) << 8 | (uint)(a.a * 255);
		uint b32 = (uint)(b.r * 255) << 24 | (uint)(b.g * 255) << 16 | (uint)(b.b * 255) << 8 | (uint)(b.a * 255);
		uint c32 = LerpDLL(a32, b32, factor);
		float r = (float)((c32 >> 24) & 0xFF) / 255;
		float g = (float)((c32 >> 16) & 0xFF) / 255;
		float _b = (float)((c32 >> 8) & 0xFF) / 255;
		float _a = (float)(c32 & 0xFF) / 255;
		return new Color(r, g, _b, _a);
	}
		
	/// <summary>
	/// Alpha is ignored. White comes out near L=100, a=0, b=0, and any gray with equal channels
	/// gives a and b near 0.
	/// </summary>
	private static void RGB_to_Lab( Color c, out float _L, out float _a, out float _b) {
		float R, G, B;
		R = c.r; G = c.g; B = c.b;

		//http://en.wikipedia.org/wiki/SRGB#Specification_of_the_transformation
		float r, g, b;
		r = (R > 0.04045f) ? Mathf.Pow((R + 0.055f) / 1.055f, 2.4f) : R / 12.92f;
		g = (G > 0.04045f) ? Mathf.Pow((G + 0.055f) / 1.055f, 2.4f) : G / 12.92f;
		b = (B > 0.04045f) ? Mathf.Pow((B + 0.055f) / 1.055f, 2.4f) : B / 12.92f;

		//http://en.wikipedia.org/wiki/CIE_1931_color_space#Construction_of_the_CIE_XYZ_color_space_from_the_Wright.E2.80.93Guild_data
		float X = (r * 41.24f + g * 35.76f + b * 18.05f) / 95.047f;
		float Y = (r * 21.26f + g * 71.52f + b * 7.22f) / 100f;
		float Z = (r * 1.93f  + g * 11.92f + b * 95.05f) / 108.883f;

		// The divisions above put white at X=Y=Z=1; small values take a linear segment instead of
		// the cube root, so black gives L = 116·0.1379 − 16, about 0.
		X = (X > 0.008856f) ? Mathf.Pow(X, 1f/3f) : (7.787f * X) + 0.1379f;
		Y = (Y > 0.008856f) ? Mathf.Pow(Y, 1f/3f) : (7.787f * Y) + 0.1379f;
		Z = (Z > 0.008856f) ? Mathf.Pow(Z, 1f/3f) : (7.787f * Z) + 0.1379f; 

		_L = (116f * Y) - 16f;
		_a = 500f * (X - Y);
		_b = 200f * (Y - Z);
	}

	/// <summary>
	/// Inverse of RGB_to_Lab; each output channel is clamped to 0..1, so out-of-gamut Lab input
	/// still yields channels in range.
	/// </summary>
	private static void Lab_to_RGB(float _L, float _a, float _b, out float _R, out float _G, out float _B) {
		float X, Y, Z;
		Y = (_L + 16f) / 116f;
		X = (_a / 500f) + Y;
		Z = Y - (_b / 200f);

		// Testing the cubed value picks the same branch the forward conversion used.
		X = ((X * X * X) > 0.008856f) ? (X * X * X) : (X - 0.1379f) / 7.787f;
		Y = ((Y * Y * Y) > 0.008856f) ? (Y * Y * Y) : (Y - 0.1379f) / 7.787f;
		Z = ((Z * Z * Z) > 0.008856f) ? (Z * Z * Z) : (Z - 0.1379f) / 7.787f;

		X = X * 0.95047f;		//ref_X =  95.047	 Observer=2°, Illuminant=D65
		Z = Z * 1.08883f;		//ref_Z = 108.883

		//http://en.wikipedia.org/wiki/SRGB#Specification_of_the_transformation
		float R = X *  3.2406f + Y * -1.5372f + Z * -0.4986f;
		float G = X * -0.9689f + Y *  1.8758f + Z *  0.0415f;
		float B = X *  0.0557f + Y * -0.2040f + Z *  1.0570f;

		R = (R > 0.0031308f) ? (1.055f * Mathf.Pow(R, 0.4166f)) -  0.055f : 12.92f * R;
		G = (G > 0.0031308f) ? (1.055f * Mathf.Pow(G, 0.4166f)) -  0.055f : 12.92f * G;
		B = (B > 0.0031308f) ? (1.055f * Mathf.Pow(B, 0.4166f)) -  0.055f : 12.92f * B;

		_R = Mathf.Clamp01(R);
		_G = Mathf.Clamp01(G);
		_B = Mathf.Clamp01(B);
	}

	//Convert ab-space to ch-space
	private static void ab_to_ch(float a, float b, out float _c, out float _h) {
		_c = Mathf.Sqrt(a * a + b * b);
		_h = Mathf.Atan2(b, a);
		// Atan2 returns radians in (-π, π]; positive angles convert directly and the rest are
		// shifted up, giving hues in (0, 360]: a=0, b=-1 gives 270, and a zero angle gives 360.
		if (_h > 0) _h = (_h / Mathf.PI) * 180;
		else _h = 360 - (Mathf.Abs(_h) / Mathf.PI) * 180;
		
	}

	//Convert ch-space to ab-space
	private static void ch_to_ab(float c, float h, out float _a, out float _b) {
		_a = Mathf.Cos(Mathf.Deg2Rad * h) * c;
		_b = Mathf.Sin(Mathf.Deg2Rad * h) * c;     
	}
		
	/// <summary>
	/// The Lab and Lch paths do not clamp factor, so values outside 0..1 extrapolate before the
	/// final RGB clamp; Color.Lerp clamps it.
	/// </summary>
	public static Color Lerp(Color a, Color b, float factor, LerpMode lm = LerpMode.Lab) {
		switch (lm) {
			case LerpMode.Lab:
				//Lerp with LAB using C#
				return LerpLab(a, b, factor);
				
			case LerpMode.Lch:
				//LCh-Lerp using C#
				return LerpLch(a, b, factor);
				
			case LerpMode.RGB:
				//Normal Lerp with RGB space
				return Color.Lerp(a, b, factor);
		}
		// Reached only for a mode value outside the three named ones.
		return Color.Lerp(a, b, factor);
	}

	//Lerp with LAB using C#
	public static Color LerpLab(Color a, Color b, float factor) {
		float a_L, a_a, a_b, b_L, b_a, b_b;
		RGB_to_Lab(a, out a_L, out a_a, out a_b);
		RGB_to_Lab(b, out b_L, out b_a, out b_b);

		float _L, _a, _b;
		_L = (1f - factor) * a_L + b_L * factor;
		_a = (1f - factor) * a_a + b_a * factor;
		_b = (1f - factor) * a_b + b_b * factor;

		float _R, _G, _B;
		Lab_to_RGB(_L, _a, _b, out _R, out _G, out _B);

		// Alpha skips Lab and is mixed directly.
		float alpha = (1f - factor) * a.a + b.a * factor;

		return new Color(_R, _G, _B, alpha);
	}

	//LCh-Lerp using C#
	public static Color LerpLch(Color a, Color b, float factor) {
		float a_L, a_a, a_b, b_L, b_a, b_b;
		RGB_to_Lab(a, out a_L, out a_a, out a_b);
		RGB_to_Lab(b, out b_L, out b_a, out b_b);

		float a_c, a_h, b_c, b_h;
		// Mixing chroma directly keeps it constant between two equally saturated colors, where
		// straight Lab mixing would pass closer to gray.
		ab_to_ch(a_a, a_b, out a_c, out a_h);
		ab_to_ch(b_a, b_b, out b_c, out b_h);

		float _L, _c, _h;
		_L = (1f - factor) * a_L + b_L * factor;
		_c = (1f - factor) * a_c + b_c * factor;
		// Hue goes along the shorter arc, so 350 and 10 meet at 0, not at 180.
		float dh = b_h - a_h;
		// From hue 10 to 350, dh is 340, wrapped to -20, so factor 0.25 gives hue 5.
		if (dh > 180f) dh -= 360f;
		else if (dh < -180f) dh += 360f;
		_h = a_h + dh * factor;

		float _a, _b;
		ch_to_ab(_c, _h, out _a, out _b);

		float R, G, B;
		Lab_to_RGB(_L, _a, _b, out R, out G, out B);

		float alpha = (1f - factor) * a.a + b.a * factor;

		return new Color(R, G, B, alpha);
	}
}
