/*
 * Converts Unity colours to and from "#rrggbbaa" text and maps game enums to fixed colours.
 * Colours.ToHex clamps each channel, scales it to 0..255 and writes two lowercase hex digits
 * through the private ToHex table. ToRGBA goes the other way through ToInt. RGB builds its lookup
 * tables with Normalise from byte-range values, and each Get overload indexes one table.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public static class Colours
	{
		public static Color Invert(this Color colour)
		{
			return new Color(1f - colour.r, 1f - colour.g, 1f - colour.b, colour.a);
		}

		/// <summary>
		/// Channels outside 0..1 are clamped, so the output always has 9 characters: "#" and then
		/// eight lowercase digits.
		/// </summary>
		public static string ToHex(this Color colour)
		{
			var rChar = Mathf.Clamp(colour.r, 0f, 1f)*255.0f;
			var gChar = Mathf.Clamp(colour.g, 0f, 1f)*255.0f;
			var bChar = Mathf.Clamp(colour.b, 0f, 1f)*255.0f;
			var aChar = Mathf.Clamp(colour.a, 0f, 1f)*255.0f;

			// Each channel is rounded once and then split into two digits, e.g. 0.5 gives 127.5,
			// round(127.5) = 128, so "80".
			var r1 = ToHex(Mathf.RoundToInt(rChar)/16); var r2 = ToHex(Mathf.RoundToInt(rChar)%16);
			var g1 = ToHex(Mathf.RoundToInt(gChar)/16); var g2 = ToHex(Mathf.RoundToInt(gChar)%16);
			var b1 = ToHex(Mathf.RoundToInt(bChar)/16); var b2 = ToHex(Mathf.RoundToInt(bChar)%16);
			var a1 = ToHex(Mathf.RoundToInt(aChar)/16); var a2 = ToHex(Mathf.RoundToInt(aChar)%16);

			return "#" + r1 + r2 + g1 + g2 + b1 + b2 + a1 + a2;
		}

		// "#000000ff" -> Black
		public static Color ToRGBA(this string colour)
		{
			var r = ((colour[2].ToInt() + (colour[1].ToInt()*16f)) / 255f);
			var g = ((colour[4].ToInt() + (colour[3].ToInt()*16f)) / 255f);
			var b = ((colour[6].ToInt() + (colour[5].ToInt()*16f)) / 255f);
			var a = ((colour[8].ToInt() + (colour[7].ToInt()*16f)) / 255f);

			return new Color(r, g, b, a);
		}

		/// <summary>
		/// num must be 0..15; the values passed in come from a rounded channel of at most 255,
		/// divided by 16 or taken modulo 16.
		/// </summary>
		private static string ToHex(this int num)
		{
			const string HexTable = "0123456789abcdef";
			return HexTable[num].ToString();
		}

		/// <summary>
		/// Only digits and lowercase a to f are mapped. Uppercase letters and other characters
		/// return -1, which gives a wrong channel value in ToRGBA.
		/// </summary>
		private static int ToInt(this char hexChar)
		{
			switch (hexChar)
			{
				case '0': return 0x0;
				case '1': return 0x1;
				case '2': return 0x2;
				case '3': return 0x3;
				case '4': return 0x4;
				case '5': return 0x5;
				case '6': return 0x6;
				case '7': return 0x7;
				case '8': return 0x8;
				case '9': return 0x9;
				case 'a': return 0xA;
				case 'b': return 0xB;
				case 'c': return 0xC;
				case 'd': return 0xD;
				case 'e': return 0xE;
				case 'f': return 0xF;
				default: return -1;
			}
		}
	}



	public class RGB
	{
		/// <summary>
		/// Multiplying by this factor maps 255 to about 1.0, so byte-range values become Unity's
		/// 0..1 channels.
		/// </summary>
		private const double NormaliseFactor = 0.00392156862745098;
		
		/// <summary>
		/// None has alpha 0 and is fully transparent; every other entry uses the default alpha of
		/// 255 and is opaque.
		/// </summary>
		private static readonly Dictionary<EquipmentColour, Color> EquipmentColours = new Dictionary<EquipmentColour, Color>
		{
			{ EquipmentColour.None, Normalise(0, 0, 0, 0) } ,

			#region Fighter
			{ EquipmentColour.Black, Normalise(20, 20, 20) },
			{ EquipmentColour.DarkBlue, Normalise(34, 48, 60) },
			{ EquipmentColour.Blue, Normalise(55, 91, 119) },
			{ EquipmentColour.Purple, Normalise(81, 61, 107) },
			{ EquipmentColour.Pink, Normalise(164, 61, 81) },
			{ EquipmentColour.Red, Normalise(157, 48, 47) },
			{ EquipmentColour.Orange, Normalise(150, 60, 43) },
			{ EquipmentColour.MidOrange, Normalise(170, 88, 42) },
			{ EquipmentColour.Yellow, Normalise(200, 180, 132) },
			{ EquipmentColour.LightYellow, Normalise(239, 207, 80) },
			{ EquipmentColour.Green, Normalise(58, 119, 55) },
			{ EquipmentColour.Cyan, Normalise(57, 159, 159) },

			// Grey
			{ EquipmentColour.DarkGrey, Normalise(47, 47, 47) },
			{ EquipmentColour.Grey, Normalise(87, 87, 87) },
			{ EquipmentColour.LightGrey, Normalise(178, 178, 178) },

			// Brown
			{ EquipmentColour.DarkBrown, Normalise(71, 46, 34) },
			{ EquipmentColour.LightBrown, Normalise(111, 71, 55) },

			// White
			{ EquipmentColour.White, Normalise(255, 255, 255) },

			// Skin tone
			{ EquipmentColour.SkinLight, Normalise(255, 213, 194) },
			{ EquipmentColour.SkinFair, Normalise(196, 141, 114) },
			{ EquipmentColour.SkinTanned, Normalise(152, 90, 65) },
			{ EquipmentColour.SkinOlive, Normalise(100, 55, 37) },
			{ EquipmentColour.SkinBrown, Normalise(69, 40, 26) },
			{ EquipmentColour.SkinBlack, Normalise(41, 22, 15) },
			#endregion
		};
		
		private static readonly Dictionary<Category, Color> MoveCategoryColours = new Dictionary<Category, Color>
		{
			{ Category.Offence, Normalise(191, 4, 4) },
			{ Category.Defence, Normalise(61, 46, 33) },
		};

		private static readonly Dictionary<DisciplineBelt, Color> BeltColours = new Dictionary<DisciplineBelt, Color>
		{
			{ DisciplineBelt.None, Normalise(255, 0, 255) },
			{ DisciplineBelt.White, Normalise(255, 255, 255) },
			{ DisciplineBelt.Red, Normalise(255, 0, 0) },
			{ DisciplineBelt.Orange, Normalise(207, 105, 47) },
			{ DisciplineBelt.Yellow, Normalise(231, 181, 59) },
			{ DisciplineBelt.Green, Normalise(58, 119, 55) },
			{ DisciplineBelt.Blue, Normalise(55, 91, 119) },
			{ DisciplineBelt.Purple, Normalise(81, 61, 107) },
			{ DisciplineBelt.Brown, Normalise(94, 59, 42) },
			{ DisciplineBelt.Black, Normalise(47, 47, 47) }
		};

		private static readonly Dictionary<TokenColour, Color> TokenColours = new Dictionary<TokenColour, Color>
		{
			{ TokenColour.Blue, Normalise(22, 71, 110) },
			{ TokenColour.Purple, Normalise(60, 33, 96) },
			{ TokenColour.Red, Normalise(152, 2, 2) },
			{ TokenColour.Yellow, Normalise(216, 153, 0) },
			{ TokenColour.Green, Normalise(26, 110, 22) },
			{ TokenColour.LightGrey, Normalise(132, 132, 132) },
			{ TokenColour.DarkGrey, Normalise(33, 33, 33) }
		};

		private static readonly Dictionary<Colour, Color> RgbColours = new Dictionary<Colour, Color>
		{
			{ Colour.Black, Normalise(0, 0, 0) },
			{ Colour.White, Normalise(255, 255, 255) },

			{ Colour.CornflowerBlue, Normalise(137, 167, 255) },
			{ Colour.Orange, Normalise(240, 190, 0) },
			{ Colour.Red, Normalise(255, 0, 0) },
			{ Colour.Danger, Normalise(237, 28, 36) },

			{ Colour.Player, Normalise(255, 182, 6) },
			{ Colour.Green, Normalise(0, 204, 0) },
			{ Colour.DarkGrey, Normalise(47, 47, 47) }
		};
		


		/// <summary>
		/// Each Get uses the dictionary indexer, so a key that is not in its table throws
		/// KeyNotFoundException; MoveCategoryColours, for example, holds only Offence and Defence.
		/// </summary>
		public static Color Get(EquipmentColour key)
		{
			return EquipmentColours[key];
		}

		public static Color Get(Category key)
		{
			return MoveCategoryColours[key];
		}

		public static Color Get(DisciplineBelt key)
		{
			return BeltColours[key];
		}

		public static Color Get(TokenColour key)
		{
			return TokenColours[key];
		}

		public static Color Get(Colour key)
		{
			return RgbColours[key];
		}

		/// <summary>
		/// Normalise(128, 64, 0) gives about (0.502, 0.251, 0, 1.0), because alpha defaults to 255.
		/// </summary>
		public static Color Normalise(float red, float green, float blue, float alpha = 255.0f)
		{
			var r = (float)(red * NormaliseFactor);
			var g = (float)(green * NormaliseFactor);
			var b = (float)(blue * NormaliseFactor);
			var a = (float)(alpha * NormaliseFactor);

			return new Color(r, g, b, a);
		}
	}
}
