// Replacement for the LibNoise noise library: seeded coherent gradient noise (Perlin-style) summed in
// octaves, its billow and ridged-multifractal forms, and Voronoi cells. Own code, written from the
// game's calls. GetValue reads only the instance's settings, so threads may share an instance.
using System;

namespace LibNoise
{
	/// <summary>How lattice values are blended: Fast = linear, Standard = cubic s-curve.</summary>
	public enum NoiseQuality { Fast, Standard }

	/// <summary>Settings and the gradient noise shared by the octave-summed noises.</summary>
	public abstract class FastNoiseBasis
	{
		public int Seed;
		public double Frequency = 1;
		public double Lacunarity = 2;
		public int OctaveCount = 6;
		public NoiseQuality NoiseQuality = NoiseQuality.Standard;

		/// <summary>Octaves summed with persistence 0.5; each octave's value passes through Shape.</summary>
		public virtual double GetValue(double x, double y, double z)
		{
			x *= Frequency; y *= Frequency; z *= Frequency;
			double sum = 0, amplitude = 1;
			for (int i = 0; i < OctaveCount; i++) {
				sum += Shape(Gradient(x, y, z, OctaveSeed(i))) * amplitude;
				amplitude *= 0.5;
				x *= Lacunarity; y *= Lacunarity; z *= Lacunarity;
			}
			return sum;
		}

		protected virtual double Shape(double n) { return n; }

		protected int OctaveSeed(int octave) { return unchecked(Seed + octave * 0x3C6EF35F); }

		/// <summary>One octave of gradient noise at unit frequency, in [-1,1].</summary>
		protected double Gradient(double x, double y, double z, int seed)
		{
			double fx = Math.Floor(x), fy = Math.Floor(y), fz = Math.Floor(z);
			int x0 = (int)fx, y0 = (int)fy, z0 = (int)fz;
			double dx = x - fx, dy = y - fy, dz = z - fz;
			double u = Curve(dx), v = Curve(dy), w = Curve(dz);
			double a = Lerp(u, Corner(x0, y0, z0, dx, dy, dz, seed), Corner(x0 + 1, y0, z0, dx - 1, dy, dz, seed));
			double b = Lerp(u, Corner(x0, y0 + 1, z0, dx, dy - 1, dz, seed), Corner(x0 + 1, y0 + 1, z0, dx - 1, dy - 1, dz, seed));
			double c = Lerp(u, Corner(x0, y0, z0 + 1, dx, dy, dz - 1, seed), Corner(x0 + 1, y0, z0 + 1, dx - 1, dy, dz - 1, seed));
			double d = Lerp(u, Corner(x0, y0 + 1, z0 + 1, dx, dy - 1, dz - 1, seed), Corner(x0 + 1, y0 + 1, z0 + 1, dx - 1, dy - 1, dz - 1, seed));
			double n = Lerp(w, Lerp(v, a, b), Lerp(v, c, d));
			return Math.Clamp(n, -1.0, 1.0);
		}

		double Curve(double t)
		{
			return NoiseQuality == NoiseQuality.Fast ? t : t * t * (3 - 2 * t);
		}

		static double Lerp(double t, double a, double b) { return a + t * (b - a); }

		/// <summary>Dot product of the corner's seeded gradient (one of the 12 cube edge directions) with the offset.</summary>
		static double Corner(int ix, int iy, int iz, double dx, double dy, double dz, int seed)
		{
			switch (NoiseHash.Hash(ix, iy, iz, seed) % 12) {
				case 0: return dx + dy;
				case 1: return -dx + dy;
				case 2: return dx - dy;
				case 3: return -dx - dy;
				case 4: return dx + dz;
				case 5: return -dx + dz;
				case 6: return dx - dz;
				case 7: return -dx - dz;
				case 8: return dy + dz;
				case 9: return -dy + dz;
				case 10: return dy - dz;
				default: return -dy - dz;
			}
		}
	}

	/// <summary>Gradient noise summed in octaves.</summary>
	public class FastNoise : FastNoiseBasis
	{
		public FastNoise() { }
		public FastNoise(int seed) { Seed = seed; }
	}

	/// <summary>Billowy noise: each octave is 2|n|-1, the sum raised by 0.5 to centre it.</summary>
	public class FastBillow : FastNoiseBasis
	{
		public FastBillow() { }
		public FastBillow(int seed) { Seed = seed; }

		public override double GetValue(double x, double y, double z) { return base.GetValue(x, y, z) + 0.5; }

		protected override double Shape(double n) { return 2 * Math.Abs(n) - 1; }
	}

	/// <summary>The same billow noise.</summary>
	public class Billow : FastBillow { }

	/// <summary>Ridged multifractal (offset 1, gain 2, octave weights 1/frequency), scaled to [-1,1].</summary>
	public class FastRidgedMultifractal : FastNoiseBasis
	{
		public FastRidgedMultifractal() { }
		public FastRidgedMultifractal(int seed) { Seed = seed; }

		public override double GetValue(double x, double y, double z)
		{
			x *= Frequency; y *= Frequency; z *= Frequency;
			double sum = 0, max = 0, weight = 1, spectral = 1;
			for (int i = 0; i < OctaveCount; i++) {
				double signal = 1 - Math.Abs(Gradient(x, y, z, OctaveSeed(i)));
				signal *= signal * weight;
				weight = Math.Clamp(signal * 2, 0.0, 1.0);
				sum += signal * spectral;
				max += spectral;
				spectral /= Lacunarity;
				x *= Lacunarity; y *= Lacunarity; z *= Lacunarity;
			}
			return sum / max * 2 - 1;
		}
	}

	/// <summary>Cells around seeded jittered points; the value is the nearest point's seeded value in [-1,1].</summary>
	public class Voronoi
	{
		public int Seed;
		public double Frequency = 1;

		public double GetValue(double x, double y, double z)
		{
			x *= Frequency; y *= Frequency; z *= Frequency;
			int cx = (int)Math.Floor(x), cy = (int)Math.Floor(y), cz = (int)Math.Floor(z);
			double best = double.MaxValue;
			uint value = 0;
			for (int ix = cx - 2; ix <= cx + 2; ix++)
				for (int iy = cy - 2; iy <= cy + 2; iy++)
					for (int iz = cz - 2; iz <= cz + 2; iz++) {
						uint h = NoiseHash.Hash(ix, iy, iz, Seed);
						double px = ix + h / 4294967296.0 - x;
						h = NoiseHash.Mix(h);
						double py = iy + h / 4294967296.0 - y;
						h = NoiseHash.Mix(h);
						double pz = iz + h / 4294967296.0 - z;
						double dist = px * px + py * py + pz * pz;
						if (dist < best) {
							best = dist;
							value = NoiseHash.Mix(h);
						}
					}
			return value / 4294967295.0 * 2 - 1;
		}
	}

	/// <summary>Integer hashing of lattice points and seeds.</summary>
	static class NoiseHash
	{
		internal static uint Hash(int x, int y, int z, int seed)
		{
			uint h = Mix((uint)seed ^ 0x9E3779B9u);
			h = Mix(h ^ (uint)x * 0x85EBCA77u);
			h = Mix(h ^ (uint)y * 0xC2B2AE3Du);
			return Mix(h ^ (uint)z * 0x27D4EB2Fu);
		}

		internal static uint Mix(uint h)
		{
			h ^= h >> 16; h *= 0x7FEB352Du;
			h ^= h >> 15; h *= 0x846CA68Bu;
			return h ^ (h >> 16);
		}
	}
}

// The game imports these two namespaces but uses none of their types. A namespace reaches another
// assembly only through a type, so each holds one unused internal marker.
namespace LibNoise.Transformer { static class Marker { } }

namespace LibNoise.Filter { static class Marker { } }
