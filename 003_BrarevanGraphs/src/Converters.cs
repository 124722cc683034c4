namespace Brarevan.Graphs
{
    /// <summary>
    /// Abstract only to prevent instances; the static fields give every chart one shared converter
    /// instance.
    /// </summary>
    abstract class Converters
    {
        public static BoolToVisibilityConverter BoolToVisibilityConverter = new BoolToVisibilityConverter();
        public static LineTypeVisibilityConverter LineTypeVisibilityConverter = new LineTypeVisibilityConverter();
        public static DotTypeVisibilityConverter DotTypeVisibilityConverter = new DotTypeVisibilityConverter();
    }
}
