/*
 * Routes every random draw through one delegate that points at either a System.Random or the
 * native library's generator, as chosen through Type. One lock covers both switching and drawing,
 * so a draw never sees a half-finished switch.
 */
using System;
using System.Runtime.InteropServices;

namespace Brarevan.RandomGeneratorWrapper
{
	/// <summary>
	/// Wrapper for c-generator.
	/// </summary>
	public static class Generator
	{
		static Generator()
		{
			// _type starts as Framework (value 0), so this assignment passes the early return and
			// selects Well512 in the native library.
			Type = GeneratorType.Well512;
		}

		private static readonly object LockObject = new object();

		private static System.Random _frameworkGenerator = new System.Random();
		private static Func<double> _rndFunction = _frameworkGenerator.NextDouble;
	    private static GeneratorType _type;

	    /// <summary>
		/// Gets generator type.
		/// </summary>
		public static GeneratorType Type
		{
			get { return _type; }
			set
			{
				lock (LockObject)
				{
				    // Reselecting the current kind does nothing, so no native call is made and no
				    // new System.Random is created.
				    if (_type == value) return;
				    if (value != GeneratorType.Framework)
				    {
				        Change(value);
				        _rndFunction = GetRnd;
				    }
				    else
				    {
				        _frameworkGenerator = new System.Random();
				        _rndFunction = _frameworkGenerator.NextDouble;
				    }
				    // Stored last, so if Change throws, Type keeps its previous value.
				    _type = value;
				}
			}
		} // Type

	    /// <summary>
		/// Gets equiprobably random double value in range (0, 1)
		/// (both border values are excluded).
		/// </summary>
		/// <returns>Random value.</returns>
		public static double Rnd()
		{
			lock (LockObject)
			{
				// Called inside the lock because System.Random is not thread-safe.
				return _rndFunction();
			}
		} // Rnd

		[DllImport(@"random.dll", EntryPoint = "?rnd@RandomGenerator@@YANXZ")]
		private static extern double GetRnd();

		[DllImport(@"random.dll", EntryPoint = "?ChangeGenerator@RandomGenerator@@YA?AW4UniformType@1@W421@@Z")]
		private static extern GeneratorType Change(GeneratorType type);
	}
}
