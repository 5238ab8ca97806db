/*
 * Text helpers for a Unity UI. They build rich-text colour and size tags, trim and prefix
 * identifiers, and turn dotted versions into sortable integers. They also format TimeSpans and
 * padded integers, hash to MD5 hex, and split camel-case words. The localisation helpers turn an
 * enum value into a key of the form prefix-dash-lowercased name and pass it to the shared
 * Localiser instance. The prefix is chosen per enum type from a fixed table, or given directly for
 * Discipline and SecondaryType.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public static class StringExtensions
{
    /// <summary>
    /// Composite format strings: {0} is the text to wrap and {1} is the colour or size.
    /// </summary>
    const string ColourTags = "<color={1}>{0}</color>", SizeTags = "<size={1}>{0}</size>";

    /// <summary>
    /// Key prefixes looked up by the compile-time enum type. SecondaryType is not listed, so it is
    /// localised only through the helpers that pass their prefix directly.
    /// </summary>
    static readonly Dictionary<Type, string> LocalisationPrefixes = new Dictionary<Type, string>
    {
        { typeof(TrainingDiscipline), "training-discipline" },
        { typeof(CustomiseSort),      "customise-sort"      },
        { typeof(ShopSort),           "shop-sort"           },
        { typeof(MoveSort),           "move-sort"           },
        { typeof(Category),           "category"            },
        { typeof(BodyPart),           "target"              },
        { typeof(Discipline),         "discipline-short"    },
        { typeof(PlayerStatus),       "status"              },
        { typeof(CagePosition),       "pos"                 },
        { typeof(CurrencyType),       "currency"            },
        { typeof(DisciplineBelt),     "belt"                },
        { typeof(SideMenuBtn),        "sidemenu"            }
    };
    
    public static string Format(this string str, params object[] args)
    {
        return string.Format(str, args);
    }
    
    /// <summary>
    /// Converts the colour with Colours.ToHex and reuses the hex overload, so both overloads
    /// produce the same tag layout.
    /// </summary>
    public static string Recolour(this string text, Color colour)
    {
        return text.Recolour(Colours.ToHex(colour));
    }
    /// <summary>
    /// Wraps the provided text in a Colour Rich Text tags
    /// </summary>
    /// <param name="text">Text to recolour</param>
    /// <param name="hexCode">Hex Code</param>
    public static string Recolour(this string text, string hexCode)
    {
        return string.Format(ColourTags, text, hexCode);
    }
    /// <summary>
    /// Wraps the provided text in a Size Rich Text tags
    /// </summary>
    /// <param name="text">Text to resize</param>
    /// <param name="size">New font size</param>
    public static string Resize(this string text, int size)
    {
        return string.Format(SizeTags, text, size);
    }

    /// <summary>
    /// A null or empty value is returned as is. A negative maxLength with non-empty text makes
    /// Substring throw.
    /// </summary>
    public static string Truncate(this string value, int maxLength)
    {
        if (!string.IsNullOrEmpty(value) && value.Length > maxLength)
            return value.Substring(0, maxLength);
        else
            return value;
    }

    /// <summary>
    /// Prefixes the id unless it already starts with the prefix: "543" with "nn" gives "nn543".
    /// </summary>
    public static string AddPrefix(this string id, string prefix)
    {
        return id.StartsWith(prefix) ? id : prefix + id;
    }

    /// <summary>
    /// Takes the prefix off the front of the id; an id without it comes back unchanged.
    /// </summary>
    public static string RemovePrefix(this string id, string prefix)
    {
        return id.StartsWith(prefix) ? id.Substring(prefix.Length) : id;
    }

    /// <summary>
    /// Counts the non-overlapping places where value occurs: "a\nb\nc" holds "\n" twice.
    /// </summary>
    public static int CountOccurences(this string text, string value)
    {
        return text.Split(new[] { value }, StringSplitOptions.None).Length - 1;
    }

    /// <summary>
    /// A dotted version as one number that orders as the versions do: major, minor and patch take
    /// two digits each, a missing part counts 0, so "1.2.3" gives 10203 and "1.10" gives 11000.
    /// </summary>
    public static int GetVersionInt(this string version)
    {
        var parts = version.Split('.');
        int value = 0;
        for (int i = 0; i < 3; i++)
            value = value * 100 + (i < parts.Length ? int.Parse(parts[i]) : 0);

        return value;
    }

    /// <summary>
    /// The decimal text of GetVersionInt: "1.2.3" gives "10203".
    /// </summary>
    public static string GetVersionCodeValue(this string version)
    {
        return version.GetVersionInt().ToString();
    }

    /// <summary> 
    ///  e.g. OpenFileDialog would return OFD
    /// </summary>    
    public static string ToAbreviatedString(this string word)
    {
        // Keeps only uppercase characters, in order. A word without any gives an empty string.
        string str = string.Empty;
        for (int i = 0; i < word.Length; i++)
            if (char.IsUpper(word[i])) str += word[i];

        return str;
    }
    
    #region TimeSpan Formatting
    /// <summary>
    /// Days, Hours, Minutes and Seconds are TimeSpan components, not totals. For 1 day 2 hours 3
    /// minutes, "hh:mm:ss" gives "02:03:00" and the day is dropped. Milliseconds/10 gives
    /// hundredths, so 456 ms shows as 45. Any other format string falls back to the default
    /// TimeSpan text.
    /// </summary>
    public static string ToString(this TimeSpan ts, string format)
    {

        switch (format)
        {
            default:
                return ts.ToString();
            case "dd:hh:mm:ss":
                return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
            case "hh:mm:ss":
                return string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            case "hms":
                return string.Format("{0}h {1}m {2}s", ts.Hours, ts.Minutes, ts.Seconds);
            case "dhms":
                return string.Format("{0}d {1}h {2}m {3}s", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
            case "dd:hh":
                return string.Format("{0:00}:{1:00}", ts.Days, ts.Hours);
            case "dh":
                return string.Format("{0}d {1}h", ts.Days, ts.Hours);
            case "mm:ss":
                return string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
            case "mm:ss:mm":
                return string.Format("{0:00}:{1:00}:{2:00}", ts.Minutes, ts.Seconds, ts.Milliseconds/10);
            case "ms":
                return string.Format("{0}m {1}s", ts.Minutes, ts.Seconds);
            case "ss:mm":
                return string.Format("{0:00}:{1:00}", ts.Seconds, ts.Milliseconds/10);
            // Shows the two largest units, starting from the first non-zero one among days, hours
            // and minutes, with grey unit letters. Under an hour it always shows minutes and
            // seconds, even at zero minutes.
            case "high":

                if (ts.Days > 0)
                    return string.Format("{0}{1} {2}{3}", ts.Days, StringExtensions.Recolour("D", Color.gray), ts.Hours, StringExtensions.Recolour("H", Color.gray));

                else if (ts.Hours > 0)
                    return string.Format("{0}{1} {2}{3}", ts.Hours, StringExtensions.Recolour("H", Color.gray), ts.Minutes, StringExtensions.Recolour("M", Color.gray));

                else
                    return string.Format("{0}{1} {2}{3}", ts.Minutes, StringExtensions.Recolour("M", Color.gray), ts.Seconds, StringExtensions.Recolour("S", Color.gray));
        }
    }
    #endregion

    #region Integers
    /// <summary>
    /// Pads with zeros on the left to the given width. A number already longer than the width is
    /// left whole, not cut.
    /// </summary>
    public static string ToString(this int value, int places)
    {
        return value.ToString().PadLeft(places, '0');
    }
    #endregion

    #region Localisation
    public static string ToShortLocalisedString(this Discipline discipline)         { return ToLocalisedString(discipline, "discipline-short");          }
    public static string ToLongLocalisedString(this Discipline discipline)          { return ToLocalisedString(discipline, "discipline-full");           }
    public static string ToShortLocalisedString(this SecondaryType discipline, params object[] args) { return ToLocalisedString(discipline, "secondary-short", args); }
    public static string ToLongLocalisedString(this SecondaryType discipline, params object[] args)  { return ToLocalisedString(discipline, "secondary-long", args);  }
    public static string ToLocalisedTitle(this SecondaryType type)                  { return ToLocalisedString(type, "secondary-title");                 }

    /// <summary>
    /// Throws InvalidOperationException when T is not in the table. The lookup uses typeof(T), so a
    /// value typed as object or Enum is rejected even when its runtime type is listed.
    /// </summary>
    public static string ToLocalisedString<T>(this T value, params object[] args)
    {
        if (!LocalisationPrefixes.ContainsKey(typeof(T)))
            throw new InvalidOperationException(typeof(T).Name + " has not been added to Localisation Prefixes!");

        return value.ToLocalisedString(LocalisationPrefixes[typeof(T)], args);
    }

    static string ToLocalisedString<T>(this T value, string prefix, params object[] args)
    {
        // Builds the key from the value's name in lower case: CagePosition.FullGuardTop becomes
        // "pos-fullguardtop".
        return Singleton<Localiser>.Instance.Localise(prefix + "-" + value.ToString().ToLower(), args);
    }
    #endregion

    #region Hashing
    /// <summary>
    /// Hashes the UTF-8 bytes of the text and writes each byte as two lowercase hex digits, giving
    /// 32 characters.
    /// </summary>
    public static string HashToMD5(this string str)
    {
        var encoder = new System.Text.UTF8Encoding();
        var bytes = encoder.GetBytes(str);

        var cryptoMD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hash = cryptoMD5.ComputeHash(bytes);

        var md5 = string.Empty;
        for (int i = 0; i < hash.Length; i++)
            md5 += Convert.ToString(hash[i], 16).PadLeft(2, '0');

        return md5.PadLeft(32, '0');
    }
    public static string HashToMD5(this int value)
    {
        // Hashes the int's raw bytes in the machine's byte order, so the result differs from
        // hashing the number's decimal text.
        var bytes = BitConverter.GetBytes(value);

        var cryptoMD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hash = cryptoMD5.ComputeHash(bytes);

        var md5 = string.Empty;
        for (int i = 0; i < hash.Length; i++)
            md5 += Convert.ToString(hash[i], 16).PadLeft(2, '0');

        return md5.PadLeft(32, '0');
    }
    #endregion

    /// <summary>
    /// cheesyPotatoes = cheesy Potatoes
    /// </summary>
    public static string SplitCamelCase(this string str)
    {
        // The first pass splits an uppercase run from a following capitalised word, so
        // "HTMLParser" becomes "HTML Parser". The second inserts a space after each lowercase
        // letter followed by any non-lowercase character. Digits and spaces count as
        // non-lowercase, so "abc1" becomes "abc 1" and an existing "a B" gains a second space.
        return Regex.Replace( //First Pass
            Regex.Replace(str, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2"),
            //Second Pass
            @"(\p{Ll})(\P{Ll})", "$1 $2");
    }
}
