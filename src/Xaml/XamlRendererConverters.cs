/*
 * Converts attribute strings from XAML into WPF values: text alignment, doubles, stretch modes,
 * brushes, point collections, geometries and line caps. The converters handle bad input
 * differently. Alignment throws, while stretch and line cap fall back to a default. The number,
 * brush, point and geometry converters return 0 or null for a null string but let parse errors
 * surface. The nested structs hold the lowercase alignment labels.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    internal static class XamlRendererConverters
    {
        public static TextAlignment ConvertTextAlignment(string alignment)
        {
            // Matching ignores case by calling ToLower, which uses the current culture; a null
            // alignment fails here with a NullReferenceException before the switch is reached.
            switch (alignment.ToLower())
            {
                case "left":
                    return TextAlignment.Left;
                case "right":
                    return TextAlignment.Right;
                case "justify":
                    return TextAlignment.Justify;
                case "center":
                    return TextAlignment.Center;
            }
            // Any unlisted value, such as "top", ends in an ArgumentException.
            throw new ArgumentException("no corret alignment");
        }

        public static double ConvertStringInDouble(string value)
        {
            // Parsing uses the invariant culture, so "1.5" reads as 1.5 under any user locale; a
            // null string gives 0, while an empty or non-numeric string throws.
            return value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static Stretch ConvertStringInStretch(string stretchValue)
        {
            if (string.IsNullOrEmpty(stretchValue))
            {
                return Stretch.Uniform;
            }
            // Unlike alignment, this match is case-sensitive: "fill" matches none of the cases and
            // falls through to Uniform, as null and empty strings do.
            switch (stretchValue)
            {
                case "Fill":
                    return Stretch.Fill;
                case "Uniform":
                    return Stretch.Uniform;
                case "UniformToFill":
                    return Stretch.UniformToFill;
                case "None":
                    return Stretch.None;
            }
            return Stretch.Uniform;
        }

        public static Brush ConvertStringInBrush(string value)
        {
            // A null input yields no brush rather than an exception; a string that BrushConverter
            // cannot parse throws.
            return value == null ? null : (Brush) new BrushConverter().ConvertFrom(value);
        }

        public static PointCollection ConvertStringToPointCollection(string value)
        {
            // The as cast turns a converter result of another type into null instead of throwing.
            return value == null ? null : new PointCollectionConverter().ConvertFromString(value) as PointCollection;
        }

        public static Geometry ConvertStringToGeometry(string value)
        {
            return value == null ? null : new GeometryConverter().ConvertFromString(value) as Geometry;
        }

        public static PenLineCap ConvertEndLineCap(string strokeEndLineCap)
        {
            // The match is case-sensitive; null or any other value falls back to Round.
            switch (strokeEndLineCap)
            {
                case "Round":
                    return PenLineCap.Round;
                case "Flat":
                    return PenLineCap.Flat;
                case "Square":
                    return PenLineCap.Square;
                case "Triangle":
                    return PenLineCap.Triangle;
            }
            return PenLineCap.Round;
        }

        /// <summary>
        /// The values equal the lowercase labels that ConvertTextAlignment matches against.
        /// </summary>
        public struct HorizontalAlignment
        {
            internal const string Left = "left";
            internal const string Right = "right";
            internal const string Center = "center";
            internal const string Justify = "justify";
        }

        /// <summary>
        /// Vertical counterparts of the labels above, also in lowercase.
        /// </summary>
        public struct VerticalAlignment
        {
            internal const string Top = "top";
            internal const string Bottom = "bottom";
            internal const string Center = "center";
            internal const string Stretch = "stretch";
        }
    }
}
