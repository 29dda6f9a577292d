using System;
using System.IO;
using System.Text;
using IXRANEX.Managed.DAFUL;
using Xunit;

namespace VMAppCore.Tests
{
	public class ModeForMFModalTests
	{
		// Writes a DFMF file in the layout of version 2016013060: header of tagged offsets, levels, node count,
		// eigenvalues and the ten mass properties.
		private static string WriteDfmf(int version)
		{
			string path = Path.GetTempFileName();
			using (var w = new BinaryWriter(File.Create(path), Encoding.ASCII))
			{
				char[] tag = "TAG_______".ToCharArray();
				w.Write("DFMF".ToCharArray());
				w.Write(version);
				w.Write(4);
				// Magic 4 + version 4 + count 4 = 12 bytes, then 12 entries of a 10-char tag and
				// an 8-byte long, 18 bytes each, so 228 in all.
				long header = 12 + 18 * 12;
				// Levels take 3 ints (12 bytes), nodes 2 ints (8 bytes), mass 10 doubles (80
				// bytes), followed by the eigenvalues.
				long posLevel = header, posNode = posLevel + 12, posMass = posNode + 8, posEigen = posMass + 80;
				// Each stored offset is 22 less than where its section is written. Only slots 1,
				// 3, 4 and 11 point anywhere.
				foreach (long value in new long[] { 0, posNode - 22, 0, posMass - 22, posEigen - 22, 0, 0, 0, 0, 0, 0, posLevel - 22 })
				{
					w.Write(tag);
					w.Write(value);
				}
				Assert.Equal(posLevel, w.BaseStream.Position);
				w.Write(2); w.Write(1); w.Write(3);
				w.Write(5); w.Write(3);
				for (int i = 0; i < 10; i++)
				{
					// The mass values run 0.5 to 9.5, so index 9 reads 9.5.
					w.Write(i + 0.5);
				}
				// Three eigenvalues give three modes.
				foreach (double eig in new[] { 0.5, 10.0, 20.0 })
				{
					w.Write(eig);
				}
			}
			return path;
		}

		[Fact]
		public void ReadsModesLevelsAndMassProperties()
		{
			string path = WriteDfmf(2016013060);
			ModeForMFModal[] modes = ModeForMFModal.GetModesFromDFMFFile(path);
			Assert.Equal(3, modes.Length);
			Assert.False(modes[0].Use);
			Assert.True(modes[2].Use);
			Assert.Equal(0.06, modes[2].Damping, 9);

			ModeForMFModal.DFMFUIInfo info = ModeForMFModal.GetDFMFInfo(path);
			Assert.Equal(5, info.NumNode);
			Assert.Equal(new[] { 0, 2 }, info.Levels);

			Assert.Equal(9.5, ModeForMFModal.GetMassPropFromDFMFFile(path)[9]);

			// a file another program holds open for reading is read as well
			using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Assert.Equal(3, ModeForMFModal.GetModesFromDFMFFile(path).Length);
			}
		}

		[Fact]
		public void OldVersionIsRejected()
		{
			// A version older than this layout throws instead of being parsed.
			string path = WriteDfmf(2012000000);
			Assert.ThrowsAny<Exception>(() => ModeForMFModal.GetModesFromDFMFFile(path));
		}
	}
}
