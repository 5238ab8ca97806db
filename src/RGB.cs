/*
 * Fixed colour palettes for equipment, move categories, belts, rarities, tokens and general UI
 * use, each held in its own table keyed by a game enum. The static constructor fills every table
 * once from 0-255 channel values passed through Normalise. The Get overloads choose the table by
 * the key's type. Normalise is public too, so callers can build colours on the same 0-255 scale.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores and contains useful colours for use in the game
/// </summary>
public class RGB
{
    /// <summary>
    /// 255 normalised to 0 - 1
    /// </summary>
    private const double NormaliseFactor = 0.0039215686274509803921568627451d;

    /// <summary>
    /// Specialised colours stored for modifying grabbing, mainly used for mask colours
    /// </summary>
    private static readonly Dictionary<EquipmentColour, Color> EquipmentColours;
    /// <summary>
    /// Offence and Defence are the only categories with a colour; Get(Category) throws
    /// KeyNotFoundException for any other value.
    /// </summary>
    private static readonly Dictionary<Category, Color> MoveCategoryColours;
    /// <summary>
    /// None has its own entry, so an unset belt still gets a colour.
    /// </summary>
    private static readonly Dictionary<DisciplineBelt, Color> BeltColours;
    private static readonly Dictionary<Rarity, Color> RarityColours;
    private static readonly Dictionary<TokenColour, Color> TokenColours;
    /// <summary>
    /// General colours not tied to one game system, looked up through Get(Colour).
    /// </summary>
    private static readonly Dictionary<Colour, Color> RgbColours;

    /// <summary>
    /// Static construction, populates all colours stored in Dictionaries
    /// </summary>
    static RGB()
    {
        // Every entry is fully opaque except None, whose all-zero channels normalise to a fully
        // transparent black.
        EquipmentColours = new Dictionary<EquipmentColour, Color>()
        {
            { EquipmentColour.None,         Normalise(    0,     0,    0,     0) },
            { EquipmentColour.Black,        Normalise(   20,    20,   20,   255) },
            { EquipmentColour.DarkBlue,     Normalise(   34,    48,   60,   255) },
            { EquipmentColour.Blue,         Normalise(   55,    91,  119,   255) },
            { EquipmentColour.Purple,       Normalise(   81,    61,  107,   255) },
            { EquipmentColour.Pink,         Normalise(  164,    61,   81,   255) },
            { EquipmentColour.Red,          Normalise(  157,    48,   47,   255) },
            { EquipmentColour.Orange,       Normalise(  150,    60,   43,   255) },
            { EquipmentColour.MidOrange,    Normalise(  170,    88,   42,   255) },
            { EquipmentColour.Yellow,       Normalise(  200,   180,  132,   255) },
            { EquipmentColour.LightYellow,  Normalise(  239,   207,   80,   255) },
            { EquipmentColour.Green,        Normalise(   58,   119,   55,   255) },
            { EquipmentColour.Cyan,         Normalise(   57,   159,  159,   255) },
            { EquipmentColour.DarkGrey,     Normalise(   47,    47,   47,   255) },
            { EquipmentColour.Grey,         Normalise(   87,    87,   87,   255) },
            { EquipmentColour.LightGrey,    Normalise(  178,   178,  178,   255) },
            { EquipmentColour.DarkBrown,    Normalise(   71,    46,   34,   255) },
            { EquipmentColour.LightBrown,   Normalise(  111,    71,   55,   255) },
            { EquipmentColour.White,        Normalise(  255,   255,  255,   255) },
            { EquipmentColour.SkinLight,    Normalise(  255,   213,  194,   255) },
            { EquipmentColour.SkinFair,     Normalise(  196,   141,  114,   255) },
            { EquipmentColour.SkinTanned,   Normalise(  152,    90,   65,   255) },
            { EquipmentColour.SkinOlive,    Normalise(  100,    55,   37,   255) },
            { EquipmentColour.SkinBrown,    Normalise(   69,    40,   26,   255) },
            { EquipmentColour.SkinBlack,    Normalise(   41,    22,   15,   255) },
        };

        MoveCategoryColours = new Dictionary<Category, Color>()
        {
            {Category.Offence,  Normalise(191,    4,     4,    255)},
            {Category.Defence,  Normalise( 61,   46,    33,    255)},
        };

        // Green, Blue and Purple repeat the equipment Green, Blue and Purple values as separate
        // entries, so editing one table leaves the other unchanged.
        BeltColours = new Dictionary<DisciplineBelt, Color>()
        {
            { DisciplineBelt.None,      Normalise(255,    0,  255,   255) },
            { DisciplineBelt.White,     Normalise(255,  255,  255,   255) },
            { DisciplineBelt.Red,       Normalise(255,    0,    0,   255) },
            { DisciplineBelt.Orange,    Normalise(207,  105,   47,   255) },
            { DisciplineBelt.Yellow,    Normalise(231,  181,   59,   255) },
            { DisciplineBelt.Green,     Normalise( 58,  119,   55,   255) },
            { DisciplineBelt.Blue,      Normalise( 55,   91,  119,   255) },
            { DisciplineBelt.Purple,    Normalise( 81,   61,  107,   255) },
            { DisciplineBelt.Brown,     Normalise( 94,   59,   42,   255) },
            { DisciplineBelt.Black,     Normalise( 47,   47,   47,   255) },
        };

        // Rarity values also repeat other tables: Common is equipment LightGrey, Uncommon
        // equipment Green, Rare equipment Cyan, Epic equipment Purple and Legendary belt Yellow.
        RarityColours = new Dictionary<Rarity, Color>()
        {
            { Rarity.Common,    Normalise(178,  178,  178,   255) },
            { Rarity.Uncommon,  Normalise( 58,  119,   55,   255) },
            { Rarity.Rare,      Normalise( 57,  159,  159,   255) },
            { Rarity.Epic,      Normalise( 81,   61,  107,   255) },
            { Rarity.Legendary, Normalise(231,  181,   59,   255) },
        };

        // Token colours are their own values, not shared with the equipment or belt tables.
        TokenColours = new Dictionary<TokenColour, Color>()
        {
            {TokenColour.Blue,      Normalise( 22,       71,      110,   255)},
            {TokenColour.Purple,    Normalise( 60,       33,       96,   255)},
            {TokenColour.Red,       Normalise(152,        2,        2,   255)},
            {TokenColour.Yellow,    Normalise(216,      153,        0,   255)},
            {TokenColour.Green,     Normalise( 26,      110,       22,   255)},
            {TokenColour.LightGrey, Normalise(132,      132,      132,   255)},
            {TokenColour.DarkGrey,  Normalise( 33,       33,       33,   255)},
        };

        // Red here matches belt Red at pure 255, 0, 0; Danger is a separate, slightly darker red.
        RgbColours = new Dictionary<Colour, Color>()
        {
            { Colour.Black,            Normalise(  0,    0,    0,   255) },
		    { Colour.White,            Normalise(255,  255,  255,   255) },
	        { Colour.CornflowerBlue,   Normalise(137,  167,  255,   255) },
            { Colour.Orange,           Normalise(240,  190,    0,   255) },
            { Colour.Red,              Normalise(255,    0,    0,   255) },
            { Colour.Danger,           Normalise(237,   28,   36,   255) },
            { Colour.Player,           Normalise(255,  182,    6,   255) },
            { Colour.Green,            Normalise(  0,  204,    0,   255) },
            { Colour.DarkGrey,         Normalise( 47,   47,   47,   255) },
        };
    }

    /// <summary>
    /// Retrieve colour by equipment colour key
    /// </summary>
    public static Color Get(EquipmentColour key)
    {
        // Indexing throws KeyNotFoundException for a value missing from the table; every Get
        // overload behaves the same way.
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

    public static Color Get(Rarity key)
    {
        return RarityColours[key];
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
    /// Each channel is multiplied by the factor in double precision and narrowed to float;
    /// Normalise(255, 128, 0) gives (1, about 0.502, 0, 1) because alpha defaults to 255. Values
    /// above 255 give channels above 1 and are not clamped here.
    /// </summary>
    public static Color Normalise(float red, float green, float blue, float alpha = 255f)
    {
        var r = (float)(red * NormaliseFactor);
        var g = (float)(green * NormaliseFactor);
        var b = (float)(blue * NormaliseFactor);
        var a = (float)(alpha * NormaliseFactor);

        return new Color(r, g, b, a);
    }
}
