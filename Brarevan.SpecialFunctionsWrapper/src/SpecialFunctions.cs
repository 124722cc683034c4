/*
 * Exposes functions exported by the native SpecFunctions.dll as static C# methods through
 * P/Invoke, each bound to an exact exported symbol string. Only IncGamma adds managed logic: it
 * adjusts an infinite first argument and then forwards to the private native import.
 */
using System.Runtime.InteropServices;

namespace Brarevan.SpecialFunctionsWrapper
{
    public static class SpecialFunctions
    {
        /// <summary>
        /// The numeric values, not the names, reach native code, so renumbering members changes
        /// which argument the native side selects.
        /// </summary>
        public enum DiffVariable { A = 1, B = 2, Z = 3 }

        /// <summary>
        /// The library is loaded at the first call of any import; if it or the named entry point
        /// cannot be found, that call throws instead of returning.
        /// </summary>
        [DllImport("SpecFunctions.dll", EntryPoint = "?Gamma@SpecFunctions@@YAOO@Z")] public static extern double Gamma(double a);
        [DllImport("SpecFunctions.dll", EntryPoint = "?dGamma@SpecFunctions@@YAOO@Z")] public static extern double dGamma(double a);
        [DllImport("SpecFunctions.dll", EntryPoint = "?ddGamma@SpecFunctions@@YAOO@Z")] public static extern double ddGamma(double a);
        /// <summary>
        /// Kept private so callers go through IncGamma, which screens z first.
        /// </summary>
        [DllImport("SpecFunctions.dll", EntryPoint = "?IncGamma@SpecFunctions@@YAOOO@Z")] private static extern double IncGammaCpp(double z, double a);
        [DllImport("SpecFunctions.dll", EntryPoint = "?dIncGamma@SpecFunctions@@YAOW4dX@1@OO@Z")] public static extern double dIncGamma(DiffVariable dVariable, double z, double a);
        /// <summary>
        /// The two DiffVariable arguments each select an argument by the same numbers as the
        /// single-selector variants.
        /// </summary>
        [DllImport("SpecFunctions.dll", EntryPoint = "?ddIncGamma@SpecFunctions@@YAOW4dX@1@0OO@Z")] public static extern double ddIncGamma(DiffVariable dVariable1, DiffVariable dVariable2, double z, double a);
        [DllImport("SpecFunctions.dll", EntryPoint = "?Beta@SpecFunctions@@YAOOO@Z")] public static extern double Beta(double a, double b);
        [DllImport("SpecFunctions.dll", EntryPoint = "?dBeta@SpecFunctions@@YAOW4dX@1@OO@Z")] public static extern double dBeta(DiffVariable dVariable, double a, double b);
        [DllImport("SpecFunctions.dll", EntryPoint = "?ddBeta@SpecFunctions@@YAOW4dX@1@0OO@Z")] public static extern double ddBeta(DiffVariable dVariable1, DiffVariable dVariable2, double a, double b);
        [DllImport("SpecFunctions.dll", EntryPoint = "?IncBeta@SpecFunctions@@YAOOOO@Z")] public static extern double IncBeta(double z, double a, double b);
        [DllImport("SpecFunctions.dll", EntryPoint = "?dIncBeta@SpecFunctions@@YAOW4dX@1@OOO@Z")] public static extern double dIncBeta(DiffVariable dVariable, double z, double a, double b);
        [DllImport("SpecFunctions.dll", EntryPoint = "?ddIncBeta@SpecFunctions@@YAOW4dX@1@0OOO@Z")] public static extern double ddIncBeta(DiffVariable dVariable1, DiffVariable dVariable2, double z, double a, double b);
        [DllImport("SpecFunctions.dll", EntryPoint = "?I_Bessel@SpecFunctions@@YAOO@Z")] public static extern double I_Bessel(double z);
        [DllImport("SpecFunctions.dll", EntryPoint = "?I_A2@SpecFunctions@@YAOOO@Z")] public static extern double I_A2(double z, double d);
        /// <summary>
        /// n is marshalled as a 32-bit int while the other arguments are doubles.
        /// </summary>
        [DllImport("SpecFunctions.dll", EntryPoint = "?FStudent@SpecFunctions@@YAOOH@Z")] public static extern double FStudent(double x, int n);

        public static double IncGamma(double z, double a)
        {
            // Positive infinity becomes the finite 1e10, so IncGamma(double.PositiveInfinity, 2)
            // calls IncGammaCpp(1e10, 2); NaN and negative infinity pass on unchanged.
            if( double.IsPositiveInfinity(z) ) z = 1e10;
            return IncGammaCpp(z, a);
        }
    }
}
