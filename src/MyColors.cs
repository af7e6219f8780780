/*
 * Turns colour text from chat into Unity colours. parseColor lower-cases the text and maps the
 * keyword random and a table of named colours to fixed hex codes; anything else goes to
 * parseHexToRGB as a hex code. parseHexToRGB accepts only a '#' followed by six hex digits and
 * returns an opaque colour with each channel scaled to 0..1; other input gives a colour with all
 * components zero. Callers treat alpha 0 as a parse failure, which is why every successful result,
 * black included, carries alpha 1.
 */
using UnityEngine;

public class MyColors
{
    public static Color parseHexToRGB(string hex_code = "#000000") {
        // Vector4 converts implicitly to Color, so vec's x, y, z and w become r, g, b and a.
        Vector4 vec = new Vector4();

        bool valid = true;
        // Length 7 means exactly '#' plus six digits, so shorthand such as '#fa0' or an
        // eight-digit code with alpha falls to the else branch and returns a zero colour.
        if (hex_code.StartsWith('#') && hex_code.Length == 7)
        {
            // Each pass reads one two-digit pair: i = 0 takes characters 1-2 for red, i = 1 takes
            // 3-4 for green and i = 2 takes 5-6 for blue.
            for (int i = 0; i < 3; i++)
            {
                int tmp_val = 0;
                // HexNumber accepts digits in either case, so '#FFAA00' and '#ffaa00' parse alike,
                // while a pair such as 'zz' fails.
                valid &= int.TryParse(hex_code.Substring(1 + 2 * i, 2),
                                        System.Globalization.NumberStyles.HexNumber,
                                        System.Globalization.CultureInfo.CurrentCulture, out tmp_val);

                // The first bad pair ends parsing, and the partly filled vec is dropped in favour
                // of a zero colour.
                if (!valid)
                    return new Color();

                // For '#ffaa00' the pairs 255, 170 and 0 give channels 1.0, about 0.667 and 0.
                vec[i] = tmp_val / 255.0f;
            }
        }
        else
            return new Color();

        // Alpha is set only after all three pairs parse, which is what lets callers tell a real
        // black from a failure.
        vec[3] = 1.0f;
        return vec;
    }

    public static Color RandomColor()
    {
        // Each channel is drawn from 0..1, and alpha is fixed at 1 so the result always passes
        // alpha checks.
        return new Vector4(UnityEngine.Random.value, UnityEngine.Random.value,
                            UnityEngine.Random.value, 1.0f);
    }

    /// <summary>
    /// Text with surrounding spaces, such as ' red', matches no name and lacks a leading '#', so it
    /// ends up as the zero failure colour.
    /// </summary>
    public static Color parseColor(string color_str) {
        // The lower-cased copy is used only for the name match; the default branch passes the
        // caller's original text on.
        switch (color_str.ToLower())
        {
            // random gives a fresh colour on each command rather than a fixed one.
            case "random":
                return RandomColor();
            #region SVG colors
            // Each named entry goes through parseHexToRGB with a fixed seven-character code, so a
            // name yields the same opaque colour as typing that code.
            case "mediumvioletred":
                return parseHexToRGB("#c71585");
            case "deeppink":
                return parseHexToRGB("#ff1493");
            case "palevioletred":
                return parseHexToRGB("#db7093");
            case "hotpink":
                return parseHexToRGB("#ff69b4");
            case "lightpink":
                return parseHexToRGB("#ffb6c1");
            case "pink":
                return parseHexToRGB("#ffc0cb");
            case "darkred":
                return parseHexToRGB("#8b0000");
            // red yields (1, 0, 0, 1), and darkred above yields about (0.545, 0, 0, 1) since 0x8b
            // is 139.
            case "red":
                return parseHexToRGB("#ff0000");
            case "firebrick":
                return parseHexToRGB("#b22222");
            case "crimson":
                return parseHexToRGB("#dc143c");
            case "indianred":
                return parseHexToRGB("#cd5c5c");
            case "lightcoral":
                return parseHexToRGB("#f08080");
            case "salmon":
                return parseHexToRGB("#fa8072");
            case "darksalmon":
                return parseHexToRGB("#e9967a");
            case "lightsalmon":
                return parseHexToRGB("#ffa07a");
            case "orangered":
                return parseHexToRGB("#ff4500");
            case "tomato":
                return parseHexToRGB("#ff6347");
            case "darkorange":
                return parseHexToRGB("#ff8c00");
            case "coral":
                return parseHexToRGB("#ff7f50");
            case "orange":
                return parseHexToRGB("#ffa500");
            case "darkkhaki":
                return parseHexToRGB("#bdb76b");
            case "gold":
                return parseHexToRGB("#ffd700");
            case "khaki":
                return parseHexToRGB("#f0e68c");
            case "peachpuff":
                return parseHexToRGB("#ffdab9");
            case "yellow":
                return parseHexToRGB("#ffff00");
            case "palegoldenrod":
                return parseHexToRGB("#eee8aa");
            case "moccasin":
                return parseHexToRGB("#ffe4b5");
            case "papayawhip":
                return parseHexToRGB("#ffefd5");
            case "lightgoldenrodyellow":
                return parseHexToRGB("#fafad2");
            case "lemonchiffon":
                return parseHexToRGB("#fffacd");
            case "lightyellow":
                return parseHexToRGB("#ffffe0");
            case "maroon":
                return parseHexToRGB("#800000");
            case "brown":
                return parseHexToRGB("#a52a2a");
            case "saddlebrown":
                return parseHexToRGB("#8b4513");
            case "sienna":
                return parseHexToRGB("#a0522d");
            case "chocolate":
                return parseHexToRGB("#d2691e");
            case "darkgoldenrod":
                return parseHexToRGB("#b8860b");
            case "peru":
                return parseHexToRGB("#cd853f");
            case "rosybrown":
                return parseHexToRGB("#bc8f8f");
            case "goldenrod":
                return parseHexToRGB("#daa520");
            case "sandybrown":
                return parseHexToRGB("#f4a460");
            case "tan":
                return parseHexToRGB("#d2b48c");
            case "burlywood":
                return parseHexToRGB("#deb887");
            case "wheat":
                return parseHexToRGB("#f5deb3");
            case "navajowhite":
                return parseHexToRGB("#ffdead");
            case "bisque":
                return parseHexToRGB("#ffe4c4");
            case "blanchedalmond":
                return parseHexToRGB("#ffebcd");
            case "cornsilk":
                return parseHexToRGB("#fff8dc");
            case "indigo":
                return parseHexToRGB("#4b0082");
            case "purple":
                return parseHexToRGB("#800080");
            case "darkmagenta":
                return parseHexToRGB("#8b008b");
            case "darkviolet":
                return parseHexToRGB("#9400d3");
            case "darkslateblue":
                return parseHexToRGB("#483d8b");
            case "blueviolet":
                return parseHexToRGB("#8a2be2");
            case "darkorchid":
                return parseHexToRGB("#9932cc");
            // fuchsia and magenta share one code, so either spelling gives an identical colour.
            case "fuchsia":
                return parseHexToRGB("#ff00ff");
            case "magenta":
                return parseHexToRGB("#ff00ff");
            case "slateblue":
                return parseHexToRGB("#6a5acd");
            case "mediumslateblue":
                return parseHexToRGB("#7b68ee");
            case "mediumorchid":
                return parseHexToRGB("#ba55d3");
            case "mediumpurple":
                return parseHexToRGB("#9370db");
            case "orchid":
                return parseHexToRGB("#da70d6");
            case "violet":
                return parseHexToRGB("#ee82ee");
            case "plum":
                return parseHexToRGB("#dda0dd");
            case "thistle":
                return parseHexToRGB("#d8bfd8");
            case "lavender":
                return parseHexToRGB("#e6e6fa");
            case "midnightblue":
                return parseHexToRGB("#191970");
            case "navy":
                return parseHexToRGB("#000080");
            case "darkblue":
                return parseHexToRGB("#00008b");
            case "mediumblue":
                return parseHexToRGB("#0000cd");
            case "blue":
                return parseHexToRGB("#0000ff");
            case "royalblue":
                return parseHexToRGB("#4169e1");
            case "steelblue":
                return parseHexToRGB("#4682b4");
            case "dodgerblue":
                return parseHexToRGB("#1e90ff");
            case "deepskyblue":
                return parseHexToRGB("#00bfff");
            case "cornflowerblue":
                return parseHexToRGB("#6495ed");
            case "skyblue":
                return parseHexToRGB("#87ceeb");
            case "lightskyblue":
                return parseHexToRGB("#87cefa");
            case "lightsteelblue":
                return parseHexToRGB("#b0c4de");
            case "lightblue":
                return parseHexToRGB("#add8e6");
            case "powderblue":
                return parseHexToRGB("#b0e0e6");
            case "teal":
                return parseHexToRGB("#008080");
            case "darkcyan":
                return parseHexToRGB("#008b8b");
            case "lightseagreen":
                return parseHexToRGB("#20b2aa");
            case "cadetblue":
                return parseHexToRGB("#5f9ea0");
            case "darkturquoise":
                return parseHexToRGB("#00ced1");
            case "mediumturquoise":
                return parseHexToRGB("#48d1cc");
            case "turquoise":
                return parseHexToRGB("#40e0d0");
            // aqua and cyan likewise share one code.
            case "aqua":
                return parseHexToRGB("#00ffff");
            case "cyan":
                return parseHexToRGB("#00ffff");
            case "aquamarine":
                return parseHexToRGB("#7fffd4");
            case "paleturquoise":
                return parseHexToRGB("#afeeee");
            case "lightcyan":
                return parseHexToRGB("#e0ffff");
            case "darkgreen":
                return parseHexToRGB("#006400");
            case "green":
                return parseHexToRGB("#008000");
            case "darkolivegreen":
                return parseHexToRGB("#556b2f");
            case "forestgreen":
                return parseHexToRGB("#228b22");
            case "seagreen":
                return parseHexToRGB("#2e8b57");
            case "olive":
                return parseHexToRGB("#808000");
            case "olivedrab":
                return parseHexToRGB("#6b8e23");
            case "mediumseagreen":
                return parseHexToRGB("#3cb371");
            case "limegreen":
                return parseHexToRGB("#32cd32");
            case "lime":
                return parseHexToRGB("#00ff00");
            case "springgreen":
                return parseHexToRGB("#00ff7f");
            case "mediumspringgreen":
                return parseHexToRGB("#00fa9a");
            case "darkseagreen":
                return parseHexToRGB("#8fbc8f");
            case "mediumaquamarine":
                return parseHexToRGB("#66cdaa");
            case "yellowgreen":
                return parseHexToRGB("#9acd32");
            case "lawngreen":
                return parseHexToRGB("#7cfc00");
            case "chartreuse":
                return parseHexToRGB("#7fff00");
            case "lightgreen":
                return parseHexToRGB("#90ee90");
            case "greenyellow":
                return parseHexToRGB("#adff2f");
            case "palegreen":
                return parseHexToRGB("#98fb98");
            case "mistyrose":
                return parseHexToRGB("#ffe4e1");
            case "antiquewhite":
                return parseHexToRGB("#faebd7");
            case "linen":
                return parseHexToRGB("#faf0e6");
            case "beige":
                return parseHexToRGB("#f5f5dc");
            case "whitesmoke":
                return parseHexToRGB("#f5f5f5");
            case "lavenderblush":
                return parseHexToRGB("#fff0f5");
            case "oldlace":
                return parseHexToRGB("#fdf5e6");
            case "aliceblue":
                return parseHexToRGB("#f0f8ff");
            case "seashell":
                return parseHexToRGB("#fff5ee");
            case "ghostwhite":
                return parseHexToRGB("#f8f8ff");
            case "honeydew":
                return parseHexToRGB("#f0fff0");
            case "floralwhite":
                return parseHexToRGB("#fffaf0");
            case "azure":
                return parseHexToRGB("#f0ffff");
            case "mintcream":
                return parseHexToRGB("#f5fffa");
            // snow yields (1, about 0.98, about 0.98, 1), since 0xfa is 250.
            case "snow":
                return parseHexToRGB("#fffafa");
            case "ivory":
                return parseHexToRGB("#fffff0");
            case "white":
                return parseHexToRGB("#ffffff");
            // black parses to (0, 0, 0, 1), and its alpha of 1 keeps it apart from the all-zero
            // failure result.
            case "black":
                return parseHexToRGB("#000000");
            case "darkslategray":
                return parseHexToRGB("#2f4f4f");
            case "dimgray":
                return parseHexToRGB("#696969");
            case "slategray":
                return parseHexToRGB("#708090");
            // gray gives 128/255, about 0.502, in every channel; only this spelling is listed, so
            // grey falls through to the hex parser and fails.
            case "gray":
                return parseHexToRGB("#808080");
            case "lightslategray":
                return parseHexToRGB("#778899");
            case "darkgray":
                return parseHexToRGB("#a9a9a9");
            case "silver":
                return parseHexToRGB("#c0c0c0");
            case "lightgray":
                return parseHexToRGB("#d3d3d3");
            case "gainsboro":
                return parseHexToRGB("#dcdcdc");
            #endregion
            // Unmatched text, including codes like '#ffaa00', is parsed as hex; anything that is
            // neither a listed name nor a valid code returns alpha 0, which setColor then ignores.
            default:
                return parseHexToRGB(color_str);
        }
    }
}
