/*
 * Converts bound values for XAML according to a string converter parameter. "I" turns a non-empty
 * string into a label by appending a colon. "V" maps a string to Visible or Collapsed by whether
 * it is empty. "W" or "H" read the width or height that AppValue holds for a TGridItemStyle value.
 * ConvertBack maps a width or height back onto only three of those styles by threshold.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SeldaDex._0.Library
{
    public class StyleConverter : IValueConverter
    {
        /// <summary>
        /// The parameter must be a string or null, because the cast throws otherwise; a null or
        /// unmatched parameter skips both string modes and treats the value as a TGridItemStyle.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string convertStyle = (string)parameter;
            if (convertStyle == "I")
            {
                string head = (string)value;
                // A null value counts as empty and gives ""; otherwise "Tags" becomes "Tags:". The
                // value cast throws if the value is not a string.
                if (string.IsNullOrEmpty(head))
                {
                    return "";
                }
                else
                {
                    return head + ":";
                }
            }
            else if (convertStyle == "V")
            {
                string head = (string)value;
                // A null or empty string collapses the element, so a binding with no text hides
                // its target.
                if (string.IsNullOrEmpty(head))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            // Unboxing throws unless the value is a boxed TGridItemStyle, so a string or null
            // value that reaches here fails.
            var style = (SeldaDex._0.EnumLib.TGridItemStyle)value;
            // Each style returns its width for "W" and its height for "H"; any other parameter
            // breaks out of the switch, and the method then returns null.
            switch (style)
            {
                // The numbers in each enum name play no part here; every returned size comes from
                // the matching AppValue field.
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode135_135:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid135_135Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid135_135Style.Height;
                    }
                    break;
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode210_210:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid210_210Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid210_210Style.Height;
                    }
                    break;
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode372_120:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid372_120Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid372_120Style.Height;
                    }
                    break;
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode384_120:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid384_120Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid384_120Style.Height;
                    }
                    break;
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode372_180:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid372_180Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid372_180Style.Height;
                    }
                    break;
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode282_282:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid282_282Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid282_282Style.Height;
                    }
                    break;
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode252_120:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid252_120Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid252_120Style.Height;
                    }
                    break;
                // This style reads the KGrid140_233Style sizes rather than a field named after its
                // own mode.
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode135_225:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid140_233Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid140_233Style.Height;
                    }
                    break;
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode210_350:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid210_350Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid210_350Style.Height;
                    }
                    break;
                case SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode140_196:
                    if (string.Equals(convertStyle, "W"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid140_196Style.Width;
                    }
                    else if (string.Equals(convertStyle, "H"))
                    {
                        return SeldaDex._0.PublicInc.AppValue.KGrid140_196Style.Height;
                    }
                    break;
            }
            // Reached by an unmatched parameter or a style outside the cases; null is handed back
            // to the binding.
            return null;
        }

        /// <summary>
        /// Only "W" compares widths; every other parameter, "H" and null included, compares
        /// heights. The value must be a boxed int, and the cast throws for any other type, double
        /// included.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string convertStyle = (string)parameter;
            if (string.Equals(convertStyle, "W"))
            {
                int width = (int)value;
                // Limits rise from the 135 style to the 210 style, and anything larger maps to
                // EDisplayMode372_180. A width equal to the 135 limit yields EDisplayMode135_135,
                // and one just above it yields EDisplayMode210_210.
                if (width <= SeldaDex._0.PublicInc.AppValue.KGrid135_135Style.Width)
                {
                    return SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode135_135;
                }
                else if (width <= SeldaDex._0.PublicInc.AppValue.KGrid210_210Style.Width)
                {
                    return SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode210_210;
                }
                else
                {
                    return SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode372_180;
                }
            }
            else
            {
                // The same three-way split as for widths, using the heights of the same two
                // styles.
                int height = (int)value;
                if (height <= SeldaDex._0.PublicInc.AppValue.KGrid135_135Style.Height)
                {
                    return SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode135_135;
                }
                else if (height <= SeldaDex._0.PublicInc.AppValue.KGrid210_210Style.Height)
                {
                    return SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode210_210;
                }
                else
                {
                    return SeldaDex._0.EnumLib.TGridItemStyle.EDisplayMode372_180;
                }
            }
        }
    }
}
