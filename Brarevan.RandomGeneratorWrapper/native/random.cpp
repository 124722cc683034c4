// random.dll: the uniform generators behind Brarevan.RandomGeneratorWrapper.Generator.
// rnd() returns a double strictly inside (0, 1); ChangeGenerator selects the kind, restarts it from
// its fixed seed and returns the previous kind. Calls are serialised by the C# side (a lock).
// Under MSVC the two functions are exported with the decorated names the wrapper declares; elsewhere
// the C-linkage exports at the end are the targets of the <dllentry> lines of
// Brarevan.RandomGeneratorWrapper.dll.config (ELF cannot carry the MSVC-decorated names).
#include <cmath>
#include <cstdint>

#ifdef _MSC_VER
#define RG_API __declspec(dllexport)
#else
#define RG_API
#endif

namespace RandomGenerator
{
	/// Values equal to C# GeneratorType (Framework is handled by the C# side).
	enum UniformType : int { Framework = 0, Standart, Fraction, BasedOnPi, Well512, Well1024, Well19937, Well44497 };

	RG_API UniformType ChangeGenerator(UniformType type);
	RG_API double rnd();

	namespace
	{
		const double Two32 = 4294967296.0;

		/// Lewis–Goodman–Miller "minimal standard" generator: x = 16807 x mod (2^31 - 1), u = x / (2^31 - 1).
		struct MinimalStandard
		{
			uint32_t x;
			void Seed() { x = 20110829u; }
			double Next()
			{
				x = (uint32_t)((uint64_t)x * 16807u % 2147483647u);
				return x / 2147483647.0;
			}
		};

		/// Fractional part method x = {M x}, held exactly as x = k / 2^64 with k odd (period 2^62).
		struct FractionalPart
		{
			uint64_t k;
			void Seed() { k = 0x2545F4914F6CDD1Dull; }
			double Next()
			{
				k *= 2862933555777941757ull;
				return ((k >> 11) + 0.5) / 9007199254740992.0;
			}
		};

		/// x = {(x + pi)^5}; a zero fractional part is skipped.
		struct PiPower
		{
			double x;
			void Seed() { x = 0.5; }
			double Next()
			{
				do
				{
					double y = std::pow(x + 3.14159265358979323846, 5);
					x = y - std::floor(y);
				} while (x <= 0.0 || x >= 1.0);
				return x;
			}
		};

		inline uint32_t Shift(int t, uint32_t v) { return t >= 0 ? v >> t : v << -t; }   // M2(t)
		inline uint32_t XorShift(int t, uint32_t v) { return v ^ Shift(t, v); }          // M3(t)

		/// WELL generator of Panneton, L'Ecuyer and Matsumoto (2006): r words of 32 bits, the last one
		/// holding 32 - p bits. Step: z0 = (v[r-1] & ~mp) | (v[r-2] & mp), z1 = T0 v0 ^ T1 v[m1],
		/// z2 = T2 v[m2] ^ T3 v[m3], new v1 = z1 ^ z2, new v0 = T4 z0 ^ T5 z1 ^ T6 z2 ^ T7 (z1 ^ z2),
		/// the other words move one place up; the output is the new v0.
		/// The index i stands for v0 and runs downwards, so that moving up is i = i - 1 (mod r).
		template <int R, int P, int M1, int M2, int M3, class Transforms>
		struct Well
		{
			uint32_t v[R];
			int i;
			void Seed()
			{
				uint32_t s = 19650218u;
				for (int j = 0; j < R; j++)
					v[j] = s = 1812433253u * (s ^ (s >> 30)) + (uint32_t)j + 1u;
				i = 0;
			}
			uint32_t& At(int j) { return v[(i + j) % R]; }
			double Next()
			{
				const uint32_t mp = P == 0 ? 0u : 0xFFFFFFFFu >> (32 - P);
				uint32_t z0 = (At(R - 1) & ~mp) | (At(R - 2) & mp);
				uint32_t z1 = Transforms::T0(At(0)) ^ Transforms::T1(At(M1));
				uint32_t z2 = Transforms::T2(At(M2)) ^ Transforms::T3(At(M3));
				uint32_t z3 = z1 ^ z2;
				uint32_t z4 = Transforms::T4(z0) ^ Transforms::T5(z1) ^ Transforms::T6(z2) ^ Transforms::T7(z3);
				At(0) = z3;              // becomes v1
				i = (i + R - 1) % R;
				At(0) = z4;              // the old v[r-1], becomes v0
				return (z4 + 0.5) / Two32;
			}
		};

		struct T512
		{
			static uint32_t T0(uint32_t v) { return XorShift(-16, v); }
			static uint32_t T1(uint32_t v) { return XorShift(-15, v); }
			static uint32_t T2(uint32_t v) { return XorShift(11, v); }
			static uint32_t T3(uint32_t) { return 0u; }
			static uint32_t T4(uint32_t v) { return XorShift(-2, v); }
			static uint32_t T5(uint32_t v) { return XorShift(-18, v); }
			static uint32_t T6(uint32_t v) { return Shift(-28, v); }
			static uint32_t T7(uint32_t v) { return v ^ ((v << 5) & 0xDA442D24u); }   // M5(-5, 0xda442d24)
		};

		struct T1024
		{
			static uint32_t T0(uint32_t v) { return v; }
			static uint32_t T1(uint32_t v) { return XorShift(8, v); }
			static uint32_t T2(uint32_t v) { return XorShift(-19, v); }
			static uint32_t T3(uint32_t v) { return XorShift(-14, v); }
			static uint32_t T4(uint32_t v) { return XorShift(-11, v); }
			static uint32_t T5(uint32_t v) { return XorShift(-7, v); }
			static uint32_t T6(uint32_t v) { return XorShift(-13, v); }
			static uint32_t T7(uint32_t) { return 0u; }
		};

		struct T19937
		{
			static uint32_t T0(uint32_t v) { return XorShift(-25, v); }
			static uint32_t T1(uint32_t v) { return XorShift(27, v); }
			static uint32_t T2(uint32_t v) { return Shift(9, v); }
			static uint32_t T3(uint32_t v) { return XorShift(1, v); }
			static uint32_t T4(uint32_t v) { return v; }
			static uint32_t T5(uint32_t v) { return XorShift(-9, v); }
			static uint32_t T6(uint32_t v) { return XorShift(-21, v); }
			static uint32_t T7(uint32_t v) { return XorShift(21, v); }
		};

		struct T44497
		{
			static uint32_t T0(uint32_t v) { return XorShift(-24, v); }
			static uint32_t T1(uint32_t v) { return XorShift(30, v); }
			static uint32_t T2(uint32_t v) { return XorShift(-10, v); }
			static uint32_t T3(uint32_t v) { return Shift(-26, v); }
			static uint32_t T4(uint32_t v) { return v; }
			static uint32_t T5(uint32_t v) { return XorShift(20, v); }
			static uint32_t T6(uint32_t v)   // M6(9, 0xb729fcec, 0xfbffffff, 0x00020000)
			{
				uint32_t y = ((v << 9) | (v >> 23)) & 0xFBFFFFFFu;
				return (v & 0x00020000u) ? y ^ 0xB729FCECu : y;
			}
			static uint32_t T7(uint32_t v) { return v; }
		};

		MinimalStandard standart;
		FractionalPart fraction;
		PiPower basedOnPi;
		Well<16, 0, 13, 9, 5, T512> well512;
		Well<32, 0, 3, 24, 10, T1024> well1024;
		Well<624, 31, 70, 179, 449, T19937> well19937;
		Well<1391, 15, 23, 481, 229, T44497> well44497;

		UniformType current = Framework;
	}

	UniformType ChangeGenerator(UniformType type)
	{
		UniformType previous = current;
		switch (type)
		{
			case Standart: standart.Seed(); break;
			case Fraction: fraction.Seed(); break;
			case BasedOnPi: basedOnPi.Seed(); break;
			case Well512: well512.Seed(); break;
			case Well1024: well1024.Seed(); break;
			case Well19937: well19937.Seed(); break;
			case Well44497: well44497.Seed(); break;
			default: return previous;
		}
		current = type;
		return previous;
	}

	double rnd()
	{
		switch (current)
		{
			case Standart: return standart.Next();
			case Fraction: return fraction.Next();
			case BasedOnPi: return basedOnPi.Next();
			case Well512: return well512.Next();
			case Well1024: return well1024.Next();
			case Well19937: return well19937.Next();
			case Well44497: return well44497.Next();
			default: ChangeGenerator(Well512); return well512.Next();
		}
	}
}

extern "C"
{
	int RandomGenerator_ChangeGenerator(int type) { return RandomGenerator::ChangeGenerator((RandomGenerator::UniformType)type); }
	double RandomGenerator_rnd() { return RandomGenerator::rnd(); }
}
