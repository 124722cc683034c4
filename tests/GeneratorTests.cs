using System;
using System.Linq;
using Brarevan.RandomGeneratorWrapper;
using Xunit;

namespace Brarevan.Tests
{
	/// <summary>
	/// Each test of a class derived from this restarts the generator's sequence (the state is
	/// process-wide), so its samples do not depend on the tests run before it.
	/// </summary>
	public abstract class RestartedGenerator
	{
		protected RestartedGenerator()
		{
			Generator.Type = GeneratorType.Framework;
			Generator.Type = GeneratorType.Well512;
		}
	}

	/// <summary>The generator's state is process-wide, so these tests run alone.</summary>
	[CollectionDefinition("Generator", DisableParallelization = true)]
	[Collection("Generator")]
	public class GeneratorTests
	{
		[Theory]
		[InlineData(GeneratorType.Framework)]
		[InlineData(GeneratorType.Standart)]
		[InlineData(GeneratorType.Fraction)]
		[InlineData(GeneratorType.BasedOnPi)]
		[InlineData(GeneratorType.Well512)]
		[InlineData(GeneratorType.Well1024)]
		[InlineData(GeneratorType.Well19937)]
		[InlineData(GeneratorType.Well44497)]
		public void DrawsAreUniformOnOpenInterval(GeneratorType kind)
		{
			Generator.Type = kind;
			var u = Enumerable.Range(0, 50000).Select(i => Generator.Rnd()).ToArray();
			Assert.All(u, x => Assert.True(x > 0 && x < 1));
			double mean = u.Average(), variance = u.Average(x => (x - mean) * (x - mean));
			Assert.InRange(mean, 0.5 - 0.006, 0.5 + 0.006);              // 4.6 standard errors
			Assert.InRange(variance, 1 / 12.0 - 0.0017, 1 / 12.0 + 0.0017);
			Assert.InRange(u.Count(x => x < 0.1), 4700, 5300);           // lower tail, 4.5 sd
		}

		[Fact]
		public void ChangingTypeRestartsAndChangesTheSequence()
		{
			Func<GeneratorType, string> start = t =>
			{
				Generator.Type = GeneratorType.Framework;
				Generator.Type = t;
				return string.Join(" ", Enumerable.Range(0, 3).Select(i => Generator.Rnd()));
			};
			var kinds = Enumerable.Range(1, 7).Cast<GeneratorType>().ToArray();
			Assert.Equal(7, kinds.Select(start).Distinct().Count());
			Assert.Equal(start(GeneratorType.Well44497), start(GeneratorType.Well44497));
		}
	}
}
