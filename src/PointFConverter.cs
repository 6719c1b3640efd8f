namespace Buildistic
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;

    /// <summary>
    /// Lets the property grid show a PointF as editable text in the form "x, y".
    /// </summary>
    public class PointFConverter : ExpandableObjectConverter {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return (sourceType == typeof(string));
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            return (destinationType == typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            if (!(value is string)) {
                throw new Exception("Invalid type to convert from!");
            }

            // Convert coordinates to floats separated by ", "
            try {
                string input = (string)value;
                // Splitting on both comma and space, with empty parts dropped, accepts "3, 4",
                // "3,4" and "3 4" alike, with a dot as the decimal separator. Any parts after the
                // second are ignored.
                string[] parts = input.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return new PointF(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
            }
            catch {
                // Any failure here, including fewer than two numbers, is reported with this
                // message and the original exception is dropped.
                throw new Exception("How am I supposed to convert THAT to a point??!!");
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if (!(value is PointF && destinationType == typeof(string))) {
                throw new Exception("Invalid type to convert to!");
            }
            PointF pt = (PointF)value;
            // Produces "3, 4", which ConvertFrom reads back. Both use the invariant culture, so a
            // decimal comma never meets the separating one.
            return pt.X.ToString(CultureInfo.InvariantCulture) + ", " + pt.Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
